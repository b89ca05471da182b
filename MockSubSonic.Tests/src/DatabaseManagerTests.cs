/*
 * Tests the static DatabaseManager against a strict Rhino Mocks IDataStore. Each test records the
 * store calls it expects, then replays them while calling DatabaseManager. When the playback block
 * ends, any call outside the recorded set, or any recorded call that was skipped, fails the test.
 * Setup builds a fresh two-item feed and mock and puts the mock into DatabaseManager's static
 * DataStore; teardown clears that static again. The recorded sets show how the manager combines
 * store calls: for example, saving a feed gives every item the channel id that the channel insert
 * returned.
 */
using System;

using MbUnit.Framework;

using Rss;

using Rhino.Mocks;

namespace MockSubSonic.Tests
{
    [TestFixture]
    public class DatabaseManagerTests
    {
        /// <summary>
        /// Rebuilt for each test; its channel and items are the exact arguments recorded on the
        /// mock, so the manager has to hand these same objects through to the store.
        /// </summary>
        private RssFeed rssFeed;
        private MockRepository mocks;
        /// <summary>
        /// CreateMock gives a strict mock, so during playback any call that was not recorded
        /// throws.
        /// </summary>
        private IDataStore database;

        [SetUp]
        public void TestSetup()
        {
            rssFeed = TestHelper.CreateMockRSS(TestHelper.url);
            mocks = new MockRepository();
            database = mocks.CreateMock<IDataStore>();

            // DataStore is static, so every DatabaseManager call in the test reaches this mock
            // until teardown resets it.
            DatabaseManager.DataStore = database;
        }

        [TearDown]
        public void TestTearDown()
        {
            // Set back to null so a mock whose expectations are already used up does not stay in
            // the static for other fixtures.
            DatabaseManager.DataStore = null;
            rssFeed = null;
            mocks = null;
            database = null;
        }

        [Test]
        public void  InsertFeedIntoDatabase()
        {
            // Setup the record for the test.
            using (mocks.Record())
            {
                // Channel id returned by the mocked channel insert; the item expectations use the
                // same value, so they only match if SaveFeed passes the returned id on to
                // InsertFeedItem.
                int expectedResult = 1;

                Expect.Call(database.InsertFeedDetails(rssFeed.Channels[0]))
                    .Return(expectedResult);

                // One expectation per item, because the fixture feed has exactly two; a third
                // insert or a missing one fails verification.
                Expect.Call(database.InsertFeedItem(expectedResult, rssFeed.Channels[0].Items[0]))
                    .Return(1);

                Expect.Call(database.InsertFeedItem(expectedResult, rssFeed.Channels[0].Items[1]))
                    .Return(2);
            }

            // Leaving this block checks that all three recorded calls were made.
            using (mocks.Playback())
            {
                bool result = DatabaseManager.SaveFeed(rssFeed);

                // Both item inserts return the non-zero ids 1 and 2, so SaveFeed is expected to
                // report success.
                Assert.IsTrue(result);
            }
        }

        [Test]
        public void SaveFeedFailsWhenAnItemIsNotStored()
        {
            using (mocks.Record())
            {
                Expect.Call(database.InsertFeedDetails(rssFeed.Channels[0])).Return(1);
                Expect.Call(database.InsertFeedItem(1, rssFeed.Channels[0].Items[0])).Return(1);
                // No id: the store did not save the second item.
                Expect.Call(database.InsertFeedItem(1, rssFeed.Channels[0].Items[1])).Return(0);
            }

            using (mocks.Playback())
            {
                // The returned ids are 1, 1 and 0, so SaveFeed must report false; the recorded set
                // still requires both item inserts to be attempted.
                Assert.IsTrue(!DatabaseManager.SaveFeed(rssFeed));
            }
        }

        [Test]
        [ExpectedArgumentNullException]
        public void ThrowExceptionOnSaveFeedIfNoDataSource()
        {
            // Overrides the mock from setup; the ExpectedArgumentNullException attribute makes the
            // test pass only if SaveFeed throws ArgumentNullException.
            DatabaseManager.DataStore = null;

            DatabaseManager.SaveFeed(rssFeed);
        }

        [Test]
        public void InsertFeedDetailsIntoDatabase()
        {
            // Setup the record for the test.
            using (mocks.Record())
            {
                int expectedResult = 1;

                Expect.Call(database.InsertFeedDetails(rssFeed.Channels[0]))
                    .Return(expectedResult);
            }

            using (mocks.Playback())
            {
                int result = DatabaseManager.InsertFeedDetails(rssFeed.Channels[0]);
                // The store's id of 1 is passed back unchanged; the test checks only that it is
                // positive.
                Assert.GreaterThan(result, 0);
            }
        }

        [Test]
        public void InsertFeedItemsIntoDatabase()
        {
            int channelId = 1;

            // Setup the record for the test.
            using (mocks.Record())
            {
                Expect.Call(database.InsertFeedItem(channelId, rssFeed.Channels[0].Items[0]))
                    .Return(1);

                Expect.Call(database.InsertFeedItem(channelId, rssFeed.Channels[0].Items[1]))
                    .Return(2);
            }

            using (mocks.Playback())
            {
                // With the channel id given directly, no channel insert is expected, only one
                // InsertFeedItem per item in the collection.
                bool result = DatabaseManager.InsertFeedItems(channelId, rssFeed.Channels[0].Items);
                Assert.IsTrue(result);
            }
        }

        [Test]
        public void GetChannelFromDatabase()
        {
            // Setup the record for the test.
            using (mocks.Record())
            {
                Expect.Call(database.GetRssChannel(TestHelper.url))
                    .Return(rssFeed.Channels[0]);
            }

            using (mocks.Playback())
            {
                RssChannel actual = DatabaseManager.GetRssChannel(TestHelper.url);

                Assert.IsNotNull(actual);
                // The fixture sets the channel Link from this same url, so the channel that came
                // back must be the one from the store.
                Assert.AreEqual(TestHelper.url, actual.Link.AbsoluteUri);
            }
        }

