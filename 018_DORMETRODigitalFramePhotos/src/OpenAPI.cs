/*
 * Connects a client window to a server process through registered window messages and a .NET
 * Remoting object. SetHandle broadcasts a port request; the server answers with WM_MSG_SEND_PORT,
 * and WndProc then opens a proxy to RemoteObject, records the server window and sets handle, which
 * every other public method checks before acting. SetPictureInfo copies the public picture, album
 * and channel fields into the proxy and notifies the server. A one-second timer counts ServerAlive
 * up, heartbeat requests reset it, and DetectServer drops the connection once it reaches 10.
 */
using System;

using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;

using System.Timers;


namespace DORMETRO.DigitalFrame.Photos	
{
	public class OpenAPI:Form
	{
		public byte[] PictureImage= null;
		public string ChannelId=string.Empty;
		public string ChannelName=string.Empty;
		public string ChannelDescription=string.Empty;
		public string AlbumTitle=string.Empty;
		public string AlbumDescription=string.Empty;
		public string PicturePath=string.Empty;
		public string PictureTitle=string.Empty;
		public string PictureDescription=string.Empty;
		
		public delegate void KeyEvent(int message);
		/// <summary>
		/// Receives key codes from WndProc; the default Log does nothing, so callers replace KE to
		/// handle keys.
		/// </summary>
		public KeyEvent KE = new KeyEvent(Log);
		

		private RemoteObject RemotingHandler=null;
		
		/// <summary>
		/// Single shared instance; the constructor is private, so all callers use this form and its
		/// window.
		/// </summary>
		public static OpenAPI Instance = new OpenAPI ();
		/// <summary>
		/// Non-zero only while connected: set to this form's handle on a successful port reply, and
		/// cleared on a remoting failure or a heartbeat timeout.
		/// </summary>
		private static IntPtr handle = IntPtr.Zero;
		private static IntPtr ServerHandle = IntPtr.Zero;
		
		private System.Timers.Timer CheckRecieve =  new System.Timers.Timer();
		private System.Timers.Timer CheckServerReq = new System.Timers.Timer();
		private int ServerAlive = 0;

		private string m_name=string.Empty;
		
		/// <summary>
		/// Any process registering the same name gets the same message id, which is how both sides
		/// agree on these values.
		/// </summary>
		private int WM_MSG_CHANGE_PICTURE = RegisterWindowMessage("DormetroChangePicture");
		private int WM_MSG_HANDLE_REMOVE = RegisterWindowMessage("DormetroHandleRemove");
		private int WM_MSG_HANDLE_CHANGE = RegisterWindowMessage("DormetroHandleChange");
		private int WM_MSG_SEND_PORT = RegisterWindowMessage("DormetroSendPortNumber");				
		private int WM_MSG_HEARTBEAT_REQ = RegisterWindowMessage("DormetroHeartREQ");		
		private int WM_MSG_HEARTBEAT_ACK = RegisterWindowMessage("DormetroHeartACK");		
		
		[DllImport("User32.dll")]
		private static extern int RegisterWindowMessage(string lpString);
		[DllImport("User32.dll")]
		private static extern int PostMessage(IntPtr hWnd,int Msg,int wParam,int lParam);
		[DllImport("User32.dll")]
		private static extern int SendMessage(IntPtr hWnd,int Msg,int wParam,int lParam);
		[Flags]
		private enum SendMessageTimeoutFlags : uint
		{
		    SMTO_NORMAL = 0x0,
		    SMTO_BLOCK = 0x1,
		    SMTO_ABORTIFHUNG = 0x2,
		    SMTO_NOTIMEOUTIFNOTHUNG = 0x8
		}
		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		private static extern int SendMessageTimeout(
		    IntPtr hWnd,
		    int Msg,
		    int wParam,
		   int lParam,
		    SendMessageTimeoutFlags fuFlags,
		    uint uTimeout,
		    out int lpdwResult);

		
		private OpenAPI()
		{
			// Reading Handle creates the window now, so it can receive broadcast replies before
			// SetHandle runs.
			IntPtr tmp = this.Handle;
		
			CheckServerReq.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);
			// Fires every second on a worker thread; ten ticks without a heartbeat request make
			// DetectServer report the server as gone.
			CheckServerReq.Interval = 1000;
			CheckServerReq.Start();
			
			
			
		}
		/// <summary>
		/// On collection, marks the remote object as removed and tells the server; any failure of
		/// the proxy is swallowed.
		/// </summary>
		~OpenAPI()
		{
			//clear up process//
			if(RemotingHandler!=null)
			{
				try
				{
				RemotingHandler.HandleRemoved = true;
				SendMessage(ServerHandle, WM_MSG_HANDLE_REMOVE, 0,0);
				}
				catch (Exception){}
			}
			
		}
		
		private void OnTimer(object o,ElapsedEventArgs e)
		{
			ServerAlive++;
		}
		
		public void ProcessKeyDown(KeyEvent keyevent )
		{
			// Requires a connected proxy; WndProc calls this only when handle is set.
			keyevent(RemotingHandler.keydown);			
		}
		
