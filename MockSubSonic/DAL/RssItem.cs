/*
 * A database record of one feed item, tied to its channel by ChannelId, with title, link,
 * description, author and date.
 */
using System;

using SubSonic;

namespace DAL
{
    public class RssItem : ActiveRecord<RssItem>
    {
        public int Id { get; set; }

        public int ChannelId { get; set; }

        public string Title { get; set; }

        public string Link { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public DateTime PubDate { get; set; }
    }
}
