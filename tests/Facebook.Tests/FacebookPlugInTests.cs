/*
 * Loads the Facebook plug-in through DFPluginModule and drives it against the local service the
 * fixture runs, the way the plug-in's own pages would. Members that the DFPlugin interface does
 * not expose are reached by reflection through Call and Sessionkey. Album, photo and processing
 * calls go through the interface itself. Each test signs in first with SignIn, and that must come
 * before Channel, because Channel copies the session key as it stands at that moment. The fixture
 * and its service are shared by the class, so tokens from earlier tests remain on the service, and
 * SignIn picks out only the token its own call issued.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using Common;
using DigitalFrame.HostPluginModule;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using Xunit;
using PhotoInfo = DigitalFrame.StructureDefine.PhotoInfo;

namespace Facebook.Tests
{
    /// <summary>
    /// 012's PlugIn as DFPluginModule loads it from the Plugins folder, against the service stand-in.
    /// </summary>
    public class FacebookPlugInTests : IClassFixture<FacebookServiceFixture>
    {
        /// <summary>
        /// The key under which GetAllPlugIn returns this plug-in.
        /// </summary>
        const string FacebookGuid = "{834A4451-60AD-4955-A8D7-0DD80AFBBA0E}";
        readonly FacebookServiceFixture fixture;
        readonly DFPlugin plugin;

        public FacebookPlugInTests(FacebookServiceFixture fixture)
        {
            this.fixture = fixture;
            // xUnit makes a new class instance for each test, so this lookup runs once per test
            // while the service state stays shared through the fixture.
            plugin = (DFPlugin)new DFPluginModule().GetAllPlugIn()[FacebookGuid];
        }

        // The plug-in's pages reach these members through a cast to its internal PlugIn.
        object Call(string method, params object[] args)
        {
            // The overload is chosen by the runtime types of the arguments, so GetUsersInfo with a
            // string uid and GetUsersInfo with an ArrayList of friends reach different overloads.
            // A null argument throws in GetType. A name with no matching overload makes GetMethod
            // return null, and Invoke on that throws NullReferenceException.
            return plugin.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(plugin, args);
        }

        string Sessionkey
        {
            // This is read by reflection on every access, so it shows the session left by the most
            // recent GetSession; after the unapproved sign-in it is an empty string.
            get { return (string)plugin.GetType().GetProperty("Sessionkey").GetValue(plugin, null); }
        }

        // UserList.users[i].name
        static string[] Names(object userList)
        {
            // users is read as an array whose items each carry a name property; the names keep the
            // array's order.
            return ((Array)userList.GetType().GetField("users").GetValue(userList)).Cast<object>()
                .Select(u => (string)u.GetType().GetProperty("name").GetValue(u, null)).ToArray();
        }

        static string[] Titles(AlbumInfoCollection albums)
        {
            return albums.Cast<AlbumInfo>().Select(a => a.Title).ToArray();
        }

        static string[] Captions(PhotoInfoCollection photos)
        {
            return photos.Cast<PhotoInfo>().Select(p => p.Description).ToArray();
        }

        /// <summary>
        /// As My_Login_3: authorize in the browser (the user approves, or not), then read the session.
        /// </summary>
        void SignIn(string user, bool offlineAccess)
        {
            // Taking a snapshot first lets Except isolate the one token that startAuthenticate
            // caused, whatever earlier tests left behind. Single throws if the call issued none or
            // more than one.
            string[] before = fixture.Service.IssuedTokens;
            Call("startAuthenticate");
            string token = fixture.Service.IssuedTokens.Except(before).Single();
            // Skipping approval leaves the token unapproved. offlineAccess decides what
            // UsrEnablePermission reports later: "1" after Alice's sign-in and "0" after Carol's.
            if (user != null) fixture.Service.Approve(token, user, offlineAccess);
            Call("GetSession");
        }

        /// <summary>
        /// The channel My_Login_3 starts and My_Friends_List completes with the chosen account.
        /// </summary>
        ChannelInfo Channel(string account)
        {
            ChannelInfo ch = new ChannelInfo();
            ch.Resource = PhotoResource.FACEBOOK;
            ch.AlbumMode = ALBUMMODE.MYALBUM;
            ch.PlayAll = true;
            ch.PlayStyle = PLAYSTYLE.SEQUENCE;
            ch.CustomizedData = new Hashtable();
            // The key is captured now, so later sign-ins do not change a channel already built;
            // the stale-session test relies on this when it overwrites the key by hand.
            ch.CustomizedData.Add("session_key", Sessionkey);
            ch.Account = account;
            // Both Account and ChannelURL carry the uid or friend id whose albums the channel
            // plays.
            ch.ChannelURL = account;
            return ch;
        }

        [Fact]
        public void MyAlbums_AfterSignIn_ListAlbumsAndPhotos_AndRetrievePhoto()
        {
            SignIn("Alice", true);
            // 33024 is the value expected once an approved session exists, against 33030 when
            // there is none.
            Assert.Equal(33024, (int)Call("UserLoginValidate"));
            Assert.Equal("1", (string)Call("UsrEnablePermission"));
            string uid = (string)Call("GetLoggedUid");
            Assert.Equal(new[] { "Alice" }, Names(Call("GetUsersInfo", uid)));
            ArrayList friends = (ArrayList)Call("GetFriendList");
            // Only Alice's folder has a friends.txt, which names Bob, so the friend list resolves
            // through the ArrayList overload to his single name.
            Assert.Equal(new[] { "Bob" }, Names(Call("GetUsersInfo", friends)));

            ChannelInfo ch = Channel(uid);
            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            // In the asserted order albums[1] is Holidays, which the photo listing below relies
            // on.
            Assert.Equal(new[] { "City", "Holidays" }, Titles(albums));

            PhotoInfoCollection photos = plugin.RetrievePhotoList(ch, albums[1]);
            Assert.Equal(new[] { "beach", "sunset" }, Captions(photos));
            // The save path is a fixed folder joined with the photo id.
            Assert.Equal(@"C:\DORMETRO_DigitalFrame\" + photos[0].Id, photos[0].SavePath);

            PhotoInfo photo = plugin.RetrievePhoto(ch, photos[0]);
            // The fixture writes 1600x1200 files, so the bitmap that comes back is not the stored
            // file's own size.
            Assert.Equal(new Size(640, 480), Images.JpegSize(photo.Bmp));
            Assert.Equal(new Size(240, 320), Images.JpegSize(plugin.ProcessPhoto(ch, 90, 240, 320, photo)));
            Assert.Equal("Facebook", plugin.GetPluginName("en-US"));
        }

        [Fact]
        public void FriendsAlbums_SelectedOnly_AndRandomPlayKeepsEveryPhoto()
        {
            SignIn("Alice", true);
            ArrayList friends = (ArrayList)Call("GetFriendList");
            ChannelInfo ch = Channel((string)friends[0]);
            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "Garden" }, Titles(albums));

            // As My_Setting stores a selection; an album the service no longer has drops out.
            ch.PlayAll = false;
            // The missing id comes first to show that it is skipped rather than ending the list.
            // AlbumAccount runs parallel to AlbumId and supplies the titles, which is why the
            // result reads My garden and not Garden.
            ch.AlbumId.AddRange(new[] { "gone", albums[0].Id });
            ch.AlbumAccount.AddRange(new[] { "Old album", "My garden" });
            ch.PlayStyle = PLAYSTYLE.RANDOM;
            AlbumInfoCollection selected = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "My garden" }, Titles(selected));
            // Random play leaves the order open, so the captions are sorted ordinally before
            // comparing; this still catches a lost or repeated photo.
            Assert.Equal(new[] { "daisy", "rose", "tulip" },
                Captions(plugin.RetrievePhotoList(ch, selected[0])).OrderBy(c => c, StringComparer.Ordinal));
        }

        [Fact]
        public void FailedSessions_AndNoService_TakeTheErrorPaths()
        {
            // Not approved: no session, so the login page reports the invalid session.
            SignIn(null, false);
            Assert.Equal("", Sessionkey);
            Assert.Equal(33030, (int)Call("UserLoginValidate"));

            // Approved without offline access: My_Login_3 goes on to My_Login_2.
            SignIn("Carol", false);
            Assert.Equal(33024, (int)Call("UserLoginValidate"));
            Assert.Equal("0", (string)Call("UsrEnablePermission"));
            Assert.Null(Call("GetFriendList"));

            // A channel whose stored session the service no longer knows gives no albums or photos.
            ChannelInfo stale = Channel((string)Call("GetLoggedUid"));
            // This changes only the channel's copy of the key, while the plug-in's own session
            // from Carol's sign-in stays valid.
            stale.CustomizedData["session_key"] = "revoked";
            Assert.Empty(plugin.RetrieveAlbumList(stale));
            AlbumInfo party = new AlbumInfo();
            // The id belongs to an album the service knows, so the empty result comes from the
            // revoked key alone.
            party.Id = fixture.Service.Library.FindAccount("Carol").Albums[0].Aid;
            Assert.Empty(plugin.RetrievePhotoList(stale, party));

            // A free port with nothing listening, so calls fail to connect instead of reaching the
            // fixture.
            string closed = "http://127.0.0.1:" + LoopbackHttp.FreePort() + "/";
            // The calls below fail only if the plug-in reads this variable when they run. The
            // finally block puts the fixture's address back so that later tests in the class reach
            // it again.
            Environment.SetEnvironmentVariable("FACEBOOK_SERVICE_URL", closed);
            try
            {
                Assert.Equal(33030, (int)Call("UserLoginValidate"));
                PhotoInfo photo = new PhotoInfo();
                photo.WebPath = closed + "photos/1.jpg";
                // A failed download yields null rather than an exception.
                Assert.Null(plugin.RetrievePhoto(stale, photo));
            }
            finally
            {
                Environment.SetEnvironmentVariable("FACEBOOK_SERVICE_URL", fixture.Service.BaseUrl);
            }
        }
    }
}
