// Stand-in for the Provence frame SDK (Provences.DeviceInfo): the members Provences calls, served by in-memory StandInFrame frames.
using System;
using System.Collections.Generic;
using System.Net;

namespace Provences
{
    public class DeviceInfo
    {
        /// <summary>The icon number Provences casts; no member is named.</summary>
        public enum OSD_Icon
        {
        }

        public System.Guid DeviceID;
        public byte[] _deviceID;
        public IPAddress _deviceAddr;
        public string Id = string.Empty;
        public string DeviceName = string.Empty;
        public string DeviceType = string.Empty;
        public string FirmwareVersion = string.Empty;
        public string PhotoLibraryLocation = string.Empty;
        public string handle = string.Empty;
        public int Angle;
        public System.Windows.Size Resolution;
        public bool IsChecked;
        public bool IsConnect;
        public bool IsTransmit;
        public bool IsFound;
        public bool IsSync;
        public bool IsDisconnectByMonaco;
        public int TimeoutCounter;
        public Pair_Status PairStatus;

        internal Action<DeviceInfo, ProvenceEvent, object, object> Handler;
        private StandInFrame m_frame;
        private bool m_locked;

        /// <summary>The id as text, the same as DeviceID.ToString().</summary>
        public string Guid
        {
            get { return DeviceID.ToString(); }
        }

        /// <summary>The frames reached through the local address, each answering with its pair status for this host.</summary>
        public static IEnumerable<DeviceInfo> Provence_EnumDevice(IPAddress local, byte[] hostId, Action<DeviceInfo, ProvenceEvent, object, object> handler)
        {
            List<StandInFrame> frames;
            lock (StandInFrame.All)
            {
                frames = new List<StandInFrame>(StandInFrame.All);
            }
            List<DeviceInfo> found = new List<DeviceInfo>();
            foreach (StandInFrame frame in frames)
            {
                if (!frame.Online || !local.Equals(frame.Adapter))
                    continue;
                frame.Call("Provence_EnumDevice", local, hostId);
                DeviceInfo device = new DeviceInfo();
                device.m_frame = frame;
                device.Handler = handler;
                device.DeviceID = frame.Id;
                device._deviceID = frame.Id.ToByteArray();
                device._deviceAddr = frame.Address;
                device.DeviceName = frame.Name;
                device.DeviceType = frame.Type;
                device.FirmwareVersion = frame.Firmware;
                device.PhotoLibraryLocation = frame.GalleryLocation;
                device.handle = frame.Id.ToString("N");
                device.Angle = frame.Angle;
                device.Resolution = new System.Windows.Size(800, 480);
                device.PairStatus = frame.PairStatus;
                frame.Found = device;
                found.Add(device);
            }
            return found;
        }

        public Error Provence_Connect()
        {
            Error err = m_frame.Call("Provence_Connect");
            if (err == Error.PLERROR_SUCCESS)
                m_frame.Session = this;
            return err;
        }

        public Error Provence_Disconnect()
        {
            if (m_frame.Session == this)
                m_frame.Session = null;
            return m_frame.Call("Provence_Disconnect");
        }

        public Error Provence_CheckAlive(ref Pair_Status paired, string cmdId)
        {
            Error err = m_frame.Call("Provence_CheckAlive", cmdId);
            if (err == Error.PLERROR_SUCCESS)
                paired = m_frame.PairStatus;
            return err;
        }

        public Error Provence_PostFrame(byte[] photoId, byte[] bmp, int effect)
        {
            return m_frame.Call("Provence_PostFrame", (byte[])photoId.Clone(), (byte[])bmp.Clone(), effect);
        }

        public Error Provence_Exec(string xml, out string result)
        {
            result = string.Empty;
            return m_frame.Call("Provence_Exec", xml);
        }

        public Error Provence_Unpair(string cmdId)
        {
            Error err = m_frame.Call("Provence_Unpair", cmdId);
            if (err == Error.PLERROR_SUCCESS)
                m_frame.PairStatus = Pair_Status.UNPAIR;
            return err;
        }

        public Error Provence_SendKey(char key)
        {
            return m_frame.Call("Provence_SendKey", key);
        }

        public Error Provence_SendSyncResult(ushort result)
        {
            return m_frame.Call("Provence_SendSyncResult", result);
        }

        public Error Provence_SetTime(DateTime time)
        {
            return m_frame.Call("Provence_SetTime", time);
        }

