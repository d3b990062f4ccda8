/*
 * Shared state reached through .NET Remoting; as a MarshalByRefObject, clients hold a proxy, so
 * field writes land on the hosting instance. StoreData sets Changed, and each Retrieve method
 * clears it while returning the stored info.
 */
using System;

namespace DORMETRO.DigitalFrame.Photos {
	
	public class RemoteObject : MarshalByRefObject {
		
		private bool _changed = false;
		private bool _handlechanged = false;
		
		public bool Changed {	get {		return _changed;	}	}
		public bool HandleChanged {	get {		return _handlechanged;	 }	set {		_handlechanged = value;	 }	}
		
		public void StoreData() {		_changed = true;	}
		public PictureInfo RetrievePictureInfo() {	_changed = false;	return pictureinfo;	}
		public AlbumInfo RetrieveAlbumInfo() {	_changed = false;	return albuminfo;	}
		public ChannelInfo RetrieveChannelInfo() {	_changed = false;		return channelinfo;	}
		
		public IntPtr rhandle = IntPtr.Zero;		
		public PictureInfo pictureinfo = new PictureInfo();		
		public ChannelInfo channelinfo = new ChannelInfo();		
		public AlbumInfo albuminfo = new AlbumInfo();
		
		
		public bool HandleRemoved = false;
		public string APname;
		public int keydown=0;
		public bool keyevent=false;

	 }	
}
