// Stand-in for RSS.NET (namespace Rss), which NuGet here does not serve: the feed, channel and item
// classes that the project calls, and a reader of RSS documents over HTTP.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;

namespace Rss
{
    public enum RssVersion
    {
        /// <summary>
        /// This stub has only this version; RSS.NET's RssVersion also lists the other RSS versions
        /// it reads.
        /// </summary>
        RSS094
    }

    public class RssFeed
    {
        public string Url { get; set; }

        /// <summary>
        /// Read in this stub never sets Version, so it stays RSS094 whatever the document; RSS.NET
        /// sets it from the document.
        /// </summary>
        public RssVersion Version { get; set; }

        public RssChannelCollection Channels { get; } = new RssChannelCollection();

        /// <summary>
        /// Fetches the RSS document at url and reads its channels and their items.
        /// </summary>
        public static RssFeed Read(string url)
        {
            XmlDocument document = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(url))
                document.Load(reader);

            RssFeed feed = new RssFeed();
            feed.Url = url;

            // Only an rss root is read here, so an RSS 1.0 (RDF) document gives a feed with no
            // channels, unlike RSS.NET, which reads it.
            foreach (XmlNode channelNode in document.SelectNodes("/rss/channel"))
            {
                RssChannel channel = new RssChannel();
                channel.Title = Text(channelNode, "title");
                channel.Link = ToUri(Text(channelNode, "link"));
                channel.Description = Text(channelNode, "description");
                channel.PubDate = ToDate(Text(channelNode, "pubDate"));

                foreach (XmlNode itemNode in channelNode.SelectNodes("item"))
                {
                    RssItem item = new RssItem();
                    item.Title = Text(itemNode, "title");
                    item.Link = ToUri(Text(itemNode, "link"));
                    item.Description = Text(itemNode, "description");
                    item.Author = Text(itemNode, "author");
                    item.PubDate = ToDate(Text(itemNode, "pubDate"));
                    channel.Items.Add(item);
                }

                feed.Channels.Add(channel);
            }

            return feed;
        }

        private static string Text(XmlNode node, string name)
        {
            return node[name]?.InnerText.Trim();
        }

        private static Uri ToUri(string text)
        {
            return text == null ? null : new Uri(text);
        }

        /// <summary>
        /// Reads an RFC 822 date; a missing date stays DateTime.MinValue.
        /// </summary>
        private static DateTime ToDate(string text)
        {
            return text == null ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public class RssChannel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public Uri Link { get; set; }

        public DateTime PubDate { get; set; }

        public RssItemCollection Items { get; } = new RssItemCollection();

        public override string ToString()
        {
            return Title;
        }
    }

    public class RssItem
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public Uri Link { get; set; }

        public DateTime PubDate { get; set; }
    }

    public class RssItemCollection : Collection<RssItem>
    {
    }

    public class RssChannelCollection : Collection<RssChannel>
    {
    }

    public class RssFeedCollection : Collection<RssFeed>
    {
    }
}
