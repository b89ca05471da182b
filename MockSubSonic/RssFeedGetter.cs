using Rss;

namespace MockSubSonic
{
    /// <summary>
    /// Reads the feed from its url.
    /// </summary>
    public class RssFeedGetter : IFeedGetter
    {
        public RssFeed GetFeed(string url)
        {
            return RssFeed.Read(url);
        }
    }
}
