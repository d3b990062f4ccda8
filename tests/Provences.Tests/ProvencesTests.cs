/*
 * Exercises the Provences class against StandInFrame devices and against the window messages that
 * User32Log records for each target handle. Each test clears the shared frame list, creates
 * Provences with its own TM_handle and adds frames. It discovers them with Connect before linking,
 * posting, creating or raising frame events. Results are read back from GetDeviceInfoList, from
 * the calls each frame recorded and from the messages posted to that handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using DigitalFrame.MessageDefine;
using Microsoft.Win32;
using Provences;
using StandIn.User32;
using Xunit;

// The stand-in frames and the recorded window messages are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Provences.Tests
{
    public class ProvencesTests : IDisposable
    {
        const int Wait = 10000;
        static int s_window = 0x7000;

        readonly global::Provences.Provences m_provences;
        /// <summary>
        /// Each instance takes the next value of the static counter as its handle, so
        /// User32Log.To(m_tm) sees only the messages meant for this test.
        /// </summary>
        readonly IntPtr m_tm = new IntPtr(Interlocked.Increment(ref s_window));

        public ProvencesTests()
        {
            // Clearing the shared frame list under its lock leaves only the frames this test adds.
            lock (StandInFrame.All) StandInFrame.All.Clear();
            m_provences = new global::Provences.Provences();
            m_provences.TM_handle = m_tm;
        }

        public void Dispose()
        {
            m_provences.Dispose();
        }

        /// <summary>
        /// Frames report firmware 02000500 unless a test gives another value.
        /// </summary>
        static StandInFrame Frame(Pair_Status status, string firmware = "02000500")
        {
            StandInFrame frame = StandInFrame.Add(status);
            frame.Firmware = firmware;
            return frame;
        }

        List<DeviceInfo> Discover()
        {
            // Replies are counted before Connect and the wait asks for one more than that count,
            // so a reply left over from an earlier Discover does not end the wait.
            int before = User32Log.To(m_tm).Count(m => m.Msg == KeyEvent.WM_LIST_DEVICE_RES);
            Assert.True(m_provences.Connect(true));
            Assert.NotNull(User32Log.WaitFor(m_tm, KeyEvent.WM_LIST_DEVICE_RES, Wait, before + 1));
            return m_provences.GetDeviceInfoList();
        }

        DeviceInfo Entry(StandInFrame frame)
        {
            return m_provences.GetDeviceInfoList().Single(d => d.DeviceID == frame.Id);
        }

        static string Text(IntPtr p)
        {
            // Device ids arrive as pointers to strings, and this reads back the string behind a
            // message parameter.
            return Marshal.PtrToStringAuto(p);
        }

        // Messages posted with int parameters fill only the low half of a 64-bit one.
        static int Int(IntPtr p)
        {
            return unchecked((int)p.ToInt64());
        }

        [Fact]
        public void StartsWithoutAStoredHostIdAndStoresOne()
        {
            // Removing MonacoID first makes the constructor start with no stored host id.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\My Application"))
                key.DeleteValue("MonacoID", false);

            using (new global::Provences.Provences())
            {
                string id = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\My Application", "MonacoID", null);
                // Parsing the stored text and formatting it again must give it back unchanged, so
                // it is a Guid in the lower-case, hyphenated form that Guid.ToString gives.
                Assert.Equal(id, new Guid(id).ToString());
            }
        }

        [Fact]
        public void ConnectFindsPairedFramesAndLinkDeviceChecksGuidAndFirmware()
        {
            StandInFrame current = Frame(Pair_Status.MATCH);
            StandInFrame old = Frame(Pair_Status.MATCH, "02000488");
            Frame(Pair_Status.UNPAIR);

            List<DeviceInfo> found = Discover();

            // Only the two MATCH frames are listed; both lists are sorted because discovery order
            // is not checked here.
            Assert.Equal(new[] { current.Id, old.Id }.OrderBy(g => g), found.Select(d => d.DeviceID).OrderBy(g => g));
            Assert.Equal("OO", m_provences.GetName());
            // Linking the current frame calls Provence_Connect once and changes GetName from OO to
            // Provence.
            Assert.Equal(0, m_provences.LinkDevice(current.Id.ToString(), false));
            Assert.True(Entry(current).IsConnect);
            Assert.Single(current.Calls("Provence_Connect"));
            Assert.Equal("Provence", m_provences.GetName());
            // An unknown Guid gives -1. Firmware 02000488, lower than the default 02000500, gives
            // -3 and leaves the frame unlinked.
            Assert.Equal(-1, m_provences.LinkDevice(Guid.NewGuid().ToString(), false));
            Assert.Equal(-3, m_provences.LinkDevice(old.Id.ToString(), false));
            Assert.False(Entry(old).IsConnect);
        }

        [Fact]
        public void EnumerationKeepsALinkedFrameConnected()
        {
            StandInFrame frame = Frame(Pair_Status.MATCH);
            Discover();
            Assert.Equal(0, m_provences.LinkDevice(frame.Id.ToString(), false));
            // A linked frame marked as transmitting must stay linked through a second scan, with
            // no Provence_Disconnect call.
            Entry(frame).IsTransmit = true;

            Discover();

            Assert.True(m_provences.GetLinkStatus(frame.Id.ToString()));
            Assert.Empty(frame.Calls("Provence_Disconnect"));

            // A frame found again keeps its place while another known one is missing from the scan.
            StandInFrame found = Frame(Pair_Status.MATCH);
            StandInFrame missing = Frame(Pair_Status.MATCH);
            Discover();
            List<Guid> order = m_provences.GetDeviceInfoList().Select(d => d.DeviceID).ToList();
            missing.Online = false;
            // The list order after a scan without the offline frame must match the order before
            // it, and that frame stays listed with IsFound false.
            Assert.Equal(order, Discover().Select(d => d.DeviceID));
            Assert.False(Entry(missing).IsFound);
        }

        [Fact]
        public void PostSendsThePictureToEachLinkedTransmittingFrame()
        {
            StandInFrame a = Frame(Pair_Status.MATCH);
            StandInFrame b = Frame(Pair_Status.MATCH);
            StandInFrame idle = Frame(Pair_Status.MATCH);
            Discover();
            foreach (StandInFrame f in new[] { a, b, idle })
                Assert.Equal(0, m_provences.LinkDevice(f.Id.ToString(), false));
            Entry(a).IsTransmit = true;
            Entry(b).IsTransmit = true;
            b.Answers["Provence_PostFrame"] = Error.PLERROR_INVALID_STATE;
            // The 2400 bytes cycle through 0..255, so a reordered or shortened copy fails the
            // comparison.
            byte[] picture = Enumerable.Range(0, 800 * 3).Select(i => (byte)i).ToArray();

            m_provences.Post(null, picture, 2, "photo-7");

            // Two completion messages are awaited, one for each transmitting frame, including the
            // one whose post fails.
            Assert.NotNull(User32Log.WaitFor(m_tm, SettingMsg.MSG_SEND_PHOTO_COMPLETE, Wait, 2));
            foreach (StandInFrame f in new[] { a, b })
            {
                StandInCall call = Assert.Single(f.Calls("Provence_PostFrame"));
                // The frame receives the id passed to Post as UTF-8 bytes, followed by the picture
                // unchanged.
                Assert.Equal("photo-7", Encoding.UTF8.GetString((byte[])call.Args[0]));
                Assert.Equal(picture, (byte[])call.Args[1]);
            }
            Assert.Empty(idle.Calls("Provence_PostFrame"));
            List<WindowMessage> sent = User32Log.To(m_tm);
            // Completion messages carry the frame's Guid text in WParam.
            Assert.Equal(new[] { a.Id.ToString(), b.Id.ToString() }.OrderBy(s => s),
                sent.Where(m => m.Msg == SettingMsg.MSG_SEND_PHOTO_COMPLETE).Select(m => Text(m.WParam)).OrderBy(s => s));
            // A frame that answers "invalid state" stops transmitting, and the host is told so.
            Assert.True(Entry(a).IsTransmit);
            // b answered PLERROR_INVALID_STATE, set above, while a did not.
            Assert.False(Entry(b).IsTransmit);
            WindowMessage modify = Assert.Single(sent, m => m.Msg == SettingMsg.MSG_DEVICE_MODIFY);
            Assert.Equal(b.Id.ToString(), Text(modify.WParam));
        }

        public static IEnumerable<object[]> CreateCalls()
        {
            // Each yielded array is one run of the theory, with the call's name as its argument.
            yield return new object[] { "Provence_CreateChannel" };
            yield return new object[] { "Provence_CreateAlbum" };
            yield return new object[] { "Provence_CreateFileDescription" };
            yield return new object[] { "Provence_CreateFile" };
        }

        int Create(string call, string guid)
        {
            switch (call)
            {
                case "Provence_CreateChannel": return m_provences.CreateChannel(guid, "<CHANNEL/>");
                case "Provence_CreateAlbum": return m_provences.CreateAlbum(guid, "CH1", "<CHANNEL/>");
                case "Provence_CreateFileDescription": return m_provences.CreateFileDescription(guid, "CH1\\A1\\P1", "<CHANNEL/>");
                // CreateFile takes the default branch, so any other name also ends up there.
                default: return m_provences.CreateFile(guid, "CH1\\A1\\P1", "<CHANNEL/>");
            }
        }

        [Theory]
        [MemberData(nameof(CreateCalls))]
        public void CreateCallsReachTheFrameAndMapItsErrors(string call)
        {
            StandInFrame frame = Frame(Pair_Status.MATCH);
            Discover();
            string guid = frame.Id.ToString();

            // With no answer set on the frame, each create is expected to return 0x8100.
            Assert.Equal(0x8100, Create(call, guid));
            // The XML text is the last argument the frame records for each create call.
            Assert.Equal("<CHANNEL/>", Assert.Single(frame.Calls(call)).Args.Last());
            var codes = new Dictionary<Error, int>
            {
                { Error.PLERROR_DISK_READONLY, 0x8112 },
                { Error.PLERROR_DISK_FULL, 0x8113 },
                { Error.PLERROR_DISK_INTERNAL_ERROR, 0x8114 },
                { Error.PLERROR_TIMEOUT, 0x8101 },
            };
            // Each error the frame answers must come back as the code paired with it, for all four
            // create calls.
            foreach (var code in codes)
            {
                frame.Answers[call] = code.Key;
                Assert.Equal(code.Value, Create(call, guid));
            }
        }

        void Key(StandInFrame frame, KeyDef.KEY_MODE mode, char key, string payload = null)
        {
            // The event header carries the mode and the key character as bytes, and a payload,
            // when given, is sent as UTF-8.
            ItemHead head = new ItemHead();
            head.mode = (byte)mode;
            head.key_setvalue = (byte)key;
            frame.Raise(ProvenceEvent.EVENT_KEY, head, payload == null ? null : Encoding.UTF8.GetBytes(payload));
        }

        [Fact]
        public void FrameKeysBecomeKeyEventMessages()
        {
            StandInFrame frame = Frame(Pair_Status.MATCH);
            StandInFrame other = Frame(Pair_Status.MATCH);
            Discover();
            foreach (StandInFrame f in new[] { frame, other })
            {
                Assert.Equal(0, m_provences.LinkDevice(f.Id.ToString(), false));
                Entry(f).IsTransmit = true;
            }
            // Clearing after linking leaves only the messages the keys below produce.
            User32Log.Clear();

            // In order: slideshow t with 12 gives WM_KEY_NEXT with 12; setting r with x gives
            // WM_KEY_PRE with -1; slideshow u gives WM_KEY_PLAY; setting u gives WM_KEY_PAUSE;
            // viewer a gives MSG_DEVICE_MODIFY; quick key y gives WM_KEY_PAUSE and then
            // MSG_DEVICE_MODIFY.
            Key(frame, KeyDef.KEY_MODE.MODE_SLIDESHOW, 't', "12");
            Key(frame, KeyDef.KEY_MODE.MODE_SETTING, 'r', "x");
            Key(frame, KeyDef.KEY_MODE.MODE_SLIDESHOW, 'u');
            Key(frame, KeyDef.KEY_MODE.MODE_SETTING, 'u');
            Key(frame, KeyDef.KEY_MODE.MODE_VIEWER, 'a');
            Key(frame, KeyDef.KEY_MODE.MODE_QUICKKEY, 'y');

            List<WindowMessage> sent = User32Log.To(m_tm);
            Assert.Equal(new[] { KeyEvent.WM_KEY_NEXT, KeyEvent.WM_KEY_PRE, KeyEvent.WM_KEY_PLAY, KeyEvent.WM_KEY_PAUSE,
                                 SettingMsg.MSG_DEVICE_MODIFY, KeyEvent.WM_KEY_PAUSE, SettingMsg.MSG_DEVICE_MODIFY },
                         sent.Select(m => m.Msg));
            Assert.Equal(12, Int(sent[0].WParam));
            Assert.Equal(-1, Int(sent[1].WParam));
            // Viewer and stop keys name the frame that sent them; the stop key ends its transmission.
            Assert.Equal(frame.Id.ToString(), Text(sent[4].WParam));
            Assert.Equal(frame.Id.ToString(), Text(sent[6].WParam));
            Assert.False(Entry(frame).IsTransmit);
            // Only the frame that sent the stop key loses IsTransmit.
            Assert.True(Entry(other).IsTransmit);
        }

        [Fact]
        public void DisconnectEventDropsAnUnpairedFrameAndQueuesAPairedOneForRelink()
        {
            StandInFrame paired = Frame(Pair_Status.MATCH);
            StandInFrame unpaired = Frame(Pair_Status.MATCH);
            Discover();
            foreach (StandInFrame f in new[] { paired, unpaired })
                Assert.Equal(0, m_provences.LinkDevice(f.Id.ToString(), false));
            // Clearing after linking leaves only the messages that the two disconnect events
            // produce.
            User32Log.Clear();

            // Both frames were found as MATCH; only the status carried by each disconnect event
            // differs.
            paired.Raise(ProvenceEvent.EVENT_DISCONNECT, Pair_Status.MATCH, null);
            unpaired.Raise(ProvenceEvent.EVENT_DISCONNECT, Pair_Status.UNPAIR, null);

            Assert.False(Entry(paired).IsConnect);
            Assert.DoesNotContain(m_provences.GetDeviceInfoList(), d => d.DeviceID == unpaired.Id);
            List<WindowMessage> sent = User32Log.To(m_tm);
            // Each disconnect first reports MSG_SEND_PHOTO_COMPLETE. The paired frame then gets
            // MSG_DEVICE_DISCONNECT and stays listed, while the unpaired one gets
            // WM_DEVICE_REMOVAL and is dropped from the list.
            Assert.Equal(new[] { SettingMsg.MSG_SEND_PHOTO_COMPLETE, SettingMsg.MSG_DEVICE_DISCONNECT,
                                 SettingMsg.MSG_SEND_PHOTO_COMPLETE, KeyEvent.WM_DEVICE_REMOVAL },
                         sent.Select(m => m.Msg));
            Assert.Equal(paired.Id.ToString(), Text(sent[1].WParam));
            // The removal message carries the frame's Guid text in LParam, not WParam.
            Assert.Equal(unpaired.Id.ToString(), Text(sent[3].LParam));
            m_provences.DisconnectDevice(paired.Id.ToString());
        }
    }
}
