/*
 * A user's name, password and email, which SubSonicDataStore copies into a DAL.User record to
 * save.
 */
namespace MockSubSonic
{
    public class User
    {
        public User(string name, string password, string email)
        {
            Name = name;
            Password = password;
            Email = email;
        }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }
    }
}
