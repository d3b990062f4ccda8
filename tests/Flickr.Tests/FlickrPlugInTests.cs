/*
 * Loads the Flickr plug-in through DFPluginModule and covers each kind of channel it serves: own
 * account, another user's account, interestingness and keyword search, all against the fixture's
 * local service. Members outside the DFPlugin interface are called by reflection through Call. The
 * own-account test walks the sign-in chain in order: startAuthenticate issues a frob, fetching the
 * authorization URL grants it, and CheckValid leaves the results that getToken and getCurUserName
 * then read. The error-path test depends on order too, running the keyword checks before the token
 * checks, and it collects errors the plug-in reports through DFPluginModule.Instance.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Net;
using Common;
using DigitalFrame.HostPluginModule;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using Xunit;
using PhotoInfo = DigitalFrame.StructureDefine.PhotoInfo;

namespace Flickr.Tests
{
    /// <summary>
    /// 015's PlugIn as DFPluginModule loads it from the Plugins folder, against the service stand-in.
    /// </summary>
    public class FlickrPlugInTests : IClassFixture<FlickrServiceFixture>
    {
        const string FlickrGuid = "{3CD1F777-FA1A-431b-AF18-38C37AFB7C7D}";
        readonly FlickrServiceFixture fixture;
        readonly DFPlugin plugin;

        public FlickrPlugInTests(FlickrServiceFixture fixture)
        {
            this.fixture = fixture;
            plugin = (DFPlugin)new DFPluginModule().GetAllPlugIn()[FlickrGuid];
        }

        // The plug-in's windows reach these members through a cast to its internal PlugIn.
        object Call(string method, params object[] args)
        {
            // GetMethod here takes the name only, so it throws AmbiguousMatchException if the
            // plug-in has more than one method of that name; a missing name makes Invoke fail on
            // null.
            return plugin.GetType().GetMethod(method).Invoke(plugin, args);
        }

        static string[] Titles(AlbumInfoCollection albums)
        {
            return albums.Cast<AlbumInfo>().Select(a => a.Title).ToArray();
        }

        static string[] Titles(PhotoInfoCollection photos)
        {
            return photos.Cast<PhotoInfo>().Select(p => p.Title).ToArray();
        }

        /// <summary>
        /// CustomizedData starts empty so callers can add token, hideAllPrivate or type. Tests fill
        /// AlbumId only when they want just the chosen sets.
        /// </summary>
        static ChannelInfo Channel(ALBUMMODE mode, ALBUMCLASS albumClass, string account)
        {
            ChannelInfo ch = new ChannelInfo();
            ch.AlbumMode = mode;
            ch.AlbumClass = albumClass;
            ch.Account = account;
            ch.PlayStyle = PLAYSTYLE.SEQUENCE;
            ch.CustomizedData = new Hashtable();
            return ch;
        }

        [Fact]
        public void MyAccountChannel_TokenFromFrob_ListsAlbumsAndPhotos_AndRetrievesPhoto()
        {
            // The snapshot lets Except find only the frob that startAuthenticate asked for,
            // ignoring frobs that earlier tests on the shared fixture issued.
            string[] before = fixture.Service.IssuedFrobs;
            Call("startAuthenticate");
            string frob = fixture.Service.IssuedFrobs.Except(before).Single();
            // The user grants it on the sign-in page that startAuthenticate opens in the browser.
            using (WebClient browser = new WebClient())
                browser.DownloadString(new FlickrNet.Flickr(FlickrServiceFixture.ApiKey, FlickrServiceFixture.Secret).AuthCalcUrl(frob, FlickrNet.AuthLevel.Write));

            // As my_login builds the channel and stores what CheckValid got.
            ChannelInfo ch = Channel(ALBUMMODE.MYALBUM, ALBUMCLASS.Basic, null);
            // getToken and getCurUserName read what this call left on the plug-in, so they must
            // come after it.
            Assert.Equal(ERRORCODE.SUCCESS, (int)Call("CheckValid", ch));
            ch.CustomizedData.Add("token", (string)Call("getToken"));
            ch.CustomizedData.Add("hideAllPrivate", "no");
            ch.Account = (string)Call("getCurUserName");
            Assert.Equal("alice", ch.Account);

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            // All Photos leads the list and counts all four of alice's photos, including loose,
            // which is in no set.
            Assert.Equal(new[] { "All Photos", "City", "Holidays" }, Titles(albums));
            Assert.Equal(4, albums[0].PhotoCount);

            // albums[2] is Holidays, after All Photos and City.
            PhotoInfoCollection photos = plugin.RetrievePhotoList(ch, albums[2]);
            Assert.Equal(new[] { "beach", "sunset sea" }, Titles(photos));

            PhotoInfo photo = plugin.RetrievePhoto(ch, photos[0]);
            // The fixture writes 640x480 files, so the retrieved bitmap keeps that size.
            Assert.Equal(new Size(640, 480), Images.JpegSize(photo.Bmp));
            // The service has no description for it, so the title stands in.
            Assert.Equal("beach", photo.Description);
            Assert.Equal(new Size(240, 320), Images.JpegSize(plugin.ProcessPhoto(ch, 90, 240, 320, photo)));
            Assert.Equal("Flickr", plugin.GetPluginName("en-US"));
        }

        [Fact]
        public void OtherUsersChannel_ListsAllPhotosAndSets_OrOnlyTheChosenSets()
        {
            // Another user's channel carries no token, and the check passes on the account name
            // alone.
            ChannelInfo ch = Channel(ALBUMMODE.GENERALACCOUNT, ALBUMCLASS.Basic, "bob");
            Assert.Equal(ERRORCODE.SUCCESS, (int)Call("CheckValid", ch));

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "All Photos", "Garden" }, Titles(albums));
            Assert.Equal(new[] { "rose", "tulip" }, Titles(plugin.RetrievePhotoList(ch, albums[0])));

            // Once AlbumId names a set, listing returns only the chosen sets and All Photos drops
            // out.
            ch.AlbumId.Add(albums[1].Id);
            Assert.Equal(new[] { "Garden" }, Titles(plugin.RetrieveAlbumList(ch)));
        }

        [Fact]
        public void InterestingnessChannel_ListsEveryPhotoInOneAlbum()
        {
            // Interestingness takes no account, so photos of both users arrive in one album titled
            // Untitled.
            ChannelInfo ch = Channel(ALBUMMODE.ALBUMCLASS, ALBUMCLASS.HOT, null);

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "Untitled" }, Titles(albums));
            // The test does not fix the service's order, so titles are sorted ordinally; loose
            // appears although it belongs to no set.
            Assert.Equal(new[] { "beach", "bridge", "loose", "rose", "sunset sea", "tulip" },
                Titles(plugin.RetrievePhotoList(ch, albums[0])).OrderBy(t => t, StringComparer.Ordinal));
        }

        [Fact]
        public void KeywordChannel_ListsTheMatchingPhotos_LatestFirst()
        {
            ChannelInfo ch = Channel(ALBUMMODE.ALBUMCLASS, ALBUMCLASS.SEARCH, null);
            // The search reads the keyword, a cap of 10 photos, and the ordering given under type
            // in CustomizedData.
            ch.Keyword = "holidays";
            ch.DownloadLimit = 10;
            ch.CustomizedData["type"] = "latest";
            Assert.Equal(ERRORCODE.SUCCESS, (int)Call("CheckValid", ch));

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "Untitled" }, Titles(albums));
            // Latest first: sunset sea was written two days back and beach three days back, going
            // by the fixture's last-write times.
            Assert.Equal(new[] { "sunset sea", "beach" }, Titles(plugin.RetrievePhotoList(ch, albums[0])));

            ch.Keyword = "zebra";
            // The keyword is read at photo listing, so changing it on the same channel gives an
            // empty list without a new album list.
            Assert.Empty(plugin.RetrievePhotoList(ch, albums[0]));
        }

        [Fact]
        public void CheckValid_UnknownUserBadTokenUnknownKeywordAndNoService_TakeTheErrorPaths()
        {
            // Unknown keyword and no service first: a failed token check leaves the plug-in signing
            // its calls with that token.
            ChannelInfo keyword = Channel(ALBUMMODE.ALBUMCLASS, ALBUMCLASS.SEARCH, null);
            keyword.Keyword = "zebra";
            Assert.Equal(ERRORCODE.NOTFOUND_ERROR, (int)Call("CheckValid", keyword));

            string closed = "http://127.0.0.1:" + LoopbackHttp.FreePort() + "/";
            // A port with no listener; finally restores the fixture's address for the checks and
            // tests that follow.
            Environment.SetEnvironmentVariable("FLICKR_SERVICE_URL", closed);
            try
            {
                // With the service unreachable, the same keyword gives the general error instead
                // of NOTFOUND.
                Assert.Equal(ERRORCODE.ERROR_GENERAL, (int)Call("CheckValid", keyword));
            }
            finally
            {
                Environment.SetEnvironmentVariable("FLICKR_SERVICE_URL", fixture.Service.BaseUrl);
            }

            ArrayList reported = new ArrayList();
            // The event on DFPluginModule.Instance serves the whole process, so only reports from
            // this plug-in are kept.
            DFPluginModule.PluginReplyError handler = (pl, error) => { if (pl == plugin) reported.Add(error); };
            DFPluginModule.Instance.ReplyCHError += handler;
            try
            {
                ChannelInfo unknown = Channel(ALBUMMODE.GENERALACCOUNT, ALBUMCLASS.Basic, "nobody");
                // An unknown account fails with 33030, and the listing after it gives no albums.
                Assert.Equal(33030, (int)Call("CheckValid", unknown));
                Assert.Empty(plugin.RetrieveAlbumList(unknown));

                ChannelInfo badToken = Channel(ALBUMMODE.MYALBUM, ALBUMCLASS.Basic, "alice");
                badToken.CustomizedData.Add("token", "revoked");
                badToken.CustomizedData.Add("hideAllPrivate", "no");
                Assert.Equal(33030, (int)Call("CheckValid", badToken));
                Assert.Empty(plugin.RetrieveAlbumList(badToken));

                // The four calls together yield exactly two reports, both 33030; one more report
                // or one fewer breaks the match.
                Assert.Equal(new object[] { 33030, 33030 }, reported.ToArray());
            }
            finally
            {
                // Unsubscribing in finally stops the handler from collecting reports during later
                // tests.
                DFPluginModule.Instance.ReplyCHError -= handler;
            }
        }
    }
}
