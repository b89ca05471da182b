/*
 * A database record of a feed channel: title, link address, description and publication date,
 * keyed by Id.
 */
using System;

using SubSonic;

namespace DAL
{
    public class RssChannel : ActiveRecord<RssChannel>
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Uri { get; set; }

        public string Description { get; set; }

        public DateTime PubDate { get; set; }
    }
}
