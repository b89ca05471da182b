/*
 * Returns the feed found at a url; PostManager reads feeds through one of these.
 */
using Rss;

namespace MockSubSonic
{
    public interface IFeedGetter
    {
        RssFeed GetFeed(string url);
    }
}
