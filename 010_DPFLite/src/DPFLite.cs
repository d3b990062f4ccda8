/*
 * Drives a display device through two channels. A VFClass object is opened, queried for panel
 * size, buffer layout and format structures, and sent bitmap pixels. A UsbHidPort watches for one
 * vendor/product pair and raises events. The constructor registers the form's window handle with
 * that port, and each window message is routed through it so the arrival, removal and receive
 * handlers fire. Those handlers turn device reports into messages posted to the window held in
 * TM_handle, and the m_dev_plugin flag they share with Connect and Disconnect decides what GetName
 * returns.
 */
using System;

using System.Windows.Forms;
using UsbLibrary;

using System.Windows;
using DigitalFrame.MessageDefine;

namespace DPFLite
{
    public class DPFLite : Form
    {
        /// <summary>
        /// Window that receives every PostMessage call made by the event handlers; it stays
        /// IntPtr.Zero until a caller assigns it, so it must be set before device events are meant
        /// to reach anyone.
        /// </summary>
        public IntPtr TM_handle = IntPtr.Zero;

        string m_name = "DORMETRO";
        VFClass vfc;
        UsbHidPort usb;
        int ipvWriteHandle;

        PInvoke.tagBITMAPINFOHEADER m_bim;
        PInvoke.tagWAVEFORMATEX m_wv;

        int m_nBuf;
        int m_nframe;
        int m_nABuf;
        int m_ABufSize;
        int x;
        int y;

        /// <summary>
        /// Set by Connect when the handle is positive, cleared by Disconnect and the removal event,
        /// set again by the arrival event; only GetName reads it.
        /// </summary>
        bool m_dev_plugin;

        public DPFLite()
        {
            // Create HID object for filtering messages
            usb = new UsbLibrary.UsbHidPort();
            usb.VendorId = 0x1778;
            usb.ProductId = 0x0701;
            // Events
            usb.OnSpecifiedDeviceRemoved += new System.EventHandler(usb_OnSpecifiedDeviceRemoved);
            usb.OnSpecifiedDeviceArrived += new System.EventHandler(usb_OnSpecifiedDeviceArrived);
            usb.OnDataRecieved += new DataRecievedEventHandler(usb_OnDataRecieved);
            usb.OnDataSend += new System.EventHandler(usb_OnDataSend);
            //If you want to do same thing with any Device use these events
            usb.OnDeviceArrived += new System.EventHandler(usb_OnDeviceArrived);
            usb.OnDeviceRemoved += new System.EventHandler(usb_OnDeviceRemoved);
            // This must be called to register your main form who will recieve messages  
            usb.RegisterHandle(Handle);

            // Created once per form, so repeated Connect and Disconnect cycles open and close this
            // same instance.
            vfc = new VFClass(2, 1, 8, 8192);
        }
        //Connect device
        public bool Connect()
        {
            // The HID port is asked to look for the device only when it has not found it yet; the
            // result of that search does not affect the return value, which depends only on
            // vfc.Open.
            if (usb.SpecifiedDevice == null)
                usb.CheckDevicePresent();
            ipvWriteHandle = vfc.Open();
            // A positive handle counts as success; zero or a negative value clears the flag and
            // skips the queries, so x, y and the buffer fields keep whatever values they held
            // before.
            if (ipvWriteHandle > 0)
            {
                vfc.GetPanelDimension(out  x,out  y);
                vfc.GetBufferDimension(out m_nBuf, out  m_nframe, out  m_nABuf, out  m_ABufSize);
                // Fills the wave-format and bitmap-header structures by reference from the device.
                vfc.QueryPanelInformation(ref m_wv, ref m_bim);

                m_dev_plugin = true;
                return true;
            }
            m_dev_plugin = false;
            return false;
        }

        public void Disconnect()
        {
            // The flag is cleared before closing, so GetName reports the fallback string even if
            // Close throws.
            m_dev_plugin = false;
            vfc.Close();
        }

        public string GetName()
        {
            // Returns m_name only while the flag says the device is present, otherwise the fixed
            // fallback string.
            if (m_dev_plugin)
                return m_name;
            else
                return "OO";
        }

        public System.Windows.Size GetDimension()
        {
            int x1;
            int y1; 
            // Queries the device on every call instead of reusing the x and y cached by Connect,
            // so the size reflects what the panel reports now.
            vfc.GetPanelDimension(out x1, out y1);
            return new System.Windows.Size(x1, y1);

        }

        public int Post(ref System.Drawing.Imaging.BitmapData bmData)
        {
            // Passes the bitmap description by reference together with its first scan line pointer
            // and returns whatever PostX returns; the bitmap must still be locked when this is
            // called so that Scan0 stays valid.
            return vfc.PostX(ref bmData, bmData.Scan0);

        }


        #region Message Handlers
        //--------------------------------------------
        // Things to do when window procedure recieves message
        protected override void WndProc(ref Message m)
        {
            // Pass message to HID class for filtering
            usb.ParseMessages(ref m);
            // Let the base form process the message also.
            base.WndProc(ref m);
        }
        #endregion
        #region Event Subroutines
        //------------------------------------------------
        //Things to do when plug-in device event occurs

