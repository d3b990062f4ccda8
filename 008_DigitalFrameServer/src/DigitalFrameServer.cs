/*
 * Server form that takes raw images keyed by display angle and resolution, renders each through
 * ImageModule.Instance2 at the frame's size, and stores the resulting bytes on every connected,
 * transmitting device in the TerminalManager before sending them. A picture change runs as a chain
 * of background threads. Bytes are decoded to images, and the layout and snapshot step is queued
 * onto the dispatcher ds was created on. The snapshots are rotated for 90-degree frames, copied
 * into each matching DeviceInfo.Bmp, and then SendBitmap is called. The changepic paths work from
 * a copy of m_rawbmphash taken under m_rawbmplock, because the table is shared with the caller and
 * with these threads. The constructor also creates the window handle, opens the photo host port
 * and starts the heartbeat.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Timers;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.ImageModule;
using DigitalFrame.VirtualWPF;
using DigitalFrameTerminal;
using DeviceInfo = DigitalFrameTerminal.DeviceInfo;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;
using Size = System.Windows.Size;
using Timer = System.Timers.Timer;


namespace DigitalFrameServer
{
	public partial class DigitalFrameServer : System.Windows.Forms.Form
	{
		public SendMsgDelegate SendMsgToDFTM;
		public SendMsgDelegateEx SendMsgExToDFTM;
		public ServerDataDelegate ServerDataFromDFTM;

		#region Window Message defination
		[DllImport("User32.dll", EntryPoint="RegisterWindowMessage")]
		static extern int RegisterWindowMessage(string lpString);

		[DllImport("User32.dll", EntryPoint="SendMessage")]
		static extern int SendMessage(System.IntPtr hWnd, int Msg, int wParam, int lParam);

		[DllImport("User32.dll", EntryPoint="SendMessage")]
		static extern int SendMessage(System.IntPtr hWnd, int Msg, System.IntPtr wParam, System.IntPtr lParam);

		[DllImport("User32.dll", EntryPoint="PostMessage")]
		static extern int PostMessage(System.IntPtr hWnd, int Msg, System.IntPtr wParam, System.IntPtr lParam);

		/// <summary>
		/// RegisterWindowMessage returns the same id for the same string in every process of the
		/// session, so these ids match those of the other programs that register the same names;
		/// the ids are only known at runtime, which is why they are fields and not constants.
		/// </summary>
		private int WM_MSG_GET_PORT = RegisterWindowMessage ("DormetroGetPortNumber");
		private int WM_MSG_SEND_PORT = RegisterWindowMessage ("DormetroSendPortNumber");
		private int WM_MSG_HEARTBEAT_REQ = RegisterWindowMessage ("DormetroHeartREQ");
		private int WM_MSG_HEARTBEAT_ACK = RegisterWindowMessage ("DormetroHeartACK");
		private int WM_MSG_CHANGE_PICTURE = RegisterWindowMessage ("DormetroChangePicture");
		private int WM_MSG_HANDLE_REMOVE = RegisterWindowMessage ("DormetroHandleRemove");
		private int WM_MSG_HANDLE_CHANGE = RegisterWindowMessage ("DormetroHandleChange");
		private System.IntPtr RegisterHandle = System.IntPtr.Zero;

		[DllImport("user32.dll", EntryPoint="SendMessageTimeout", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int SendMessageTimeout(System.IntPtr hWnd, int Msg, int wParam, int lParam, SendMessageTimeoutFlags fuFlags, uint tiemout, out int res);

		/// <summary>
		/// 服务器的端号
		/// </summary>
		private int _portnumber = -1;
		/// <summary>
		/// Read-only view of _portnumber, which holds whatever PhotosHost.Start returned in the
		/// constructor.
		/// </summary>
		public int PortNumber
		{
			get{return _portnumber;}
		}
		#endregion
		int ShowMode;
		bool m_GetAngleInfo;
		int MAXFRAME = 1;
		Size HWResolution = new Size(800, 480);
		List<string> m_GetAngleMSGID = new List<string>();
		VirtualWPF WPF;
		DispatcherTimer SendPictureTimer = new DispatcherTimer();
		DispatcherTimer AnimationTimer = new DispatcherTimer();
		DispatcherTimer SendStaticPictureTimer = new DispatcherTimer();
		DispatcherTimer ShowInfoTimer = new DispatcherTimer();
		bool			m_deleting = false;
		bool			m_getfilelistresponse = false;
		ImageCodecInfo	m_imagecodec;
		bool			movingGallery;
		int				count;
		bool			show_flag;
		///client list
		Dictionary<IntPtr, string> Client = new Dictionary<IntPtr, string>();
		List<MenuItem> ClientMenuItem = new List<MenuItem>();
		System.Windows.Forms.Timer Heartbeat = new System.Windows.Forms.Timer();

		List<IntPtr> ClientHandle = new List<IntPtr>();
		public TerminalManager DFTM = new TerminalManager();
		private List<Hashtable> MsgTableList = new List<Hashtable>();

		Timer XMLTimer = new Timer();
		Timer CheckGetInfoTimer = new Timer();

		List<string> m_wait_deviceid = new List<string>();
		private GeneralSetting generalsetting = new GeneralSetting();
		/// <summary>
		/// Raw image bytes keyed by an angle, width and height string that Str2AngleResolution
		/// parses. Send2ServerBMP replaces the whole table, and DFTMSendBMP clears it after a send.
		/// </summary>
		private Hashtable m_rawbmphash = new Hashtable();
		/// <summary>
		/// Guards the copy in CopyRawBmpHash and the clear in DFTMSendBMP, so neither runs while
		/// the other is in progress.
		/// </summary>
		private readonly object m_rawbmplock = new object();
		private Hashtable m_finalbmphash = new Hashtable();
		private Hashtable m_deviceid_syncchannels = new Hashtable();
		Hashtable m_cardcmd_deviceid = new Hashtable();
		Hashtable m_deviceid_deviceinfo = new Hashtable();
		Hashtable m_channelcmdid_deviceid = new Hashtable();
		Hashtable m_deviceid_cardchannellist = new Hashtable();
		//Key:	deviceid
		//value:thread(SendPhoto)
		Hashtable m_deviceid_thread = new Hashtable();
		//Key:	deviceid
		//value:m_isEnd(true/false)
		Hashtable m_deviceid_threadstatus = new Hashtable();
		//Key:	deviceid
		//value:m_DeviceSettings(arraylist)
		Hashtable m_deviceid_bytesSettings = new Hashtable();

		string StartThreadDeviceid = String.Empty;
		string m_finish_delete_channel = String.Empty;
		string m_finish_delete_album = String.Empty;
		string m_filelist = String.Empty;
		/// <summary>
		/// The parameterless EncoderParameters holds exactly one slot, which is why the constructor
		/// writes only Param[0].
		/// </summary>
		EncoderParameters m_imagequality = new EncoderParameters();
		/// <summary>
		/// Created on the constructor's thread, so its Dispatcher belongs to that thread; Raw2Image
		/// and Raw2ImageForData use it to get snapshot work back onto that thread.
		/// </summary>
		DispatcherTimer ds = new DispatcherTimer();
		public DigitalFrameServer()
		{
			// Picks the JPEG encoder; if none is installed, m_imagecodec stays null.
			foreach (var imgcodec in ImageCodecInfo.GetImageEncoders())
			{
				if (imgcodec.MimeType == "image/jpeg")
				{
					m_imagecodec = imgcodec;
					break;
				}
			}
			// JPEG quality on a 0 to 100 scale.
			m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);

			// Reading Handle creates the form's window handle if it doesn't exist yet, so DFTM
			// gets a usable target for window messages before anything else runs.
			this.DFTM.ServerHandle	= this.Handle;
			// The port the photo programs (018) are given when they ask for it.
			this._portnumber		= PhotosHost.Start();
			// The photo programs count the server gone after 10 s without "DormetroHeartREQ".
			this.Heartbeat.Interval					= 1000;
			this.Heartbeat.Tick						+= this.OnHeartbeat;
			this.Heartbeat.Start();
			this.WPF				= new VirtualWPF();
			this.WPF.Show();
			this.WPF.Hide();
			this.ShowMode			= DigitalFrame.ShowInfoStatus.SHOW_NORMAL_LAYOUT;
			this.SendPictureTimer.Tick				+= this.OnSendPicture;
			this.SendPictureTimer.Interval			= new TimeSpan(0, 0, 0, 0, 100);
			this.AnimationTimer.Tick				+= this.OnAnimation;
			this.AnimationTimer.Interval			= new TimeSpan(0, 0, 0, 1);
			this.SendStaticPictureTimer.Tick		+= this.OnSendStaticPicture;
			this.SendStaticPictureTimer.Interval	= new TimeSpan(0, 0, 0, 0, 100);
			this.ShowInfoTimer.Tick					+= this.OnShowInfoTimedEvent;
			this.ShowInfoTimer.Interval				= new TimeSpan(0, 0, 0, 2);
			// XMLTimer and CheckGetInfoTimer are System.Timers timers, so their Elapsed handlers
			// run on thread-pool threads, not the UI thread. They fire every 500 ms and 60 s, and
			// the constructor sets them up without starting them.
			this.XMLTimer.Interval 					= 500;
			this.XMLTimer.Elapsed 					+= new ElapsedEventHandler(OnXMLTimerEvent);
			this.CheckGetInfoTimer.Interval 		= 60000;
			this.CheckGetInfoTimer.Elapsed 			+= new ElapsedEventHandler(OnCheckGetInfoTimerEvent);
			this.SendPictureTimer.Stop();
		}

		/// <summary>
		/// Closes the hidden WPF window, then disconnects every device by Guid. The loop runs over
		/// a snapshot array, not the live DeviceInfoList.
		/// </summary>
		public void Release()
		{
			this.WPF.Close();
			List<DeviceInfo> DeviceList = new List<DeviceInfo>();
			DeviceList.AddRange(this.DFTM.DeviceInfoList.ToArray());

			foreach (var DeviceInfo in DeviceList)
			{
				this.DFTM.DisconnectDevice(DeviceInfo.Guid);
			}
		}
		/// <summary>
		/// Counts every device known to DFTM, connected or not.
		/// </summary>
		public int GetDeviceNumber()
		{
			List<DeviceInfo> DeviceList = new List<DeviceInfo>();
			DeviceList.AddRange(this.DFTM.DeviceInfoList.ToArray());
			return DeviceList.Count;
		}

		/// <summary>
		/// Lists each distinct angle, width and height combination among connected, transmitting
		/// devices. Two devices at 0 degrees 800x480 and one at 90 degrees 800x480 give "0x800x480"
		/// and "90x800x480". Disconnected or non-transmitting devices are ignored, and with none
		/// left the list is empty.
		/// </summary>
		public List<string> GetRequireResolution()
		{
			List<string> ResList = new List<string>();
			string Res = string.Empty;
			List<DeviceInfo> DeviceList = new List<DeviceInfo>();
			DeviceList.AddRange(this.DFTM.DeviceInfoList.ToArray());
			foreach (var DeviceInfo in DeviceList)
			{
				if (DeviceInfo.IsConnect && DeviceInfo.IsTransmit)
				{
					Res = DeviceInfo.Angle.ToString() + "x" 
						+ DeviceInfo.Resolution.Width.ToString() + "x" 
						+ DeviceInfo.Resolution.Height.ToString();

					if(!ResList.Contains(Res))
					{
						ResList.Add(Res);
					}
				}
			}
			return ResList;
		}

		/// <summary>
		/// Swaps the reference without copying, so the caller's own table becomes the shared one
		/// and is the table DFTMSendBMP later clears.
		/// </summary>
		public void Send2ServerBMP(Hashtable bmphash)
		{
			this.m_rawbmphash = bmphash;
		}

		/// <summary>
		/// Renders on the calling thread. For each key it decodes the bytes, lays out
		/// ImageModule.Instance2 for that angle and size, snapshots at Res and stores the bytes on
		/// matching devices. Unlike the threaded path, it neither calls SendBitmap nor clears any
		/// table.
		/// </summary>
		private void ProcessRawBitmpap(PhotoInfo photo1, PhotoInfo photo2, PhotoInfo photo3)
        {
			foreach (DictionaryEntry pair in this.CopyRawBmpHash())
			{
				string AngleRes = (string)pair.Key;
				byte[] Raw = (byte[])pair.Value;
				ImageModule.Instance2.SourceStream = Convert2Image(Raw);
				int Angle = 0; Size Res = new Size();
				DigitalFrameServer.Str2AngleResolution(AngleRes, ref Angle, ref Res);
				this.ProccessImageLayout(Angle, Res);
				this.WPF.UpdateLayout();

				Raw = image2array(ImageModule.Instance2.Snapshot(Res.Width, Res.Height));
				// A 90-degree frame, e.g. key 90x800x480, has its snapshot turned 180 degrees. If
				// that decode fails, the method returns, so later keys in the copy are left
				// unrendered.
				if (Angle == 90)
				{
					MemoryStream sm = new MemoryStream(Raw);
					try
					{
						var bmp = System.Drawing.Image.FromStream(sm, false, false);
						bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
						Raw = image2array(bmp);
					}
					catch(Exception)
					{
						return;
					}
				}

				// Every connected, transmitting device whose angle and resolution equal the key's
				// gets this same byte array, so several devices can share one buffer.
				for(int DeviceInfoIdx = 0; DeviceInfoIdx < this.DFTM.DeviceInfoList.Count; DeviceInfoIdx++)
				{
					if(this.DFTM.DeviceInfoList[DeviceInfoIdx].Angle == Angle 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].Resolution == Res 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].IsConnect 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].IsTransmit)
					{

						this.DFTM.DeviceInfoList[DeviceInfoIdx].Bmp = Raw;
					}
				}
			}
		}

		/// <summary>
		/// Same synchronous pass as the three-photo overload, except the key is parsed before the
		/// image is decoded.
		/// </summary>
		private void ProcessRawBitmpap()
        {
			foreach (DictionaryEntry pair in this.CopyRawBmpHash())
			{
				//Get Angle/Resolution from key
				string AngleRes = (string)pair.Key;
				byte[] Raw = (byte[])pair.Value;
				int Angle = 0; Size Res = new Size();
				DigitalFrameServer.Str2AngleResolution(AngleRes, ref Angle, ref Res);

				ImageModule.Instance2.SourceStream = Convert2Image(Raw);
				this.ProccessImageLayout(Angle, Res);
				this.WPF.UpdateLayout();

				Raw = image2array(ImageModule.Instance2.Snapshot(Res.Width, Res.Height));
				if (Angle == 90)
				{
					MemoryStream sm = new MemoryStream(Raw);
					try
					{
						var bmp = System.Drawing.Image.FromStream(sm, false, false);
						bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
						Raw = image2array(bmp);
					}
					catch(Exception)
					{
						return;
					}
				}
				for(int DeviceInfoIdx = 0; DeviceInfoIdx < this.DFTM.DeviceInfoList.Count; DeviceInfoIdx++)
				{
					if(this.DFTM.DeviceInfoList[DeviceInfoIdx].Angle == Angle 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].Resolution == Res 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].IsConnect 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].IsTransmit)
					{

						this.DFTM.DeviceInfoList[DeviceInfoIdx].Bmp = Raw;
					}
				}
			}
		}

		/// <summary>
		/// Clears the message, hides the fog and calls BeginMessage, then renders synchronously
		/// when DFTM knows any device at all, connected or not.
		/// </summary>
		public void changepic(int showmode, PhotoInfo photo1, PhotoInfo photo2, PhotoInfo photo3)
		{
            ImageModule.Instance2.Message = "";
            ImageModule.Instance2.FogVisibility = Visibility.Hidden;
            ImageModule.Instance2.BeginMessage();

			this.ShowMode = showmode;
            List<DeviceInfo> DeviceList = new List<DeviceInfo>();
            DeviceList.AddRange(this.DFTM.DeviceInfoList.ToArray());
            if (DeviceList.Count > 0)
            {
                ProcessRawBitmpap(photo1, photo2, photo3);
            }
           
		}

		/// <summary>
		/// Returns early unless at least one device is both connected and transmitting. It stamps
		/// photo.Id onto every device, including idle ones, then hands a copy of the raw table to a
		/// background Raw2Image thread, so the call returns before any rendering or sending.
		/// </summary>
		public void changepic(int showmode, PhotoInfo photo)
		{
			List<DeviceInfo> DeviceList = new List<DeviceInfo>();
			DeviceList.AddRange(this.DFTM.DeviceInfoList.ToArray());
			if(DeviceList.Count == 0)
			{
				return;
			}
			bool IsTransmit = false;
			foreach(var Device in DeviceList)
			{
				if(Device.IsConnect && Device.IsTransmit)
				{
					IsTransmit = true;
					break;
				}
			}
			if(!IsTransmit)
			{
				return;
			}
			this.ShowMode = showmode;
			for(int DeviceInfoIdx = 0; DeviceInfoIdx < this.DFTM.DeviceInfoList.Count; DeviceInfoIdx++)
			{
				this.DFTM.DeviceInfoList[DeviceInfoIdx].photoid = photo.Id;
			}

			Thread ProcessRaw2ImageThread = new Thread(new ParameterizedThreadStart(Raw2Image));
			ProcessRaw2ImageThread.IsBackground = true;
			ProcessRaw2ImageThread.Start(this.CopyRawBmpHash());
			// The thread works from a copy of m_rawbmphash, not photo.Bmp, so the photo's own buffer is
			// replaced by an empty array right away.
			Array.Resize(ref photo.Bmp, 0);
		}


		/// <summary>
		/// Uses the same gate as the photo overload and clears photoid on every device. It packs
		/// cmd (as a string), data and a raw-table copy into one Hashtable, because
		/// ParameterizedThreadStart takes a single object.
		/// </summary>
		public void changepic(int cmd, string data)
		{
			List<DeviceInfo> DeviceList = new List<DeviceInfo>();
			DeviceList.AddRange(this.DFTM.DeviceInfoList.ToArray());
			if(DeviceList.Count == 0)
			{
				return;
			}
			bool IsTransmit = false;
			foreach(var Device in DeviceList)
			{
				if(Device.IsConnect && Device.IsTransmit)
				{
					IsTransmit = true;
					break;
				}
			}
			if(!IsTransmit)
			{
				return;
			}

			for(int DeviceInfoIdx = 0; DeviceInfoIdx < this.DFTM.DeviceInfoList.Count; DeviceInfoIdx++)
			{
				this.DFTM.DeviceInfoList[DeviceInfoIdx].photoid = "";
			}

			Thread ProcessRaw2ImageThread = new Thread(new ParameterizedThreadStart(Raw2ImageForData));
			ProcessRaw2ImageThread.IsBackground = true;
			Hashtable data1 = new Hashtable();
			data1.Add("cmd", cmd.ToString());
			data1.Add("data", data);
			data1.Add("bmphash", this.CopyRawBmpHash());
			ProcessRaw2ImageThread.Start(data1);
		}

		/// <summary>
		/// Runs on a background thread and decodes each raw buffer into an Image under the same
		/// key. A second thread only queues Snapshot and then ends, so neither thread waits for
		/// rendering.
		/// </summary>
		private void Raw2Image(object info)
		{
			Hashtable bmphash = (Hashtable)info;
			Hashtable imghash = new Hashtable();
			foreach (DictionaryEntry pair in bmphash)
			{
				//Get Angle/Resolution from key
				string AngleRes = (string)pair.Key;
				byte[] Raw = (byte[])pair.Value;
				int Angle = 0; Size Res = new Size();
				DigitalFrameServer.Str2AngleResolution(AngleRes, ref Angle, ref Res);
				imghash.Add(AngleRes, Convert2Image(Raw));
			}

			Thread ProcessSnapshotThread = new Thread(new ParameterizedThreadStart(delegate(object info1)
			{
				// BeginInvoke returns at once; Snapshot runs later on the thread that created ds.
				this.ds.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DigitalFrameServer.ParamUIAction(this.Snapshot), info1);
			}));
			ProcessSnapshotThread.IsBackground = true;
			ProcessSnapshotThread.Start(imghash);
		}

		/// <summary>
		/// Decodes like Raw2Image, then repacks cmd, data and the decoded images under "imghash"
		/// for SnapshotforData.
		/// </summary>
		private void Raw2ImageForData(object info)
		{
			Hashtable bmphash = (Hashtable)((Hashtable)info)["bmphash"];
			Hashtable imghash = new Hashtable();
			foreach (DictionaryEntry pair in bmphash)
			{
				string AngleRes = (string)pair.Key;
				byte[] Raw = (byte[])pair.Value;
				imghash.Add(AngleRes, Convert2Image(Raw));
			}

			Thread ProcessSnapshotThread = new Thread(new ParameterizedThreadStart(delegate(object info1)
			{
				this.ds.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DigitalFrameServer.ParamUIAction(this.SnapshotforData), info1);
			}));
			ProcessSnapshotThread.IsBackground = true;
			Hashtable data = new Hashtable();
			data.Add("cmd",((Hashtable)info)["cmd"]);
			data.Add("data", ((Hashtable)info)["data"]);
			data.Add("imghash", imghash);
			ProcessSnapshotThread.Start(data);
		}

		/// <summary>
		/// Runs on ds's dispatcher thread. For each decoded image it sets the layout for the key's
		/// angle and size, snapshots at that size and disposes the source. It then empties the
		/// input table and passes the snapshots to Image2HW on a new background thread.
		/// </summary>
		private void Snapshot(object info)
		{
			Hashtable bmphash = (Hashtable)info;
			Hashtable imghash = new Hashtable();
			foreach (DictionaryEntry pair in bmphash)
			{
				//Get Angle/Resolution from key
				string AngleRes = (string)pair.Key;
				System.Drawing.Image bmp = (System.Drawing.Image)pair.Value;
				int Angle = 0; Size Res = new Size();
				DigitalFrameServer.Str2AngleResolution(AngleRes, ref Angle, ref Res);

				ImageModule.Instance2.SourceStream = (System.Drawing.Bitmap)bmp;
				this.ProccessImageLayout(Angle, Res);
				ImageModule.Instance2.UpdateLayout();

				imghash.Add(AngleRes, ImageModule.Instance2.Snapshot(Res.Width, Res.Height));
				bmp.Dispose();
			}
			bmphash.Clear();
			Thread ProcessImage2HWThread = new Thread(new ParameterizedThreadStart(Image2HW));
			ProcessImage2HWThread.IsBackground = true;
			ProcessImage2HWThread.Start(imghash);
		}

		/// <summary>
		/// Builds frames through SetShowMode instead of from decoded images, and only when the
		/// shared raw table is empty and devices exist. Otherwise imghash stays empty, and Image2HW
		/// only sets off a send.
		/// </summary>
		private void SnapshotforData(object info)
		{
			Hashtable param = (Hashtable)info;
			Hashtable bmphash = (Hashtable)param["imghash"];
			Hashtable imghash = new Hashtable();

			// cmd arrives as the string written by cmd.ToString() in changepic, so 3 becomes "3"
			// and parses back to 3.
			int cmd = int.Parse((string)param["cmd"]);
			string data = (string)param["data"];

			if(this.m_rawbmphash.Count == 0 && this.DFTM.DeviceInfoList.Count > 0)
			{
				for(int i = 0; i < this.DFTM.DeviceInfoList.Count; i++)
				{
					if(this.DFTM.DeviceInfoList[i].IsTransmit && this.DFTM.DeviceInfoList[i].IsConnect)
					{
						string key = "";
						ImageModule.Instance2.LayoutAngle = this.DFTM.DeviceInfoList[i].Angle.ToString();
						Size Res = this.DFTM.DeviceInfoList[i].Resolution;
						// Devices with equal angle and size, e.g. two at 0x800x480, map to one
						// key, and the later snapshot replaces the earlier one.
						key = ImageModule.Instance2.LayoutAngle + "x" + Res.Width.ToString() + "x" + Res.Height.ToString();
						this.SetShowMode(cmd, data);
						this.WPF.UpdateLayout();
						if(!imghash.ContainsKey(key))
						{
							imghash.Add(key, ImageModule.Instance2.Snapshot(Res.Width, Res.Height));
						}
						else
						{
							imghash[key] = ImageModule.Instance2.Snapshot(Res.Width, Res.Height);
						}
					}
				}
			}

			Thread ProcessImage2HWThread = new Thread(new ParameterizedThreadStart(Image2HW));
			ProcessImage2HWThread.IsBackground = true;
			ProcessImage2HWThread.Start(imghash);
		}

		/// <summary>
		/// Runs on a background thread. It turns 90-degree frames 180 degrees in place, converts
		/// each image to bytes, stores them on matching connected, transmitting devices and
		/// disposes the image. It then starts DFTMSendBMP on another thread.
		/// </summary>
		private void Image2HW(object info)
		{
			Hashtable bmphash = (Hashtable)info;
            int iAngle = 0; Size Res = new Size();
			foreach (DictionaryEntry pair in bmphash)
			{
				//Get Angle/Resolution from key
                
				string AngleRes = (string)pair.Key;
                DigitalFrameServer.Str2AngleResolution(AngleRes, ref iAngle, ref Res);

				System.Drawing.Image img = (System.Drawing.Image)pair.Value;
				if (iAngle == 90)
				{
					try
					{
						img.RotateFlip(RotateFlipType.Rotate180FlipNone);
					}
					catch(Exception)
					{
						// A failed rotation skips only this key, and devices at this angle and
						// size keep their previous Bmp.
						continue;
					}
				}

				byte[] Raw = image2array(img);

				DigitalFrameServer.Str2AngleResolution(AngleRes, ref iAngle, ref Res);

				for(int DeviceInfoIdx = 0; DeviceInfoIdx < this.DFTM.DeviceInfoList.Count; DeviceInfoIdx++)
				{
					if(this.DFTM.DeviceInfoList[DeviceInfoIdx].Angle == iAngle 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].Resolution == Res 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].IsConnect 
					   && this.DFTM.DeviceInfoList[DeviceInfoIdx].IsTransmit)
					{

						this.DFTM.DeviceInfoList[DeviceInfoIdx].Bmp = Raw;
					}
				}

				img.Dispose();
			}
			bmphash.Clear();

			Thread SendBMPThread = new Thread(new ThreadStart(DFTMSendBMP));
			SendBMPThread.IsBackground = true;
			SendBMPThread.Start();
		}

		/// <summary>
		/// Clears both tables only after SendBitmap returns; the raw table cleared is the one held
		/// when the send began.
		/// </summary>
		private void DFTMSendBMP()
		{
			Hashtable rawbmphash = this.m_rawbmphash;
			this.DFTM.SendBitmap();
			// m_finalbmphash is cleared outside this lock.
			lock (this.m_rawbmplock)
			{
				rawbmphash.Clear();
			}
			this.m_finalbmphash.Clear();
		}

		/// <summary>
		/// The copy is shallow: it holds the same byte arrays, but clearing or replacing
		/// m_rawbmphash later does not empty it.
		/// </summary>
		private Hashtable CopyRawBmpHash()
		{
			lock (this.m_rawbmplock)
			{
				return new Hashtable(this.m_rawbmphash);
			}
		}

	}
}
