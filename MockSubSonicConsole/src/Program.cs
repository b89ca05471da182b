/*
 * Runs one scripted console session: saves a new user, reads and saves a feed from a URL,
 * subscribes the user to that URL, then prints how many feeds the user's collection holds and its
 * first channel. User and feed are saved before the subscribing call, which refers to both.
 */
using System;
using MockSubSonic;
using Rss;

namespace MockSubSonicConsole
{
	class Program
	{
		static void Main ( string[] args )
		{
			Console.WriteLine ( "Welcome UserA to MockSubSonic" );
			User newUser = new User ( "UserA", "PassA", "User@TestMail.com" );
			DatabaseManager.SaveUser ( newUser );

			Console.WriteLine ( "Saving Feed" );
			Rss.RssFeed feed = Rss.RssFeed.Read ( "http://newsrss.bbc.co.uk/rss/newsonline_uk_edition/front_page/rss.xml" );
			DatabaseManager.SaveFeed ( feed );

			Console.WriteLine ( "Subscribing" );
			// The subscription is keyed by the user's name and the same URL string the feed was
			// read from.
			bool successful = DatabaseManager.SubscribeUserToFeed ( newUser.Name, "http://newsrss.bbc.co.uk/rss/newsonline_uk_edition/front_page/rss.xml" );
			if ( successful )
				Console.WriteLine ( "You successfully subscribed to http://newsrss.bbc.co.uk/rss/newsonline_uk_edition/front_page/rss.xml" );
			else
				Console.WriteLine ( "You failed to subscribed to http://newsrss.bbc.co.uk/rss/newsonline_uk_edition/front_page/rss.xml. Sorry" );
			Rss.RssFeedCollection RFC = DatabaseManager.GetUsersRssFeedCollection ( newUser.Name );
			Console.WriteLine ( "You are now subscribed to: " + RFC.Count );
			// Each feed read back holds its channel, so only an empty collection has no first one.
			if ( RFC.Count > 0 )
				Console.WriteLine ( "First one is : " + RFC[ 0 ].Channels[ 0 ] );

			// Blocks until a line is entered so the printed output stays visible.
			Console.ReadLine ();
		}
	}
}
