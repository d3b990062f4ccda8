/*
 * Drives a USB photo frame through a native library, using this Windows Forms window's message
 * loop to receive both device-change notifications and frame key presses. Connect finds a device
 * that matches a hardware ID, opens it by the first byte the enumeration returns, and caches its
 * resolution; both Post overloads then send frame buffers to that same drive byte. DefWndProc
 * turns arrival, removal and key messages into messages posted to TM_handle. The m_deviceactive
 * flag is shared by Connect, GetName and DefWndProc.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Text;
using DORMETRO.DigitalFrame.Photos;

namespace Brilanix {
	public class Device : System.Windows.Forms.Form {
		[DllImport("PLDPF.dll", EntryPoint = "PLDPF_EnumDevice", CharSet = CharSet.Ansi)]
		private static extern int PLDPF_EnumDevice(byte[] Desc, int dwCount, byte[] Drive, int nBufferCount);

		[DllImport("PLDPF.dll", EntryPoint = "PLDPF_Connect", CharSet = CharSet.Ansi)]
		private static extern int PLDPF_Connect(byte cLetter, int nMsgKeyDown);

		[DllImport("PLDPF.dll", EntryPoint = "PLDPF_Disconnect", CharSet = CharSet.Ansi)]
		private static extern int PLDPF_Disconnect(byte cLetter);

		[DllImport("PLDPF.dll", EntryPoint = "PLDPF_PostFrame", CharSet = CharSet.Ansi)]
		private static extern int PLDPF_PostFrame(byte cLetter, byte[] pFrameBuffer, int dwLength, byte nEffect);

		[DllImport("PLDPF.dll", EntryPoint = "PLDPF_GetDeviceInfo", CharSet = CharSet.Ansi)]
		private static extern int PLDPF_GetDeviceInfo(byte cLetter, ref int pwXRes, ref int pwYRes, ref byte pbFormat);

		[DllImport("User32.dll", EntryPoint = "RegisterWindowMessage")]
		private static extern int RegisterWindowMessage(string lpString);

		[DllImport("User32.Dll", EntryPoint = "SendMessage")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("User32.Dll", EntryPoint = "PostMessage")]
		private static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);
		
		/// <summary>
		/// Win32 device-change message and its wParam codes for arrival and completed removal.
		/// </summary>
		private const int WM_DEVICECHANGE = 0x0219;
		private const int DBT_DEVICEARRIVAL = 0x8000;
		private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		/// <summary>
		/// Receives the translated device and key messages; callers assign it after construction.
		/// </summary>
		public IntPtr TM_handle = IntPtr.Zero;

		/// <summary>
		/// Only element 0 is used: the drive byte from enumeration, passed to every per-device
		/// native call.
		/// </summary>
		private byte[] m_drive;
		/// <summary>
		/// Registered message id for frame key presses; handed to PLDPF_Connect and matched in
		/// DefWndProc.
		/// </summary>
		private int m_reg;
		private byte[] m_key;

		/// <summary>
		/// Frame resolution filled by PLDPF_GetDeviceInfo; zero until Connect succeeds.
		/// </summary>
		private int m_x;
		private int m_y;

		private bool m_deviceactive;

		private Encoding m_encoding;
		private byte[] m_vidpid;

		private String m_name;



		public Device() {
			m_drive = new byte[3];
			m_key = new byte[2];
			// Code page 0 is the system default ANSI code page, matching the CharSet.Ansi imports.
			m_encoding = Encoding.GetEncoding(0);
			
			m_vidpid = new byte[21];
			// Hardware ID bytes used as the enumeration filter.
			m_vidpid = m_encoding.GetBytes("USB\\VID_1778&PID_0701");
			m_deviceactive = false;
			m_name = "Brilanix";

			PostMessage(this.Handle, m_reg, 0, 0);
			// RegisterWindowMessage returns the same id for the same string, so the native library
			// and this window agree on it.
			m_reg = RegisterWindowMessage("PLDPF_KEYDOWN");

		}

		~Device() {
			Console.WriteLine("Device Destructor!");
		}

		public bool Connect() {
			PostMessage(this.Handle, m_reg, 0, 0);
			byte[] _ByteDesc = new byte[32];
			byte bformat = 0;
			int ret2 = 0;
			
			// A result of zero or less means no matching frame; otherwise the first byte of the
			// descriptor buffer is taken as the drive.
			ret2 = PLDPF_EnumDevice(m_vidpid, 1, _ByteDesc, 32);
			if (ret2 <= 0) {
				return false;
			}
			
			m_drive[0] = _ByteDesc[0];
			ret2 = PLDPF_Connect(m_drive[0], m_reg);
			// Fills width and height; the format byte is discarded.
			PLDPF_GetDeviceInfo(m_drive[0], ref m_x, ref m_y, ref bformat);
			m_deviceactive = true;
			return true;
		}

		public void Disconnect() {
			// Tears down in sequence: logical disconnect, close, safety removal of the drive, then
			// physical close.
			PLDPF_Disconnect(m_drive[0]);
			PLDPF_CloseDevice();
			PLDPF_SafetyRemove(m_drive[0]);
			PLDPF_CloseDevicePhysical();
		}

		/// <summary>
		/// Copies m_x * m_y * 3 bytes straight from Scan0, three bytes per pixel; for 800x600 that
		/// is 1,440,000 bytes, so the locked bitmap must hold at least that many at that address.
		/// </summary>
		public unsafe void Post(BitmapData bmp, int effect) {
			byte* scan0 = (byte*)bmp.Scan0;
			byte[] buffer = new byte[m_x * m_y * 3];
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = scan0[i];
			PLDPF_PostFrame(m_drive[0], buffer, m_x * m_y * 3, (byte)effect);
		}

		/// <summary>
		/// Sends the caller's buffer unchanged, with its full array length.
		/// </summary>
		public void Post(byte[] bmp, int effect) {
			PLDPF_PostFrame(m_drive[0], bmp, bmp.Length, (byte)effect);
		}

		public Size GetDimension() {
			return new Size(m_x, m_y);
		}

		/// <summary>
		/// The stored name is returned only while a device is marked active.
		/// </summary>
		public String GetName() {
			if (m_deviceactive == true) {
				return m_name;
			}
			else
				return "OO";
		}

		[DllImport("PLDPF.dll")]
		private static extern int PLDPF_CloseDevice();

		[DllImport("PLDPF.dll")]
		private static extern int PLDPF_CloseDevicePhysical();

		[DllImport("PLDPF.dll")]
		private static extern int PLDPF_SafetyRemove(byte c);

		protected override void DefWndProc(ref System.Windows.Forms.Message m) {
			if (m.Msg == WM_DEVICECHANGE) {
				byte[] _ByteDesc;
				int ret;
				if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL) {
					_ByteDesc = new byte[3];
					ret = 0;
					// Re-enumerates so that only an arrival of a matching frame counts, and the
					// m_deviceactive check posts arrival once per connection.
					ret = PLDPF_EnumDevice(m_vidpid, 1, _ByteDesc, 3);
					if (ret > 0) {
						if (m_deviceactive != true) {
							m_deviceactive = true;
							PostMessage(TM_handle, KeyEvent.WM_DEVICE_ARRIVAL, 0, 0);
							Console.WriteLine("device arrived");
						}
					}
				}
			}

			if (m.Msg == WM_DEVICECHANGE) {
				if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE) {
					if (m_deviceactive == true) {
						m_deviceactive = false;
						PostMessage(TM_handle, KeyEvent.WM_DEVICE_REMOVAL, 0, 0);
						Console.WriteLine("device removed");
					}
				}
			}


			// The low byte of LParam is the key code; each recognised key posts its own message
			// and then the generic WM_KEY_PRESS, and any other code is ignored.
			if (m.Msg == m_reg) {
				m_key[0] = (byte)m.LParam;
				if (m_key[0] == (byte)'u') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_PLAY, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key play");
				} else if (m_key[0] == (byte)'t') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_NEXT, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key next");
				} else if (m_key[0] == (byte)'r') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRE, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key previous");
				} else if (m_key[0] == (byte)'n') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_UP, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key up");
				} else if (m_key[0] == (byte)'m') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_DOWN, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key down");
				} else if (m_key[0] == (byte)'w') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_SAVE, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key save");
				} else if (m_key[0] == (byte)'p') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_TEXT, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key text");
				} else if (m_key[0] == (byte)'?') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_GOTO, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key goto/dormetro");
				} else if (m_key[0] == (byte)'y') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_MENU, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key menu");
				} else if (m_key[0] == (byte)'h') {
					PostMessage(TM_handle, KeyEvent.WM_KEY_STOP, 0, 0);
					PostMessage(TM_handle, KeyEvent.WM_KEY_PRESS, 0, 0);
					Console.WriteLine("key stop");
				}
			}

			// Every message, handled or not, still gets default processing.
			base.DefWndProc(ref m);
		}
	}
}
