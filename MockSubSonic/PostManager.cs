using Rss;

namespace MockSubSonic
{
    /// <summary>
    /// Fetches feeds through its FeedGetter, which reads them from the network until another is set.
    /// </summary>
    public static class PostManager
    {
        public static IFeedGetter FeedGetter { get; set; } = new RssFeedGetter();

        public static RssFeed GetRssFeed(string url)
        {
            return FeedGetter.GetFeed(url);
        }
    }
}