        [Test]
        public void GetFeedItemsForChannelFromDatabase()
        {
            int channelId = 1;

            // Setup the record for the test.
            using (mocks.Record())
            {
                Expect.Call(database.GetRssItemsForChannel(channelId))
                    .Return(rssFeed.Channels[0].Items);
            }

            using (mocks.Playback())
            {
                RssItemCollection actual = DatabaseManager.GetRssFeedsForChannel(channelId);
                Assert.IsNotNull(actual);
                // 2 is the fixture's item count, so the collection from the store is expected
                // unchanged.
                Assert.AreEqual(2, actual.Count);
            }
        }

        [Test]
        public void GetRssFromDatabase()
        {
            int channelId = 1;

            // The copies are separate objects, so they keep their two items when the channel's own
            // collection is cleared below.
            RssItemCollection expectedItems = new RssItemCollection();

            // Create a copy of the items for the item collection returned from the mock getter.
            foreach (RssItem item in rssFeed.Channels[0].Items)
            {
                RssItem copyItem = new RssItem();

                copyItem.Title = item.Title;
                copyItem.PubDate = item.PubDate;
                copyItem.Link = item.Link;
                copyItem.Description = item.Description;
                copyItem.Author = item.Author;

                expectedItems.Add(copyItem);
            }

            // This is the same channel object as rssFeed.Channels[0], not a copy, so clearing its
            // Items also empties the feed's channel.
            RssChannel channelCopy = rssFeed.Channels[0];

            // Reset the item collection.
            channelCopy.Items.Clear();

            // Setup the record for the test.
            using (mocks.Record())
            {
                // GetFeed is expected to fetch the channel by url, resolve the url to id 1, then
                // load the items for that id.
                Expect.Call(database.GetRssChannel(TestHelper.url))
                    .Return(channelCopy);

                Expect.Call(database.GetChannelIDForUrl(TestHelper.url))
                    .Return(channelId);

                Expect.Call(database.GetRssItemsForChannel(channelId))
                    .Return(expectedItems);
            }

            using (mocks.Playback())
            {
                RssFeed feedResult = DatabaseManager.GetFeed(TestHelper.url);

                Assert.IsNotNull(feedResult);
                Assert.AreEqual(1, feedResult.Channels.Count);
                // The channel starts empty, so a count of 2 shows that GetFeed filled it with the
                // items from the store.
                Assert.AreEqual(2, feedResult.Channels[0].Items.Count);
            }
        }

        [Test]
        public void SaveUser()
        {
            User user = TestHelper.CreateUser();

            // Setup the record for the test.
            using (mocks.Record())
            {
                Expect.Call(database.SaveUser(user)).Return(1);
            }

            using (mocks.Playback())
            {
                // The store's id of 1 is returned directly; only a positive value is checked.
                int actual = DatabaseManager.SaveUser(user);
                Assert.GreaterThan(actual, 0);
            }
        }

        [Test]
        public void UserSubscribesToChannel()
        {
            User user = TestHelper.CreateUser();
            int channelId = 1;

            using (mocks.Record())
            {
                // Subscribing by url requires resolving the url to channel id 1 first; Subscribe
                // is then expected with the user name and that id.
                Expect.Call(database.GetChannelIDForUrl(TestHelper.url))
                    .Return(channelId);

                Expect.Call(database.Subscribe(user.Name, channelId))
                    .Return(true);
            }

            using (mocks.Playback())
            {
                bool actual = DatabaseManager.SubscribeUserToFeed(user.Name, TestHelper.url);

                Assert.IsTrue(actual);
            }
        }

        [Test]
        public void GetUserRssFeedCollection()
        {
            User user = TestHelper.CreateUser();
            int userId = 1;
            int channelId = 1;

            // A single-entry channel list, so exactly one feed should come back.
            int[] rssChannelIds = new int[1] { channelId };

            RssItemCollection expectedItems = new RssItemCollection();

            // Create a copy of the items for the item collection returned from the mock getter.
            foreach (RssItem item in rssFeed.Channels[0].Items)
            {
                RssItem copyItem = new RssItem();

                copyItem.Title = item.Title;
                copyItem.PubDate = item.PubDate;
                copyItem.Link = item.Link;
                copyItem.Description = item.Description;
                copyItem.Author = item.Author;

                expectedItems.Add(copyItem);
            }

            RssChannel channelCopy = rssFeed.Channels[0];

            // Reset the item collection.
            channelCopy.Items.Clear();

            // Setup the record for the test.
            using (mocks.Record())
            {
                // The expected chain is user name to user id 1, to channel ids [1], then the
                // channel and its items by id; each is recorded once, so each listed id must be
                // fetched exactly once.
                Expect.Call(database.GetUserIDForUsername(user.Name))
                    .Return(userId);

                Expect.Call(database.GetChannelListForUser(userId))
                    .Return(rssChannelIds);

                Expect.Call(database.GetRssChannel(channelId))
                    .Return(channelCopy);

                Expect.Call(database.GetRssItemsForChannel(channelId))
                    .Return(expectedItems);
            }

            using (mocks.Playback())
            {
                RssFeedCollection collection = DatabaseManager.GetUsersRssFeedCollection(user.Name);
                Assert.AreEqual(1, collection.Count);
                Assert.AreEqual(1, collection[0].Channels.Count);
                // The channel was cleared above, so two items here come from the item lookup.
                Assert.AreEqual(2, collection[0].Channels[0].Items.Count);
            }
        }
    }
}
