/*
 * Tests SubSonicDataStore against a real MySQL database named by the "DatabaseConnection"
 * connection string. Setup and teardown truncate the four tables, so each test starts empty and
 * MySQL's TRUNCATE restarts auto-increment values. Several assertions rely on that by expecting
 * the first channel or user id to be 1. Conversion tests check how Rss objects map onto DAL
 * records. The later tests drive DatabaseManager end to end with this store in place.
 */
using System;

using Rss;

using MbUnit.Framework;

using MySqlConnector;
using System.Configuration;
using System.Data;

using SubSonic;

namespace MockSubSonic.Tests
{
    [TestFixture]
    public class SubSonicTests
    {
        /// <summary>
        /// Fresh fixture feed per test; tests may change it, for example its PubDate.
        /// </summary>
        private RssFeed rss;
        private SubSonicDataStore dataSource;

        [SetUp]
        public void TestSetup()
        {
            rss = TestHelper.CreateMockRSS(TestHelper.url);
            dataSource = new SubSonicDataStore();

            // Clear the tables being used.
            ExecuteSql("TRUNCATE TABLE RssChannel");
            // Every table a test writes to is emptied, so ids and row counts do not carry over
            // between tests.
            ExecuteSql("TRUNCATE TABLE RssItem");
            ExecuteSql("TRUNCATE TABLE UserChannelSubscription");
            ExecuteSql("TRUNCATE TABLE [User]");
        }

        [TearDown]
        public void TestTearDown()
        {
            rss = null;
            dataSource = null;

            // Clear the tables being used.
            ExecuteSql("TRUNCATE TABLE RssChannel");
            // Truncating again after each test leaves the database empty for other fixtures that
            // share it.
            ExecuteSql("TRUNCATE TABLE RssItem");
            ExecuteSql("TRUNCATE TABLE UserChannelSubscription");
            ExecuteSql("TRUNCATE TABLE [User]");
        }

