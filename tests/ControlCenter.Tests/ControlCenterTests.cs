using System;
using System.Collections;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;
using DigitalFrame.HostPluginModule;
using DigitalFrame.MessageDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.SettingManager;
using DigitalFrame.StructureDefine;
using DigitalFrame.XMLModule;
using StandIn.User32;
using Xunit;

// The plug-in callbacks go through DFPluginModule.Instance, shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ControlCenter.Tests
{
    public class ControlCenterTests : IDisposable
    {
        /// <summary>
        /// The key the HD property looks up in the form's Plugins table, and the plug-in GUID that
        /// FolderChannel gives its channels.
        /// </summary>
        const string HDGuid = "{9059739F-3004-4262-9BD0-33BC4B10D1B5}";
        readonly Hub hub = new Hub();
        readonly string photos;

        /// <summary>
        /// The layout gives two albums, the photos folder itself and Trip, with three photos in
        /// all, which the album and photo-list tests count on.
        /// </summary>
        public ControlCenterTests()
        {
            photos = Path.Combine(hub.Dir, "photos");
            Directory.CreateDirectory(Path.Combine(photos, "Trip"));
            File.WriteAllBytes(Path.Combine(photos, "a.jpg"), Images.Make(400, 300, ImageFormat.Jpeg));
            // 2000 x 1000 is wider than the plug-in fetch leaves a picture;
            // PicturesOfTheListAreFetchedThroughThePluginAsJpegs expects it back at 1600 x 800.
            File.WriteAllBytes(Path.Combine(photos, "Trip", "b.jpg"), Images.Make(2000, 1000, ImageFormat.Jpeg));
            File.WriteAllBytes(Path.Combine(photos, "Trip", "c.jpg"), Images.Make(60, 40, ImageFormat.Jpeg));
        }

        /// <summary>
        /// Unhooks the form from the shared DFPluginModule.Instance and deletes the temp folder, so
        /// the next test starts with neither.
        /// </summary>
        public void Dispose()
        {
            hub.Dispose();
        }

        /// <summary>
        /// The HD plug-in object as loaded into the form's Plugins table; the plug-in callbacks
        /// take it as their sender.
        /// </summary>
        DFPlugin HD
        {
            get { return (DFPlugin)hub.Get<Hashtable>("Plugins")[HDGuid]; }
        }

        /// <summary>
        /// A channel served by the HD plug-in, with the photos folder as both image path and URL;
        /// the guid argument tells each test's replies apart.
        /// </summary>
        ChannelInfo FolderChannel(string guid)
        {
            return new ChannelInfo { Name = "Folder", CHGUID = guid, PluginGUID = HDGuid, ImagePath = photos, ChannelURL = photos,
                Resource = PhotoResource.HD, PlayStyle = PLAYSTYLE.SEQUENCE };
        }

        [Fact]
        public void WizardChannelIsSavedWithTheNextIdAndAnEditedOneOnlyAnnounced()
        {
            // SetChannelData raises SetChannelInfo, which the Hub hooked to the form's
            // PluginSetData; these channels have no CHGUID, so they are new and get saved.
            DFPluginModule.Instance.SetChannelData(HD, new ChannelInfo { Name = "First", ImagePath = photos, Resource = PhotoResource.HD });
            DFPluginModule.Instance.SetChannelData(HD, new ChannelInfo { Name = "Second", ImagePath = photos, Resource = PhotoResource.HD });

            ChannelInfoCollection saved = new ChannelInfoCollection();
            // Reads the channels back from the data folder the Hub's setting manager writes to, so
            // this checks what reached the disk.
            new DFSettingManager(Path.Combine(hub.Dir, "data")).GetAllChannelInfo(ref saved);
            ChannelInfo second = saved.Cast<ChannelInfo>().Single(c => c.Name == "Second");
            Assert.Equal(2, saved.Count);
            // Ids count up over the saved channels: the second new channel gets 2.
            Assert.Equal(2, second.Id);
            Assert.Equal(HDGuid, second.PluginGUID);
            // The assigned CHGUID is a GUID in the default lowercase hyphenated form, since
            // parsing and printing it again gives the same string.
            Assert.Equal(second.CHGUID, Guid.Parse(second.CHGUID).ToString());
            // A channel with no album gets one made of itself.
            Assert.Equal(second.CHGUID, Assert.Single(second.AlbumId));
            // Each of the two new channels was announced once through SendMsgExToDFTM.
            Assert.Equal(2, hub.SentWith(_ControlCenterMessage.ReferenceChannelInfoDispacher).Count);

            // A wizard that edits a channel (it has a GUID) announces it under the first playlist, unsaved.
            ChannelInfo edited = new ChannelInfo { Name = "Edited", CHGUID = "edited", Resource = PhotoResource.HD };
            DFPluginModule.Instance.SetChannelData(HD, edited);
            // Told was still empty after the two new channels. The edit adds exactly one
            // SendMsgToDFTM call.
            object[] told = Assert.Single(hub.Told);
            Assert.Equal(_ControlCenterMessage.ChangePlaylist, told[0]);
            // Its target is a Hashtable of one entry, from playlist to channel.
            DictionaryEntry entry = ((Hashtable)told[1]).Cast<DictionaryEntry>().Single();
            Assert.Equal(hub.Get<GeneralSetting>("general").PlaylistCollection[0].Id, ((PlaylistInfo)entry.Key).Id);
            // Assert.Same: the announced channel is the very object the plug-in passed.
            Assert.Same(edited, entry.Value);
            Assert.Equal("edited", Assert.Single(edited.AlbumId));
            // The edit also goes through ReferenceChannelInfoDispacher, making three such
            // messages.
            Assert.Equal(3, hub.SentWith(_ControlCenterMessage.ReferenceChannelInfoDispacher).Count);
            new DFSettingManager(Path.Combine(hub.Dir, "data")).GetAllChannelInfo(ref saved);
            Assert.Equal(2, saved.Count);
        }

        [Fact]
        public void PluginErrorIsPostedToTheFormWithItsCode()
        {
            // ReplyChannelError raises ReplyCHError, which the Hub hooked to the form's
            // PluginReplyError; the form posts to ParentHandle, set to Hub.Window.
            DFPluginModule.Instance.ReplyChannelError(HD, ERRORCODE.ERROR_GENERAL);

            WindowMessage m = User32Log.WaitFor(hub.Window, PluginMessage.DownLoadException, 5000);
            Assert.NotNull(m);
            // The error code travels in WParam.
            Assert.Equal(ERRORCODE.ERROR_GENERAL, m.WParam.ToInt32());
        }

        [Fact]
        public void AlbumListRefreshRepliesWithThePluginsAlbums()
        {
            ChannelInfo ch = FolderChannel("album-list");
            // SyncGetChannelAlbumList takes a Hashtable of channels and answers through
            // SendMsgExToDFTM, which the Hub records in Sent.
            hub.CC.SyncGetChannelAlbumList(new Hashtable { { "1", ch } });

            // A Sent entry is cmd, target, from, to, p1, p2: index 1, the target, maps the channel
            // to its albums, and index 2, the from slot, carries the tag.
            object[] reply = Assert.Single(hub.SentWith(InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX));
            Assert.Equal(InternalMessage.TAG_NO_ERROR, reply[2]);
            DictionaryEntry entry = ((Hashtable)reply[1]).Cast<DictionaryEntry>().Single();
            Assert.Equal("album-list", ((ChannelInfo)entry.Key).CHGUID);
            AlbumInfoCollection albums = (AlbumInfoCollection)entry.Value;
            // Titles are sorted descending by the default string comparer, so the check does not
            // depend on the order the plug-in lists albums in.
            Assert.Equal(new[] { "Trip", "photos" }, albums.Cast<AlbumInfo>().Select(a => a.Title).OrderByDescending(t => t));
        }

        [Fact]
        public void AlbumListForAServerRequestGoesBackTaggedWithBlankGuids()
        {
            ChannelInfo ch = FolderChannel("gms");
            ch.CustomizedData["IPEVOSERVER-gms"] = "server-7";
            ch.CustomizedData["IPEVOMSGID-gms"] = "msg-3";
            hub.CC.SyncGetChannelAlbumList(new Hashtable { { "1", ch } });

            object[] reply = Assert.Single(hub.SentWith(InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX));
            // For a server request the from, to and p1 slots carry the request tag and the server
            // and message ids from CustomizedData, whose keys end in the channel's GUID.
            Assert.Equal(new object[] { InternalMessage.TAG_DORMETRO_GMS_GET_ALBUMLIST, "server-7", "msg-3" }, new[] { reply[2], reply[3], reply[4] });
            AlbumInfoCollection albums = (AlbumInfoCollection)((Hashtable)reply[1]).Values.Cast<object>().Single();
            Assert.Equal(2, albums.Count);
            Assert.All(albums.Cast<AlbumInfo>(), a => Assert.Equal("", a.AlbumGUID));
        }

        [Fact]
        public void AlbumListWithoutThePluginRepliesEmptyOrNoPlugin()
        {
            ChannelInfo unknown = FolderChannel("unknown");
            unknown.PluginGUID = "{00000000-0000-0000-0000-000000000000}";
            // The channel names a plug-in GUID that none of the form's plug-in tables holds, and
            // it is still answered with an album list, an empty one.
            hub.CC.SyncGetChannelAlbumList(new Hashtable { { "1", unknown } });
            AlbumInfoCollection albums = (AlbumInfoCollection)((Hashtable)Assert.Single(hub.SentWith(InternalMessage.REQUEST_REFRESH_CHANNEL_LIST_EX))[1]).Values.Cast<object>().Single();
            Assert.Empty(albums);

            // Loaded, but not in the album-list set.
            hub.Get<Hashtable>("GetAlbumListPlugin").Remove(HDGuid);
            // A plug-in missing from GetAlbumListPlugin gets a different command, with the channel
            // itself as target.
            hub.CC.SyncGetChannelAlbumList(new Hashtable { { "1", FolderChannel("no-plugin") } });
            Assert.Equal("no-plugin", ((ChannelInfo)Assert.Single(hub.SentWith(InternalMessage.REQUEST_GET_ALBUMLIST_NO_PLUGIN))[1]).CHGUID);
        }

        [Fact]
        public void PhotoListOfAPluginChannelFillsTheListsAndAsksForPictures()
        {
            ChannelInfo ch = FolderChannel("playing");
            hub.Set("channel", ch);
            // RunThread waits for the worker to finish, so the form's fields can be read right
            // after.
            hub.RunThread("GetPhotoListThread", ch);

            // Two albums (the folder and Trip) and three photos, as the constructor laid them out.
            Assert.Equal(2, hub.Get<AlbumInfoCollection>("albuminfocollection").Count);
            PhotoInfoCollection list = hub.Get<PhotoInfoCollection>("photoinfocollection");
            Assert.Equal(3, list.Count);
            Assert.All(list.Cast<PhotoInfo>(), p => Assert.False(string.IsNullOrEmpty(p.PhotoURL)));
            WindowMessage m = User32Log.WaitFor(hub.Window, _ControlCenterMessage.AddDownloadCount, 5000);
            // AddDownloadCount carries the channel GUID as a native string pointed to by WParam.
            Assert.Equal("playing", Marshal.PtrToStringAuto(m.WParam));
        }

        [Fact]
        public void PhotoListAskedForAnAlbumTheChannelNoLongerHasLoadsEveryAlbum()
        {
            ChannelInfo ch = FolderChannel("asked");
            hub.Set("channel", ch);
            // "gone" matches none of this channel's albums, so all three photos still load.
            hub.Set("_SpecifyAlbumId", "gone");
            hub.RunThread("GetPhotoListThread", ch);

            PhotoInfoCollection list = hub.Get<PhotoInfoCollection>("photoinfocollection");
            Assert.Equal(3, list.Count);
            Assert.All(list.Cast<PhotoInfo>(), p => Assert.False(string.IsNullOrEmpty(p.PhotoURL)));
        }

        [Fact]
        public void DownloadedChannelPlaysFromItsFolder()
        {
            // What a download leaves: DownloadPath + CHGUID holds albums.xml and a folder per album GUID.
            // (No photos.xml: SortByPhotosXML matches "\\"-joined paths, which only Windows lists.)
            string folder = Path.Combine(hub.Dir, "download", "dl");
            // The album folder is named by its GUID, g1, which albums.xml maps to id a1.
            Directory.CreateDirectory(Path.Combine(folder, "g1"));
            File.WriteAllBytes(Path.Combine(folder, "g1", "p1.jpg"), Images.Make(80, 60, ImageFormat.Jpeg));
            File.WriteAllBytes(Path.Combine(folder, "g1", "p2.jpg"), Images.Make(2400, 1200, ImageFormat.Jpeg));
            DFXMLModule xml = new DFXMLModule { AlbumFileName = Path.Combine(folder, "albums.xml") };
            xml.AlbumInfoList.Add(new XMLAlbumInfo { id = "a1", guid = "g1", name = "Trip" });
            // The second album's GUID has no folder: it is still listed but gives no photos.
            xml.AlbumInfoList.Add(new XMLAlbumInfo { id = "a2", guid = "gone", name = "Gone" });
            xml.SetAlbumCollection();

            ChannelInfo ch = new ChannelInfo { Name = "Downloaded", CHGUID = "dl", PluginGUID = HDGuid, Downloaded = true };
            hub.Set("channel", ch);
            hub.RunThread("GetPhotoListThread", ch);

            Assert.Equal(new[] { "Trip", "Gone" }, hub.Get<AlbumInfoCollection>("albuminfocollection").Cast<AlbumInfo>().Select(a => a.Title));
            PhotoInfo[] list = hub.Get<PhotoInfoCollection>("photoinfocollection").Cast<PhotoInfo>().ToArray();
            Assert.Equal(new[] { "p1", "p2" }, list.Select(p => p.Id).OrderBy(id => id));
            // PhotoIndicator is position/count over the list: 1/2 and 2/2.
            Assert.Equal(new[] { "1/2", "2/2" }, list.Select(p => p.PhotoIndicator));
            Assert.All(list, p => Assert.Equal("a1", p.AlbumId));
            // The channel's current album ends as a1, the album the photos came from.
            Assert.Equal("a1", ch.CurrentAlbumId);
            Assert.Equal("dl", Marshal.PtrToStringAuto(User32Log.WaitFor(hub.Window, _ControlCenterMessage.AddDownloadCount, 5000).WParam));

            // The pictures are read from the files, within 1200 x 1200, captioned with their file name.
            hub.RunThread("GetWebImageThread", ch.CHGUID);
            PhotoInfo p2 = list.Single(p => p.Id == "p2");
            // 2400 x 1200 brought within 1200 x 1200 with the 2:1 ratio kept is 1200 x 600.
            Assert.Equal(new System.Drawing.Size(1200, 600), Images.JpegSize(p2.Bmp));
            // The caption starts with the file name, then a camera line, each ending in a newline.
            Assert.StartsWith("p2.jpg\nCamera: N/A\n", p2.ExifData);
            Assert.All(list, p => Assert.NotEmpty(p.Bmp));
        }

        [Fact]
        public void PicturesOfTheListAreFetchedThroughThePluginAsJpegs()
        {
            ChannelInfo ch = FolderChannel("fetch");
            hub.Set("channel", ch);
            hub.RunThread("GetPhotoListThread", ch);
            // FindPluginInuse, a private method with no arguments, runs between listing and
            // fetching; GetWebImageThread then gets only the channel GUID.
            hub.Call("FindPluginInuse");
            hub.RunThread("GetWebImageThread", ch.CHGUID);

            // end_index reaches 3, the number of photos listed.
            Assert.Equal(3, hub.Get<int>("end_index"));
            PhotoInfo[] list = hub.Get<PhotoInfoCollection>("photoinfocollection").Cast<PhotoInfo>().ToArray();
            // b.jpg, 2000 x 1000, comes back 1600 x 800: both sides times 0.8, ratio kept.
            Assert.Equal(new System.Drawing.Size(1600, 800), Images.JpegSize(list.Single(p => p.Title == "b.jpg").Bmp));
            Assert.All(list, p => Assert.NotEmpty(p.Bmp));
        }

        [Fact]
        public void TurningAPictureRewritesItOnlyForADownloadedChannel()
        {
            string path = Path.Combine(hub.Dir, "turn.jpg");
            File.WriteAllBytes(path, Images.Make(80, 60, ImageFormat.Jpeg));
            // Each call builds a new PhotoInfo from the file's current bytes, turned 90 and saved
            // back to the same path.
            Func<PhotoInfo> photo = () => new PhotoInfo { Bmp = File.ReadAllBytes(path), Orientation = "90", SavePath = path };

            hub.Set("channel", FolderChannel("online"));
            // For a channel that was not downloaded, the worker leaves the file at 80 x 60.
            hub.RunThread("RoateImageThread", photo());
            using (var img = System.Drawing.Image.FromFile(path))
                Assert.Equal(new System.Drawing.Size(80, 60), img.Size);

            ChannelInfo ch = FolderChannel("downloaded");
            ch.Downloaded = true;
            hub.Set("channel", ch);
            // For a downloaded channel the file is rewritten turned by 90, so width and height
            // swap to 60 x 80.
            hub.RunThread("RoateImageThread", photo());
            Assert.Equal(new System.Drawing.Size(60, 80), Images.JpegSize(File.ReadAllBytes(path)));
        }

        [Fact]
        public void ExportedChannelEnumsReadBackOnImport()
        {
            ChannelInfo ch = FolderChannel("export");
            ch.AlbumMode = ALBUMMODE.ALLPHOTO;
            ch.AlbumClass = ALBUMCLASS.SIMPLEPHOTOSTREAMING;
            ch.PlayStyle = PLAYSTYLE.FIXED;
            // ToExportXMLChannelInfo is private, so it is found by reflection and invoked with the
            // channel, an empty string and false.
            XMLChannelInfo xml = (XMLChannelInfo)typeof(DigitalFrame.DFControlCenter).GetMethod("ToExportXMLChannelInfo", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(hub.CC, new object[] { ch, "", false });

            // ConvertType maps each exported string back to its enum; HD is the resource
            // FolderChannel sets.
            Assert.Equal(PhotoResource.HD, hub.CC.ConvertType(ENUM.PhotoResource, xml.resource));
            Assert.Equal(ALBUMMODE.ALLPHOTO, hub.CC.ConvertType(ENUM.ALBUMMODE, xml.albummode));
            Assert.Equal(ALBUMCLASS.SIMPLEPHOTOSTREAMING, hub.CC.ConvertType(ENUM.ALBUMCLASS, xml.albumclass));
            Assert.Equal(PLAYSTYLE.FIXED, hub.CC.ConvertType(ENUM.PLAYSTYLE, xml.playstyle));
            // A word that names no member takes the default.
            Assert.Equal(PhotoResource.CUSTOMER, hub.CC.ConvertType(ENUM.PhotoResource, "Elsewhere"));
        }

        [Fact]
        public void PhotoListWithoutPluginReportsTheChannelMissing()
        {
            ChannelInfo ch = FolderChannel("lost");
            ch.PluginGUID = "{00000000-0000-0000-0000-000000000000}";
            hub.Set("channel", ch);
            hub.RunThread("GetPhotoListThread", ch);

            WindowMessage m = User32Log.WaitFor(hub.Window, _ControlCenterMessage.SendShowMode, 5000);
            // The form names its photo-list thread with a new GUID, so the check against the channel's
            // GUID fails and the channel is reported as not found.
            Assert.Equal(DigitalFrame.ShowInfoStatus.SHOW_NO_SPECIFY_CHANNEL, m.WParam.ToInt32());
            // Nothing was listed for the missing channel.
            Assert.Empty(hub.Get<PhotoInfoCollection>("photoinfocollection"));
        }
    }
}
