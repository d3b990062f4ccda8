// Stand-in for the UsbLibrary HID library: UsbHidPort watches for one HID device by vendor and product id and raises its events.
using System;
using System.Windows.Forms;

namespace UsbLibrary
{
    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    public class DataRecievedEventArgs : EventArgs
    {
        public readonly byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    /// <summary>The device a port found and opened: reads its input reports on a thread of its own.</summary>
    public class SpecifiedDevice
    {
        internal readonly HidDevice Device;

        internal SpecifiedDevice(HidDevice device, UsbHidPort port)
        {
            Device = device;
            System.Threading.Thread reader = new System.Threading.Thread(delegate ()
            {
                byte[] report;
                while ((report = device.Read()) != null)
                    port.RaiseDataRecieved(report);
            });
            reader.IsBackground = true;
            reader.Start();
        }
    }

    public class UsbHidPort
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public int VendorId;
        public int ProductId;
        private SpecifiedDevice specified;

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event EventHandler OnDeviceArrived;
        public event EventHandler OnDeviceRemoved;
        public event DataRecievedEventHandler OnDataRecieved;
        public event EventHandler OnDataSend;

        public SpecifiedDevice SpecifiedDevice
        {
            get { return specified; }
        }

        /// <summary>The window that gets WM_DEVICECHANGE when a HID device comes or goes.</summary>
        public void RegisterHandle(IntPtr handle)
        {
            HidDevice.Notify(handle);
        }

        /// <summary>Any device coming or going: raises the general event, then looks for this port's device again.</summary>
        public void ParseMessages(ref Message m)
        {
            if (m.Msg != WM_DEVICECHANGE)
                return;
            int change = m.WParam.ToInt32();
            if (change == DBT_DEVICEARRIVAL)
            {
                if (OnDeviceArrived != null)
                    OnDeviceArrived(this, EventArgs.Empty);
                CheckDevicePresent();
            }
            else if (change == DBT_DEVICEREMOVECOMPLETE)
            {
                if (OnDeviceRemoved != null)
                    OnDeviceRemoved(this, EventArgs.Empty);
                CheckDevicePresent();
            }
        }

        /// <summary>Opens the device with VendorId/ProductId when it is present and not open yet; drops it when it has gone.</summary>
        public void CheckDevicePresent()
        {
            HidDevice found = HidDevice.Find(VendorId, ProductId);
            if (found != null && (specified == null || specified.Device != found))
            {
                specified = new SpecifiedDevice(found, this);
                if (OnSpecifiedDeviceArrived != null)
                    OnSpecifiedDeviceArrived(this, EventArgs.Empty);
            }
            else if (found == null && specified != null)
            {
                specified = null;
                if (OnSpecifiedDeviceRemoved != null)
                    OnSpecifiedDeviceRemoved(this, EventArgs.Empty);
            }
        }

        internal void RaiseDataRecieved(byte[] report)
        {
            if (OnDataRecieved != null)
                OnDataRecieved(this, new DataRecievedEventArgs(report));
        }
    }
}
