// Stand-in for user32.dll in the Mono runs: reads the messages that libuser32stub.so (user32.c) recorded, through the dllmap.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace StandIn.User32
{
    public class WindowMessage
    {
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        /// <summary>True for SendMessage/SendMessageTimeout, false for PostMessage.</summary>
        public bool Sent;
    }

    public static class User32Log
    {
        [DllImport("user32.dll")]
        private static extern int User32Stub_Count();
        [DllImport("user32.dll")]
        private static extern int User32Stub_Get(int i, out IntPtr hwnd, out int msg, out IntPtr wparam, out IntPtr lparam, out int sent);
        [DllImport("user32.dll")]
        private static extern void User32Stub_Clear();

        public static void Clear()
        {
            User32Stub_Clear();
        }

        /// <summary>The messages posted or sent to one window, oldest first.</summary>
        public static List<WindowMessage> To(IntPtr hwnd)
        {
            List<WindowMessage> list = new List<WindowMessage>();
            int count = User32Stub_Count();
            for (int i = 0; i < count; i++)
            {
                IntPtr h, w, l;
                int msg, sent;
                if (User32Stub_Get(i, out h, out msg, out w, out l, out sent) != 0 && h == hwnd)
                    list.Add(new WindowMessage { Msg = msg, WParam = w, LParam = l, Sent = sent != 0 });
            }
            return list;
        }

        /// <summary>Waits up to timeoutMs for the count-th message msg to hwnd and returns it, or null.</summary>
        public static WindowMessage WaitFor(IntPtr hwnd, int msg, int timeoutMs, int count = 1)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                List<WindowMessage> found = To(hwnd).FindAll(m => m.Msg == msg);
                if (found.Count >= count)
                    return found[count - 1];
                if (DateTime.UtcNow > end)
                    return null;
                Thread.Sleep(20);
            }
        }
    }
}
