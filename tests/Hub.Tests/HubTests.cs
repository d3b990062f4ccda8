/*
 * Checks how DFTM routes messages between the UI, the control center object and the server window.
 * A DFTM made without its constructor is wired by reflection to the control center, a window
 * handle unique to the test and a synchronized server data table. The control center is handed the
 * hub's SendMsg, SendMsgEx and ServerData delegates so that traffic can flow both ways. Messages
 * for the UI are caught by a delegate that records each command and target in ui. Messages for the
 * server window are read from User32Log, and their payloads are read back through ServerData under
 * the message number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using ControlCenter.Tests;
using DigitalFrame.HostPluginModule;
using DigitalFrame.MessageDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;
using EvtaTix;
using StandIn.User32;
using Xunit;

// The plug-in callbacks go through DFPluginModule.Instance, shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hub.Tests
{
    /// <summary>
    /// The hub between the UI, the control center (007) and the server (008). Its constructor
    /// creates the control center, which Mono cannot make; the hub is made without it and joined
    /// to the control center as the constructor joins them (GetServerHandle hands the control
    /// center the hub's three delegates and gives back the server's window).
    /// </summary>
    public class HubTests : IDisposable
    {
        const string HDGuid = "{9059739F-3004-4262-9BD0-33BC4B10D1B5}";
        /// <summary>
        /// This is incremented for each test object, so every test has its own handle, and
        /// User32Log.To(server) sees only that test's messages.
        /// </summary>
        static int s_server = 0x7100;

        readonly ControlCenter.Tests.Hub cc = new ControlCenter.Tests.Hub();
        /// <summary>
        /// GetUninitializedObject skips DFTM's constructor, so each field the tests rely on is set
        /// by hand in the constructor below.
        /// </summary>
        readonly DFTM hub = (DFTM)FormatterServices.GetUninitializedObject(typeof(DFTM));
        readonly IntPtr server = new IntPtr(++s_server);
        readonly List<object[]> ui = new List<object[]>();
        readonly string photos;

        public HubTests()
        {
            // These are the fields the hub's constructor would fill: the control center, the
            // server's window, and the table that ServerData reads payloads from.
            Set("ControlCenter", cc.CC);
            Set("ServerHandle", server);
            Set("ServerDataTable", Hashtable.Synchronized(new Hashtable()));
            // These give the control center the hub's three entry points. SendMsgEx and ServerData
            // are bound by name through CreateDelegate.
            cc.CC.SendMsgToDFTM = hub.SendMsg;
            cc.CC.SendMsgExToDFTM = (SendMsgDelegateEx)Delegate.CreateDelegate(typeof(SendMsgDelegateEx), hub, "SendMsgEx");
            cc.CC.ServerDataFromDFTM = ServerData;
            // The UI listening: set as the field, since setting ipvWPF starts the control center.
            Set("_ipvWPF", (SendMsgDelegate)((cmd, target) => { lock (ui) ui.Add(new[] { cmd, target }); return 0; }));

            // Trip is the only subfolder, so a folder channel lists exactly one album, titled
            // Trip.
            photos = Path.Combine(cc.Dir, "photos");
            Directory.CreateDirectory(Path.Combine(photos, "Trip"));
        }

        public void Dispose()
        {
            cc.Dispose();
        }

        void Set(string name, object value)
        {
            // A missing private instance field of that name makes GetField return null and
            // SetValue throw, so a renamed DFTM field fails here.
            typeof(DFTM).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hub, value);
        }

        ServerDataDelegate ServerData
        {
            // A new delegate is bound to the hub on each read; tests call it with a message number
            // to get the payload stored for it.
            get { return (ServerDataDelegate)Delegate.CreateDelegate(typeof(ServerDataDelegate), hub, "ServerData"); }
        }

        ChannelInfo FolderChannel(string guid)
        {
            // ImagePath and ChannelURL both point at the test's photos folder, and PluginGUID
            // selects the HD plug-in.
            return new ChannelInfo { Name = "Folder", CHGUID = guid, PluginGUID = HDGuid, ImagePath = photos, ChannelURL = photos,
                Resource = PhotoResource.HD, PlayStyle = PLAYSTYLE.SEQUENCE };
        }

        [Fact]
        public void AlbumListOfTheControlCenterReachesTheUI()
        {
            // The channel has no server keys in CustomizedData, so the album list goes back to the
            // UI.
            cc.CC.SyncGetChannelAlbumList(new Hashtable { { "1", FolderChannel("album-list") } });

            object[] reply = Assert.Single(ui);
            Assert.Equal(SettingMsg.MSG_CONTROL_ALBUM_LIST, reply[0]);
            DictionaryEntry entry = ((Hashtable)reply[1]).Cast<DictionaryEntry>().Single();
            Assert.Equal("album-list", ((ChannelInfo)entry.Key).CHGUID);
            Assert.Equal("Trip", Assert.Single(((AlbumInfoCollection)entry.Value).Cast<AlbumInfo>()).Title);
        }

        [Fact]
        public void AlbumListForAFrameGoesToTheServerWindowNotTheUI()
        {
            ChannelInfo ch = FolderChannel("gms");
            // The key names end in the channel GUID, gms here. When both keys are present, the
            // album list becomes a request to the server window instead of a UI message.
            ch.CustomizedData["IPEVOSERVER-gms"] = "frame-7";
            ch.CustomizedData["IPEVOMSGID-gms"] = "msg-3";
            cc.CC.SyncGetChannelAlbumList(new Hashtable { { "1", ch } });

            Assert.Empty(ui);
            WindowMessage m = Assert.Single(User32Log.To(server));
            Assert.Equal((int)ALBUM_MSG.MSG_GET_ALBUM_INFO_REQ, m.Msg);
            Assert.True(m.Sent);
            // WParam must be non-zero; the album table itself is read back through ServerData
            // under the request's number.
            Assert.NotEqual(IntPtr.Zero, m.WParam);
            AlbumInfoCollection albums = (AlbumInfoCollection)((Hashtable)ServerData((int)ALBUM_MSG.MSG_GET_ALBUM_INFO_REQ)).Values.Cast<object>().Single();
            Assert.Equal("Trip", Assert.Single(albums.Cast<AlbumInfo>()).Title);
        }

        [Fact]
        public void DeviceRequestOfTheUIGoesToTheServerWindowWithItsData()
        {
            // Three UI commands are each expected to become one server message, in this order,
            // with the device id stored as the data of the first and third.
            hub.SendMsg(SettingMsg.MSG_HARDWARE_CONNECT_CMD, "frame-1");
            hub.SendMsg(DFMSG_TYPE.UPDATE_SEARCH_DEVICE);
            // The disconnect menu's 32803: the handler that disconnects reads the id as its data.
            hub.SendMsg(32803, "frame-2");

            Assert.Equal(new[] { (int)SETTING_MSG.MSG_CONNECT_DEVICE_REQ, (int)DEVICE_MSG.DEVICE_LIST_REQ, (int)DEVICE_MSG.DEVICE_DISCONNECT_ALL_RES },
                User32Log.To(server).Select(m => m.Msg));
            Assert.Equal("frame-1", ServerData((int)SETTING_MSG.MSG_CONNECT_DEVICE_REQ));
            Assert.Equal("frame-2", ServerData((int)DEVICE_MSG.DEVICE_DISCONNECT_ALL_RES));
            Assert.Empty(ui);
        }

        [Fact]
        public void SyncAndGalleryMoveOfTheUIReachTheServerInTheFormItReads()
        {
            // The settings 007 applied, handed to the task manager ("1": the server keeps them).
            GeneralSetting general = new GeneralSetting();
            // Sent as coming from the control center with "1" as the parameter; the setting is
            // kept so that the later sync-size request can pair it with the chosen channels.
            cc.CC.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_GENERAL_SETTING, general, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, "1", null);
            SimplifyChannelInfoCollection chosen = new SimplifyChannelInfoCollection();
            hub.SendMsg(32938, new Hashtable { { "frame-1", chosen } });
            hub.SendMsg(32825, new Hashtable { { "DEVICEGUID", "frame-1" }, { "SOURCECARDNAME", "SD" }, { "DESTINATIONCARDNAME", "USB" } });

            Assert.Equal(new[] { (int)SETTING_MSG.MSG_SET_GENERAL_SETTING_REQ, (int)SETTING_MSG.MSG_GET_SYNC_SIZE_REQ, (int)SETTING_MSG.MSG_SET_MOVE_SPACE_REQ },
                User32Log.To(server).Select(m => m.Msg));
            // The sync-size data is a one-entry table keyed by the UI's chosen channels, with the
            // earlier general setting as value; Same checks that the very objects pass through.
            DictionaryEntry sync = ((Hashtable)ServerData((int)SETTING_MSG.MSG_GET_SYNC_SIZE_REQ)).Cast<DictionaryEntry>().Single();
            Assert.Same(chosen, sync.Key);
            Assert.Same(general, sync.Value);
            // Of the move request, only the destination card name reaches the server.
            Assert.Equal("USB", ServerData((int)SETTING_MSG.MSG_SET_MOVE_SPACE_REQ));
        }

        [Fact]
        public void TheServersNewsForTheTaskManagerReachesTheUIAndNotTheServerAgain()
        {
            // As the server ends a sync cancel with no sync thread left: its handler of the same
            // number would run again, and again.
            cc.CC.SendMsgExToDFTM((int)THREAD_COMMAND.REMOVE_SYNC_THREAD, null, (int)SENDER.UI, (int)RECEIVER.DFTM, "frame-1", null);

            // Nothing is echoed to the server window, and the UI receives the command exactly
            // once.
            Assert.Empty(User32Log.To(server));
            Assert.Equal((int)THREAD_COMMAND.REMOVE_SYNC_THREAD, Assert.Single(ui)[0]);
        }

        [Fact]
        public void WizardsNewChannelReachesTheUIAsTheChannelAdded()
        {
            // The HD plug-in that the control center holds in its Plugins table; SetChannelData on
            // the shared module is the path by which the new channel gets reported.
            DFPlugin hd = (DFPlugin)cc.Get<Hashtable>("Plugins")[HDGuid];
            DFPluginModule.Instance.SetChannelData(hd, new ChannelInfo { Name = "New", ImagePath = photos, Resource = PhotoResource.HD });

            object[] added = Assert.Single(ui);
            Assert.Equal(SettingMsg.MSG_CONTROL_CHANNEL_ADDED, added[0]);
            Assert.Equal("New", ((ChannelInfo)added[1]).Name);
        }

        [Fact]
        public void PlayersLoadingStartsWhilePicturesAreAwaitedAndEndsWithTheChannelCheck()
        {
            // Playing, with no picture in hand: the retry tells the UI once that it waits.
            cc.Set("ShowMode", DigitalFrame.ShowInfoStatus.SHOW_PLAY_PROGRESSBAR);
            cc.Set("pic_count", 0);
            MethodInfo retry = typeof(DigitalFrame.DFControlCenter).GetMethod("OnResendTimedEvent", BindingFlags.Instance | BindingFlags.NonPublic);
            // It is invoked twice on purpose: the assertion allows only one loading-start message,
            // so the second retry must stay silent.
            retry.Invoke(cc.CC, new object[] { null, null });
            retry.Invoke(cc.CC, new object[] { null, null });
            // The channel check ends the wait and sends the loading-end message last.
            cc.Call("CheckChannelStatus");

            Assert.Equal(new object[] { SettingMsg.MSG_CONTROL_LOADING_START, SettingMsg.MSG_CONTROL_LOADING_END }, ui.Select(u => u[0]));
        }

        [Fact]
        public void TheSyncThreadsNewsReachTheUIsSyncCasesWithTheirData()
        {
            // As 008's sync thread sends them (DigitalFrameServer.SyncThread.cs): a photo sent, a disk
            // error (its table in param1), and a sync the frame ended.
            SimplifyChannelInfo channel = new SimplifyChannelInfo { CHGUID = "ch-1" };
            Hashtable progress = new Hashtable { { "frame-1", channel } };
            Hashtable error = new Hashtable { { "frame-1", ErrorMsg.MSG_SYNC_DISK_FULL } };
            // Each message names MessageType.TO_SERVER as sender, and MessageModule differs:
            // TO_USER for the progress, MTM for the error and the end of sync.
            cc.CC.SendMsgExToDFTM((int)Messages.MSG_REFRESH_STATUS_SCREEN, progress, (int)MessageType.TO_SERVER, (int)MessageModule.TO_USER, null, null);
            cc.CC.SendMsgExToDFTM((int)Messages.MSG_PLAY_CHANNEL_ERROR, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, error, null);
            cc.CC.SendMsgExToDFTM((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, "frame-1", null);

            // The progress and error tables pass on as the same objects; the frame id given with
            // the end message is not checked here.
            Assert.Equal(new object[] { SettingMsg.MSG_HARDWARE_ALBUM_LIST, 32949, SettingMsg.MSG_HARDWARE_SYNC_CANCEL }, ui.Select(m => m[0]));
            Assert.Same(progress, ui[0][1]);
            Assert.Same(error, ui[1][1]);
            // None of the three goes back to the server window.
            Assert.Empty(User32Log.To(server));
        }

        [Fact]
        public void NewGroupTakesTheFirstFreeNumber()
        {
            PlaylistInfoCollection groups = new PlaylistInfoCollection();
            string name;
            // With no groups yet, the base name is free and comes back unchanged.
            allMsgCenter.GetPlaylistName("Trip", groups, out name);
            Assert.Equal("Trip", name);

            foreach (string taken in new[] { "Trip", "Trip (2)", "Trip (4)", "Trip2" })
                groups.Add(new PlaylistInfo { Name = taken });
            allMsgCenter.GetPlaylistName("Trip", groups, out name);
            // Trip, Trip (2) and Trip (4) are taken, so the first free number is 3, not 5.
            Assert.Equal("Trip (3)", name);
            // The name that comes back is then confirmed free in the same collection.
            Assert.False(allMsgCenter.IsExistPlaylistName(groups, name));
        }
    }
}