        public Error Provence_CreateChannel(string xml)
        {
            return m_frame.Call("Provence_CreateChannel", xml);
        }

        public Error Provence_CreateAlbum(string channelId, string xml)
        {
            return m_frame.Call("Provence_CreateAlbum", channelId, xml);
        }

        public Error Provence_CreateFileDescription(string path, string xml)
        {
            return m_frame.Call("Provence_CreateFileDescription", path, xml);
        }

        public Error Provence_CreateFile(string path, string xml)
        {
            return m_frame.Call("Provence_CreateFile", path, xml);
        }

        public Error Provence_DeleteFolder(string xml, string cmdId)
        {
            return m_frame.Call("Provence_DeleteFolder", xml, cmdId);
        }

        public Error Provence_DeleteAlbum(string path, string cmdId)
        {
            return m_frame.Call("Provence_DeleteAlbum", path, cmdId);
        }

        public Error Provence_DeleteFile(string path, string cmdId, ref int res)
        {
            Error err = m_frame.Call("Provence_DeleteFile", path, cmdId);
            res = (int)err;
            return err;
        }

        public Error Provence_GetFileList(string channelId, string cmdId)
        {
            return m_frame.Call("Provence_GetFileList", channelId, cmdId);
        }

        public Error Provence_StopDeleteFolder()
        {
            return m_frame.Call("Provence_StopDeleteFolder");
        }

        public Error Provence_GetGallerySize(string card, string cmdId)
        {
            return m_frame.Call("Provence_GetGallerySize", card, cmdId);
        }

        public Error Provence_DeleteGallery(string card, string cmdId)
        {
            return m_frame.Call("Provence_DeleteGallery", card, cmdId);
        }

        public Error Provence_CopyGallery(string source, string destination, string cmdId)
        {
            return m_frame.Call("Provence_CopyGallery", source, destination, cmdId);
        }

        public Error Provence_StopGetGallerySize()
        {
            return m_frame.Call("Provence_StopGetGallerySize");
        }

        public Error Provence_StopCopyGallery()
        {
            return m_frame.Call("Provence_StopCopyGallery");
        }

        public Error Provence_StopDeleteGallery()
        {
            return m_frame.Call("Provence_StopDeleteGallery");
        }

        public Error Provence_SetSyncLocation(string location)
        {
            Error err = m_frame.Call("Provence_SetSyncLocation", location);
            if (err == Error.PLERROR_SUCCESS)
                m_frame.GalleryLocation = location;
            return err;
        }

        public Error Provence_SetDeviceName(string name)
        {
            Error err = m_frame.Call("Provence_SetDeviceName", name);
            if (err == Error.PLERROR_SUCCESS)
                m_frame.Name = name;
            return err;
        }

        public Error Provence_SetGeneralSettings(byte[] settings)
        {
            Error err = m_frame.Call("Provence_SetGeneralSettings", (byte[])settings.Clone());
            if (err == Error.PLERROR_SUCCESS)
                m_frame.Settings = (byte[])settings.Clone();
            return err;
        }

        public Error Provence_GetGeneralSettings(out byte[] settings)
        {
            Error err = m_frame.Call("Provence_GetGeneralSettings");
            settings = (byte[])m_frame.Settings.Clone();
            return err;
        }

        public Error Provence_GetDateTime_Setting(ref int setting)
        {
            Error err = m_frame.Call("Provence_GetDateTime_Setting");
            if (err == Error.PLERROR_SUCCESS)
                setting = m_frame.DateTimeSetting;
            return err;
        }

        public Error Provence_HideOSD()
        {
            return m_frame.Call("Provence_HideOSD");
        }

        public Error Provence_ShowOSDIcon(OSD_Icon icon)
        {
            return m_frame.Call("Provence_ShowOSDIcon", icon);
        }

        /// <summary>Waits up to the given time for the frame's lock.</summary>
        public bool AcquireDeviceLock(int milliseconds)
        {
            m_frame.Call("AcquireDeviceLock", milliseconds);
            if (!m_frame.Lock.Wait(milliseconds))
                return false;
            m_locked = true;
            return true;
        }

        public Error ReleaseDeviceLock()
        {
            Error err = m_frame.Call("ReleaseDeviceLock");
            if (m_locked)
            {
                m_locked = false;
                m_frame.Lock.Release();
            }
            return err;
        }
    }
}