        void usb_OnSpecifiedDeviceArrived(object sender, System.EventArgs e)
        {
            Console.WriteLine("My device was found");
            // Forwards arrival to the TM_handle window and marks the device present without
            // calling Connect, so vfc is left as it was.
            PInvoke.PostMessage(TM_handle, KeyEvent.WM_DEVICE_ARRIVAL, 0, 0);
            m_dev_plugin = true;

        }
        //Things to do when unplug device event occurs
        void usb_OnSpecifiedDeviceRemoved(object sender, System.EventArgs e)
        {
            Console.WriteLine("My device was removed");
            // Forwards removal and clears the flag, but vfc is not closed here; Disconnect still
            // has to be called for that.
            PInvoke.PostMessage(TM_handle, KeyEvent.WM_DEVICE_REMOVAL, 0, 0);
            m_dev_plugin = false;
        }
        //Things to do when the HID RX message event occurs
        void usb_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            // Copies selected report bytes: positions 2 and 3 go to slots 0 and 1, and positions 8
            // through 15 go to slots 2 through 9, so args.data must hold at least 16 bytes or the
            // indexing throws.
            byte[] receivedata = new byte[10];
            string str;
            str = "Data: ";
            receivedata[0] = args.data[2];
            receivedata[1] = args.data[3];
            receivedata[2] = args.data[8];
            receivedata[3] = args.data[9];
            receivedata[4] = args.data[10];
            receivedata[5] = args.data[11];
            receivedata[6] = args.data[12];
            receivedata[7] = args.data[13];
            receivedata[8] = args.data[14];
            receivedata[9] = args.data[15];

            foreach (byte b in args.data)
            {
                // Pads single-digit decimal values with a leading zero; for example 7 prints as 07
                // and 208 prints as 208, so the dump is in decimal, not hex.
                if (b.ToString().Length == 1)
                    str += "0";
                str = str + b.ToString() + " ";
            }
            Console.WriteLine(str);

            // Slot 2 holds report byte 8, the command type; only 0xD1 leads to further action, and
            // the other listed types are only logged.
            switch (receivedata[2])
            {
                case 0xD0:      //Basic Feature
                    Console.WriteLine(" Basic Feature ");
                    break;
                case 0xD1:      //Key Event
                    // Slot 4 holds report byte 10, the key code; for example, a report with 0xD1
                    // at byte 8 and the KEY_UP value at byte 10 posts WM_KEY_UP to TM_handle.
                    // Unknown codes fall to the default case and are ignored.
                    switch (receivedata[4])
                    {
                        case PInvoke.KEY_STOP:
                            System.Console.WriteLine("Stop");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_STOP, 0, 0);
                            break;
                        case PInvoke.KEY_UP:
                            System.Console.WriteLine("Up");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_UP, 0, 0);
                            break;
                        case PInvoke.KEY_DOWN:
                            System.Console.WriteLine("Down");

                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_DOWN, 0, 0);
                            break;
                        case PInvoke.KEY_PRE:
                            System.Console.WriteLine("Previous");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_PRE, 0, 0);
                            break;
                        case PInvoke.KEY_NEXT:
                            System.Console.WriteLine("Next");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_NEXT, 0, 0);
                            break;
                        case PInvoke.KEY_PLAY:
                            System.Console.WriteLine("Play");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_PLAY, 0, 0);
                            break;
                        case PInvoke.KEY_MENU:
                            System.Console.WriteLine("Menu");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_MENU, 0, 0);
                            break;
                        case PInvoke.KEY_SAVE:
                            System.Console.WriteLine("Save");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_SAVE, 0, 0);
                            break;
                        case PInvoke.KEY_TEXT:
                            System.Console.WriteLine("Text");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_TEXT, 0, 0);
                            break;
                        case PInvoke.KEY_GOTO:
                            System.Console.WriteLine("Goto");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_GOTO, 0, 0);
                            break;
                        case PInvoke.KEY_DORMETRO:
                            System.Console.WriteLine("DORMETRO");
                            PInvoke.PostMessage(TM_handle, KeyEvent.WM_KEY_DORMETRO, 0, 0);
                            break;
                        default:
                            break;
                    }
                    break;
                case 0xD2:      //Led Setting
                    Console.WriteLine(" Led Setting ");
                    break;
                case 0xD3:     //Signalet
                    Console.WriteLine(" Signalet ");
                    break;
                case 0xD4:     //Tone
                    Console.WriteLine(" Tone ");
                    break;
                default:
                    break;
            }
        }


        //Things to do when the HID TX message event occurs
        void usb_OnDataSend(object sender, System.EventArgs e)
        {
            // Only logs; nothing in this class sends data through the port.
            System.Console.WriteLine("Some data was send");
        }
        //Things to do when plug-in any device event occurs
        void usb_OnDeviceArrived(object sender, System.EventArgs e)
        {
        }
        //Things to do when unplug any device event occurs
        void usb_OnDeviceRemoved(object sender, System.EventArgs e)
        {
        }
        #endregion

    }
}