		//Default Handler
		private static void Log(int x)
		{
		}
		
		
		public void SetHandle(string  name)
		{				
			int WM_MSG_REQUEST_PORT = RegisterWindowMessage("DormetroGetPortNumber"); 				
			
			
			// An empty name falls back to a default client name, which WndProc later sends as
			// APname.
			if(name=="")
				m_name="DORMETRO Client";
			else
				m_name = name;
			int res;	
			// Broadcasts to all top-level windows with this window's handle as wParam; with these
			// flags the 10 ms timeout applies only to hung windows.
			SendMessageTimeout((IntPtr)0xffff, WM_MSG_REQUEST_PORT, (int)this.Handle, 0, SendMessageTimeoutFlags.SMTO_BLOCK|SendMessageTimeoutFlags.SMTO_ABORTIFHUNG|SendMessageTimeoutFlags.SMTO_NOTIMEOUTIFNOTHUNG, 10,out res);
			SendMessageTimeout((IntPtr)0xffff, WM_MSG_HEARTBEAT_ACK, (int)this.Handle, 0, SendMessageTimeoutFlags.SMTO_BLOCK|SendMessageTimeoutFlags.SMTO_ABORTIFHUNG|SendMessageTimeoutFlags.SMTO_NOTIMEOUTIFNOTHUNG, 10,out res);
		}
		
		public void SetPictureInfo()
		{
			if(handle ==IntPtr.Zero)
				return;			
			
			//--prepare to sent channelInfo, pictureInfo and albuminfo to client		
			ChannelInfo channel = new ChannelInfo();		
			channel.CId = ChannelId;
			channel.CName = ChannelName;
			channel.CDescription = ChannelDescription;
			
			AlbumInfo album = new AlbumInfo();
			album.ATitle = AlbumTitle;
			album.ADescription = AlbumDescription;
			
			PictureInfo pic = new PictureInfo();
			pic.PPath = PicturePath;
			pic.PTitle = PictureTitle;
			pic.PDescription = PictureDescription;
			pic.PImage = PictureImage;	
			
			try
			{
				// These writes go through the proxy to the shared object, and the message then
				// tells the server that new data is ready; a failed call marks the connection as
				// lost.
				RemotingHandler.pictureinfo = pic;
				RemotingHandler.albuminfo = album;
				RemotingHandler.channelinfo = channel;									
				RemotingHandler.rhandle = handle;	
				
				SendMessage(ServerHandle,WM_MSG_CHANGE_PICTURE, 0,0);		
			}
			catch (Exception)
			{
				handle = IntPtr.Zero;
			}
		}
		
		protected override void WndProc(ref Message m)
		{			
			string urlhead;
						
			if(m.Msg==WM_MSG_SEND_PORT)
			{
				// A port reply that arrives while already connected is ignored and returns without
				// calling base.WndProc.
				if(handle!=IntPtr.Zero && handle != null) return;
				urlhead = "http://Localhost:"+m.WParam.ToString()+"/";
				
				RemotingHandler = (RemoteObject)System.Runtime.Remoting.RemotingServices.Connect(typeof(RemoteObject), urlhead + "RemotingHandlerEndPoint");					

				// lParam carries the server's window handle; the ack announces this window to it.
				SendMessage(m.LParam,WM_MSG_HEARTBEAT_ACK, (int)this.Handle,0);
				ServerHandle = m.LParam;
				handle = this.Handle;
				try
				{
				RemotingHandler.rhandle = this.Handle;
				RemotingHandler.APname = m_name;
				SendMessage(ServerHandle,WM_MSG_HANDLE_CHANGE, 0,0);
				}
				catch ( Exception)
				{
					handle = IntPtr.Zero;
				}
			}
			else if(m.Msg==WM_MSG_HEARTBEAT_REQ)
			{
				// The heartbeat request carries the server window in wParam; replying and zeroing
				// ServerAlive keeps DetectServer returning true.
				SendMessage(m.WParam,WM_MSG_HEARTBEAT_ACK, (int)this.Handle,0);
				ServerHandle = m.WParam;
				ServerAlive = 0;
			} 
			else if(m.Msg == DORMETRO.DigitalFrame.Photos.KeyEvent.WM_KEY_PRESS)
			{		

				if(handle==IntPtr.Zero)
					return;
				ProcessKeyDown(KE ); 		
			}
			
			base.WndProc(ref m);
		}
		
		public void SendMessageToServer(int keyevent)
		{
			if(handle ==IntPtr.Zero)
				return;
			// The message id is passed through unchanged, so callers can send KeyEvent values or
			// other registered ids.
			SendMessage(ServerHandle, keyevent , 0,0);
		}
		public void SendMessageToServer(int k,int info)
		{
			if(handle ==IntPtr.Zero)
				return;
			SendMessage(ServerHandle, k , info,0);
		}
		public bool DetectServer()
		{
			if(handle ==IntPtr.Zero)
				return false;
			// Ten or more timer ticks, about ten seconds without a heartbeat request, count as a
			// disconnect; for example, ServerAlive at 10 clears handle and returns false.
			if(ServerAlive>=10)
			{
				ServerAlive = 0;
				handle =IntPtr.Zero;
				return false;
			}
			
			return true;
		}			
	}
}
