using System;

using Rss;

namespace MockSubSonic
{
    /// <summary>
    /// Stores and reads feeds, users and subscriptions through its DataStore, which is the database
    /// until another is set.
    /// </summary>
    public static class DatabaseManager
    {
        public static IDataStore DataStore { get; set; } = new SubSonicDataStore();

        /// <summary>
        /// Inserts each channel of the feed, then its items under the channel's new id.
        /// </summary>
        public static bool SaveFeed(RssFeed feed)
        {
            if (DataStore == null)
                throw new ArgumentNullException("DataStore");

            bool saved = true;
            foreach (RssChannel channel in feed.Channels)
            {
                int channelId = InsertFeedDetails(channel);
                saved &= InsertFeedItems(channelId, channel.Items);
            }

            return saved;
        }

        public static int InsertFeedDetails(RssChannel channel)
        {
            return DataStore.InsertFeedDetails(channel);
        }

        /// <summary>
        /// Inserts every item under the channel id; true when each was given an id.
        /// </summary>
        public static bool InsertFeedItems(int channelId, RssItemCollection items)
        {
            bool saved = true;
            foreach (RssItem item in items)
                saved &= DataStore.InsertFeedItem(channelId, item) > 0;

            return saved;
        }

        public static RssChannel GetRssChannel(string url)
        {
            return DataStore.GetRssChannel(url);
        }

        public static RssItemCollection GetRssFeedsForChannel(int channelId)
        {
            return DataStore.GetRssItemsForChannel(channelId);
        }

        /// <summary>
        /// The feed of the channel stored for url, with that channel's items.
        /// </summary>
        public static RssFeed GetFeed(string url)
        {
            RssChannel channel = DataStore.GetRssChannel(url);
            int channelId = DataStore.GetChannelIDForUrl(url);

            return CreateFeed(channel, DataStore.GetRssItemsForChannel(channelId));
        }

        public static int SaveUser(User user)
        {
            return DataStore.SaveUser(user);
        }

        public static bool SubscribeUserToFeed(string userName, string url)
        {
            int channelId = DataStore.GetChannelIDForUrl(url);

            return DataStore.Subscribe(userName, channelId);
        }

        /// <summary>
        /// A feed for each channel that the user subscribed to, with its items.
        /// </summary>
        public static RssFeedCollection GetUsersRssFeedCollection(string userName)
        {
            int userId = DataStore.GetUserIDForUsername(userName);

            RssFeedCollection feeds = new RssFeedCollection();
            foreach (int channelId in DataStore.GetChannelListForUser(userId))
                feeds.Add(CreateFeed(DataStore.GetRssChannel(channelId), DataStore.GetRssItemsForChannel(channelId)));

            return feeds;
        }

        private static RssFeed CreateFeed(RssChannel channel, RssItemCollection items)
        {
            foreach (RssItem item in items)
                channel.Items.Add(item);

            RssFeed feed = new RssFeed();
            feed.Channels.Add(channel);
            return feed;
        }
    }
}
