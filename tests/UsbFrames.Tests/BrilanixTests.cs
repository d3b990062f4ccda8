using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Brilanix;
using DORMETRO.DigitalFrame.Photos;
using StandIn.PLDPF;
using StandIn.User32;
using Xunit;

namespace UsbFrames.Tests
{
    // 016 Brilanix Device on the stand-in PLDPF.dll frame.
    public class BrilanixTests : IDisposable
    {
        /// <summary>
        /// Seed for the fake window handles: each instance increments it first, so the first test
        /// gets 0x7201, the next 0x7202, and User32Log.To never mixes the messages of two tests.
        /// </summary>
        static int s_window = 0x7200;

        readonly Device m_device;
        readonly IntPtr m_tm = new IntPtr(Interlocked.Increment(ref s_window));

        public BrilanixTests()
        {
            PldpfFrame.Reset();
            m_device = new Device();
            m_device.TM_handle = m_tm;
            PldpfFrame.Windows.Add(m_device.Handle);
        }

        public void Dispose()
        {
            m_device.Dispose();
            PldpfFrame.Reset();
        }

        /// <summary>
        /// Message ids posted to this test's handle, in the order they were posted.
        /// </summary>
        int[] Posted()
        {
            return User32Log.To(m_tm).Select(m => m.Msg).ToArray();
        }

        [Fact]
        public void ConnectOpensThePluggedFrameAndReadsItsScreen()
        {
            // Plugged in before this window was there to hear it.
            PldpfFrame.Windows.Clear();
            PldpfFrame.Plug('E', 800, 480);
            Assert.Equal("OO", m_device.GetName());

            Assert.True(m_device.Connect());
            // Calls is one string of entries that each end in ';'. Connect alone issues exactly
            // one entry, naming the letter given to Plug.
            Assert.Equal("Connect E;", PldpfFrame.Calls);
            Assert.Equal("Brilanix", m_device.GetName());
            Assert.Equal(new System.Windows.Size(800, 480), m_device.GetDimension());
        }

        [Fact]
        public void ConnectWithoutAFrameFails()
        {
            Assert.False(m_device.Connect());
            Assert.Equal("", PldpfFrame.Calls);
            Assert.Equal("OO", m_device.GetName());
        }

        [Fact]
        public void PostSendsThePictureToTheFrame()
        {
            PldpfFrame.Plug('E', 8, 4);
            Assert.True(m_device.Connect());
            byte[] last;
            int effect;

            using (Bitmap picture = new Bitmap(8, 4, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < 8; x++)
                    for (int y = 0; y < 4; y++)
                        picture.SetPixel(x, y, Color.FromArgb(x * 30, y * 60, 200));
                // At 8 pixels of 3 bytes a row is 24 bytes, already a multiple of 4, so there is
                // no stride padding. The 96 bytes copied from Scan0 are exactly the picture, row
                // by row.
                BitmapData data = picture.LockBits(new Rectangle(0, 0, 8, 4), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                byte[] pixels = new byte[8 * 4 * 3];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);

                // Post reads from the locked bits, so the bitmap is unlocked only after it
                // returns.
                m_device.Post(data, 3);
                picture.UnlockBits(data);

                Assert.Equal(1, PldpfFrame.FramesPosted(out last, out effect));
                Assert.Equal(pixels, last);
                Assert.Equal(3, effect);
            }

            // Raw bytes of the same size as the 8×4×3 frame, sent through the byte-array overload.
            byte[] ready = Enumerable.Range(0, 96).Select(i => (byte)i).ToArray();
            m_device.Post(ready, 1);
            Assert.Equal(2, PldpfFrame.FramesPosted(out last, out effect));
            Assert.Equal(ready, last);
            Assert.Equal(1, effect);
        }

        [Fact]
        public void FrameKeysBecomeKeyMessagesFollowedByKeyPress()
        {
            PldpfFrame.Plug('E', 800, 480);
            Assert.True(m_device.Connect());
            User32Log.Clear();

            // 't' maps to WM_KEY_NEXT and 'h' to WM_KEY_STOP, and each is followed by
            // WM_KEY_PRESS.
            PldpfFrame.PressKey('t');
            PldpfFrame.PressKey('z');
            PldpfFrame.PressKey('h');

            // 'z' is no key of the frame: nothing.
            Assert.Equal(new[] { KeyEvent.WM_KEY_NEXT, KeyEvent.WM_KEY_PRESS, KeyEvent.WM_KEY_STOP, KeyEvent.WM_KEY_PRESS }, Posted());
        }

        [Fact]
        public void ArrivalAndRemovalArePostedOnceEach()
        {
            PldpfFrame.Plug('E', 800, 480);
            // A second plug of an already-plugged frame must post nothing more; a second unplug is
            // checked the same way below.
            PldpfFrame.Plug('E', 800, 480);
            Assert.Equal(new[] { KeyEvent.WM_DEVICE_ARRIVAL }, Posted());
            Assert.Equal("Brilanix", m_device.GetName());

            PldpfFrame.Unplug();
            PldpfFrame.Unplug();
            Assert.Equal(new[] { KeyEvent.WM_DEVICE_ARRIVAL, KeyEvent.WM_DEVICE_REMOVAL }, Posted());
            Assert.Equal("OO", m_device.GetName());
        }

        [Fact]
        public void DisconnectClosesTheFrame()
        {
            PldpfFrame.Plug('E', 800, 480);
            Assert.True(m_device.Connect());

            m_device.Disconnect();

            // One Disconnect issues these four calls in this order after the Connect entry.
            Assert.Equal("Connect E;Disconnect E;CloseDevice;SafetyRemove E;CloseDevicePhysical;", PldpfFrame.Calls);
        }
    }
}
