using System;

using Rhino.Mocks;

using MbUnit.Framework;

using Rss;

namespace MockSubSonic.Tests
{
    /// <summary>
    /// Covers PostManager fetching feeds, once from the network and once through a mocked
    /// IFeedGetter.
    /// </summary>
    [TestFixture]
    public class RSSProcessorTests
    {
        [TearDown]
        public void TestTearDown()
        {
            // PostManager's getter is static: the real one is put back so a mock doesn't reach
            // later tests.
            PostManager.FeedGetter = new RssFeedGetter();
        }

        /// <summary>
        /// Uses the real fetcher, so it needs network access to the feed url.
        /// </summary>
        [Test]
        public void GetXmlFromURL()
        {
            // Real RssFeed
            RssFeed feed = PostManager.GetRssFeed(TestHelper.url);

            Assert.AreEqual(TestHelper.url, feed.Url);
        }

        [Test]
        public void MockGettingRssFeed()
        {
            // Create a mock rss feed.
            RssFeed expectedFeed = TestHelper.CreateMockRSS(TestHelper.url);

            // Mock the PostManager.GetFeed method
            MockRepository mocks = new MockRepository();

            // Mocked PostManager.Getter
            IFeedGetter getter = mocks.CreateMock<IFeedGetter>();

            // Setup the record for the test.
            using (mocks.Record())
            {
                // Setup the record call
                Expect.Call(getter.GetFeed(TestHelper.url))
                    .Return(expectedFeed);
            }

            using (mocks.Playback())
            {
                // The getter is a static on PostManager; teardown resets it.
                PostManager.FeedGetter = getter;

                // Call the mock.
                RssFeed actualFeed = PostManager.GetRssFeed(TestHelper.url);

                // Assert the actual results with the expected.
                Assert.GreaterThan(actualFeed.Channels.Count, 0);
                Assert.AreEqual(TestHelper.url, actualFeed.Channels[0].Link.AbsoluteUri);
            }
        }
    }
}
