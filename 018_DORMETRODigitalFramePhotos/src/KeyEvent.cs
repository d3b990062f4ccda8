/*
 * Exposes named system-wide window message ids for key and device events, so that separate
 * processes can agree on them by name. Each property calls RegisterWindowMessage on every read.
 * The same string yields the same id within a session, so repeated reads agree and any process
 * registering that string receives matching messages.
 */
using System;
using System.Runtime.InteropServices;

namespace DORMETRO.DigitalFrame.Photos
{

    [Serializable]
	public class KeyEvent 

	{	
		[DllImport("User32.dll")]
		private static extern int RegisterWindowMessage(string lpString);
		/// <summary>
		/// OpenAPI's WndProc compares each incoming message against WM_KEY_PRESS to pass key
		/// presses on to its delegate.
		/// </summary>
		public static int WM_KEY_STOP {get{return RegisterWindowMessage("IPEVOSTOP");} }
		public static int WM_KEY_UP {get{return RegisterWindowMessage("IPEVOUP"); }}
		public static int WM_KEY_DOWN {get{return RegisterWindowMessage("IPEVODOWN"); }}
		public static int WM_KEY_PRE {get{return RegisterWindowMessage("IPEVOPRE"); }}
		public static int WM_KEY_NEXT {get{return RegisterWindowMessage("IPEVONEXT"); }}
		public static int WM_KEY_PLAY {get{return RegisterWindowMessage("IPEVOPLAY"); }}
		public static int WM_KEY_MENU {get{return RegisterWindowMessage("IPEVOMENU"); }}
		public static int WM_KEY_SAVE {get{return RegisterWindowMessage("IPEVOSAVE"); }}
		public static int WM_KEY_TEXT {get{return RegisterWindowMessage("IPEVOTEXT"); }}		
		public static int WM_KEY_GOTO {get{return RegisterWindowMessage("IPEVOGOTO"); }}
		public static int WM_KEY_DORMETRO {get{return RegisterWindowMessage("IPEVOIPEVO"); }}
		public static int WM_KEY_PRESS {get{return RegisterWindowMessage("IPEVOKEYPRESS"); }}
		public static int WM_SHOW_INFO {get{return RegisterWindowMessage("IPEVOSHOWINFO"); }}
		public static int WM_DEVICE_REMOVAL {get{return RegisterWindowMessage("IPEVODEVICEREMOVAL");} }
		public static int WM_DEVICE_ARRIVAL {get{return RegisterWindowMessage("IPEVODEVICEARRIVAL");} }
         
	}
}
