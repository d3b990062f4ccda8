using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using DigitalFrame.MessageDefine;
using Size = System.Windows.Size;

namespace DigitalFrameTerminal
{
    /// <summary>
    /// The server's (008) way to the frames: it keeps the frame list the server reads and changes
    /// in place, and hands every call on to the frame part that drives the frame (Provences for
    /// the network frames, DPFLite and Brilanix for the USB frames). The frame parts post their
    /// events to ServerHandle, the server's window.
    /// </summary>
    public class TerminalManager
    {
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        static extern int PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private Provences.Provences m_provences = new Provences.Provences();
        private DPFLite.DPFLite m_dpflite = new DPFLite.DPFLite();
        private Brilanix.Device m_brilanix = new Brilanix.Device();
        /// <summary>
        /// The USB frames linked, by name: they have no id of their own, and show what they are
        /// sent without asking to play.
        /// </summary>
        private List<string> m_usblinked = new List<string>();
        private IntPtr m_serverhandle = IntPtr.Zero;
        private List<DeviceInfo> m_deviceinfolist = new List<DeviceInfo>();

        /// <summary>
        /// The server's window: the frame parts post their events (device list, link result,
        /// keys, XML requests) to it.
        /// </summary>
        public IntPtr ServerHandle
        {
            get { return m_serverhandle; }
            set
            {
                m_serverhandle = value;
                m_provences.TM_handle = value;
                m_dpflite.TM_handle = value;
                m_brilanix.TM_handle = value;
            }
        }

        /// <summary>
        /// The frames the parts know, brought up to date on every read. An entry stays the same
        /// object while its frame is known, so what the server keeps on it (Bmp, photoid) stays.
        /// </summary>
        public List<DeviceInfo> DeviceInfoList
        {
            get
            {
                lock (m_deviceinfolist)
                {
                    List<Provences.DeviceInfo> frames = new List<Provences.DeviceInfo>();
                    frames.AddRange(m_provences.GetDeviceInfoList().ToArray());
                    List<DeviceInfo> known = new List<DeviceInfo>();
                    foreach (Provences.DeviceInfo frame in frames)
                    {
                        DeviceInfo di = m_deviceinfolist.Find(d => d.Guid == frame.DeviceID.ToString());
                        if (di == null)
                        {
                            di = new DeviceInfo();
                            di.Guid = frame.DeviceID.ToString();
                            m_deviceinfolist.Add(di);
                        }
                        di.DeviceName = frame.DeviceName;
                        di.DeviceType = frame.DeviceType;
                        di.Id = frame.Id;
                        di.Resolution = frame.Resolution;
                        di.Angle = frame.Angle;
                        di.IsChecked = frame.IsChecked;
                        di.IsConnect = frame.IsConnect;
                        di.IsTransmit = frame.IsTransmit;
                        di.IsFound = frame.IsFound;
                        di.IsSyncing = frame.IsSync;
                        di.IPAddress = frame._deviceAddr == null ? null : frame._deviceAddr.ToString();
                        di.PhotoLibLocation = frame.PhotoLibraryLocation;
                        di.FirmwareVersion = frame.FirmwareVersion;
                        known.Add(di);
                    }
                    foreach (string name in m_usblinked.ToArray())
                    {
                        Size size;
                        if (name == m_brilanix.GetName())
                            size = m_brilanix.GetDimension();
                        else if (name == m_dpflite.GetName())
                            size = m_dpflite.GetDimension();
                        else
                        {
                            // Unplugged.
                            m_usblinked.Remove(name);
                            continue;
                        }
                        DeviceInfo di = m_deviceinfolist.Find(d => d.Guid == name);
                        if (di == null)
                        {
                            di = new DeviceInfo();
                            di.Guid = name;
                            di.DeviceName = name;
                            di.DeviceType = name;
                            di.IsConnect = true;
                            di.IsTransmit = true;
                            di.IsFound = true;
                            m_deviceinfolist.Add(di);
                        }
                        di.Resolution = size;
                        known.Add(di);
                    }
                    m_deviceinfolist.RemoveAll(d => !known.Contains(d));
                    return m_deviceinfolist;
                }
            }
        }

        /// <summary>
        /// The largest size among the connected frames, or the frames' own size when none is.
        /// </summary>
        public Size MaxSize
        {
            get
            {
                Size max = new Size(0, 0);
                foreach (DeviceInfo di in DeviceInfoList.ToArray())
                {
                    if (di.IsConnect && di.Resolution.Width * di.Resolution.Height > max.Width * max.Height)
                        max = di.Resolution;
                }
                if (max.Width == 0)
                    max = m_provences.GetDimension();
                return max;
            }
        }

