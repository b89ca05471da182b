/*
 * Builds the shared test data: a feed with one channel and two items for a given url, and a fixed
 * user, plus two tests that check both. The feed is built in memory each time, with no network
 * access, so tests can change it freely.
 */
using System;

using Rss;

using MbUnit.Framework;

namespace MockSubSonic.Tests
{
    /// <summary>
    /// Marked as a fixture so its own checks on the test data run with the suite.
    /// </summary>
    [TestFixture]
    public class TestHelper
    {
        // Internal: used in RSSProcessorTests
        internal static string url = @"http://newsrss.bbc.co.uk/rss/newsonline_uk_edition/front_page/rss.xml";

        // Private : used in User tests.
        private static string name = "Username1";
        private static string password = "Password1";
        /// <summary>
        /// UserCreatedCorrectly compares CreateUser's result against these three values.
        /// </summary>
        private static string email = "Username1@EmailProvider.com";

        [Test]
        public void TestMockCreation()
        {
            RssFeed rss = CreateMockRSS(url);

            Assert.GreaterThan(rss.Channels.Count, 0);

            Assert.AreEqual(url, rss.Channels[0].Link.AbsoluteUri);
        }

        /// <summary>
        /// Returns new objects on each call, so a test that clears items or changes dates leaves
        /// other tests unaffected. The channel Link comes from url, and tests compare it via
        /// AbsoluteUri, so url must already be in normalized absolute form; a host in capitals
        /// would come back lowercased and not match.
        /// </summary>
        internal static RssFeed CreateMockRSS(string url)
        {
            RssFeed result = new RssFeed();
            result.Url = url;
            result.Version = RssVersion.RSS094;

            RssItem item1 = new RssItem();

            item1.Author = "News Reporter A";
            item1.Title = "New Item A";
            item1.Description = "News Story";
            item1.Link = new Uri("http://www.yourserver.com/");
            // Both items carry identical field values apart from the moment each PubDate is taken.
            item1.PubDate = DateTime.Now;

            RssItem item2 = new RssItem();

            item2.Author = "News Reporter A";
            item2.Title = "New Item A";
            item2.Description = "News Story";
            item2.Link = new Uri("http://www.yourserver.com/");
            item2.PubDate = DateTime.Now;

            RssChannel channel = new RssChannel();
            channel.Items.Add(item1);
            channel.Items.Add(item2);
            
            channel.Title = "BBC News";
            channel.Description = "BBC News RSS";
            channel.Link = new Uri(url);
            channel.PubDate = DateTime.Now;

            result.Channels.Add(channel);

            return result;
        }

        [Test]
        public void UserCreatedCorrectly()
        {
            // Get the User
            User user = CreateUser();

            Assert.AreEqual(user.Name, name);
            Assert.AreEqual(user.Email, email);
            Assert.AreEqual(user.Password, password);
        }

        internal static User CreateUser()
        {
            // Constructor arguments go in the order name, password, email.
            User user = new User(name, password, email);

            return user;
        }
    }
}
