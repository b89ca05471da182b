using Rss;

namespace MockSubSonic
{
    /// <summary>
    /// The store of feeds, users and subscriptions that DatabaseManager works through.
    /// </summary>
    public interface IDataStore
    {
        int InsertFeedDetails(RssChannel channel);

        int InsertFeedItem(int channelId, RssItem item);

        RssChannel GetRssChannel(string url);

        RssChannel GetRssChannel(int channelId);

        RssItemCollection GetRssItemsForChannel(int channelId);

        int GetChannelIDForUrl(string url);

        int SaveUser(User user);

        bool Subscribe(string userName, int channelId);

        int GetUserIDForUsername(string userName);

        int[] GetChannelListForUser(int userId);
    }
}
