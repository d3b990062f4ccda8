/*
 * Serializable album title and description, carried to the server through the remote object.
 */
using System;

namespace DORMETRO.DigitalFrame.Photos
{
	[Serializable]
	public class AlbumInfo
	{	
		public string ATitle = string.Empty;
		public string ADescription = string.Empty;
    }
}