        /// <summary>
        /// The connected frames.
        /// </summary>
        public int GetDeviceNumber()
        {
            int count = 0;
            foreach (DeviceInfo di in DeviceInfoList.ToArray())
            {
                if (di.IsConnect)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Looks for frames; the server gets WM_LIST_DEVICE_RES when the network search ends. A USB
        /// frame that is plugged in is linked on the way, as it can only be found by opening it.
        /// </summary>
        public void GetDeviceListInfo()
        {
            foreach (string name in new string[] { "Brilanix", "DORMETRO" })
            {
                if (!m_usblinked.Contains(name))
                    LinkUsb(name);
            }
            m_provences.Connect(true);
        }

        /// <summary>
        /// Opens the USB frame of that name: 0 linked, -1 not there; another name gives 1.
        /// </summary>
        private int LinkUsb(string name)
        {
            bool linked;
            if (name == "Brilanix")
                linked = m_brilanix.Connect();
            else if (name == "DORMETRO")
                linked = m_dpflite.Connect();
            else
                return 1;
            lock (m_deviceinfolist)
            {
                if (linked && !m_usblinked.Contains(name))
                    m_usblinked.Add(name);
            }
            return linked ? 0 : -1;
        }

        /// <summary>
        /// Links one frame and tells the server the result with MSG_CONNECT_DEVICE_RES
        /// (WParam the id, LParam the code as text: "0" linked, -1 failed, -2 busy, -3 old firmware).
        /// </summary>
        public int LinkDevicebyGUID(string guid)
        {
            int result = LinkUsb(guid);
            if (result == 1)
                result = m_provences.LinkDevice(guid, true);
            PostMessage(ServerHandle, (int)SETTING_MSG.MSG_CONNECT_DEVICE_RES,
                Marshal.StringToHGlobalAuto(guid), Marshal.StringToHGlobalAuto(result.ToString()));
            return result;
        }

        public int DisconnectDevice(string guid)
        {
            lock (m_deviceinfolist)
            {
                if (m_usblinked.Remove(guid))
                {
                    if (guid == "Brilanix")
                        m_brilanix.Disconnect();
                    else
                        m_dpflite.Disconnect();
                    return 0;
                }
            }
            return m_provences.DisconnectDevice(guid);
        }

        public int UnpairDevice(string guid)
        {
            return m_provences.UnpairDevice(guid);
        }

        /// <summary>
        /// Queues the paired frames (tables of Type, GUID, Name) for linking when they are found.
        /// </summary>
        public void SetData(List<Hashtable> devices)
        {
            foreach (Hashtable device in devices)
                m_provences.SetData(device);
        }

        /// <summary>
        /// Hands what the server changed on an entry, or read from the frame's own answer (name,
        /// angle, size, transmitting, library location), to the frame's record; the card names,
        /// which that record does not hold, go on the entry.
        /// </summary>
        public void SetDeviceInfoFromServer(DeviceInfo di)
        {
            lock (m_deviceinfolist)
            {
                DeviceInfo entry = m_deviceinfolist.Find(d => d.Guid == di.Guid);
                if (entry != null && di.CardName != null)
                    entry.CardName = di.CardName;
            }
            foreach (Provences.DeviceInfo frame in m_provences.GetDeviceInfoList().ToArray())
            {
                if (frame.DeviceID.ToString() == di.Guid)
                {
                    Provences.DeviceInfo device = new Provences.DeviceInfo();
                    device.DeviceID = frame.DeviceID;
                    device._deviceAddr = frame._deviceAddr;
                    device.Id = di.Id;
                    device.DeviceName = di.DeviceName;
                    device.Angle = di.Angle;
                    device.IsChecked = di.IsChecked;
                    device.IsConnect = di.IsConnect;
                    device.IsTransmit = di.IsTransmit;
                    device.Resolution = di.Resolution;
                    device.PhotoLibraryLocation = di.PhotoLibLocation;
                    m_provences.SetDeviceInfoList(device);
                    break;
                }
            }
        }

        /// <summary>
        /// Sends XML to a frame on a worker thread.
        /// </summary>
        public void ExecXML(string guid, string xml)
        {
            new Thread(() => m_provences.Provence_SETXML(guid, xml)) { IsBackground = true }.Start();
        }

        public void ExecXMLNoThread(string guid, string xml)
        {
            m_provences.Provence_SETXML(guid, xml);
        }

        /// <summary>
        /// Sends the pictures the server rendered for the connected, transmitting frames (Bmp).
        /// Frames of one angle and size share one picture, and Provences.Post hands a picture to
        /// every transmitting frame, so each picture is posted once.
        /// </summary>
        public void SendBitmap()
        {
            List<byte[]> posted = new List<byte[]>();
            foreach (DeviceInfo di in DeviceInfoList.ToArray())
            {
                if (di.IsConnect && di.IsTransmit && di.Bmp != null && di.Bmp.Length > 0)
                {
                    if (m_usblinked.Contains(di.Guid))
                    {
                        using (MemoryStream ms = new MemoryStream(di.Bmp))
                        using (Bitmap bmp = new Bitmap(ms))
                            PostUsb(di.Guid, bmp);
                    }
                    else if (!posted.Contains(di.Bmp))
                    {
                        posted.Add(di.Bmp);
                        m_provences.Post(di.Guid, di.Bmp, 0, di.photoid);
                    }
                }
            }
        }

        /// <summary>
        /// Sends one animation frame (frameNo) to the connected, transmitting frames, as JPEG.
        /// </summary>
        public void SendBitmap(Bitmap bmp, int frameNo)
        {
            byte[] raw;
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Jpeg);
                raw = ms.ToArray();
            }
            foreach (DeviceInfo di in DeviceInfoList.ToArray())
            {
                if (di.IsConnect && di.IsTransmit && m_usblinked.Contains(di.Guid))
                    PostUsb(di.Guid, bmp);
            }
            foreach (DeviceInfo di in DeviceInfoList.ToArray())
            {
                if (di.IsConnect && di.IsTransmit && !m_usblinked.Contains(di.Guid))
                {
                    m_provences.Post(di.Guid, raw, 0, di.photoid);
                    break;
                }
            }
        }

