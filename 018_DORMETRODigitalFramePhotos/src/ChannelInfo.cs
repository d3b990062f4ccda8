/*
 * Serializable channel id, name and description, carried to the server through the remote object.
 */
using System;

namespace DORMETRO.DigitalFrame.Photos
{
	[Serializable]
	public class ChannelInfo
	{
		public string CId = string.Empty;
		public string CName = string.Empty;
		public string CDescription = string.Empty;
		
	}
	
}
