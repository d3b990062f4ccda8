/*
 * Checks RSSParser against a feed that LoopbackHttp serves at one path. Items are read in feed
 * order. Each item's image address comes from the img tag inside its escaped description, and
 * relative addresses are resolved against the feed's folder. The channel is read with
 * GetChannelsInfo after the items.
 */
using System.Linq;
using System.Text;
using Common;
using Xunit;

namespace Libraries.Tests
{
    public class RSSParserTests
    {
        const string Feed = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Pics</title>" +
            "<image><url>logo.png</url></image><image><url>other.png</url></image>" +
            "<item><title>One</title><link>http://example.invalid/1</link>" +
            "<description>&lt;img src=\"http://example.invalid/one.jpg\"/&gt;</description></item>" +
            "<item><title>Two</title><description>&lt;img src=\"img/two.jpg\"/&gt;</description></item>" +
            "</channel></rss>";

        [Fact]
        public void ReadsItemsAndChannelWithAbsoluteImageUrls()
        {
            using (var server = new LoopbackHttp(p => p == "/feeds/rss.xml" ? Encoding.UTF8.GetBytes(Feed) : null))
            {
                var parser = new RSSParser.RSSParser(server.Prefix + "feeds/rss.xml");
                var items = parser.GetItemsInfo();

                Assert.Equal(2, items.Count);
                Assert.Equal("One", items[0].Title);
                Assert.Equal("http://example.invalid/one.jpg", Assert.Single(items[0].WebPath));
                // The relative img/two.jpg is resolved against the feed's folder, which gives the
                // prefix, then feeds/, then img/two.jpg.
                Assert.Equal(server.Prefix + "feeds/img/two.jpg", Assert.Single(items[1].WebPath));

                // The channel's first image wins.
                var channel = Assert.Single(parser.GetChannelsInfo().Cast<RSS.Structure.Photo>());
                Assert.Equal("Pics", channel.Title);
                // logo.png resolves the same way, to the prefix plus feeds/logo.png; the absolute
                // address of item One is kept as it is.
                Assert.Equal(server.Prefix + "feeds/logo.png", Assert.Single(channel.WebPath));
            }
        }
    }
}
