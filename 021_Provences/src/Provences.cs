/*
 * Finds photo frames on the local network, keeps them in one shared list, and relays their events
 * to a UI window. An enumeration thread scans every local IP address and merges the results into
 * m_ControlDeviceInfo. It then calls ProvenceEnum, which tries to link each frame waiting in the
 * auto-connect queue. Timer callbacks, frame callbacks through MessageHandler, and public calls
 * run on several threads and all share that list and queue. Most of them copy the list with
 * ToArray before looping over it. Results reach the window at TM_handle as posted messages, with
 * string arguments passed as HGlobal pointers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows;
using System.Timers;

namespace Provences
{
    /// <summary>
    /// Derives from Form so it owns a window handle, and WM_DEVICECHANGE reaches DefWndProc below.
    /// The frame logic itself does not use the form's visual parts.
    /// </summary>
    public class Provences : Form
    {
        // define windows message ids
        private const int WM_DEVICECHANGE = 0x219;
        /// <summary>
        /// The two wParam values of WM_DEVICECHANGE that DefWndProc tests for.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// The shared list of known frames. The enumeration thread, timer callbacks, frame
        /// callbacks and public methods all read and write it. Loops that remove or replace entries
        /// usually walk a ToArray snapshot, so a change made by another thread does not break their
        /// enumerator. The snapshot holds the same DeviceInfo objects, so flags set through it
        /// change the live entries.
        /// </summary>
        private List<DeviceInfo> m_ControlDeviceInfo = new List<DeviceInfo>();
        /// <summary>
        /// Set by a successful LinkDevice and cleared by a completed device removal in DefWndProc.
        /// GetName reports "Provence" only while this is true.
        /// </summary>
        private Boolean m_deviceactive = false;

        /// <summary>
        /// Holds the result of the latest Provence_CheckAlive call in CheckHeartBeat. Zero means
        /// the frame answered. OnHeartbeatTimedEvent resets it before each check.
        /// </summary>
        private int m_heartbeat = 0;
        /// <summary>
        /// Drives reconnection. When it elapses, OnTimedEvent calls Connect(false), which
        /// enumerates and then runs ProvenceEnum. ProvenceEnum starts the timer again while entries
        /// remain queued. SetData shortens the interval to 100 ms, and OnTimedEvent restores 10 s.
        /// </summary>
        private System.Timers.Timer m_EnumTimer = new System.Timers.Timer(10000);
        /// <summary>
        /// Its handler starts one CheckHeartBeat pass on a new thread and stops the timer.
        /// EVENT_DISCONNECT in MessageHandler also stops it.
        /// </summary>
        private System.Timers.Timer m_HeartbeatTimer = new System.Timers.Timer(10000);
        /// <summary>
        /// After 60 s, its handler clears IsTransmit on every entry that is transmitting but no
        /// longer connected.
        /// </summary>
        private System.Timers.Timer m_TransmitTimeout = new System.Timers.Timer(60000);
        private System.Timers.Timer m_CheckDeviceStatus = new System.Timers.Timer(10000);
        /// <summary>
        /// Auto-connect queue of Hashtables, each with a "GUID" string key. Hashtable does not
        /// override Equals, so Contains finds only the same instance. Two tables holding the same
        /// GUID can both be queued. In ProvenceEnum, the first one for a device decides the
        /// outcome.
        /// </summary>
        private List<Hashtable> m_AutoConnectDevice = new List<Hashtable>();
        /// <summary>
        /// Starts as a fresh GUID string. EVENT_KEY overwrites it with the sending frame's id. The
        /// 'y' key, editor-mode and set-time branches of MessageHandler read it, so they act on
        /// whichever frame sent the latest key.
        /// </summary>
        private string deviceid = Guid.NewGuid().ToString();

        /// <summary>
        /// Reading Handle in the constructor creates the window on the constructing thread. That
        /// thread's message loop is the one that delivers WM_DEVICECHANGE to DefWndProc.
        /// </summary>
        private IntPtr ParentHandle;
        /// <summary>
        /// Host id loaded from or written to the registry in the constructor. Its bytes go to every
        /// Provence_EnumDevice call.
        /// </summary>
        private Guid m_MonacoID;

        /// <summary>
        /// The one enumeration thread. Connect and LinkDevice check IsAlive and the thread name
        /// "EnumerateThread" so that a second scan does not start while one runs.
        /// </summary>
        private Thread EnumerateDeviceThread = null;
        /// <summary>
        /// True while LinkDevice is trying to connect. Connect returns without scanning while it is
        /// set, and other LinkDevice calls return early.
        /// </summary>
        private bool linking = false;
        /// <summary>
        /// Window that receives every notification from this class. While it is IntPtr.Zero,
        /// PostMessage puts messages on the posting thread's own queue instead of a window.
        /// </summary>
        public IntPtr TM_handle = IntPtr.Zero;
        private int x = 0;

        /// <summary>
        /// Static, so it is shared by every instance. Each LinkDevice call first resets it to the
        /// text of a default Guid. It then holds the handle field of the frame being linked.
        /// </summary>
        public static string nowusehandle = string.Empty;

        #region Win32 API for message ids
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string lpString);
        /// <summary>
        /// SendMessage blocks until the target window has handled the message. PostMessage queues
        /// the message and returns at once. Strings go as pointers from
        /// Marshal.StringToHGlobalAuto. This class does not free them, so the receiving window owns
        /// that memory.
        /// </summary>
        [DllImport("User32.Dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        [DllImport("User32.Dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.Dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        [DllImport("User32.Dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        #endregion

        /// <summary>
        /// Wires the four timer handlers before any timer can run, creates the window handle, and
        /// loads the host id. None of the timers is started here.
        /// </summary>
        public Provences()
        {
            m_EnumTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            m_HeartbeatTimer.Elapsed += new ElapsedEventHandler(OnHeartbeatTimedEvent);
            m_TransmitTimeout.Elapsed += new ElapsedEventHandler(OnTransmitTimeoutEvent);
            m_CheckDeviceStatus.Elapsed += new ElapsedEventHandler(OnCheckDeviceStatusEvent);

            ParentHandle = this.Handle;

            // Registry.GetValue returns null when the key or the value is absent. In that case a
            // new id is generated and stored, so this host offers the same id to frames on later
            // runs.
            string val = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\My Application", "MonacoID", null);
            if (val == null)
            {
                val = Guid.NewGuid().ToString();
                Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\My Application", "MonacoID", val);
            }

            // Throws FormatException if the stored registry value is not a valid GUID string.
            m_MonacoID = new Guid(val);
        }

        /// <summary>
        /// Starts a background scan and returns true on every path, including when a scan is
        /// already running or a link is in progress. It passes true to EnumerateDevice, so
        /// WM_LIST_DEVICE_RES is posted once the list is refreshed.
        /// </summary>
        public bool Connect(bool _needres)
        {
            // Stopped first so the reconnect timer cannot fire during the scan. ProvenceEnum
            // restarts it at the end of the scan if frames are still queued.
            m_EnumTimer.Stop();

            if ((EnumerateDeviceThread != null) && EnumerateDeviceThread.IsAlive)
            {
                return true;
            }
            else if ((Thread.CurrentThread.Name == "EnumerateThread") && Thread.CurrentThread.IsAlive)
            {
                return true;
            }
            else
            {
                // A scan replaces list entries, so it is not started while LinkDevice is
                // connecting one of them.
                if (linking)
                {
                    return true;
                }

                EnumerateDeviceThread = new Thread(EnumerateDevice);
                EnumerateDeviceThread.Name = "EnumerateThread";
                EnumerateDeviceThread.IsBackground = true;
                try
                {
                    // Any exception from Start is swallowed, and the method still reports true.
                    EnumerateDeviceThread.Start(true);
                }
                catch (Exception)
                {
                }

                return true;
            }
        }

        /// <summary>
        /// Runs on the enumeration thread. The argument is a boxed bool that says whether to post
        /// WM_LIST_DEVICE_RES at the end. Steps: scan all local addresses, mark every known entry
        /// not found, drop or report frames that are unpaired, unmatched or pairing, merge the rest
        /// into the control list, then try queued auto-connects.
        /// </summary>
        private void EnumerateDevice(object o)
        {
            bool result = (bool)o;

            List<DeviceInfo> deviceinfo = new List<DeviceInfo>();

            // Each address of this host is scanned. Results from all of them are added to one
            // list, in address order.
            IPHostEntry localHost = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress[] temp = localHost.AddressList;
            for (int i = 0; i < temp.Length; i++)
            {
                deviceinfo.AddRange(DeviceInfo.Provence_EnumDevice(temp[i], m_MonacoID.ToByteArray(), MessageHandler));
            }

            //順便取得裝置資訊與更新狀態
            for (int k = 0; k < m_ControlDeviceInfo.Count; k++)
            {
                // Cleared before the merge. Entries not seen in this scan keep false, while merged
                // and connected entries are set back to true below.
                m_ControlDeviceInfo[k].IsFound = false;
            }

            // Walks backward because the unpaired branch calls RemoveAt(i), and this keeps the
            // indexes still to be visited in place. Id is the position in the raw scan. With three
            // results where index 1 is unpaired, the remaining entries keep Ids "0" and "2".
            for (int i = deviceinfo.Count - 1; i >= 0; i--)
            {
                deviceinfo[i].Id = i.ToString();
                deviceinfo[i].DeviceName = String.Empty;
                deviceinfo[i].IsFound = true;

                // An unmatched or unpaired frame is forgotten. Its control entry is disconnected,
                // reported to the UI and removed. It is also dropped from the scan, so the merge
                // below does not add it back.
                if (deviceinfo[i].PairStatus == Pair_Status.UNMATCH ||
                    deviceinfo[i].PairStatus == Pair_Status.UNPAIR)
                {
                    // Copied so that Remove on the live list inside the foreach does not
                    // invalidate the enumerator.
                    List<DeviceInfo> controlDevices = new List<DeviceInfo>();
                    controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
                    foreach (DeviceInfo info in controlDevices)
                    {
                        if (info.DeviceID == deviceinfo[i].DeviceID)
                        {
                            info.IsConnect = false;
                            info.IsTransmit = false;
                            info.IsFound = false;
                            info.IsSync = false;

                            if (info.TimeoutCounter > 0)
                            {
                                info.TimeoutCounter = 0;
                            }

                            // Called before removal, while the entry is still reachable, so the
                            // frame's link is closed.
                            info.Provence_Disconnect();

                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                                Marshal.StringToHGlobalAuto("Provence"),
                                Marshal.StringToHGlobalAuto(deviceinfo[i].DeviceID.ToString()));

                            m_ControlDeviceInfo.Remove(info);

                            break;
                        }
                    }

                    // If the frame also waits in the auto-connect queue, another removal message
                    // is posted. The whole queue is then cleared, including entries for other
                    // frames.
                    List<Hashtable> autoConnectDevices = new List<Hashtable>();
                    autoConnectDevices.AddRange(m_AutoConnectDevice.ToArray());
                    int index;
                    for (index = 0; index < autoConnectDevices.Count; index++)
                    {
                        if (deviceinfo[i].DeviceID.ToString() == (String)autoConnectDevices[index]["GUID"])
                        {
                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                                Marshal.StringToHGlobalAuto("Provence"),
                                Marshal.StringToHGlobalAuto(deviceinfo[i].DeviceID.ToString()));

                            m_AutoConnectDevice.Clear();
                        }
                    }

                    deviceinfo.RemoveAt(i);
                }
                else if (deviceinfo[i].PairStatus == Pair_Status.PAIRING)
                {
                    List<DeviceInfo> controlDevices = new List<DeviceInfo>();
                    controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
                    foreach (DeviceInfo info in controlDevices)
                    {
                        if (info.DeviceID == deviceinfo[i].DeviceID)
                        {
                            info.IsConnect = false;
                            info.IsTransmit = false;
                            info.IsFound = false;
                            info.IsSync = false;

                            if (info.TimeoutCounter > 0)
                            {
                                info.TimeoutCounter = 0;
                            }

                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                                Marshal.StringToHGlobalAuto("Provence"),
                                Marshal.StringToHGlobalAuto(deviceinfo[i].DeviceID.ToString()));

                            m_ControlDeviceInfo.Remove(info);

                            break;
                        }
                    }

                    List<Hashtable> autoConnectDevices = new List<Hashtable>();
                    autoConnectDevices.AddRange(m_AutoConnectDevice.ToArray());
                    int index;
                    for (index = 0; index < autoConnectDevices.Count; index++)
                    {
                        if (deviceinfo[i].DeviceID.ToString() == (String)autoConnectDevices[index]["GUID"])
                        {
                            // This branch passes the frame's DeviceType as the first string. The
                            // unpaired branch passes the fixed "Provence" instead.
                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                                Marshal.StringToHGlobalAuto(deviceinfo[i].DeviceType),
                                Marshal.StringToHGlobalAuto(deviceinfo[i].DeviceID.ToString()));

                            m_AutoConnectDevice.Clear();
                        }
                    }
                }


            }

            // Scan results replace matching control entries that are not connected; devices
            // never seen before are appended. Control entries missing from this scan stay in the
            // list with IsFound false.
            for (int i = 0; i < deviceinfo.Count; i++)
            {
                bool hasfound = false;
                for (int j = 0; j < m_ControlDeviceInfo.Count; j++)
                {
                    if (deviceinfo[i].DeviceID.Equals(m_ControlDeviceInfo[j].DeviceID))
                    {
                        //update id and status

                        m_ControlDeviceInfo[j].Id = deviceinfo[i].Id;

                        // A connected entry holds the frame's link, so it is kept and only marked
                        // found.
                        if (m_ControlDeviceInfo[j].IsConnect)
                        {
                            m_ControlDeviceInfo[j].IsFound = true;
                            hasfound = true;
                            break;
                        }

                        // Defaults used when the old entry's values are false or null. A null
                        // DeviceName becomes an empty string, so the copy never carries null
                        // forward.
                        bool status = false;
                        string devname = "";
                        bool discstat = false;

                        if (m_ControlDeviceInfo[j].IsTransmit)
                            status = m_ControlDeviceInfo[j].IsTransmit;

                        if (m_ControlDeviceInfo[j].DeviceName != null)
                            devname = m_ControlDeviceInfo[j].DeviceName;

                        if (m_ControlDeviceInfo[j].IsDisconnectByMonaco)
                            discstat = m_ControlDeviceInfo[j].IsDisconnectByMonaco;

                        // A known entry that is not connected is swapped for the fresh scan result
                        // at its own index, so threads reading the list by index meanwhile see
                        // neither a shorter list nor shifted entries. IsTransmit, DeviceName and
                        // IsDisconnectByMonaco are read first and copied onto the new object. Any
                        // other state on the old object is lost.
                        Error err = m_ControlDeviceInfo[j].Provence_Disconnect();

                        // Copied after Provence_Disconnect on the old object, so the new entry
                        // starts unconnected but keeps these three user-facing states.
                        deviceinfo[i].IsTransmit = status;
                        deviceinfo[i].DeviceName = devname;
                        deviceinfo[i].IsDisconnectByMonaco = discstat;

                        deviceinfo[i].IsFound = true;
                        m_ControlDeviceInfo[j] = deviceinfo[i];
                        hasfound = true;
                        break;
                    }
                }
                if (!hasfound)
                {
                    // A frame not yet in the list is appended with IsFound true and its scan-time
                    // flags.
                    m_ControlDeviceInfo.Add(deviceinfo[i]);
                }
            }

            // Runs on this thread after the merge, so queued frames are linked against the
            // refreshed entries.
            ProvenceEnum();

            // Connect and LinkDevice both start this thread with true. This message therefore
            // follows each scan they start.
            if (result)
                PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_LIST_DEVICE_RES, 0, 0);
        }

        /// <summary>
        /// Return codes: 0 linked; -1 no matching entry, a connect failure, an exception, or a link
        /// already in progress when fromconnect is false; -2 when fromconnect is true and a link or
        /// scan is busy or the list is empty; -3 when the firmware version is too old. Every path
        /// that sets linking clears it again before returning.
        /// </summary>
        public int LinkDevice(string guid, bool fromconnect)
        {
            int iRet = -1;

            nowusehandle = new Guid().ToString();
            
            // A concurrent link gives -2 to callers that asked through fromconnect and -1 to all
            // others, such as ProvenceEnum.
            if (linking)
            {
                if (fromconnect)
                    return -2;

            }
            if (linking)
            {
                return iRet;
            }

            linking = true;
            

            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            // With an empty list and fromconnect true, a scan is started or found running, and -2
            // is returned. Linking is not attempted until that scan has filled the list. With
            // fromconnect false, the loop below finds nothing and returns -1.
            if (m_ControlDeviceInfo.Count == 0)
            {
                if (fromconnect) {
                    if ((EnumerateDeviceThread != null) && EnumerateDeviceThread.IsAlive)
                    {
                        linking = false;
                        return -2;
                    }
                    else if ((Thread.CurrentThread.Name == "EnumerateThread") && Thread.CurrentThread.IsAlive)
                    {
                        linking = false;
                        return -2;
                    }
                    else
                    {
                        m_EnumTimer.Stop();
                        
                        EnumerateDeviceThread = new Thread(EnumerateDevice);
                        EnumerateDeviceThread.Name = "EnumerateThread";
                        EnumerateDeviceThread.IsBackground = true;

                        // Unlike Connect, the start is not wrapped in a try. An exception here
                        // leaves linking set to true.
                        EnumerateDeviceThread.Start(true);

                        linking = false;
                        return -2;
                    }
                }
            }
            

            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());

            try
            {
                foreach (DeviceInfo info in controlDevices)
                {
                    if (info.DeviceID.ToString() == guid)
                    {
                        // Cleared so that a later EVENT_DISCONNECT for this frame queues it for
                        // automatic reconnection again.
                        if (info.IsDisconnectByMonaco)
                        {
                            info.IsDisconnectByMonaco = false;
                        }
                        nowusehandle = info.handle;

                        // Provence_Connect must succeed before the firmware check. A version below
                        // the minimum returns -3 without setting IsConnect or m_deviceactive.
                        if (info.Provence_Connect() == Error.PLERROR_SUCCESS)
                        {
                            if (!CheckFirmwareVersion(info.FirmwareVersion))
                            {
                                linking = false;
                                return -3;
                            }
                            info.IsConnect = true;
                            info.TimeoutCounter = 0;
                            m_deviceactive = true;
                            iRet = 0;
                        }
                        // Only the first entry with this GUID is tried, whatever the outcome.
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            linking = false;
            return iRet;
        }

        /// <summary>
        /// Sends the picture to every frame that is both connected and transmitting. Each frame
        /// gets its own background thread and its own Hashtable. All the threads share the same bmp
        /// array.
        /// </summary>
        public void Post(string guid, byte[] bmp, int effect, string photoid)
        {
            List<DeviceInfo> deviceinfo = new List<DeviceInfo>();
            deviceinfo.AddRange(m_ControlDeviceInfo.ToArray());

            foreach (DeviceInfo device in deviceinfo)
            {
                if (device.IsConnect && device.IsTransmit)
                {
                    Hashtable hash = new Hashtable();
                    hash.Add("GUID", device.DeviceID.ToString());
                    hash.Add("BMP", bmp);
                    hash.Add("EFFECT", effect);
                    hash.Add("PHOTOID", photoid);
                    // use another thread to send BMP, avoid blocking transition effect
                    new Thread(SendPicture) { IsBackground = true }.Start(hash);
                }
            }
        }

        /// <summary>
        /// A fixed size, whichever frame is connected.
        /// </summary>
        public Size GetDimension()
        {
            return new Size(800, 480);
        }
        /// <summary>
        /// "Provence" once a link has succeeded and no completed device removal has arrived since.
        /// Otherwise "OO".
        /// </summary>
        public string GetName()
        {
            if (m_deviceactive)
                return "Provence";

            return ("OO");
        }

        /// <summary>
        /// Returns 90 for any id.
        /// </summary>
        public int GetDeviceAngle(string deviceid)
        {
            return 90;
        }

        /// <summary>
        /// Callback given to Provence_EnumDevice and called with frame events. The first chain
        /// handles card change, rotate, disconnect, key and request events. The second part then
        /// acts on keymsg. For events other than EVENT_KEY, keymsg keeps the values from new
        /// ItemHead(), and the mode checks below test those values.
        /// </summary>
        public void MessageHandler(DeviceInfo device, ProvenceEvent e, object data, object data2)
        {
            string threaddeviceid = device.DeviceID.ToString();

            ItemHead keymsg = new ItemHead();
            // Type message and press key
            if (e == ProvenceEvent.EVENT_CARD_CHG)
            {
                // mvoe attribute of receving tmsg to UI thread
                PostMessage(TM_handle, 32813,
                    Marshal.StringToHGlobalAuto(threaddeviceid),
                    Marshal.StringToHGlobalAuto(null));
            }
            else if (e == ProvenceEvent.EVENT_ROTATE)
            {
                // The rotate payload is the angle as UTF-8 text. For example, the bytes of "180"
                // give 180. Text that does not parse gives -1.
                byte[] tmp = data2 as byte[];
                string strData = "EVENT_ROTATE";
                for (int i = 0; i < tmp.Length; i++)
                {
                    strData += tmp[i].ToString("X") + ", ";
                }
                string s = System.Text.Encoding.UTF8.GetString(tmp, 0, tmp.Length);
                int angle;
                if (!int.TryParse(s, out angle))
                    angle = -1;

                List<DeviceInfo> controlDevices = new List<DeviceInfo>();
                controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
                foreach (DeviceInfo info in controlDevices)
                {
                    // One message is posted for each entry that is transmitting or connected. Each
                    // carries the sender's id and angle, so three such entries produce three
                    // identical messages.
                    if (info.IsTransmit || info.IsConnect)
                    {
                        // mvoe attribute of receving tmsg to UI thread
                        PostMessage(TM_handle, 32815,
                            Marshal.StringToHGlobalAuto(threaddeviceid),
                            Marshal.StringToHGlobalAuto(angle.ToString()));
                    }
                }

            }
            else if (e == ProvenceEvent.EVENT_DISCONNECT)
            {
                // Stops the heartbeat timer so no alive check runs against the frame that just
                // dropped.
                m_HeartbeatTimer.Stop();
                // mvoe attribute of receving tmsg to UI thread
                PostMessage(TM_handle, 32819,
                    Marshal.StringToHGlobalAuto(threaddeviceid), IntPtr.Zero);

                for (int i = 0; i < m_ControlDeviceInfo.Count; i++)
                {
                    if (m_ControlDeviceInfo[i].DeviceID == device.DeviceID)
                    {
                        // A sync in progress is answered with result 1 before the flags are
                        // cleared. This ensures the frame is not left waiting for one.
                        if (m_ControlDeviceInfo[i].IsSync)
                        {
                            m_ControlDeviceInfo[i].Provence_SendSyncResult(1);
                            m_ControlDeviceInfo[i].IsSync = false;
                        }

                        m_ControlDeviceInfo[i].IsConnect = false;
                        m_ControlDeviceInfo[i].IsFound = false;
                        m_ControlDeviceInfo[i].IsSync = false;

                        if (m_ControlDeviceInfo[i].TimeoutCounter > 0)
                        {
                            m_ControlDeviceInfo[i].TimeoutCounter = 0;
                        }

                        // data carries the frame's pair status. UNPAIR removes the frame and
                        // reports it as removed. Any other status queues it for reconnection,
                        // unless DisconnectDevice set IsDisconnectByMonaco, and restarts the 10 s
                        // reconnect timer.
                        Pair_Status paired = (Pair_Status)data;
                        if (paired == Pair_Status.UNPAIR)
                        {
                            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
                            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
                            foreach (DeviceInfo info in controlDevices)
                            {
                                if (info.DeviceID == device.DeviceID)
                                {
                                    info.IsConnect = false;
                                    info.IsTransmit = false;
                                    info.IsFound = false;
                                    info.IsSync = false;

                                    if (info.TimeoutCounter > 0)
                                    {
                                        info.TimeoutCounter = 0;
                                    }

                                    // mvoe attribute of receving tmsg to UI thread
                                    PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                                        Marshal.StringToHGlobalAuto("Provence"),
                                        Marshal.StringToHGlobalAuto(m_ControlDeviceInfo[i].DeviceID.ToString()));

                                    m_ControlDeviceInfo.Remove(info);

                                    break;
                                }
                            }
                            break;
                        }
                        else
                        {
                            Hashtable hash = new Hashtable();
                            hash.Add("GUID", m_ControlDeviceInfo[i].DeviceID.ToString());
                            if (!m_AutoConnectDevice.Contains(hash) && !m_ControlDeviceInfo[i].IsDisconnectByMonaco)
                            {
                                m_AutoConnectDevice.Add(hash);
                            }

                            // Stop then Start resets the countdown, so the reconnect attempt comes
                            // a full interval after this disconnect.
                            m_EnumTimer.Stop();
                            m_EnumTimer.Start();
                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, 32817,
                                Marshal.StringToHGlobalAuto(m_ControlDeviceInfo[i].DeviceID.ToString()),
                                Marshal.StringToHGlobalAuto(""));
                            break;
                        }
                    }
                    
                }
            }
            else if (e == ProvenceEvent.EVENT_KEY)
            {
                // data is the key header. The sender's id is stored in the shared deviceid field,
                // which the 'y', editor and set-time branches below read.
                keymsg = (ItemHead)data;
                deviceid = device.DeviceID.ToString();
            }
            else if (e == ProvenceEvent.EVENT_REQUEST) //PFP query
            {
                // Only request strings containing "<PFP>" are forwarded. SendMessage blocks this
                // callback until the UI has parsed the text. The literal "\\t" is a backslash
                // followed by t, not a tab, and every such pair is removed.
                string cmd = data as string;

                if (cmd != null && cmd.IndexOf("<PFP>") != -1)
                {
                    SendMessage(TM_handle, (int)DigitalFrame.MessageDefine.SETTING_MSG.MSG_XMLPARSER,
                        Marshal.StringToHGlobalAuto(threaddeviceid),
                        Marshal.StringToHGlobalAuto(cmd.Replace("\\t", string.Empty)));
                }
            }

            // Map keys to the different key codes.
            if ((keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_VIEWER) ||
                (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_QUICKKEY) ||
                (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SETTING) ||
                (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SLIDESHOW))
            {
                List<DeviceInfo> controlDevices = new List<DeviceInfo>();
                controlDevices.AddRange(m_ControlDeviceInfo.ToArray());

                if (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SETTING ||
                    keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SLIDESHOW)
                {
                    // In setting and slideshow modes, the payload is an index as UTF-8 text. For
                    // example, "12" gives 12. A missing or unparsable payload gives -1, which is
                    // passed as wParam to the index-carrying key messages.
                    byte[] payload = data2 as byte[];

                    string strData = keymsg.key_setvalue.ToString();
                    if (payload != null)
                    {
                        for (int i = 0; i < payload.Length; i++)
                        {
                            strData += payload[i].ToString("X") + ", ";
                        }
                    }
                    string str = string.Empty;
                    if (payload != null)
                        str = System.Text.Encoding.UTF8.GetString(payload, 0, payload.Length);

                    int indexValue;
                    if (!int.TryParse(str, out indexValue))
                    {
                        indexValue = -1;
                    }

                    // Each key character becomes one UI key message. 'u' depends on the mode:
                    // slideshow posts play, and setting posts pause.
                    if (keymsg.key_setvalue == 't')
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_NEXT,
                                    indexValue,
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'r')
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PRE,
                                    indexValue,
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'n') // FQRD_UP_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_UP,
                                    0,
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'm') // FQRD_DOWN_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_DOWN,
                                    0,
                                    0);
                    }
                    else if (keymsg.key_setvalue == ']') // FQRD_GOTO_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_GOTO,
                                    indexValue,
                                    0);
                    }
                    else if (keymsg.key_setvalue == '[') // FQRD_SAVE_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_SAVE,
                                    0,
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'f') // FQRD_ROTATE_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_ROTATE,
                                    indexValue,
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'p') // FQRD_TEXT_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_TEXT,
                                    indexValue,
                                    0);
                    }
                    else if (keymsg.key_setvalue == ';') // FQRD_REFRESH_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_REFRESH,
                                    0,
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'u' && keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SLIDESHOW) // SLDSHW_PLAY_KEY
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PLAY,
                                    indexValue,   //byte type
                                    0);
                    }
                    else if (keymsg.key_setvalue == 'u' && keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SETTING) // WRK_PAUSE_KEY = QAKEY_SLIDE_PAUSE
                    {
                        PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PAUSE,
                                    indexValue,   //byte type
                                    0);
                    }
                }
                else if (keymsg.key_setvalue == 'y')
                {
                    foreach (DeviceInfo info in controlDevices)
                    {
                        if (info.DeviceID.ToString() == deviceid && info.IsConnect && info.IsTransmit)
                        {
                            info.IsTransmit = false;

                            // send pause key
                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PAUSE,
                                        0,
                                        0);
                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, 32794,
                                        Marshal.StringToHGlobalAuto(info.DeviceID.ToString()),
                                        IntPtr.Zero);
                            break;
                        }
                    }
                }
                else if (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_VIEWER)
                {
                    foreach (DeviceInfo info in controlDevices)
                    {
                        // Viewer keys match the frame that sent them.
                        if (info.DeviceID.ToString() == threaddeviceid && info.IsConnect && info.IsTransmit)
                        {
                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, 32794,
                                        Marshal.StringToHGlobalAuto(info.DeviceID.ToString()),
                                        IntPtr.Zero);
                            break;
                        }
                    }
                }
                else if (keymsg.key_setvalue == 'z' && keymsg.cur_index == 0) // SETTING WK_MACRO2_KEY
                {
                    foreach (DeviceInfo info in controlDevices)
                    {
                        if (info.IsConnect && info.IsTransmit)
                        {
                            // send pause key
                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PAUSE,
                                        -1,
                                        0);
                            break;
                        }
                    }
                }
                else if (keymsg.key_setvalue == 'z' && keymsg.cur_index == 1) // SETTING WK_MACRO2_KEY
                {
                    foreach (DeviceInfo info in controlDevices)
                    {
                        if (info.IsConnect && info.IsTransmit)
                        {
                            // send play key
                            PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PLAY,
                                        -1,
                                        0);
                            break;
                        }
                    }
                }
            }

            else
            {
                // Editor Mode
                if (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_EDITOR)
                {
                    if (keymsg.key_setvalue == 'p') // FQT_ENTEREDITOR_KEY
                    {
                        // type_setindex 0 sends the shared deviceid with an empty string. Other
                        // values send the sender's id and the event's data as text.
                        if (keymsg.type_setindex == 0)
                        {
                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, 32805,
                                Marshal.StringToHGlobalAuto(deviceid),
                                Marshal.StringToHGlobalAuto(""));
                        }
                        else
                            PostMessage(TM_handle, 32809,
                                Marshal.StringToHGlobalAuto(threaddeviceid),
                                Marshal.StringToHGlobalAuto(data as string));
                    }
                    else if (keymsg.key_setvalue == 'y') // FQT_EXITEDITOR_KEY
                    {
                        if (keymsg.type_setindex == 0)
                        {
                            PostMessage(TM_handle, 32810,
                                Marshal.StringToHGlobalAuto(threaddeviceid),
                                Marshal.StringToHGlobalAuto(data as string));                  
                        }
                        else
                            PostMessage(TM_handle, 32811,
                                Marshal.StringToHGlobalAuto(threaddeviceid),
                                Marshal.StringToHGlobalAuto(data as string));
                    }
                    else
                    {
                        System.Console.WriteLine("Unknowed key:" + keymsg.key_setvalue);
                    }

                }
                // Set time mode
                else if (keymsg.mode == (int)DigitalFrame.MessageDefine.KeyDef.KEY_MODE.MODE_SETTIME)
                {
                    // Runs on a background thread, for the frame whose id was last stored by
                    // EVENT_KEY.
                    ProvenceSetTime(deviceid);
                }
            }
        }

        /// <summary>
        /// Only device-change messages are treated specially. An arrival returns without calling
        /// base.DefWndProc, so default handling is skipped for it. A completed removal clears
        /// m_deviceactive, and GetName falls back to "OO".
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            if (m.Msg == WM_DEVICECHANGE)
            {
                // Issued when a device is connected or removed.
                if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL)
                {
                    return;
                }
            }
            if (m.Msg == WM_DEVICECHANGE)
            {
                if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                {
                    if (m_deviceactive)
                    {
                        m_deviceactive = false;
                        Console.WriteLine("device removed");
                    }
                }
            }

            base.DefWndProc(ref m);
        }

        /// <summary>
        /// The snapshot is taken on the calling thread. The time is read on the worker thread when
        /// it reaches the matching frame.
        /// </summary>
        public void ProvenceSetTime(string guid)
        {
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            new Thread(() =>
            {
                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == guid)
                    {
                        info.Provence_SetTime(DateTime.Now);
                        break;
                    }
                }
            }) { IsBackground = true}.Start();
        }

        /// <summary>
        /// Returns the live shared list, not a copy. Changes made by the caller affect every thread
        /// in this class.
        /// </summary>
        public List<DeviceInfo> GetDeviceInfoList()
        {
            return m_ControlDeviceInfo;
        }

        /// <summary>
        /// Copies user-editable fields onto the first entry with the same DeviceID. IsSync,
        /// IsFound, TimeoutCounter and IsDisconnectByMonaco are left unchanged. A device not in the
        /// list is ignored.
        /// </summary>
        public void SetDeviceInfoList(DeviceInfo device)
        {
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in controlDevices)
            {
                if (info.DeviceID.Equals(device.DeviceID))
                {
                    info.Angle = device.Angle;
                    info.DeviceName = device.DeviceName;
                    info._deviceID = device.DeviceID.ToByteArray();
                    info.Id = device.Id;
                    info._deviceAddr = device._deviceAddr;
                    info.IsChecked = device.IsChecked;
                    info.IsConnect = device.IsConnect;
                    info.IsTransmit = device.IsTransmit;
                    info.Resolution = device.Resolution;
                    info.PhotoLibraryLocation = device.PhotoLibraryLocation;
                    break;
                }
            }
        }

        /// <summary>
        /// Matches on the Guid property, not on DeviceID as most other methods do. Frame errors are
        /// mapped to UI codes: three disk errors map to their own codes, and other failures map to
        /// MSG_FALSE. With no match, ret stays PLERROR_SUCCESS, so MSG_OK is returned.
        /// </summary>
        public int CreateChannel(string guid, string xml)
        {
            Error ret = Error.PLERROR_SUCCESS;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.Guid == guid)
                {
                    ret = info.Provence_CreateChannel(xml);
                    break;
                }
            }
            if (ret == Error.PLERROR_DISK_READONLY)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_READONLY;
            }
            else if (ret == Error.PLERROR_DISK_FULL)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_FULL;
            }
            else if (ret == Error.PLERROR_DISK_INTERNAL_ERROR)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
            }
            else if (ret != Error.PLERROR_SUCCESS)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_FALSE;
            }
            return DigitalFrame.MessageDefine.ErrorMsg.MSG_OK;
        }

        /// <summary>
        /// Same matching and error mapping as CreateChannel, for an album inside the given channel.
        /// </summary>
        public int CreateAlbum(string guid, string channelid, string xml)
        {
            Error ret = Error.PLERROR_SUCCESS;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.Guid == guid)
                {
                    ret = info.Provence_CreateAlbum(channelid, xml);
                    break;
                }
            }
            if (ret == Error.PLERROR_DISK_READONLY)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_READONLY;
            }
            else if (ret == Error.PLERROR_DISK_FULL)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_FULL;
            }
            else if (ret == Error.PLERROR_DISK_INTERNAL_ERROR)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
            }
            else if (ret != Error.PLERROR_SUCCESS)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_FALSE;
            }
            return DigitalFrame.MessageDefine.ErrorMsg.MSG_OK;
        }

        /// <summary>
        /// Same matching and error mapping as CreateChannel, for a file description at the given
        /// path.
        /// </summary>
        public int CreateFileDescription(string guid, string path, string xml)
        {
            Error ret = Error.PLERROR_SUCCESS;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.Guid == guid)
                {
                    ret = info.Provence_CreateFileDescription(path, xml);
                    break;
                }
            }
            if (ret == Error.PLERROR_DISK_READONLY)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_READONLY;
            }
            else if (ret == Error.PLERROR_DISK_FULL)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_FULL;
            }
            else if (ret == Error.PLERROR_DISK_INTERNAL_ERROR)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
            }
            else if (ret != Error.PLERROR_SUCCESS)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_FALSE;
            }
            return DigitalFrame.MessageDefine.ErrorMsg.MSG_OK;
        }

        /// <summary>
        /// Same matching and error mapping as CreateChannel, for a file at the given path.
        /// </summary>
        public int CreateFile(string guid, string path, string xml)
        {
            Error ret = Error.PLERROR_SUCCESS;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.Guid == guid)
                {
                    ret = info.Provence_CreateFile(path, xml);
                    break;
                }
            }
            if (ret == Error.PLERROR_DISK_READONLY)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_READONLY;
            }
            else if (ret == Error.PLERROR_DISK_FULL)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_FULL;
            }
            else if (ret == Error.PLERROR_DISK_INTERNAL_ERROR)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
            }
            else if (ret != Error.PLERROR_SUCCESS)
            {
                return DigitalFrame.MessageDefine.ErrorMsg.MSG_FALSE;
            }
            return DigitalFrame.MessageDefine.ErrorMsg.MSG_OK;
        }

        /// <summary>
        /// Returns false when no entry's Guid matches. Otherwise it returns the frame's own lock
        /// result for the given wait.
        /// </summary>
        public bool AcquireDeviceLock(string guid, int milliseconds)
        {
            bool ret = false;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.Guid == guid)
                {
                    ret = info.AcquireDeviceLock(milliseconds);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true whether or not an entry matched.
        /// </summary>
        public bool ReleaseDeviceLock(string guid, int milliseconds)
        {
            bool ret = true;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.Guid == guid)
                {
                    info.ReleaseDeviceLock();
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// True only for a frame that is both transmitting and connected. An unknown id or a frame
        /// that is not transmitting gives false.
        /// </summary>
        public bool GetLinkStatus(string guid)
        {
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid && info.IsTransmit)
                {
                    return info.IsConnect;
                }
            }

            return false;
        }

        /// <summary>
        /// Restores the 10 s interval, since SetData may have shortened it to 100 ms. The timer is
        /// left stopped, and the scan's ProvenceEnum restarts it if needed.
        /// </summary>
        private void OnTimedEvent(Object s, ElapsedEventArgs e)
        {
            m_EnumTimer.Stop();
            m_EnumTimer.Interval = 10000;
            Connect(false);
        }

        /// <summary>
        /// Flags are cleared on the snapshot entry, which is the same object as the live one when
        /// the snapshot was taken. The indexed check then also clears the live entry now at index
        /// i, in case the list changed meanwhile. One status message is posted per cleared frame.
        /// </summary>
        private void OnTransmitTimeoutEvent(Object s, ElapsedEventArgs e)
        {
            m_TransmitTimeout.Stop();
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());

            for (int i = 0; i < controlDevices.Count; i++)
            {
                if (controlDevices[i].IsTransmit && !controlDevices[i].IsConnect)
                {
                    controlDevices[i].IsTransmit = false;
                    if (m_ControlDeviceInfo.Count > i && m_ControlDeviceInfo[i].IsTransmit && !controlDevices[i].IsConnect)
                    {
                        m_ControlDeviceInfo[i].IsTransmit = false;
                    }
                    PostMessage(TM_handle, 32794,
                        Marshal.StringToHGlobalAuto(controlDevices[i].DeviceID.ToString()),
                        Marshal.StringToHGlobalAuto(""));
                }
            }
        }

        private void OnCheckDeviceStatusEvent(Object s, ElapsedEventArgs e)
        {

        }

        /// <summary>
        /// Each elapse runs one check on its own thread. The timer is not restarted here.
        /// </summary>
        private void OnHeartbeatTimedEvent(Object s, ElapsedEventArgs e)
        {
            m_heartbeat = 0;
            m_HeartbeatTimer.Stop();
            new Thread(CheckHeartBeat) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Handles the auto-connect queue after each scan. An already connected frame is dropped
        /// from the queue. A successful link is dropped and reported. A failed link stays queued
        /// and its code is reported. LinkDevice is called with fromconnect false, so a busy or
        /// empty list yields -1 rather than a new scan. Example: A is connected and B fails with
        /// -1. A is removed, B stays, and the timer retries B in 10 s.
        /// </summary>
        private void ProvenceEnum()
        {
            int result = 0;
            
            List<Hashtable> deviceAutoconnect = new List<Hashtable>();
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo device in controlDevices)
            {
                // For each device, the first queue entry with its guid decides the outcome.
                // A snapshot, since a disconnect event or SetData may queue a frame meanwhile.
                foreach (Hashtable hash in m_AutoConnectDevice.ToArray())
                {
                    if (device.DeviceID.ToString() == (String)hash["GUID"])
                    {
                        if (device.IsConnect)
                        {
                            deviceAutoconnect.Add(hash);
                            break;
                        }
                        result = LinkDevice(device.DeviceID.ToString(), false);
                        if (result == 0)
                        {
                            deviceAutoconnect.Add(hash);
                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, 32802,
                                Marshal.StringToHGlobalAuto(device.DeviceID.ToString()),
                                IntPtr.Zero);
                            break;
                        }
                        else
                        {
                            // mvoe attribute of receving tmsg to UI thread
                            PostMessage(TM_handle, 32820,
                                Marshal.StringToHGlobalAuto(device.DeviceID.ToString()),
                                Marshal.StringToHGlobalAuto(result.ToString()));
                            break;
                        }
                    }
                }
            }

            // Entries are removed from the live queue after the loop.
            foreach (Hashtable hash in deviceAutoconnect)
            {
                m_AutoConnectDevice.Remove(hash);
            }
            // The timer runs again only while frames remain queued. An empty queue ends the retry
            // cycle.
            if (m_AutoConnectDevice.Count != 0)
            {
                m_EnumTimer.Start();
            }
        }

        /// <summary>
        /// Checks every connected frame that is not syncing. A syncing frame has its counter reset
        /// instead. A check that answers resets TimeoutCounter. Each failed check adds one until
        /// the counter reaches 3, and the next failure drops the frame. From 0 that takes four
        /// failures in a row, with no success between them.
        /// </summary>
        private void CheckHeartBeat()
        {
            for (int i = 0; i < m_ControlDeviceInfo.Count; i++)
            {
                if (!m_ControlDeviceInfo[i].IsConnect)
                {
                    if (m_ControlDeviceInfo[i].TimeoutCounter > 0)
                        m_ControlDeviceInfo[i].TimeoutCounter = 0;
                }
                else
                {
                    Pair_Status paired = Pair_Status.UNPAIR;
                    if (m_ControlDeviceInfo[i].IsSync)
                    {
                        if (m_ControlDeviceInfo[i].TimeoutCounter > 0)
                        {
                            m_ControlDeviceInfo[i].TimeoutCounter = 0;
                        }
                    }
                    else
                    {
                        // CheckAlive fills paired, which decides below whether a dead device is
                        // reported as removed or queued for reconnection. Its result, nonzero for
                        // a frame that did not answer, is the shared field tested below.
                        m_heartbeat = (int)m_ControlDeviceInfo[i].Provence_CheckAlive(ref paired, Guid.NewGuid().ToString());

                        if (m_ControlDeviceInfo[i].TimeoutCounter > 0
                            && (m_heartbeat == 0))
                        {
                            m_ControlDeviceInfo[i].TimeoutCounter = 0;
                        }

                        if (m_heartbeat != 0)
                        {
                            if (m_ControlDeviceInfo[i].TimeoutCounter != 3)
                            {
                                if (m_ControlDeviceInfo.Count > 0)
                                {
                                    m_ControlDeviceInfo[i] = m_ControlDeviceInfo[i];
                                }
                                m_ControlDeviceInfo[i].TimeoutCounter += 1;
                            }
                            else
                            {
                                m_ControlDeviceInfo[i].TimeoutCounter = 0;
                                if (m_ControlDeviceInfo.Count > 0)
                                {
                                    m_ControlDeviceInfo[i].IsConnect = false;
                                    m_ControlDeviceInfo[i].IsTransmit = false;
                                    m_ControlDeviceInfo[i].IsSync = false;
                                    m_ControlDeviceInfo[i].IsFound = false;
                                    if (m_ControlDeviceInfo[i].TimeoutCounter > 0)
                                    {
                                        m_ControlDeviceInfo[i].TimeoutCounter = 0;
                                    }
                                }


                                m_ControlDeviceInfo[i].IsConnect = false;
                                m_ControlDeviceInfo[i].IsTransmit = false;
                                m_ControlDeviceInfo[i].IsSync = false;
                                m_ControlDeviceInfo[i].IsFound = false;

                                // An unmatched or unpaired frame is reported as removed, but its
                                // entry stays in the list with all flags cleared. Any other status
                                // closes the link, queues the frame for auto-connect and restarts
                                // the reconnect timer.
                                if (paired == Pair_Status.UNMATCH || paired == Pair_Status.UNPAIR)
                                {

                                    PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                                      Marshal.StringToHGlobalAuto(m_ControlDeviceInfo[i].DeviceType),
                                      Marshal.StringToHGlobalAuto(m_ControlDeviceInfo[i].DeviceID.ToString()));
                                }
                                else
                                {
                                    m_ControlDeviceInfo[i].Provence_Disconnect();

                                    Hashtable hash = new Hashtable();
                                    hash.Add("GUID", m_ControlDeviceInfo[i].DeviceID.ToString());
                                    if (!m_AutoConnectDevice.Contains(hash))
                                    {
                                        m_AutoConnectDevice.Add(hash);
                                    }

                                    m_EnumTimer.Stop();
                                    m_EnumTimer.Start();

                                    PostMessage(TM_handle, 32817,
                                     Marshal.StringToHGlobalAuto(m_ControlDeviceInfo[i].DeviceID.ToString()),
                                     Marshal.StringToHGlobalAuto(""));
                                }

                            }
                        }
                        for (int j = 0; j < m_ControlDeviceInfo.Count; j++)
                        {
                            if (j < m_ControlDeviceInfo.Count)
                            {
                                m_ControlDeviceInfo[j] = m_ControlDeviceInfo[j];
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Worker for Post. Frames that are syncing are skipped. An exception from the frame is
        /// caught, and res stays PLERROR_SUCCESS. PLERROR_INVALID_STATE stops transmitting and
        /// reports it. A completion message for the guid is posted even when no entry matched.
        /// </summary>
        private void SendPicture(object info)
        {
            byte[] bmp = (byte[])((Hashtable)info)["BMP"];
            string guid = (string)((Hashtable)info)["GUID"];
            int effect = (int)((Hashtable)info)["EFFECT"];
            string photoid = (string)((Hashtable)info)["PHOTOID"];

            Error res = Error.PLERROR_SUCCESS;
            // A null photo id is sent as empty text, so GetBytes gets a non-null string.
            if (photoid == null) photoid = "";
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info1 in tmp)
            {
                if (info1.DeviceID.ToString() == guid && !info1.IsSync)
                {
                    try
                    {
                        res = info1.Provence_PostFrame(System.Text.Encoding.UTF8.GetBytes(photoid), bmp, 0);
                    }
                    catch (Exception e)
                    {
                        string show = "Provences Provence_PostFrame Exception:" + e.Message;
                    }
                    if (res == Error.PLERROR_INVALID_STATE)
                    {
                        info1.IsTransmit = false;
                        // mvoe attribute of receving tmsg to UI thread
                        PostMessage(TM_handle, 32794,
                            Marshal.StringToHGlobalAuto(info1.DeviceID.ToString()),
                            Marshal.StringToHGlobalAuto(""));
                    }
                    break;
                }
            }

            PostMessage(TM_handle, 32819,
                Marshal.StringToHGlobalAuto(guid), IntPtr.Zero);

            // Array.Resize rebinds only this local variable to a new empty array. Other threads
            // sent the same bitmap by Post still see the original.
            Array.Resize(ref bmp, 0);
            ((Hashtable)info).Clear();
        }

        /// <summary>
        /// Runs the XML command on every entry with this id, without stopping at the first. The
        /// frame's output and any exception are discarded.
        /// </summary>
        public void Provence_SETXML(string guid, string xml)
        {
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid)
                {
                    try
                    {
                        string result = null;
                        info.Provence_Exec(xml, out result);
                    }
                    catch (Exception e)
                    {
                        string result = e.Message;
                    }

                }
            }
        }

        /// <summary>
        /// The hash must carry "GUID". A frame that is already connected is not queued. Otherwise
        /// the hash is queued, and the reconnect timer is started and then set to 100 ms. Setting
        /// Interval on a running timer restarts its count, so the first attempt comes after 100 ms.
        /// OnTimedEvent then restores 10 s.
        /// </summary>
        public void SetData(Hashtable hash)
        {
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == (String)hash["GUID"])
                {
                    if (device.IsConnect)
                    {
                        return;
                    }
                }
            }

            if (!m_AutoConnectDevice.Contains(hash))
            {
                m_AutoConnectDevice.Add(hash);
            }
            m_EnumTimer.Stop();
            m_EnumTimer.Start();
            m_EnumTimer.Interval = 100;
        }

        /// <summary>
        /// Setting IsDisconnectByMonaco keeps a later EVENT_DISCONNECT from queuing this frame for
        /// reconnection, until LinkDevice clears it. The reconnect timer is stopped and not
        /// restarted here. Only the first queue entry with this id is removed. Returns 0 in every
        /// case.
        /// </summary>
        public int DisconnectDevice(string deviceid)
        {
            int ret = 0;
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            m_EnumTimer.Stop();

            for (int i = 0; i < m_ControlDeviceInfo.Count; i++)
            {
                if (m_ControlDeviceInfo[i].DeviceID.ToString() == deviceid)
                {
                    //send disconnect cmd to device
                    m_ControlDeviceInfo[i].IsConnect = false;
                    m_ControlDeviceInfo[i].IsTransmit = false;
                    m_ControlDeviceInfo[i].IsSync = false;
                    m_ControlDeviceInfo[i].IsFound = false;
                    m_ControlDeviceInfo[i].IsDisconnectByMonaco = true;
                    Error err = m_ControlDeviceInfo[i].Provence_Disconnect();
                    if (m_ControlDeviceInfo[i].TimeoutCounter > 0)
                    {
                        m_ControlDeviceInfo[i].TimeoutCounter = 0;
                    }

                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32794,
                            Marshal.StringToHGlobalAuto(deviceid),
                            IntPtr.Zero);
                    break;
                }
            }

            for (int i = 0; i < m_AutoConnectDevice.Count; i++)
            {
                if ((String)m_AutoConnectDevice[i]["GUID"] == deviceid)
                {
                    m_AutoConnectDevice.RemoveAt(i);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Unpairs the first entry with this id, reports it as removed, and removes it from the
        /// list and its first auto-connect queue entry. Returns 0 whether or not anything matched.
        /// </summary>
        public int UnpairDevice(string deviceid)
        {
            int ret = 0;
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == deviceid)
                {
                    device.Provence_Unpair(Guid.NewGuid().ToString());

                    device.IsConnect = false;
                    device.IsTransmit = false;
                    device.IsFound = false;
                    device.IsSync = false;

                    if (device.TimeoutCounter > 0)
                    {
                        device.TimeoutCounter = 0;
                    }

                    PostMessage(TM_handle, DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL,
                        Marshal.StringToHGlobalAuto(device.DeviceType),
                        Marshal.StringToHGlobalAuto(device.DeviceID.ToString()));

                    m_ControlDeviceInfo.Remove(device);

                    break;
                }
            }

            for (int i = 0; i < m_AutoConnectDevice.Count; i++)
            {
                if ((String)m_AutoConnectDevice[i]["GUID"] == deviceid)
                {
                    m_AutoConnectDevice.RemoveAt(i);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Only changes state: a transmitting frame stops transmitting and is reported, and IsSync
        /// is set. SendPicture and CheckHeartBeat then skip the frame until SendSyncResult or
        /// SetSyncStatus clears IsSync. Returns -1 in every case.
        /// </summary>
        public int SyncFile(string deviceguid, string xmltext, string filepath, string filename)
        {
            int ret = -1;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == deviceguid)
                {
                    if (info.IsTransmit)
                    {
                        info.IsTransmit = false;
                        // mvoe attribute of receving tmsg to UI thread
                        PostMessage(TM_handle, 32794,
                            Marshal.StringToHGlobalAuto(info.DeviceID.ToString()),
                            Marshal.StringToHGlobalAuto(""));
                    }
                    if (!info.IsSync)
                    {
                        info.IsSync = true;
                    }
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// The folder XML is uppercased. iRet reflects ret after the last entry is visited, and ret
        /// keeps the matched frame's result for later entries. With [A, B], a failure at A or B
        /// gives -1. An empty list or no match gives 0.
        /// </summary>
        public int DeleteFolder(string guid, string folderxml,string cmdid)
        {
            int iRet = 0;
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            Error ret = Error.PLERROR_SUCCESS;
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == guid)
                {
                    ret = device.Provence_DeleteFolder(folderxml.ToUpper(), cmdid);
                }
                if (ret == Error.PLERROR_SUCCESS)
                {
                    iRet = 0;
                }
                else
                {
                    iRet = -1;
                }
            }

            return iRet;
        }

        public int SendSyncResult(string guid, int result)
        {
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            Error ret = Error.PLERROR_SUCCESS;
            int iRet = 0;
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == guid)
                {
                    // The result is cast to ushort, so -1 becomes 65535. IsSync is cleared only
                    // when the frame accepts the result.
                    ret = device.Provence_SendSyncResult((ushort)result);
                    if (ret != Error.PLERROR_SUCCESS)
                    {
                        iRet = -1;
                        break;
                    }
                    device.IsSync = false;
                    break;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Returns 0 before the action runs. The one-entry table maps guid to action, and the
        /// worker sends resume for 0, pause for 1 and stop for 2. Any other action, or an unknown
        /// guid, sends nothing.
        /// </summary>
        public int SyncAction(string guid, int action)
        {
            int iRet = 0;

            Hashtable hash = new Hashtable();
            hash.Add(guid, action);           
            new Thread(ProvenceSynceAction) { IsBackground = true }.Start(hash);

            return iRet;
        }

        private void ProvenceSynceAction(object info)
        {
            String guid = "";
            int action = -1;
            foreach (DictionaryEntry pair in (Hashtable)info)
            {
                guid = (String)pair.Key;
                action = (int)pair.Value;
            }
            
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo device in tmp)
            {
                if (device.DeviceID.ToString() == guid)
                {
                    if (action == 0)
                    {
                        device.Provence_SendKey(Convert.ToChar(ProvenceCMD.Instance.FKEY_SYNC_RESUME));

                    }
                    else if (action == 1)
                    {
                        device.Provence_SendKey(Convert.ToChar(ProvenceCMD.Instance.FKEY_SYNC_PAUSE));
                    }
                    else if (action == 2)
                    {
                        device.Provence_SendKey(Convert.ToChar(ProvenceCMD.Instance.FKEY_SYNC_STOP));
                    }
                }
            }
        }

        /// <summary>
        /// Only WM_KEY_PLAY and WM_KEY_PAUSE are forwarded, as resume and pause, to every frame
        /// that is connected and transmitting. Other keys do nothing. The list is copied on the
        /// calling thread, before the worker starts.
        /// </summary>
        public int SendKey(int key)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            // attention: thread must be created here!!!!
            new Thread(() =>
            {
                foreach (DeviceInfo info in tmp)
                {
                    if (info.IsConnect && info.IsTransmit)
                    {
                        if (key == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PLAY) // SLDSHW_PLAY_KEY
                        {
                            info.Provence_SendKey(Convert.ToChar(ProvenceCMD.Instance.FKEY_SLIDE_RESUME));
                        }
                        else if (key == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PAUSE) // WRK_PAUSE_KEY = QAKEY_SLIDE_PAUSE
                        {
                            info.Provence_SendKey(Convert.ToChar(ProvenceCMD.Instance.FKEY_SLIDE_PAUSE));
                        }
                    }
                }
            }) { IsBackground = true }.Start();

            return iRet;
        }

        /// <summary>
        /// Returns 0 at once. The sync location is sent on a background thread to the first frame
        /// with this id.
        /// </summary>
        public int SetDeviceGalleryLocation(string guid, string location)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            // attention: thread must be created here!!!!
            new Thread(() =>
            {
                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == guid)
                    {
                        info.Provence_SetSyncLocation(location);
                        break;
                    }
                }
            }) { IsBackground = true }.Start();

            return iRet;
        }

        /// <summary>
        /// Returns 0 at once. The name is sent on a background thread to the first frame with this
        /// id.
        /// </summary>
        public int SetDeviceName(string guid, string name)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            // attention: thread must be created here!!!!
            new Thread(() =>
            {
                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == guid)
                    {
                        info.Provence_SetDeviceName(name);
                        break;
                    }
                }
            }) { IsBackground = true }.Start();

            return iRet;
        }

        /// <summary>
        /// The completion message for the guid is posted first, whatever follows. IsSync is then
        /// set on the first matching entry. A status message follows only if that frame is
        /// transmitting.
        /// </summary>
        public int SetSyncStatus(string deviceguid, bool status)
        {
            // mvoe attribute of receving tmsg to UI thread
            PostMessage(TM_handle, 32819,
                Marshal.StringToHGlobalAuto(deviceguid), IntPtr.Zero);

            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in controlDevices)
            {
                if (info.DeviceID.ToString() == deviceguid)
                {
                    info.IsSync = status;
                    if (!info.IsTransmit)
                        break;
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32794,
                                Marshal.StringToHGlobalAuto(info.DeviceID.ToString()),
                                Marshal.StringToHGlobalAuto(""));

                    break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 at once. The worker unpacks the one-entry table, where the key is the guid and
        /// the value is the card name. Only a failed request is reported, with "-1". An unknown
        /// guid leaves ret successful, and nothing is posted.
        /// </summary>
        public int GetGallerySize(string guid, string cardname)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            Thread th = new Thread(delegate (object o)
            {
                Error ret = Error.PLERROR_SUCCESS;
                string deviceGuid = string.Empty;
                string card = string.Empty;
                foreach (System.Collections.DictionaryEntry pair in (Hashtable)o)
                {
                    deviceGuid = (string)pair.Key;
                    card = (string)pair.Value;
                }

                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == deviceGuid)
                    {
                        ret = info.Provence_GetGallerySize(card, Guid.NewGuid().ToString());
                        break;
                    }
                }

                if (ret != Error.PLERROR_SUCCESS)
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32826,
                                    Marshal.StringToHGlobalAuto(deviceGuid),
                                    Marshal.StringToHGlobalAuto("-1"));
                }

            });
            Hashtable hash = new Hashtable();
            hash.Add(guid, cardname);
            th.IsBackground = true;
            th.Start(hash);
            return iRet;
        }

        /// <summary>
        /// Same flow as GetGallerySize, for deleting the named card's gallery. Its failure message
        /// is a separate code.
        /// </summary>
        public int SetDeleteGallery(string guid, string cardname)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            Thread th = new Thread(delegate (object o)
            {
                Error ret = Error.PLERROR_SUCCESS;
                string deviceGuid = string.Empty;
                string card = string.Empty;
                foreach (System.Collections.DictionaryEntry pair in (Hashtable)o)
                {
                    deviceGuid = (string)pair.Key;
                    card = (string)pair.Value;
                }

                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == deviceGuid)
                    {
                        ret = info.Provence_DeleteGallery(card, Guid.NewGuid().ToString());
                        break;
                    }
                }

                if (ret != Error.PLERROR_SUCCESS)
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32827,
                                    Marshal.StringToHGlobalAuto(deviceGuid),
                                    Marshal.StringToHGlobalAuto("-1"));
                }

            });
            Hashtable hash = new Hashtable();
            hash.Add(guid, cardname);
            th.IsBackground = true;
            th.Start(hash);
            return iRet;
        }

        /// <summary>
        /// Copies a gallery from the source card to the destination card on a background thread.
        /// The three keys are checked in turn, and any that is missing ends the worker with a "-1"
        /// report. A frame error is reported the same way.
        /// </summary>
        public int SetMoveGallery(string guid, string srccardname, string descardname)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            Thread th = new Thread(delegate (object o)
            {
                Error ret = Error.PLERROR_SUCCESS;
                string deviceGuid = string.Empty;
                string sourceCard = string.Empty;
                string destCard = string.Empty;

                if ((o as Hashtable).ContainsKey("GUID"))
                {
                    deviceGuid = (string)(o as Hashtable)["GUID"];
                }
                else
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32828,
                                Marshal.StringToHGlobalAuto(deviceGuid),
                                Marshal.StringToHGlobalAuto("-1"));
                    return;
                }

                if ((o as Hashtable).ContainsKey("SRC"))
                {
                    sourceCard = (string)(o as Hashtable)["SRC"];
                }
                else
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32828,
                                Marshal.StringToHGlobalAuto(deviceGuid),
                                Marshal.StringToHGlobalAuto("-1"));
                    return;
                }

                if ((o as Hashtable).ContainsKey("DES"))
                {
                    destCard = (string)(o as Hashtable)["DES"];
                }
                else
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32828,
                                Marshal.StringToHGlobalAuto(deviceGuid),
                                Marshal.StringToHGlobalAuto("-1"));
                    return;
                }



                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == deviceGuid)
                    {
                        ret = info.Provence_CopyGallery(sourceCard, destCard, Guid.NewGuid().ToString());
                        break;
                    }
                }

                if (ret != Error.PLERROR_SUCCESS)
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32828,
                                Marshal.StringToHGlobalAuto(deviceGuid),
                                Marshal.StringToHGlobalAuto("-1"));
                }

            });
            Hashtable hash = new Hashtable();
            hash.Add("GUID", guid);
            hash.Add("SRC", srccardname);
            hash.Add("DES", descardname);
            th.IsBackground = true;
            th.Start(hash);
            return iRet;
        }


        /// <summary>
        /// Returns 0 at once. The id is passed as the thread argument, and only a failed stop is
        /// reported, with "-1".
        /// </summary>
        public int StopGetGallerySize(string guid)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            new Thread(delegate (object o)
            {
                Error ret = Error.PLERROR_SUCCESS;

                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == (string)o)
                    {
                        ret = info.Provence_StopGetGallerySize();
                        break;
                    }
                }

                if (ret != Error.PLERROR_SUCCESS)
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32826,
                                Marshal.StringToHGlobalAuto((string)o),
                                Marshal.StringToHGlobalAuto("-1"));
                }
            }) { IsBackground = true}.Start(guid);
            return iRet;
        }

        /// <summary>
        /// Same flow as StopGetGallerySize, for stopping a gallery copy, using the copy-failure
        /// message code.
        /// </summary>
        public int StopSetMoveGallery(string guid)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            new Thread(delegate (object o)
            {
                Error ret = Error.PLERROR_SUCCESS;

                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == (string)o)
                    {
                        ret = info.Provence_StopCopyGallery();
                        break;
                    }
                }

                if (ret != Error.PLERROR_SUCCESS)
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32828,
                                Marshal.StringToHGlobalAuto((string)o),
                                Marshal.StringToHGlobalAuto("-1"));
                }
            }) { IsBackground = true}.Start(guid);
            return iRet;
        }

        /// <summary>
        /// Same flow as StopGetGallerySize, for stopping a gallery deletion, using the
        /// deletion-failure message code.
        /// </summary>
        public int StopSetDeleteGallery(string guid)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());

            new Thread(delegate (object o)
            {
                Error ret = Error.PLERROR_SUCCESS;

                foreach (DeviceInfo info in tmp)
                {
                    if (info.DeviceID.ToString() == (string)o)
                    {
                        ret = info.Provence_StopDeleteGallery();
                        break;
                    }
                }

                if (ret != Error.PLERROR_SUCCESS)
                {
                    // mvoe attribute of receving tmsg to UI thread
                    PostMessage(TM_handle, 32827,
                                Marshal.StringToHGlobalAuto((string)o),
                                Marshal.StringToHGlobalAuto("-1"));
                }
            }) { IsBackground = true }.Start(guid);
            return iRet;
        }

        /// <summary>
        /// setting is filled by the first frame with this id. With no match it keeps the caller's
        /// value. Returns 0 in every case.
        /// </summary>
        public int GetDateTime_Setting(string guid, ref int setting)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid)
                {
                    info.Provence_GetDateTime_Setting(ref setting);
                    break;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Returns 0 before the frame call runs. The background thread's result is not reported.
        /// </summary>
        public int StopDeleteChannel(string guid)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            Error res = Error.PLERROR_SUCCESS;

            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid)
                {
                    new Thread(() =>
                    {
                        res = info.Provence_StopDeleteFolder();
                    }) { IsBackground = true }.Start();
                    break;
                }
            }

            return iRet;
        }


        /// <summary>
        /// Same fire-and-forget flow as StopDeleteChannel, for hiding the frame's on-screen
        /// display.
        /// </summary>
        public int HideDeviceOSD(string guid)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            Error res = Error.PLERROR_SUCCESS;

            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid)
                {
                    new Thread(() =>
                    {
                        res = info.Provence_HideOSD();
                    }) { IsBackground = true }.Start();
                    break;
                }
            }

            return iRet;
        }


        /// <summary>
        /// The channel id is uppercased. The list is requested on a background thread, and this
        /// method returns 0 at once.
        /// </summary>
        public int GetFileList(string guid, string channelid, string cmdid)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            Error res = Error.PLERROR_SUCCESS;

            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid)
                {
                    new Thread(() =>
                    {
                        res = info.Provence_GetFileList(channelid.ToUpper(), cmdid);
                    }) { IsBackground = true}.Start();
                    break;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Runs on the calling thread. The frame fills res, and the method returns -1 only when the
        /// frame call fails.
        /// </summary>
        public int DeleteDeviceFile(string guid, string filepath, string cmdid,ref int res)
        {
            Error ret = Error.PLERROR_SUCCESS;
            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid)
                {
                    ret = info.Provence_DeleteFile(filepath, cmdid, ref res);
                    break;
                }
            }
            int iRet = 0;
            if (ret != Error.PLERROR_SUCCESS)
            {
                iRet = -1;
            }
            return iRet;
        }


        /// <summary>
        /// Same result rule as DeleteFolder: the last visited entry decides, and the matched
        /// frame's result carries over to later entries. The folder path is uppercased.
        /// </summary>
        public int DeleteDeviceAlbum(string guid, string folderpath, string cmdid)
        {
            int iRet = 0;
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            Error ret = Error.PLERROR_SUCCESS;
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == guid)
                {
                    ret = device.Provence_DeleteAlbum(folderpath.ToUpper(), cmdid);
                }
                if (ret == Error.PLERROR_SUCCESS)
                {
                    iRet = 0;
                }
                else
                {
                    iRet = -1;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Same result rule as DeleteFolder, for writing the settings bytes to the matching frame.
        /// </summary>
        public int SetGeneralSettings(string guid, byte[] generalsettings)
        {
            int iRet = 0;
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            Error ret = Error.PLERROR_SUCCESS;
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == guid)
                {
                    ret = device.Provence_SetGeneralSettings(generalsettings);
                }
                if (ret == Error.PLERROR_SUCCESS)
                {
                    iRet = 0;
                }
                else
                {
                    iRet = -1;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Starts as a 10-byte zero array, which is returned as-is when no entry matches. The
        /// matching frame's call replaces it. The result follows the same rule as DeleteFolder.
        /// </summary>
        public int GetGeneralSettings(string guid, out byte[] generalsettings)
        {
            int iRet = 0;
            List<DeviceInfo> controlDevices = new List<DeviceInfo>();
            controlDevices.AddRange(m_ControlDeviceInfo.ToArray());
            generalsettings = new byte[10];
            Error ret = Error.PLERROR_SUCCESS;
            foreach (DeviceInfo device in controlDevices)
            {
                if (device.DeviceID.ToString() == guid)
                {
                    ret = device.Provence_GetGeneralSettings(out generalsettings);
                }
                if (ret == Error.PLERROR_SUCCESS)
                {
                    iRet = 0;
                }
                else
                {
                    iRet = -1;
                }
            }

            return iRet;
        }

        /// <summary>
        /// Uses String.Compare, a culture-sensitive comparison. For digit strings of equal length
        /// it compares digit by digit, so the constant itself passes and "02000488" fails. A null
        /// version sorts before any string and returns false.
        /// </summary>
        public bool CheckFirmwareVersion(string version)
        {
            if (String.Compare(version, "02000489") < 0)
                return false;

            return true;
        }

        /// <summary>
        /// Only a frame that is transmitting gets the icon, on a background thread. The int is cast
        /// to the icon enum without a range check. Returns 0 before the call runs.
        /// </summary>
        public int ShowOSDIcon(string guid, int osd)
        {
            int iRet = 0;

            List<DeviceInfo> tmp = new List<DeviceInfo>();
            tmp.AddRange(m_ControlDeviceInfo.ToArray());
            Error res = Error.PLERROR_SUCCESS;

            foreach (DeviceInfo info in tmp)
            {
                if (info.DeviceID.ToString() == guid && info.IsTransmit)
                {
                    new Thread(() =>
                    {
                        res = info.Provence_ShowOSDIcon((DeviceInfo.OSD_Icon)osd);
                    }) { IsBackground = true }.Start();
                    break;
                }
            }

            return iRet;
        }
    }
}
