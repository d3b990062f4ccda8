/*
 * Mutable record of device data held in public fields with no logic; each field starts at its
 * default value: null references, a zero Size and Angle, and false flags.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DigitalFrameTerminal
{
    public class DeviceInfo
    {
        public string DeviceName;
        public string DeviceType;
        public string Id;
        public string Guid;
        public Size Resolution;
        public int Angle;
        public bool IsChecked;
        public bool IsConnect;
        public bool IsTransmit;
        public bool IsFound;
        public bool IsSyncing;
        public string Challenge;
        public byte[] Bmp;
        public string IPAddress;
        /// <summary>
        /// Starts null, so create the list before adding names.
        /// </summary>
        public List<string> CardName;
        public string PhotoLibLocation;
        public string photoid;
        public string FirmwareVersion;
    }
}
