// Stand-in for PLDPF.dll (016's frame vendor library) in the Mono runs: plugs the in-memory frame of libpldpfstub.so (pldpf.c) in and out, presses its keys, reads what was posted to it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace StandIn.PLDPF
{
    public static class PldpfFrame
    {
        public const string HardwareId = "USB\\VID_1778&PID_0701";
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        [System.Runtime.InteropServices.DllImport("PLDPF.dll")]
        private static extern void PLDPF_StandIn_Plug(byte letter, string id, int x, int y, byte fmt);
        [System.Runtime.InteropServices.DllImport("PLDPF.dll")]
        private static extern void PLDPF_StandIn_Unplug();
        [System.Runtime.InteropServices.DllImport("PLDPF.dll")]
        private static extern int PLDPF_StandIn_KeyMessage();
        [System.Runtime.InteropServices.DllImport("PLDPF.dll")]
        private static extern int PLDPF_StandIn_LastFrame(byte[] buffer, int capacity, out int length, out int effect);
        [System.Runtime.InteropServices.DllImport("PLDPF.dll")]
        private static extern void PLDPF_StandIn_Calls(StringBuilder buffer, int capacity);
        [System.Runtime.InteropServices.DllImport("PLDPF.dll")]
        private static extern void PLDPF_StandIn_Reset();

        /// <summary>
        /// The top-level windows that hear what the frame and the system broadcast (device changes,
        /// the key message): Windows sends these to every top-level window; Mono keeps no such list,
        /// so a test names its windows here.
        /// </summary>
        public static readonly List<IntPtr> Windows = new List<IntPtr>();

        /// <summary>Plugs the frame in as drive letter with the given screen, then broadcasts the device arrival.</summary>
        public static void Plug(char letter, int width, int height)
        {
            PLDPF_StandIn_Plug((byte)letter, HardwareId, width, height, 0);
            Broadcast(WM_DEVICECHANGE, (IntPtr)DBT_DEVICEARRIVAL, IntPtr.Zero);
        }

        public static void Unplug()
        {
            PLDPF_StandIn_Unplug();
            Broadcast(WM_DEVICECHANGE, (IntPtr)DBT_DEVICEREMOVECOMPLETE, IntPtr.Zero);
        }

        /// <summary>A key pressed on a connected frame: the message given to PLDPF_Connect, with the key in LParam.</summary>
        public static void PressKey(char key)
        {
            int msg = PLDPF_StandIn_KeyMessage();
            if (msg != 0)
                Broadcast(msg, IntPtr.Zero, (IntPtr)key);
        }

        /// <summary>The number of frames posted; the last one and its effect.</summary>
        public static int FramesPosted(out byte[] last, out int effect)
        {
            int length;
            PLDPF_StandIn_LastFrame(null, 0, out length, out effect);
            last = new byte[length];
            return PLDPF_StandIn_LastFrame(last, length, out length, out effect);
        }

        /// <summary>The calls that open and close the frame, in order, e.g. "Connect E;Disconnect E;".</summary>
        public static string Calls
        {
            get
            {
                StringBuilder calls = new StringBuilder(4096);
                PLDPF_StandIn_Calls(calls, calls.Capacity);
                return calls.ToString();
            }
        }

        /// <summary>No frame, nothing posted, no calls.</summary>
        public static void Reset()
        {
            PLDPF_StandIn_Reset();
            Windows.Clear();
        }

        /// <summary>Delivers the message to each window's procedure (WndProc), on the caller's thread.</summary>
        private static void Broadcast(int msg, IntPtr wParam, IntPtr lParam)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (IntPtr handle in Windows.ToArray())
            {
                Control window = Control.FromHandle(handle);
                if (window != null && !window.IsDisposed)
                    wndProc.Invoke(window, new object[] { Message.Create(handle, msg, wParam, lParam) });
            }
        }
    }
}
