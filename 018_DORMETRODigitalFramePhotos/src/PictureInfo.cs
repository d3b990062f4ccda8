/*
 * Serializable picture record, holding raw image bytes in PImage beside its path and text.
 */
using System;

namespace DORMETRO.DigitalFrame.Photos
{
	[Serializable]
	public class PictureInfo
	{
		
		public PictureInfo()
		{			
		}
		
		public byte[] PImage;
		public string PPath = string.Empty;
		public string PTitle = string.Empty;
		public string PDescription = string.Empty;
	}
}
