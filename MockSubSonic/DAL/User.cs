/*
 * A database record of a user, with name, password and email, keyed by Id.
 */
using SubSonic;

namespace DAL
{
    public class User : ActiveRecord<User>
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }
    }
}
