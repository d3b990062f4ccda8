/*
 * Checks DFSettingManager against a settings file in a new temp folder for each test; Dispose
 * deletes the folder. Most tests write through one manager and then build a new DFSettingManager
 * on the same file to read back, so values are checked after a reload and not from a manager's
 * memory. Open points the download path into the temp folder, so folders made for downloaded
 * channels land under it. One test uses the HKEY_LOCAL_MACHINE registry and needs the rights to
 * write there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DigitalFrame.SettingManager;
using DigitalFrame.StructureDefine;
using DigitalFrame.XMLModule;
using Microsoft.Win32;
using Xunit;

namespace Settings.Tests
{
    public class SettingManagerTests : IDisposable
    {
        /// <summary>
        /// GUID in "N" format (no dashes) gives each test instance its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
        readonly string file;
        readonly string download;

        public SettingManagerTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "setting.dat");
            // Ends with a separator because Open compares the stored value exactly, and
            // DownloadFoldersMadeAndDeleted appends "channels.xml" straight onto it.
            download = Path.Combine(dir, "download") + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            // Recursive, so download folders made by a test go as well.
            Directory.Delete(dir, true);
        }

        // A manager on the settings file whose general settings point downloads into the temp folder.
        DFSettingManager Open(out GeneralSetting gs)
        {
            DFSettingManager m = new DFSettingManager(file);
            gs = new GeneralSetting();
            m.GetGeneralSetting(ref gs);
            // Saves only when the stored path differs, so reopening a file already set up writes
            // nothing.
            if (gs.DownloadPath != download)
            {
                gs.DownloadPath = download;
                m.SetGeneralSetting(gs);
            }
            return m;
        }

        static ChannelInfo Channel(int id, string name, bool downloaded = false)
        {
            ChannelInfo c = new ChannelInfo();
            c.Id = id;
            c.Name = name;
            // Tests look channels up by CHGUID, so each name gives a predictable key such as
            // "guid-A".
            c.CHGUID = "guid-" + name;
            c.Downloaded = downloaded;
            // "1" under key "0" chooses the channel in playlist "0". NextAndPreviousChannelForPlay
            // sets it to "0" to leave a channel out.
            c.Choosed["0"] = "1";
            return c;
        }

        static List<string> Names(DFSettingManager m)
        {
            ChannelInfoCollection all = new ChannelInfoCollection();
            m.GetAllChannelInfo(ref all);
            List<string> names = new List<string>();
            // Joins Id and Name, e.g. "1A", so one comparison checks both order and numbering.
            foreach (ChannelInfo c in all) names.Add(c.Id + c.Name);
            return names;
        }

        [Fact]
        public void GeneralSettingsSavedAndReloadedUnchanged()
        {
            GeneralSetting gs;
            DFSettingManager m = Open(out gs);
            gs.DisplayChannelInfo = 1;
            gs.DisplayPhotoInfo = 2;
            gs.ImageInterval = 7;
            gs.ChannelInterval = 3;
            gs.Effect = 4;
            gs.Language = "fr-FR";
            gs.AutoRotate = "0";
            gs.SavePath = Path.Combine(dir, "save");
            gs.ZoomStatus = "1";
            gs.ShowMode = 2;
            gs.DateFormat = "2";
            gs.TimeFormat = "1";
            gs.ChannelRepeat = false;
            gs.ShowDateTime = false;
            gs.PlayerAlwaysOnTop = true;
            gs.Size = new System.Windows.Size(800, 480);
            Hashtable frame = new Hashtable();
            frame["GUID"] = "frame-guid";
            frame["Name"] = "frame one";
            frame["IP"] = "127.0.0.1";
            gs.ProvenceID = new List<Hashtable> { frame };
            m.SetGeneralSetting(gs);

            GeneralSetting back = new GeneralSetting();
            new DFSettingManager(file).GetGeneralSetting(ref back);

            Assert.Equal(1, back.DisplayChannelInfo);
            Assert.Equal(2, back.DisplayPhotoInfo);
            Assert.Equal(7, back.ImageInterval);
            Assert.Equal(3, back.ChannelInterval);
            Assert.Equal(4, back.Effect);
            Assert.Equal("fr-FR", back.Language);
            Assert.Equal("0", back.AutoRotate);
            Assert.Equal(gs.SavePath, back.SavePath);
            Assert.Equal(download, back.DownloadPath);
            Assert.Equal("1", back.ZoomStatus);
            // SmartResize and ZoomFillin are never set in this test; with ZoomStatus "1" saved,
            // the reload is expected to give true and false.
            Assert.True(back.SmartResize);
            Assert.False(back.ZoomFillin);
            Assert.Equal(2, back.ShowMode);
            Assert.Equal("2", back.DateFormat);
            Assert.Equal("1", back.TimeFormat);
            Assert.False(back.ChannelRepeat);
            Assert.False(back.ShowDateTime);
            Assert.True(back.PlayerAlwaysOnTop);
            Assert.Equal(new System.Windows.Size(800, 480), back.Size);
            Assert.Single(back.ProvenceID);
            Assert.Equal("frame-guid", back.ProvenceID[0]["GUID"]);
            Assert.Equal("frame one", back.ProvenceID[0]["Name"]);
            Assert.Equal("127.0.0.1", back.ProvenceID[0]["IP"]);
        }

        [Fact]
        public void MonacoIdIsMadeWhenTheKeyHoldsNoValue()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\My Application"))
            {
                // false makes the delete succeed even when the value is already missing.
                key.DeleteValue("MonacoID", false);
            }
            GeneralSetting gs = new GeneralSetting();
            new DFSettingManager(file).GetGeneralSetting(ref gs);

            Guid id;
            Assert.True(Guid.TryParse(gs.MonacoID, out id), gs.MonacoID);
            // The made id is also written back to the registry, so later reads get the same value.
            Assert.Equal(gs.MonacoID, Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\My Application", "MonacoID", null));
        }

        [Fact]
        public void ChannelsAddedModifiedMovedAndDeleted()
        {
            GeneralSetting gs;
            DFSettingManager m = Open(out gs);
            ChannelInfo a = Channel(1, "A");
            a.PlayStyle = PLAYSTYLE.RANDOM;
            a.AlbumMode = ALBUMMODE.MYALBUM;
            a.AlbumClass = ALBUMCLASS.HOT;
            a.Resource = PhotoResource.Flickr;
            a.Keyword = "sea";
            a.Account = "me";
            a.Password = "secret";
            a.CurrentAlbum = 2;
            a.AlbumAccount.Add("me");
            a.AlbumId.Add("album-1");
            a.AlbumPwd.Add("pw");
            a.CustomizedData["size"] = "large";
            m.SetChannelInfo(a);
            // The list overload appends after A, giving Ids 1, 2, 3 in that order.
            m.SetChannelInfo(new List<ChannelInfo> { Channel(2, "B"), Channel(3, "C") });

            m = new DFSettingManager(file);
            Assert.Equal(new[] { "1A", "2B", "3C" }, Names(m));
            ChannelInfo got = new ChannelInfo();
            // Only CHGUID is filled in the key; that is enough to find the channel.
            m.GetChannelInfo(ref got, new SimplifyChannelInfo { CHGUID = "guid-A" });
            Assert.Equal(PLAYSTYLE.RANDOM, got.PlayStyle);
            Assert.Equal(ALBUMMODE.MYALBUM, got.AlbumMode);
            Assert.Equal(ALBUMCLASS.HOT, got.AlbumClass);
            Assert.Equal(PhotoResource.Flickr, got.Resource);
            Assert.Equal("sea", got.Keyword);
            Assert.Equal("secret", got.Password);
            Assert.Equal(2, got.CurrentAlbum);
            Assert.Equal(new[] { "album-1" }, got.AlbumId);
            Assert.Equal(new[] { "pw" }, got.AlbumPwd);
            Assert.Equal("large", got.CustomizedData["size"]);
            // a new channel joins playlist "0"
            new DFSettingManager(file).GetGeneralSetting(ref gs);
            // Added channels join playlist "0" in the order they were added.
            Assert.Equal(new[] { "guid-A", "guid-B", "guid-C" }, gs.PlaylistCollection[0].Channel_Ids);

            // 005's own defaults (PLAY_BROWSE, HIERARCHY, Basic) come back as stored
            ChannelInfo b = new ChannelInfo();
            m.GetChannelInfo(ref b, new SimplifyChannelInfo { CHGUID = "guid-B" });
            Assert.Equal(PLAYSTYLE.PLAY_BROWSE, b.PlayStyle);
            Assert.Equal(ALBUMMODE.HIERARCHY, b.AlbumMode);
            Assert.Equal(ALBUMCLASS.Basic, b.AlbumClass);
            b.Description = "changed";
            b.CurrentAlbum = 3;
            m.ModifyChannelInfo(b);

            m = new DFSettingManager(file);
            m.GetChannelInfo(ref got, new SimplifyChannelInfo { CHGUID = "guid-B" });
            Assert.Equal("changed", got.Description);
            Assert.Equal(3, got.CurrentAlbum);
            // Modifying replaces B in place; the count stays 3.
            Assert.Equal(3, Names(m).Count);

            SimplifyChannelInfoCollection moves = new SimplifyChannelInfoCollection();
            // Swaps Ids 1 and 3: A goes from 1 to 3 and C from 3 to 1, so the list reads "1C",
            // "2B", "3A".
            moves.Add(new SimplifyChannelInfo { OrgId = 1, Id = 3 });
            moves.Add(new SimplifyChannelInfo { OrgId = 3, Id = 1 });
            m.MoveChannelInfo(moves);
            m = new DFSettingManager(file);
            Assert.Equal(new[] { "1C", "2B", "3A" }, Names(m));

            Open(out gs).DeleteChannelInfo(new List<SimplifyChannelInfo> { new SimplifyChannelInfo { CHGUID = "guid-B" } });
            m = new DFSettingManager(file);
            // Only the names and their order are checked after the delete, not the Ids.
            Assert.Equal(new[] { "C", "A" }, Names(m).ConvertAll(n => n.Substring(1)));
            m.GetGeneralSetting(ref gs);
            Assert.DoesNotContain("guid-B", gs.PlaylistCollection[0].Channel_Ids);
        }

        [Fact]
        public void TickingAnAlbumKeepsOneChannel()
        {
            GeneralSetting gs;
            DFSettingManager m = Open(out gs);
            m.SetChannelInfo(Channel(1, "A"));
            ChannelInfo a = new ChannelInfo();
            m.GetChannelInfo(ref a, new SimplifyChannelInfo { CHGUID = "guid-A" });

            // Toggles the album: the first call puts it in AlbumUnChecked and the second takes it
            // out, and neither adds a channel.
            m.ChangeCheckedAlbum(ref a, "album-1");

            m = new DFSettingManager(file);
            Assert.Single(Names(m));
            m.GetChannelInfo(ref a, new SimplifyChannelInfo { CHGUID = "guid-A" });
            Assert.Equal(new[] { "album-1" }, a.AlbumUnChecked);
            m.ChangeCheckedAlbum(ref a, "album-1");
            m.GetChannelInfo(ref a, new SimplifyChannelInfo { CHGUID = "guid-A" });
            Assert.Empty(a.AlbumUnChecked);
        }

        [Fact]
        public void PlaylistAddedAndDeleted()
        {
            GeneralSetting gs;
            // Playlist "0" already exists, so adding "1" makes two.
            Open(out gs).AddPlaylist(new PlaylistInfo { Id = "1", Name = "Holiday" });

            DFSettingManager m = Open(out gs);
            Assert.Equal(2, gs.PlaylistCollection.Count);
            Assert.Equal("Holiday", gs.PlaylistCollection[gs.PlaylistCollection.SearchPlaylistIndexbyID("1")].Name);

            m.DeletePlaylist(new PlaylistInfo { Id = "1" });
            Open(out gs);
            Assert.Single(gs.PlaylistCollection);
            // Deleting "1" leaves only playlist "0".
            Assert.Equal("0", gs.PlaylistCollection[0].Id);
        }

        [Fact]
        public void PlaylistKeepsAssignedChannelIdsWhenOneIsDeleted()
        {
            SettingModule.Playlist pl = new SettingModule.Playlist();
            pl.Channel_Ids = new[] { "a", "b" };
            pl.deleteChannelId("a");
            Assert.Equal(new[] { "b" }, pl.Channel_Ids);
        }

        [Fact]
        public void NextAndPreviousChannelForPlay()
        {
            GeneralSetting gs;
            DFSettingManager m = Open(out gs);
            m.SetChannelInfo(new List<ChannelInfo> { Channel(1, "A"), Channel(2, "B"), Channel(3, "C") });
            ChannelInfo unchosen = Channel(4, "D");
            unchosen.Choosed["0"] = "0";
            // D is left unchosen in playlist "0", so play moves over A, B and C only.
            m.SetChannelInfo(unchosen);

            Assert.Equal("A", m.FindChannelForPlay().Name);
            Assert.Equal("B", m.GetNextChannelForPlay().Name);
            Assert.Equal("C", m.GetNextChannelForPlay().Name);
            // Next after the last chosen channel wraps to A, and previous from A wraps to C.
            Assert.Equal("A", m.GetNextChannelForPlay().Name);
            Assert.Equal("C", m.GetPreviousChannelForPlay().Name);

            // the channel in play is kept in the settings file
            Assert.Equal("C", Open(out gs).FindChannelForPlay().Name);
        }

        [Fact]
        public void AlbumsShuffledForRandomChannel()
        {
            GeneralSetting gs;
            DFSettingManager m = Open(out gs);
            ChannelInfo ch = Channel(1, "A");
            ch.PlayStyle = PLAYSTYLE.RANDOM;
            AlbumInfoCollection albums = new AlbumInfoCollection();
            List<string> ids = new List<string>();
            // With 30 albums, a shuffle that keeps the input order has a chance of 1 in 30!, so
            // the NotEqual below is not expected to fail by chance.
            for (int i = 0; i < 30; i++)
            {
                albums.Add(new AlbumInfo { Id = "album" + i, Account = "me", Password = "" });
                ids.Add("album" + i);
            }

            m.ProcessAlbum(ref ch, ref albums);

            List<string> order = new List<string>();
            foreach (AlbumInfo ai in albums) order.Add(ai.Id);
            // The channel's AlbumId list is rewritten to follow the shuffled collection.
            Assert.Equal(order, ch.AlbumId);
            Assert.NotEqual(ids, order);
            // Sorting both lists ordinally shows the shuffle kept every id exactly once.
            order.Sort(StringComparer.Ordinal);
            ids.Sort(StringComparer.Ordinal);
            Assert.Equal(ids, order);
        }

        [Fact]
        public void DownloadFoldersMadeAndDeleted()
        {
            GeneralSetting gs;
            DFSettingManager m = Open(out gs);
            m.SetChannelInfo(new List<ChannelInfo> { Channel(1, "D", true), Channel(2, "E", true) });
            AlbumInfoCollection albums = new AlbumInfoCollection();
            albums.Add(new AlbumInfo { Id = "a1", AlbumGUID = "g1" });
            PhotoInfoCollection photos = new PhotoInfoCollection();
            photos.Add(new PhotoInfo { AlbumId = "a1" });
            // A photo with no album goes to the "DORMETRO-Untitled-Album" folder; the other goes
            // to the folder named by its album's AlbumGUID.
            photos.Add(new PhotoInfo { AlbumId = null });

            m.ProcessDownloadPhotos(Channel(1, "D", true), albums, ref photos);

            Assert.Equal(2, photos.Count);
            // Folders follow download path, then channel CHGUID, then album folder.
            Assert.True(Directory.Exists(Path.Combine(download, "guid-D", "g1")));
            Assert.True(Directory.Exists(Path.Combine(download, "guid-D", "DORMETRO-Untitled-Album")));

            // Removes D's download folder and its saved channel; E is kept.
            m.DeleteDownloadChannel(new List<SimplifyChannelInfo> { new SimplifyChannelInfo { CHGUID = "guid-D", Downloaded = true } });

            Assert.False(Directory.Exists(Path.Combine(download, "guid-D")));
            Assert.Equal(new[] { "E" }, Names(new DFSettingManager(file)).ConvertAll(n => n.Substring(1)));
            // The channel XML file is read from the download folder set by Open; only E is left in
            // it.
            DFXMLModule.Instance.ChannelFileName = download + "channels.xml";
            List<XMLChannelInfo> xml = DFXMLModule.Instance.GetChannelCollection();
            Assert.Single(xml);
            Assert.Equal("guid-E", xml[0].id);
        }
    }
}
