/*
 * Holds one feed entry or channel as text: title, link and date strings, plus lists of image URLs
 * and description texts that RSSParser fills.
 */
using System.Collections.Generic;
using System;


namespace RSS.Structure
{
	public class Photo : Object
	{
		
		private string title;
		private string link;
		private string pubdate;
		private List<string> webpath = new List<string>();		
		private List<string> desc = new List<string>();		
		/// <summary>
		/// Gives the object fresh empty lists, so callers can Add to WebPath and Desc at once
		/// without a null check.
		/// </summary>
		public Photo ()
		{
			WebPath = new List<string>();
			Desc = new List<string>();
		}

		public List<string> WebPath
		{
			get { return webpath; }
			set { webpath = value; }
		}
		
		public string Title
		{
			get { return title; }
			set { title = value; }
		}
		public List<string> Desc
		{
			get { return desc; }
			set { desc = value; }
		}

		public string Link
		{
			get { return link; }
			set { link = value; }
		}

		public string PubDate
		{
			get { return pubdate; }
			set { pubdate = value; }
		}

	}
}
