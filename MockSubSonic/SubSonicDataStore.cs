/*
 * Implements IDataStore by converting between the Rss classes and the DAL records. Each insert
 * saves a record and returns the Id it holds after Save, and each read loads records by one column
 * and converts them back. Channels are found by their stored link address, and items and
 * subscriptions by channel or user Id. Channels come back without items, which DatabaseManager
 * adds.
 */
using System;
using System.Linq;

using Rss;

namespace MockSubSonic
{
    /// <summary>
    /// Stores feeds, users and subscriptions in the database through the DAL's ActiveRecord classes.
    /// </summary>
    public class SubSonicDataStore : IDataStore
    {
        public DAL.RssChannel ConvertRssChannelObject(RssChannel channel)
        {
            DAL.RssChannel record = new DAL.RssChannel();
            record.Title = channel.Title;
            // A channel must have a Link, because its absolute address is the key that
            // GetRssChannel(url) and GetChannelIDForUrl search on.
            record.Uri = channel.Link.AbsoluteUri;
            record.Description = channel.Description;
            // DateTime.MinValue is out of the database's range, so a channel without a date gets 1 January 1970.
            record.PubDate = channel.PubDate == DateTime.MinValue ? new DateTime(1970, 1, 1) : channel.PubDate;
            return record;
        }

        public DAL.RssItem ConvertRssItemObject(RssItem item)
        {
            DAL.RssItem record = new DAL.RssItem();
            record.Title = item.Title;
            // An item may lack a link; null is stored, and GetRssItemsForChannel turns it back
            // into a null Link.
            record.Link = item.Link?.AbsoluteUri;
            record.Description = item.Description;
            record.Author = item.Author;
            record.PubDate = item.PubDate;
            return record;
        }

        public DAL.User ConvertUserObject(User user)
        {
            DAL.User record = new DAL.User();
            record.Name = user.Name;
            record.Password = user.Password;
            record.Email = user.Email;
            return record;
        }

        public int InsertFeedDetails(RssChannel channel)
        {
            DAL.RssChannel record = ConvertRssChannelObject(channel);
            record.Save();
            // DatabaseManager.SaveFeed inserts the channel's items under this Id.
            return record.Id;
        }

        public int InsertFeedItem(int channelId, RssItem item)
        {
            DAL.RssItem record = ConvertRssItemObject(item);
            record.ChannelId = channelId;
            record.Save();
            // DatabaseManager.InsertFeedItems counts the item as saved only when this is above
            // zero.
            return record.Id;
        }

        public int SaveUser(User user)
        {
            DAL.User record = ConvertUserObject(user);
            record.Save();
            return record.Id;
        }

        public RssChannel GetRssChannel(string url)
        {
            // The url must equal the stored AbsoluteUri text; a host with no path is stored with a
            // trailing slash, so a url without it matches no row.
            return ToRssChannel(DAL.RssChannel.LoadByParam("Uri", url));
        }

        public RssChannel GetRssChannel(int channelId)
        {
            return ToRssChannel(DAL.RssChannel.LoadByParam("Id", channelId));
        }

        public int GetChannelIDForUrl(string url)
        {
            // GetFeed calls this after GetRssChannel for the same url, since the converted channel
            // carries no Id.
            return DAL.RssChannel.LoadByParam("Uri", url).Id;
        }

        public RssItemCollection GetRssItemsForChannel(int channelId)
        {
            RssItemCollection items = new RssItemCollection();
            foreach (DAL.RssItem record in DAL.RssItem.FetchByParameter("ChannelId", channelId))
            {
                RssItem item = new RssItem();
                item.Title = record.Title;
                // A null stored link gives a null Link rather than a Uri parsed from null.
                item.Link = record.Link == null ? null : new Uri(record.Link);
                item.Description = record.Description;
                item.Author = record.Author;
                item.PubDate = record.PubDate;
                items.Add(item);
            }

            return items;
        }

        public int GetUserIDForUsername(string userName)
        {
            return DAL.User.LoadByParam("Name", userName).Id;
        }

        public bool Subscribe(string userName, int channelId)
        {
            DAL.UserChannelSubscription subscription = new DAL.UserChannelSubscription();
            // The name must match the Name of a saved user for this lookup to find an Id.
            subscription.UserId = GetUserIDForUsername(userName);
            subscription.ChannelId = channelId;
            subscription.Save();
            // Success means Save has stored the row, so the record is no longer new.
            return !subscription.IsNew;
        }

        public int[] GetChannelListForUser(int userId)
        {
            // Each subscription row gives one channel Id, so subscribing twice to a channel lists
            // its Id twice and GetUsersRssFeedCollection builds two feeds for it.
            return DAL.UserChannelSubscription.FetchByParameter("UserId", userId).Select(subscription => subscription.ChannelId).ToArray();
        }

        private static RssChannel ToRssChannel(DAL.RssChannel record)
        {
            // Items stay empty here; DatabaseManager's CreateFeed fills them from
            // GetRssItemsForChannel.
            RssChannel channel = new RssChannel();
            channel.Title = record.Title;
            // A stored Uri that is not an absolute address throws when it is parsed back here.
            channel.Link = new Uri(record.Uri);
            channel.Description = record.Description;
            channel.PubDate = record.PubDate;
            return channel;
        }
    }
}
