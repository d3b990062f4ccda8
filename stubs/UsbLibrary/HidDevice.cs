// Stand-in for the UsbLibrary HID library: in-memory HID devices that a test plugs in and pulls out, and whose input reports it queues.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace UsbLibrary
{
    public class HidDevice
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private static readonly List<HidDevice> present = new List<HidDevice>();
        private static readonly List<IntPtr> windows = new List<IntPtr>();

        public readonly int VendorId;
        public readonly int ProductId;
        private readonly Queue<byte[]> reports = new Queue<byte[]>();
        private bool plugged;

        public HidDevice(int vendorId, int productId)
        {
            VendorId = vendorId;
            ProductId = productId;
        }

        /// <summary>Plugs the device in and tells every registered window, as Windows does with WM_DEVICECHANGE.</summary>
        public void Plug()
        {
            lock (present)
            {
                present.Add(this);
                plugged = true;
            }
            Broadcast(DBT_DEVICEARRIVAL);
        }

        /// <summary>Pulls the device out: its unread reports are lost and its pending reads end, then the registered windows are told.</summary>
        public void Unplug()
        {
            lock (present)
                present.Remove(this);
            lock (reports)
            {
                plugged = false;
                reports.Clear();
                Monitor.PulseAll(reports);
            }
            Broadcast(DBT_DEVICEREMOVECOMPLETE);
        }

        /// <summary>An input report the device sends; the port that opened the device hands it on.</summary>
        public void QueueReport(byte[] report)
        {
            lock (reports)
            {
                reports.Enqueue(report);
                Monitor.PulseAll(reports);
            }
        }

        /// <summary>The next input report, waiting for one; null once the device is pulled out.</summary>
        internal byte[] Read()
        {
            lock (reports)
            {
                while (reports.Count == 0 && plugged)
                    Monitor.Wait(reports);
                return reports.Count > 0 ? reports.Dequeue() : null;
            }
        }

        internal static HidDevice Find(int vendorId, int productId)
        {
            lock (present)
                return present.Find(d => d.VendorId == vendorId && d.ProductId == productId);
        }

        internal static void Notify(IntPtr handle)
        {
            lock (windows)
                if (!windows.Contains(handle))
                    windows.Add(handle);
        }

        /// <summary>Delivers WM_DEVICECHANGE to each registered window's procedure (WndProc), on the caller's thread.</summary>
        private static void Broadcast(int change)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            IntPtr[] targets;
            lock (windows)
                targets = windows.ToArray();
            foreach (IntPtr handle in targets)
            {
                Control window = Control.FromHandle(handle);
                if (window != null && !window.IsDisposed)
                    wndProc.Invoke(window, new object[] { Message.Create(handle, WM_DEVICECHANGE, (IntPtr)change, IntPtr.Zero) });
            }
        }
    }
}