        /// <summary>
        /// A USB frame takes the picture's pixels, 24 bits each, at its own size.
        /// </summary>
        private void PostUsb(string name, Bitmap picture)
        {
            using (Bitmap bmp = picture.Clone(new Rectangle(0, 0, picture.Width, picture.Height), PixelFormat.Format24bppRgb))
            {
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                if (name == "Brilanix")
                    m_brilanix.Post(data, 0);
                else
                    m_dpflite.Post(ref data);
                bmp.UnlockBits(data);
            }
        }

        public int SetGeneralSettings(string guid, byte[] settings)
        {
            return m_provences.SetGeneralSettings(guid, settings);
        }

        public int GetGeneralSettings(string guid, out byte[] settings)
        {
            return m_provences.GetGeneralSettings(guid, out settings);
        }

        public int SetDeviceName(string guid, string name)
        {
            return m_provences.SetDeviceName(guid, name);
        }

        public int SetDeviceGalleryLocation(string guid, string location)
        {
            return m_provences.SetDeviceGalleryLocation(guid, location);
        }

        public void SetTimeSync(string guid)
        {
            m_provences.ProvenceSetTime(guid);
        }

        /// <summary>
        /// The frame's date display setting.
        /// </summary>
        public int GetProvenceShowDateInformation(string guid, ref int showdate)
        {
            return m_provences.GetDateTime_Setting(guid, ref showdate);
        }

        public int HideDeviceOSD(string guid)
        {
            return m_provences.HideDeviceOSD(guid);
        }

        public int SetShowOSDIcon(string guid, int icon)
        {
            return m_provences.ShowOSDIcon(guid, icon);
        }

        /// <summary>
        /// Passes a remote key (a registered key message) to the transmitting frames.
        /// </summary>
        public int MonacoSendKey(int key)
        {
            return m_provences.SendKey(key);
        }

        public int GetGallerySize(string guid, string cardname)
        {
            return m_provences.GetGallerySize(guid, cardname);
        }

        public int StopGetGallerySize(string guid)
        {
            return m_provences.StopGetGallerySize(guid);
        }

        public int SetDeleteGallery(string guid, string cardname)
        {
            return m_provences.SetDeleteGallery(guid, cardname);
        }

        public int StopSetDeleteGallery(string guid)
        {
            return m_provences.StopSetDeleteGallery(guid);
        }

        public int SetMoveGallery(string guid, string srccardname, string descardname)
        {
            return m_provences.SetMoveGallery(guid, srccardname, descardname);
        }

        public int StopSetMoveGallery(string guid)
        {
            return m_provences.StopSetMoveGallery(guid);
        }

        public int SetSyncStatus(string guid, bool status)
        {
            return m_provences.SetSyncStatus(guid, status);
        }

        public int SyncAction(string guid, int action)
        {
            return m_provences.SyncAction(guid, action);
        }

        public bool AcquireDeviceLock(string guid, int milliseconds)
        {
            return m_provences.AcquireDeviceLock(guid, milliseconds);
        }

        public bool ReleaseDeviceLock(string guid, int milliseconds)
        {
            return m_provences.ReleaseDeviceLock(guid, milliseconds);
        }

        public int SendSyncResult(string guid, int result)
        {
            return m_provences.SendSyncResult(guid, result);
        }

        public int StopDeleteChannel(string guid)
        {
            return m_provences.StopDeleteChannel(guid);
        }

        public int DeleteFolder(string guid, string folder, string cmdid)
        {
            return m_provences.DeleteFolder(guid, folder, cmdid);
        }

        public int CreateChannel(string guid, string xml)
        {
            return m_provences.CreateChannel(guid, xml);
        }

        public int CreateAlbum(string guid, string channelid, string xml)
        {
            return m_provences.CreateAlbum(guid, channelid, xml);
        }

        public int CreatePhotoDescription(string guid, string path, string xml)
        {
            return m_provences.CreateFileDescription(guid, path, xml);
        }

        public int CreatePhoto(string guid, string path, string file)
        {
            return m_provences.CreateFile(guid, path, file);
        }
    }
}
