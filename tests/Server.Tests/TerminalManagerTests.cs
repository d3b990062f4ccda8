using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using DigitalFrame.MessageDefine;
using DigitalFrameTerminal;
using Provences;
using StandIn.PLDPF;
using StandIn.User32;
using Xunit;
using DeviceInfo = DigitalFrameTerminal.DeviceInfo;

// The stand-in frames and the recorded window messages are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Server.Tests
{
    /// <summary>
    /// The server's (008) calls on its TerminalManager, against the Provence stand-in frames. The
    /// server's window is a number here: what the frame parts post to it is read from the user32
    /// stand-in's record.
    /// </summary>
    public class TerminalManagerTests
    {
        /// <summary>
        /// Timeout given to every WaitFor and SpinUntil below. For SpinUntil it is in milliseconds;
        /// it bounds how long a test waits for work the manager finishes on its own.
        /// </summary>
        const int Wait = 10000;
        /// <summary>
        /// Seed for the per-test window numbers. It is shared by every instance, so each instance
        /// gets a different number.
        /// </summary>
        static int s_window = 0x7800;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh manager with an
        /// empty device list.
        /// </summary>
        readonly TerminalManager m_tm = new TerminalManager();
        /// <summary>
        /// Interlocked.Increment gives each instance the next number (0x7801, 0x7802, ...), so
        /// messages recorded for an earlier test's window never count here.
        /// </summary>
        readonly IntPtr m_server = new IntPtr(Interlocked.Increment(ref s_window));

        public TerminalManagerTests()
        {
            lock (StandInFrame.All) StandInFrame.All.Clear();
            PldpfFrame.Reset();
            // Set before any call so that every message from this manager is posted to this test's
            // number.
            m_tm.ServerHandle = m_server;
        }

        /// <summary>
        /// Defaults to a frame that pairs with this host and uses the firmware string most tests
        /// expect. LinkTellsTheServerItsResult passes "02000488", and the link refuses that frame
        /// with -3.
        /// </summary>
        static StandInFrame Frame(Pair_Status status = Pair_Status.MATCH, string firmware = "02000500")
        {
            StandInFrame frame = StandInFrame.Add(status);
            frame.Firmware = firmware;
            return frame;
        }

        /// <summary>
        /// Number of messages with this id recorded so far for this test's window. Callers take it
        /// as a baseline before a step.
        /// </summary>
        int Count(int msg)
        {
            return User32Log.To(m_server).Count(m => m.Msg == msg);
        }

        /// <summary>What the UI's device list request does: the server hears WM_LIST_DEVICE_RES when the search ends.</summary>
        List<DeviceInfo> ListDevices()
        {
            // WM_LIST_DEVICE_RES can already be on record from an earlier listing, so the wait
            // asks for one more than the count taken here.
            int before = Count(KeyEvent.WM_LIST_DEVICE_RES);
            m_tm.GetDeviceListInfo();
            Assert.NotNull(User32Log.WaitFor(m_server, KeyEvent.WM_LIST_DEVICE_RES, Wait, before + 1));
            // Returns the manager's own list, not a copy. Assert.Same below relies on entries
            // keeping their identity across listings.
            return m_tm.DeviceInfoList;
        }

        DeviceInfo Entry(StandInFrame frame)
        {
            // Single fails the test if the frame has no entry or has more than one.
            return m_tm.DeviceInfoList.Single(d => d.Guid == frame.Id.ToString());
        }

        void Link(StandInFrame frame)
        {
            // 0 is the success result. The same value shows up as text "0" in the
            // MSG_CONNECT_DEVICE_RES that the link posts.
            Assert.Equal(0, m_tm.LinkDevicebyGUID(frame.Id.ToString()));
        }

        static string Text(IntPtr p)
        {
            // The manager passes text by pointer in WParam and LParam; this reads the string
            // behind the pointer.
            return Marshal.PtrToStringAuto(p);
        }

        [Fact]
        public void DeviceListFollowsTheFramesAndKeepsWhatTheServerSetsOnAnEntry()
        {
            StandInFrame frame = Frame();

            DeviceInfo entry = Assert.Single(ListDevices());
            Assert.Equal(frame.Id.ToString(), entry.Guid);
            Assert.Equal("Provence", entry.DeviceType);
            Assert.True(entry.IsFound);
            Assert.Equal(new System.Windows.Size(800, 480), entry.Resolution);
            // The server keeps the rendered picture on the entry between reads.
            entry.Bmp = new byte[] { 1, 2, 3 };
            // A second listing must refresh the existing object and not replace it, or the picture
            // set on it would be lost.
            Assert.Same(entry, Entry(frame));
            Assert.Equal(new byte[] { 1, 2, 3 }, Entry(frame).Bmp);

            // A frame that no longer pairs with this host leaves the list.
            frame.PairStatus = Pair_Status.UNPAIR;
            // Setting UNPAIR makes the next listing drop the entry. The removal message then
            // carries the GUID in LParam.
            Assert.Empty(ListDevices());
            WindowMessage removal = User32Log.WaitFor(m_server, KeyEvent.WM_DEVICE_REMOVAL, Wait);
            Assert.Equal(frame.Id.ToString(), Text(removal.LParam));
            // The type too: the control center finds the frame in the paired frames by both.
            Assert.Equal("Provence", Text(removal.WParam));
        }

        [Fact]
        public void LinkTellsTheServerItsResult()
        {
            StandInFrame current = Frame();
            StandInFrame old = Frame(Pair_Status.MATCH, "02000488");
            ListDevices();
            // GetDeviceNumber counts linked frames only: a frame that is merely listed gives 0,
            // and after one link it gives 1.
            Assert.Equal(0, m_tm.GetDeviceNumber());

            Link(current);

            Assert.True(Entry(current).IsConnect);
            Assert.Equal(1, m_tm.GetDeviceNumber());
            Assert.Equal(new System.Windows.Size(800, 480), m_tm.MaxSize);
            // -3 is the refusal for the frame with the other firmware string; -1 is for a GUID
            // that has no entry.
            Assert.Equal(-3, m_tm.LinkDevicebyGUID(old.Id.ToString()));
            Assert.Equal(-1, m_tm.LinkDevicebyGUID(Guid.NewGuid().ToString()));
            List<WindowMessage> results = User32Log.To(m_server).Where(m => m.Msg == (int)SETTING_MSG.MSG_CONNECT_DEVICE_RES).ToList();
            // Each of the three link calls posts exactly one result, in call order, including the
            // two failures.
            Assert.Equal(3, results.Count);
            Assert.Equal(current.Id.ToString(), Text(results[0].WParam));
            // For the unknown GUID, the call returns -1 but the posted result is UNEXPECTED_ERROR;
            // only the refused frame's result matches its return value.
            Assert.Equal(new[] { "0", "-3", ((int)MSG_STATUS.UNEXPECTED_ERROR).ToString() }, results.Select(m => Text(m.LParam)));
            Assert.False(Entry(old).IsConnect);
        }

        [Fact]
        public void PairedFramesFromTheSettingsAreLinkedWhenFound()
        {
            StandInFrame frame = Frame();
            // Same keys as a paired frame in the settings' ProvenceID list.
            Hashtable paired = new Hashtable { { "Type", "Provence" }, { "GUID", frame.Id.ToString() }, { "Name", "Kitchen" } };

            // No listing comes first. Handing over the paired list is enough for the frame to be
            // found and linked, which MSG_AUTO_LINK_DEVICE then reports.
            m_tm.SetData(new List<Hashtable> { paired });

            WindowMessage linked = User32Log.WaitFor(m_server, SettingMsg.MSG_AUTO_LINK_DEVICE, Wait);
            Assert.NotNull(linked);
            Assert.Equal(frame.Id.ToString(), Text(linked.WParam));
            Assert.True(Entry(frame).IsConnect);
        }

        [Fact]
        public void SendBitmapPostsEachRenderedPictureOnceToTheTransmittingFrames()
        {
            StandInFrame a = Frame();
            StandInFrame b = Frame();
            ListDevices();
            Link(a);
            Link(b);
            // As the server does when a frame asks to play: it marks the entry and hands it down.
            DeviceInfo entry = Entry(a);
            // A frame is marked to receive by setting IsTransmit on its entry and handing that
            // entry back to the manager. The picture and photo id are set after this on the same
            // object, and SendBitmap reads them there.
            entry.IsTransmit = true;
            m_tm.SetDeviceInfoFromServer(entry);
            // 2400 bytes of 0..255 repeating; the cast wraps 256 back to 0.
            byte[] picture = Enumerable.Range(0, 2400).Select(i => (byte)i).ToArray();
            entry.Bmp = picture;
            entry.photoid = "photo-1";

            m_tm.SendBitmap();

            Assert.NotNull(User32Log.WaitFor(m_server, SettingMsg.MSG_SEND_PHOTO_COMPLETE, Wait));
            StandInCall call = Assert.Single(a.Calls("Provence_PostFrame"));
            // PostFrame gets the photo id as UTF-8 bytes and the picture bytes unchanged.
            Assert.Equal("photo-1", Encoding.UTF8.GetString((byte[])call.Args[0]));
            Assert.Equal(picture, (byte[])call.Args[1]);
            // b is linked but not transmitting, so nothing is posted to it.
            Assert.Empty(b.Calls("Provence_PostFrame"));

            // Two frames of one angle and size share the picture: each gets it once.
            DeviceInfo second = Entry(b);
            second.IsTransmit = true;
            m_tm.SetDeviceInfoFromServer(second);
            second.Bmp = picture;
            int sent = Count(SettingMsg.MSG_SEND_PHOTO_COMPLETE);
            m_tm.SendBitmap();
            // One completion is expected per transmitting frame, so the wait is for two more than
            // the baseline.
            Assert.NotNull(User32Log.WaitFor(m_server, SettingMsg.MSG_SEND_PHOTO_COMPLETE, Wait, sent + 2));
            // Leaves time for any extra post to be recorded before the counts are checked.
            Thread.Sleep(200);
            // a's total of 2 is one from the first send plus one now.
            Assert.Equal(2, a.Calls("Provence_PostFrame").Count);
            Assert.Single(b.Calls("Provence_PostFrame"));
        }

        [Fact]
        public void TheFramesOwnDescriptionReachesItsEntry()
        {
            StandInFrame frame = Frame();
            ListDevices();
            Link(frame);

            // What the server reads from the frame's "Device" answer, on a record of its own.
            DeviceInfo answer = new DeviceInfo();
            // A separate record, not the list entry. The manager finds the entry by Guid and
            // copies the frame's fields onto it.
            answer.Guid = frame.Id.ToString();
            answer.IsConnect = true;
            answer.DeviceName = "Kitchen";
            answer.Angle = 90;
            answer.Resolution = new System.Windows.Size(480, 800);
            answer.PhotoLibLocation = "SD";
            answer.CardName = new List<string> { "SD", "USB" };
            m_tm.SetDeviceInfoFromServer(answer);

            DeviceInfo entry = Entry(frame);
            Assert.Equal("Kitchen", entry.DeviceName);
            Assert.Equal(90, entry.Angle);
            Assert.Equal(new System.Windows.Size(480, 800), entry.Resolution);
            Assert.Equal("SD", entry.PhotoLibLocation);
            Assert.Equal(new[] { "SD", "USB" }, entry.CardName);
            Assert.True(entry.IsConnect);
        }

        [Fact]
        public void SyncToTheCardHoldsTheFrameLockAndReportsTheFrameResult()
        {
            StandInFrame frame = Frame();
            ListDevices();
            Link(frame);
            string guid = frame.Id.ToString();

            Assert.True(m_tm.AcquireDeviceLock(guid, 1000));
            // While the lock is held, a second acquire fails even from the same thread.
            Assert.False(m_tm.AcquireDeviceLock(guid, 100));
            Assert.Equal(ErrorMsg.MSG_OK, m_tm.CreateChannel(guid, "<Channel/>"));
            Assert.Equal(ErrorMsg.MSG_OK, m_tm.CreateAlbum(guid, "CH1", "<Album/>"));
            Assert.Equal(ErrorMsg.MSG_OK, m_tm.CreatePhotoDescription(guid, "CH1\\A1\\P1.INI", "<Photo/>"));
            frame.Answers["Provence_CreateFile"] = Error.PLERROR_DISK_FULL;
            Assert.Equal(ErrorMsg.MSG_SYNC_DISK_FULL, m_tm.CreatePhoto(guid, "CH1\\A1\\P1.jpg", "/tmp/P1.jpg"));
            // The lock is still held after the failed write and must be released explicitly; the
            // acquire that follows shows it is free again.
            Assert.True(m_tm.ReleaseDeviceLock(guid, 1000));
            Assert.True(m_tm.AcquireDeviceLock(guid, 1000));
            Assert.True(m_tm.ReleaseDeviceLock(guid, 1000));

            // CreateFile got the path on the frame and the local file, and was called exactly
            // once.
            Assert.Equal(new object[] { "CH1\\A1\\P1.jpg", "/tmp/P1.jpg" }, Assert.Single(frame.Calls("Provence_CreateFile")).Args);
            Assert.Equal("CH1", frame.Calls("Provence_CreateAlbum")[0].Args[0]);
            // An unknown frame gives no lock (the server would wait on it).
            Assert.False(m_tm.AcquireDeviceLock(Guid.NewGuid().ToString(), 100));
        }

        [Fact]
        public void GallerySizeAsksTheFrameAndAFailureReachesTheServer()
        {
            StandInFrame frame = Frame();
            ListDevices();
            Link(frame);
            string guid = frame.Id.ToString();

            frame.Answers["Provence_GetGallerySize"] = Error.PLERROR_TIMEOUT;
            m_tm.GetGallerySize(guid, "USB");

            WindowMessage failed = User32Log.WaitFor(m_server, (int)SETTING_MSG.MSG_GET_DEVICE_SPACE_RES, Wait);
            Assert.Equal(guid, Text(failed.WParam));
            // A call refused by the frame is reported straight away with the GUID and "-1".
            Assert.Equal("-1", Text(failed.LParam));

            // A request the frame takes is answered later by the frame itself, not here.
            frame.Answers.Remove("Provence_GetGallerySize");
            m_tm.GetGallerySize(guid, "SD");
            // Waits until the second request reaches the frame. The sleep then gives any reply
            // time to be recorded.
            SpinWait.SpinUntil(() => frame.Calls("Provence_GetGallerySize").Count == 2, Wait);
            Thread.Sleep(200);
            Assert.Equal(new[] { "USB", "SD" }, frame.Calls("Provence_GetGallerySize").Select(c => (string)c.Args[0]));
            // Only the earlier failure was posted; the accepted request added no message.
            Assert.Equal(1, Count((int)SETTING_MSG.MSG_GET_DEVICE_SPACE_RES));
        }
    
        [Fact]
        public void AUsbFrameIsListedLinkedAndSentItsPicture()
        {
            PldpfFrame.Plug('E', 8, 4);

            DeviceInfo entry = Assert.Single(ListDevices());
            // A USB frame's Guid holds "Brilanix", not a GUID string.
            Assert.Equal("Brilanix", entry.Guid);
            // Listing alone leaves it connected and transmitting, with no Link call.
            Assert.True(entry.IsConnect && entry.IsTransmit);
            Assert.Equal(new System.Windows.Size(8, 4), m_tm.MaxSize);
            // 8 × 4 pixels × 3 bytes = 96. Each row is 24 bytes, already a multiple of 4, so the
            // locked rows have no padding and one copy of 96 bytes from Scan0 takes the whole
            // image.
            byte[] pixels = new byte[8 * 4 * 3];
            using (Bitmap picture = new Bitmap(8, 4, PixelFormat.Format24bppRgb))
            using (MemoryStream png = new MemoryStream())
            {
                for (int x = 0; x < 8; x++)
                    for (int y = 0; y < 4; y++)
                        picture.SetPixel(x, y, Color.FromArgb(x * 30, y * 60, 200));
                BitmapData data = picture.LockBits(new Rectangle(0, 0, 8, 4), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                picture.UnlockBits(data);
                picture.Save(png, ImageFormat.Png);
                // The entry is given PNG bytes. The frame must still receive exactly the 24-bit
                // pixel bytes read above.
                entry.Bmp = png.ToArray();
            }

            m_tm.SendBitmap();

            byte[] last;
            int effect;
            // FramesPosted returns how many frames were posted and gives back the last one.
            Assert.Equal(1, PldpfFrame.FramesPosted(out last, out effect));
            Assert.Equal(pixels, last);

            Assert.Equal(0, m_tm.DisconnectDevice("Brilanix"));
            Assert.Empty(m_tm.DeviceInfoList);
            // Disconnecting also closes and removes the device, in this order.
            Assert.Equal("Connect E;Disconnect E;CloseDevice;SafetyRemove E;CloseDevicePhysical;", PldpfFrame.Calls);
        }
    }
}
