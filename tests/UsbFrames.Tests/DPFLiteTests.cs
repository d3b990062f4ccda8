using System;
using System.Linq;
using System.Threading;
using DigitalFrame.MessageDefine;
using StandIn.User32;
using UsbLibrary;
using Xunit;

// The stand-in devices and the recorded window messages are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UsbFrames.Tests
{
    // 010 DPFLite on a stand-in HID device (keys, arrival, removal). Its video path needs the frame's kernel
    // driver, which this machine lacks: Connect finds no frame.
    public class DPFLiteTests : IDisposable
    {
        const int Wait = 5000;
        static int s_window = 0x7100;

        readonly DPFLite.DPFLite m_frame = new DPFLite.DPFLite();
        readonly IntPtr m_tm = new IntPtr(Interlocked.Increment(ref s_window));
        readonly HidDevice m_hid = new HidDevice(0x1778, 0x0701);

        public DPFLiteTests()
        {
            m_frame.TM_handle = m_tm;
        }

        public void Dispose()
        {
            m_hid.Unplug();
            m_frame.Dispose();
        }

        // A 16-byte HID input report: byte 8 the report type, byte 10 the key code.
        static byte[] Report(byte type, byte key)
        {
            byte[] report = new byte[16];
            report[8] = type;
            report[10] = key;
            return report;
        }

        [Fact]
        public void PluggingTheFrameInAndOutIsPostedToTheTerminalManager()
        {
            HidDevice other = new HidDevice(0x1778, 0x0702);
            other.Plug();
            other.Unplug();
            Assert.Empty(User32Log.To(m_tm));

            m_hid.Plug();
            Assert.Equal(new[] { KeyEvent.WM_DEVICE_ARRIVAL }, User32Log.To(m_tm).Select(m => m.Msg));
            Assert.Equal("DORMETRO", m_frame.GetName());

            m_hid.Unplug();
            Assert.Equal(new[] { KeyEvent.WM_DEVICE_ARRIVAL, KeyEvent.WM_DEVICE_REMOVAL }, User32Log.To(m_tm).Select(m => m.Msg));
            Assert.Equal("OO", m_frame.GetName());
        }

        [Fact]
        public void AKeyReportBecomesItsKeyMessage()
        {
            m_hid.Plug();
            m_hid.QueueReport(Report(0xD0, 0x0C));
            m_hid.QueueReport(Report(0xD1, 0x0C));

            Assert.NotNull(User32Log.WaitFor(m_tm, KeyEvent.WM_KEY_NEXT, Wait));
            // The basic-feature report before it (same code, other type) posted nothing.
            Assert.Equal(new[] { KeyEvent.WM_DEVICE_ARRIVAL, KeyEvent.WM_KEY_NEXT }, User32Log.To(m_tm).Select(m => m.Msg));
        }

        [Fact]
        public void ConnectWithoutTheFrameDriverFindsNoFrame()
        {
            IntPtr tm = new IntPtr(Interlocked.Increment(ref s_window));
            m_hid.Plug();
            using (DPFLite.DPFLite late = new DPFLite.DPFLite())
            {
                late.TM_handle = tm;
                // The HID side is looked for on Connect (the frame was there before this window).
                Assert.False(late.Connect());
                Assert.Equal(new[] { KeyEvent.WM_DEVICE_ARRIVAL }, User32Log.To(tm).Select(m => m.Msg));
                Assert.Equal("OO", late.GetName());
                Assert.Equal(new System.Windows.Size(0, 0), late.GetDimension());
            }
        }
    }
}
