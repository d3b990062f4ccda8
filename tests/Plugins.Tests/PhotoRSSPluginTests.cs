/*
 * Checks the RSS plug-in on a feed that LoopbackHttp serves from the files dictionary. The feed's
 * four items include one with no picture, and their image sources are either relative or absolute
 * on the server. The first test lists the feed as one album, lists its photos twice, downloads
 * each one and turns one into a frame. The second test points a channel at a port where nothing is
 * served and catches the error the plug-in reports.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using Common;
using DigitalFrame.HostPluginModule;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using Xunit;

namespace Plugins.Tests
{
    public class PhotoRSSPluginTests
    {
        const string PhotoRSSGuid = "{C26045D0-4767-401a-A40A-5CB7DC414AE9}";
        // {0} is the server's address.
        const string Feed = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Test Photos</title>" +
            "<item><title>One &amp;#233;t&#233;</title><link>http://127.0.0.1/one</link>" +
            "<description>&lt;img src=\"img/1.jpg\"/&gt;first</description></item>" +
            "<item><title>No picture</title><description>text only</description></item>" +
            "<item><title>Two</title><description>&lt;img src=\"img/2.png\"/&gt;</description></item>" +
            "<item><title>Three</title><description>&lt;img src=\"{0}feeds/img/3.jpg\"/&gt;</description></item>" +
            "</channel></rss>\n";

        /// <summary>
        /// Keys are request paths as the handler receives them, each starting with a slash.
        /// </summary>
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
        {
            { "/feeds/img/1.jpg", Images.Make(300, 200, ImageFormat.Jpeg) },
            { "/feeds/img/2.png", Images.Make(50, 50, ImageFormat.Png) },
            { "/feeds/img/3.jpg", Images.Make(80, 60, ImageFormat.Jpeg) },
        };

        static ChannelInfo Channel(string url)
        {
            // As the plug-in's wizard (Window1) makes it.
            return new ChannelInfo { Name = "Test Photos", ImagePath = url, ChannelURL = url, Resource = PhotoResource.RSS,
                PlayStyle = PLAYSTYLE.SEQUENCE, AlbumMode = ALBUMMODE.ALLPHOTO, AlbumClass = ALBUMCLASS.SIMPLEPHOTOSTREAMING };
        }

        [Fact]
        public void FeedChannelListsPhotosDownloadsAndProcessesThem()
        {
            DFPlugin plugin = (DFPlugin)DFPluginModule.Instance.GetAllPlugIn()[PhotoRSSGuid];
            using (var server = new LoopbackHttp(p => files.ContainsKey(p) ? files[p] : null))
            {
                // The third image needs the server's prefix, so the feed can only be added after
                // the server exists; the handler reads this dictionary at request time.
                files["/feeds/photos.xml"] = Encoding.UTF8.GetBytes(string.Format(Feed, server.Prefix));
                ChannelInfo ch = Channel(server.Prefix + "feeds/photos.xml");

                AlbumInfo album = Assert.Single(plugin.RetrieveAlbumList(ch).Cast<AlbumInfo>());
                Assert.Equal("Untitled", album.Title);
                Assert.Equal(ch.ChannelURL, album.AlbumURL);

                // Listed twice, as the control center does on a refresh, before the downloads
                // from the same host.
                plugin.RetrievePhotoList(ch, album);
                List<PhotoInfo> photos = plugin.RetrievePhotoList(ch, album).Cast<PhotoInfo>().ToList();
                // The item without a picture is left out. The XML read turns "&amp;#233;" into
                // "&#233;", which is then decoded once more, so both escapes end up as é.
                Assert.Equal(new[] { "One été", "Two", "Three" }, photos.Select(p => p.Title));
                Assert.Equal(server.Prefix + "feeds/img/1.jpg", photos[0].WebPath);
                Assert.Equal("http://127.0.0.1/one", photos[0].PhotoURL);
                // Ids count only items that have a picture: Three is the fourth item but the third
                // photo, at index 2.
                Assert.StartsWith("0002_", photos[2].Id);

                foreach (PhotoInfo photo in photos)
                {
                    // Each photo's bytes must equal the file served at its WebPath's path.
                    Assert.Equal(files[new Uri(photo.WebPath).AbsolutePath], plugin.RetrievePhoto(ch, photo).Bmp);
                }

                byte[] frame = plugin.ProcessPhoto(ch, 270, 100, 100, photos[0]);
                // Turned 270 degrees, the 300x200 picture is 200x300; 100/300 scales it to
                // 66.7x100, and the width is expected as 66.
                Assert.Equal(new System.Drawing.Size(66, 100), Images.JpegSize(frame));
            }
        }

        [Fact]
        public void UnreachableFeedRepliesErrorToTheHost()
        {
            // A plug-in of another module (as the control center's download sets are) reports to
            // the Instance the control center listens to.
            DFPlugin plugin = (DFPlugin)new DFPluginModule().GetAllPlugIn()[PhotoRSSGuid];
            var errors = new List<KeyValuePair<DFPlugin, int>>();
            DFPluginModule.PluginReplyError handler = (pl, error) => errors.Add(new KeyValuePair<DFPlugin, int>(pl, error));
            DFPluginModule.Instance.ReplyCHError += handler;
            try
            {
                // No server is started on the port that LoopbackHttp.FreePort returns, so the feed
                // cannot be fetched.
                ChannelInfo ch = Channel("http://127.0.0.1:" + LoopbackHttp.FreePort() + "/photos.xml");

                // The failure gives an empty list rather than an exception.
                Assert.Empty(plugin.RetrievePhotoList(ch, new AlbumInfo()));

                var error = Assert.Single(errors);
                Assert.Same(plugin, error.Key);
                Assert.Equal(33025, error.Value);
            }
            finally
            {
                // The handler is removed in finally so it cannot see reports from later tests.
                DFPluginModule.Instance.ReplyCHError -= handler;
            }
        }
    }
}