        /// <summary>
        /// Opens a new connection for each statement; the using blocks dispose the command and
        /// connection even when ExecuteNonQuery throws.
        /// </summary>
        private static void ExecuteSql(string sql)
        {
            // If the config file has no "DatabaseConnection" entry, the indexer returns null and
            // this line throws NullReferenceException.
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["DatabaseConnection"].ConnectionString))
            {
                using (MySqlCommand command = new MySqlCommand(sql, conn))
                {
                    conn.Open();
                    
                    command.ExecuteNonQuery();

                    if (conn.State == ConnectionState.Open)
                        conn.Close();
                }
            }
        }


        [Test]
        public void ConvertFromRssChannelToSubSonicRssChannel()
        {
            // Get the source object.
            RssChannel sourceObject = rss.Channels[0];

            // Convert to a destination object.
            DAL.RssChannel destinationObject = dataSource.ConvertRssChannelObject(sourceObject);

            // Assert the properties are equal.
            Assert.AreEqual(sourceObject.Title, destinationObject.Title);
            // Confirms the fixture link is the test url, so the comparison on the next line checks
            // real data.
            Assert.AreEqual(TestHelper.url, sourceObject.Link.AbsoluteUri);
            // The DAL record keeps the link as its absolute string form.
            Assert.AreEqual(sourceObject.Link.AbsoluteUri, destinationObject.Uri);
            Assert.AreEqual(sourceObject.Description, destinationObject.Description);
            Assert.AreEqual(sourceObject.PubDate, destinationObject.PubDate);
            // The converted record must be marked new, not tied to an existing row.
            Assert.IsTrue(destinationObject.IsNew);
        }

        [Test]
        public void ConvertFromRssItemToSubSonicItem()
        {
            // Get the source object.
            RssItem sourceObject = rss.Channels[0].Items[0];

            // Convert to a destination object.
            DAL.RssItem destinationObject = dataSource.ConvertRssItemObject(sourceObject);

            // Assert the properties are equal.
            Assert.AreEqual(sourceObject.Title, destinationObject.Title);
            Assert.AreEqual(sourceObject.PubDate, destinationObject.PubDate);
            Assert.AreEqual(sourceObject.Link, destinationObject.Link);
            Assert.AreEqual(sourceObject.Description, destinationObject.Description);
            Assert.AreEqual(sourceObject.Author, destinationObject.Author);
            // Item conversion must also produce a record marked new.
            Assert.IsTrue(destinationObject.IsNew);
        }

        [Test]
        public void InsertRssChannelIntoDatabase()
        {
            int actual = dataSource.InsertFeedDetails(rss.Channels[0]);

            // On a freshly truncated table the first channel gets id 1.
            Assert.AreEqual(actual, 1);
        }

        [Test]
        public void InsertRssItemIntoDatabase()
        {
            int channelId = dataSource.InsertFeedDetails(rss.Channels[0]);
            Assert.GreaterEqualThan(channelId, 0);

            // Uses the id from the channel insert; with an empty item table the first item id is
            // 1.
            int actual = dataSource.InsertFeedItem(channelId, rss.Channels[0].Items[0]);

            Assert.AreEqual(actual, 1);
        }

        [Test]
        public void GetRssChannel()
        {
            // Insert the channel object.
            dataSource.InsertFeedDetails(rss.Channels[0]);

            // Looks the channel up by the url, which was stored as its Uri during the insert.
            RssChannel actual = dataSource.GetRssChannel(TestHelper.url);

            Assert.AreEqual(rss.Channels[0].Title, actual.Title);
            // The values are compared as strings; the default format drops fractional seconds, so
            // a stored DateTime.Now that lost milliseconds still matches.
            Assert.AreEqual(rss.Channels[0].PubDate.ToString(), actual.PubDate.ToString());
            Assert.AreEqual(rss.Channels[0].Description, actual.Description);
            Assert.AreEqual(rss.Channels[0].Link.AbsoluteUri, actual.Link.AbsoluteUri);
        }

        [Test]
        public void GetRssChannelFeeds()
        {
            int channelId = dataSource.InsertFeedDetails(rss.Channels[0]);
            dataSource.InsertFeedItem(channelId, rss.Channels[0].Items[0]);
            dataSource.InsertFeedItem(channelId, rss.Channels[0].Items[1]);

            RssItemCollection actual = dataSource.GetRssItemsForChannel(channelId);

            Assert.AreEqual(2, actual.Count);

            int counter = 0;

            // Compares by position, so the store must return items in insertion order.
            foreach(RssItem item in actual)
            {
                Assert.AreEqual(rss.Channels[0].Items[counter].Title, item.Title);
                Assert.AreEqual(rss.Channels[0].Items[counter].PubDate.ToString(), item.PubDate.ToString());
                Assert.AreEqual(rss.Channels[0].Items[counter].Link.AbsoluteUri, item.Link.AbsoluteUri);
                Assert.AreEqual(rss.Channels[0].Items[counter].Description, item.Description);
                Assert.AreEqual(rss.Channels[0].Items[counter].Author, item.Author);
                counter++;
            }
        }

        [Test]
        public void GetChannelIDForUrl()
        {
            // Insert the channel object.
            int expectedId = dataSource.InsertFeedDetails(rss.Channels[0]);

            // Get the id from the url.
            int actualId = dataSource.GetChannelIDForUrl(TestHelper.url);

            // The id looked up by url must equal the one the insert returned.
            Assert.AreEqual(expectedId, actualId);
        }

        [Test]
        public void SaveUser()
        {
            // User ids start at 1 after truncation, so any positive value counts as saved.
            int actual = dataSource.SaveUser(TestHelper.CreateUser());
            Assert.GreaterThan(actual, 0);
        }

        [Test]
        public void ConvertUserToSubSonicUser()
        {
            // Get the source object.
            User sourceObject = TestHelper.CreateUser();

            // Convert to a destination object.
            DAL.User destinationObject = dataSource.ConvertUserObject(sourceObject);

            // Assert the properties are equal.
            Assert.AreEqual(sourceObject.Name, destinationObject.Name);
            Assert.AreEqual(sourceObject.Email, destinationObject.Email);
            // Name, email and password are copied straight across with no transformation.
            Assert.AreEqual(sourceObject.Password, destinationObject.Password);
        }

        [Test]
        public void SubscribeUser()
        {
            User user = TestHelper.CreateUser();
            // No channel row is inserted, so Subscribe succeeding here does not depend on a
            // channel with id 1 existing.
            int channelId = 1;

            int userId = dataSource.SaveUser(user);

            // Test method call
            bool actual = dataSource.Subscribe(user.Name, channelId);
            Assert.IsTrue(actual);
        }

        [Test]
        public void GetUserIdForUserName()
        {
            User user = TestHelper.CreateUser();

            int expected = dataSource.SaveUser(user);

            // The id found by name must match the one SaveUser returned.
            int actual = dataSource.GetUserIDForUsername(user.Name);
            Assert.AreEqual(expected, actual);
        }

        [Test]
        public void GetChannelById()
        {
            int channelId = dataSource.InsertFeedDetails(rss.Channels[0]);

            // Overload that looks a channel up by numeric id instead of url.
            RssChannel actual = dataSource.GetRssChannel(channelId);
            Assert.AreEqual(rss.Channels[0].Title, actual.Title);
        }

        [Test]
        public void GetChannelListForUser()
        {
            User user = TestHelper.CreateUser();
            int channelId = 1;

            int userId = dataSource.SaveUser(user);
            dataSource.Subscribe(user.Name, channelId);

            int[] actual = dataSource.GetChannelListForUser(userId);

            // Assert the list is not empty.
            Assert.AreEqual(1, actual.Length);
            // The user's only subscription is the channel id 1 passed to Subscribe.
            Assert.AreEqual(1, actual[0]);
        }

        [Test]
        public void DatabaseManagerStoresFeedAndSubscriptionInDatabase()
        {
            // Other fixtures leave their own store in DatabaseManager, so the database one is set here.
            DatabaseManager.DataStore = dataSource;
            // The user must be saved before subscribing, because SubscribeUserToFeed looks up by
            // user name.
            User user = TestHelper.CreateUser();

            DatabaseManager.SaveUser(user);
            Assert.IsTrue(DatabaseManager.SaveFeed(rss));
            // The url resolves to the channel that SaveFeed just stored.
            Assert.IsTrue(DatabaseManager.SubscribeUserToFeed(user.Name, TestHelper.url));

            RssFeed stored = DatabaseManager.GetFeed(TestHelper.url);
            Assert.AreEqual(rss.Channels[0].Title, stored.Channels[0].Title);
            // Both fixture items were saved and are read back into the channel.
            Assert.AreEqual(2, stored.Channels[0].Items.Count);

            RssFeedCollection feeds = DatabaseManager.GetUsersRssFeedCollection(user.Name);
            Assert.AreEqual(1, feeds.Count);
            Assert.AreEqual(TestHelper.url, feeds[0].Channels[0].Link.AbsoluteUri);
            // The collection path (user to channels to items) must return the same two items.
            Assert.AreEqual(2, feeds[0].Channels[0].Items.Count);
        }

        [Test]
        public void SaveFeedWithInvalidDate()
        {
            // Get the source object.
            RssChannel sourceObject = rss.Channels[0];
            // Day-first and month-first cultures both read this as 1 January of year 1, which is
            // DateTime.MinValue.
            sourceObject.PubDate = Convert.ToDateTime("01/01/0001");

            // Convert to a destination object.
            DAL.RssChannel destinationObject = dataSource.ConvertRssChannelObject(sourceObject);

            // Assert the properties are equal.
            Assert.AreEqual(sourceObject.Title, destinationObject.Title);
            Assert.AreEqual(sourceObject.Link, destinationObject.Uri);
            Assert.AreEqual(sourceObject.Description, destinationObject.Description);
            // The replacement is 1 January 1970.
            Assert.AreEqual(new DateTime(1970, 1, 1), destinationObject.PubDate);
            Assert.IsTrue(destinationObject.IsNew);
        }
    }
}
