/*
 * Drives the plug-in that DFPluginModule loads under PicasaGuid against the photo service that
 * PicasaServiceFixture starts, which every test in the class shares. Channels are built as the
 * wizard pages build them. They are then passed to CheckValid, RetrieveAlbumList,
 * RetrievePhotoList, RetrievePhoto and ProcessPhoto, and the results are checked against the
 * folders the fixture writes. Error reports are caught on DFPluginModule.Instance's ReplyCHError
 * event.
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

namespace Picasa.Tests
{
    /// <summary>
    /// 020's PlugIn as DFPluginModule loads it from the Plugins folder, against the service stand-in.
    /// </summary>
    public class PicasaPlugInTests : IClassFixture<PicasaServiceFixture>
    {
        const string PicasaGuid = "{66BAA56A-6EB2-4895-8236-02A04691B6DA}";
        readonly PicasaServiceFixture fixture;
        readonly DFPlugin plugin;

        public PicasaPlugInTests(PicasaServiceFixture fixture)
        {
            this.fixture = fixture;
            // Each test builds a fresh DFPluginModule and takes the plug-in from its table by
            // Guid; the cast throws if that entry is not a DFPlugin.
            plugin = (DFPlugin)new DFPluginModule().GetAllPlugIn()[PicasaGuid];
        }

        // The plug-in's pages call CheckValid through a cast to its internal PlugIn.
        int CheckValid(ChannelInfo ch)
        {
            // GetMethod finds a public CheckValid on the plug-in's runtime type, and the cast
            // unboxes the int that Invoke returns.
            return (int)plugin.GetType().GetMethod("CheckValid").Invoke(plugin, new object[] { ch });
        }

        static string[] Titles(AlbumInfoCollection albums)
        {
            return albums.Cast<AlbumInfo>().Select(a => a.Title).ToArray();
        }

        static string[] Titles(PhotoInfoCollection photos)
        {
            return photos.Cast<PhotoInfo>().Select(p => p.Title).ToArray();
        }

        // As the wizard's pages build the channels (My_Login, General_AccountPage, Keyword_Input),
        // with All albums and Sequence chosen on the settings page.
        static ChannelInfo Channel(ALBUMMODE mode, string account, string password)
        {
            // Every channel plays all albums in sequence unless a test changes PlayAll or
            // PlayStyle afterwards.
            ChannelInfo ch = new ChannelInfo();
            ch.Resource = PhotoResource.Picasa;
            ch.Source = "Picasa";
            ch.AlbumMode = mode;
            ch.Account = account;
            ch.Password = password;
            ch.PlayAll = true;
            ch.PlayStyle = PLAYSTYLE.SEQUENCE;
            return ch;
        }

        static ChannelInfo KeywordChannel(string keyword)
        {
            // Keyword channels have no account or password; the SEARCH album class and the keyword
            // pick the photos.
            ChannelInfo ch = Channel(ALBUMMODE.ALBUMCLASS, null, null);
            ch.AlbumClass = ALBUMCLASS.SEARCH;
            ch.Keyword = keyword;
            return ch;
        }

        [Fact]
        public void MyAccountChannel_SignsIn_ListsPublicAndPrivateAlbumsAndPhotos_AndRetrievesPhoto()
        {
            ChannelInfo ch = Channel(ALBUMMODE.MYALBUM, "alice@gmail.com", "secret");
            Assert.Equal(33024, CheckValid(ch));

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "Family", "Holidays" }, Titles(albums));
            // The signed-in owner also sees the private album, which the fixture marks with a
            // .private file.
            Assert.Equal(new[] { false, true }, albums.Cast<AlbumInfo>().Select(a => a.IsPublic).ToArray());
            Assert.Equal(2, albums[1].PhotoCount);
            Assert.False(ch.PwdFail);

            Assert.Equal(new[] { "baby.jpg" }, Titles(plugin.RetrievePhotoList(ch, albums[0])));
            PhotoInfoCollection photos = plugin.RetrievePhotoList(ch, albums[1]);
            Assert.Equal(new[] { "beach.jpg", "sunset sea.jpg" }, Titles(photos));
            // The expected text is the last-write time the fixture sets on beach.jpg, written as
            // month/day/year with a 12-hour clock.
            Assert.Equal("6/1/2009 12:30 PM", photos[0].DateTime);
            Assert.Equal("beach.jpg", photos[0].Description);

            // The feed asks for copies at most 800 pixels wide (imgmax=800u).
            PhotoInfo photo = plugin.RetrievePhoto(ch, photos[0]);
            // The fixture writes beach.jpg at 1600x1200, and with the 800 cap the 4:3 copy comes
            // back at 800x600.
            Assert.Equal(new Size(800, 600), Images.JpegSize(photo.Bmp));
            // Turned 90 degrees, the 800x600 copy is 600x800; 240/600 = 320/800 = 0.4, so it fills
            // the 240x320 frame exactly.
            Assert.Equal(new Size(240, 320), Images.JpegSize(plugin.ProcessPhoto(ch, 90, 240, 320, photo)));
            Assert.Equal("Picasa", plugin.GetPluginName("en-US"));
        }

        [Fact]
        public void OtherUsersChannel_ListsOnlyPublicAlbums_OrOnlyTheChosenOnes_ShuffledWhenRandom()
        {
            ChannelInfo alice = Channel(ALBUMMODE.GENERALACCOUNT, "alice", null);
            Assert.Equal(33024, CheckValid(alice));
            // Without a password, only the account's public album is listed.
            Assert.Equal(new[] { "Holidays" }, Titles(plugin.RetrieveAlbumList(alice)));

            ChannelInfo bob = Channel(ALBUMMODE.GENERALACCOUNT, "bob", null);
            AlbumInfoCollection albums = plugin.RetrieveAlbumList(bob);
            Assert.Equal(new[] { "Garden", "Trips" }, Titles(albums));
            bob.PlayStyle = PLAYSTYLE.RANDOM;
            // RANDOM changes the order, so the titles are compared after an ordinal sort.
            Assert.Equal(new[] { "rose.jpg", "tulip.jpg" },
                Titles(plugin.RetrievePhotoList(bob, albums[0])).OrderBy(t => t, StringComparer.Ordinal));

            bob.PlayAll = false;
            bob.AlbumId.Add(albums[1].Id);
            // With PlayAll off, only the albums whose Ids were added to AlbumId are listed.
            Assert.Equal(new[] { "Trips" }, Titles(plugin.RetrieveAlbumList(bob)));
        }

        [Fact]
        public void KeywordChannel_ListsThePublicPhotosFoundInOneAlbum()
        {
            ChannelInfo ch = KeywordChannel("garden");
            Assert.Equal(33024, CheckValid(ch));

            AlbumInfoCollection albums = plugin.RetrieveAlbumList(ch);
            Assert.Equal(new[] { "Untitled" }, Titles(albums));
            // The keyword finds the two photos of the second user's Garden album, returned under
            // one Untitled album.
            Assert.Equal(new[] { "rose.jpg", "tulip.jpg" }, Titles(plugin.RetrievePhotoList(ch, albums[0])));

            // Keyword_Input shows "invalid keyword" for 33025.
            Assert.Equal(33025, CheckValid(KeywordChannel("zebra")));
        }

        [Fact]
        public void BadPasswordAndUnknownUser_TakeTheErrorPaths()
        {
            ArrayList reported = new ArrayList();
            // Instance's event carries reports from every plug-in, so the handler keeps only those
            // sent by this one.
            DFPluginModule.PluginReplyError handler = (pl, error) => { if (pl == plugin) reported.Add(error); };
            DFPluginModule.Instance.ReplyCHError += handler;
            try
            {
                // My_Login shows "login fail" for 33030.
                ChannelInfo badPassword = Channel(ALBUMMODE.MYALBUM, "alice@gmail.com", "wrong");
                Assert.Equal(33030, CheckValid(badPassword));
                // A stored channel whose password no longer works is marked and shows only the
                // public albums; the private one's photos cannot be read (33026).
                AlbumInfoCollection albums = plugin.RetrieveAlbumList(badPassword);
                Assert.Equal(new[] { "Holidays" }, Titles(albums));
                Assert.True(badPassword.PwdFail);
                AlbumInfo family = new AlbumInfo();
                family.Account = "alice@gmail.com";
                // The album is built by hand because a listing under the failed password leaves
                // the private album out; its Id is taken from the service's library.
                family.Id = fixture.Service.Library.FindUser("alice").Albums[0].Id;
                Assert.Empty(plugin.RetrievePhotoList(badPassword, family));

                // General_AccountPage shows "invalid account" for 33030.
                ChannelInfo unknown = Channel(ALBUMMODE.GENERALACCOUNT, "nobody", null);
                Assert.Equal(33030, CheckValid(unknown));
                Assert.Empty(plugin.RetrieveAlbumList(unknown));

                // Exactly two reports, both 33026, arrive from the calls in this block; the 33030
                // values that CheckValid returns are not among them.
                Assert.Equal(new object[] { 33026, 33026 }, reported.ToArray());
            }
            finally
            {
                // The handler is removed even when an assert fails, so it cannot catch reports
                // sent during later tests.
                DFPluginModule.Instance.ReplyCHError -= handler;
            }
        }
    }
}
