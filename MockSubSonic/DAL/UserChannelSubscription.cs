/*
 * Links one user Id to one channel Id for each subscription saved.
 */
using SubSonic;

namespace DAL
{
    public class UserChannelSubscription : ActiveRecord<UserChannelSubscription>
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public int ChannelId { get; set; }
    }
}
