/*
 * Fetches a feed once in the constructor, decompresses it when the server sent gzip or deflate,
 * and parses it into an XNode tree kept in rootNode. GetItemsInfo and GetChannelsInfo then pick
 * item/entry or channel nodes according to the root name (rss, feed or rdf:rdf). Each runs the
 * matching RSSHelper filter and maps the resulting dictionary onto Photo objects, using fixed
 * fallback orders and resolving image URLs against the feed address. A failed request or parse
 * leaves rootNode null, and both mapping methods then return null. SaveRSS is separate: it writes
 * a URL's raw bytes to a file through the req and res fields.
 */
using System;
using System.Net;
using System.Xml;
using System.IO.Compression;
using System.IO;
using System.Collections.Generic;
using RSS.Structure;
using System.Windows.Forms;

namespace RSSParser
{
	public class RSSParser
	{
		/// <summary>
		/// Used only by SaveRSS; kept as fields so the finalizer can abort or close whatever is
		/// left open.
		/// </summary>
		HttpWebRequest req;
		HttpWebResponse res;
		
		/// <summary>
		/// Absolute form of the feed address, used as the base for relative image, logo and icon
		/// URLs.
		/// </summary>
		private string feed;
        /// <summary>
        /// Root of the parsed feed, or null when the download or parse failed.
        /// </summary>
        private XNode rootNode;
		~RSSParser (){
			if (req != null) {
				req.Abort ();
			}
			if (res != null) {
				res.Close ();
			} 
		}

		public RSSParser (string f){
			Uri uri = null;
            // The result of TryCreate is not checked, so f must be an absolute URI for uri to be
            // non-null.
            Uri.TryCreate(f, UriKind.Absolute, out uri);
            feed = uri.AbsoluteUri;
			
			HttpWebRequest feedReq = null;
            HttpWebResponse feedRes = null;
            string uriString = f;

            try
            {
                feedReq = (HttpWebRequest)HttpWebRequest.Create(uriString);

                // 20-second timeout. Any exception while getting the response is swallowed, so the
                // object is still built, only with rootNode null.
                feedReq.Timeout = 20000;
                feedReq.KeepAlive = false;
				feedReq.Referer = uriString;
                // Asking for compression is only safe because the branches below undo whatever
                // Content-Encoding the server reports.
                feedReq.Headers.Add("Accept-Encoding", "gzip, deflate");

                feedRes = (HttpWebResponse)feedReq.GetResponse();
            }
            catch (Exception)
            {
                if (feedReq != null)
                {
                    feedReq.Abort();
                }

                feedRes = null;
            }
			
			Stream stream = null;
			
			if (feedRes != null){
				if (feedRes.ContentEncoding.ToLower().Contains("gzip"))
				{
					stream = new GZipStream(feedRes.GetResponseStream(), CompressionMode.Decompress);
				}
				else if (feedRes.ContentEncoding.ToLower().Contains("deflate"))
				{
					stream = new DeflateStream(feedRes.GetResponseStream(), CompressionMode.Decompress);
				}
				else
				{
					stream = feedRes.GetResponseStream();
				}
			}
			
			if (stream != null){
				// The byte stream goes straight to XmlTextReader, which detects the encoding
				// itself; GuessEncoding is not used on this path.
				XmlTextReader rssReader = new XmlTextReader(stream);
				try
				{
					this.rootNode = XMLParser.Parse(rssReader);
				}
				finally
				{
					// Frees the connection for the next request to the same host.
					feedRes.Close();
				}
			}
		}//eof
		
		/// <summary>
		/// Sends no new request; it maps the tree parsed in the constructor.
		/// </summary>
		public PhotoCollection RetrieveAndParse (){
			
			return GetItemsInfo();
		}//eof
		
		/// <summary>
		/// Returns one Photo per channel, or per feed element for Atom.
		/// </summary>
		public PhotoCollection GetChannelsInfo (){
            if (rootNode == null)
            {
                return null;
            }

            PhotoCollection items = new PhotoCollection();

            List<XNode> channels = new List<XNode>();
            if (rootNode.Name == "rss")
            {
                channels = RSSHelper.FindNodesWithName(rootNode, "channel");
            }
            else if(rootNode.Name == "feed")
            {
                // For Atom the root is itself the feed, and FindNodesWithName includes the root,
                // so the root is returned.
                channels = RSSHelper.FindNodesWithName(rootNode, "feed");
            }
            else if (rootNode.Name == "rdf:rdf")
            {
                channels = RSSHelper.FindNodesWithName(rootNode, "channel");
            }
            else
            {
                return null;
            }

            foreach (XNode channel in channels)
            {
                Photo photo = new Photo();

                Dictionary<string, string> channelInfo = new Dictionary<string, string>();
                if (rootNode.Name == "rss")
                {
                    channelInfo = RSSHelper.FilterRSSChannelInfo(channel);
                }
                else if (rootNode.Name == "feed")
                {
                    channelInfo = RSSHelper.FilterAtomFeedInfo(channel);
                }
                else if (rootNode.Name == "rdf:rdf")
                {
                    channelInfo = RSSHelper.FilterRDFChannelInfo(channel);
                }

                // Title falls back to subtitle, which only the Atom filter produces.
                if (channelInfo.ContainsKey("title"))
                {
                    photo.Title = channelInfo["title"];
                }
                else if (channelInfo.ContainsKey("subtitle"))
                {
                    photo.Title = channelInfo["subtitle"];
                }

                if (channelInfo.ContainsKey("description"))
                {
                    photo.Desc.Add(channelInfo["description"]);
                }
                else if (channelInfo.ContainsKey("content:encoded"))
                {
                    photo.Desc.Add(channelInfo["content:encoded"]);
                }
                else if (channelInfo.ContainsKey("content"))
                {
                    photo.Desc.Add(channelInfo["content"]);
                }
                else if (channelInfo.ContainsKey("summary"))
                {
                    photo.Desc.Add(channelInfo["summary"]);
                }

                if (channelInfo.ContainsKey("link"))
                {
                    photo.Link = channelInfo["link"];
                }

                // At most one picture per channel: image first, then logo, then icon. A URL that
                // cannot be resolved is skipped without error.
                if (channelInfo.ContainsKey("image"))
                {
                    Uri image = RSSHelper.TryCreateAbsoluteURI(channelInfo["image"], this.feed);
                    if (image != null)
                    {
                        photo.WebPath.Add(image.AbsoluteUri);
                    }
                }
                else if (channelInfo.ContainsKey("logo"))
                {
                    Uri logo = RSSHelper.TryCreateAbsoluteURI(channelInfo["logo"], this.feed);
                    if (logo != null)
                    {
                        photo.WebPath.Add(logo.AbsoluteUri);
                    }
                }
                else if (channelInfo.ContainsKey("icon"))
                {
                    Uri icon = RSSHelper.TryCreateAbsoluteURI(channelInfo["icon"], this.feed);
                    if (icon != null)
                    {
                        photo.WebPath.Add(icon.AbsoluteUri);
                    }
                }

                items.Add(photo);
            }

            return items;
		}//eof
		
		/// <summary>
		/// Returns one Photo per item or entry in document order, or null when no tree exists or
		/// the root is not rss, feed or rdf:rdf.
		/// </summary>
		public PhotoCollection GetItemsInfo(){
            PhotoCollection items = new PhotoCollection();
            List<XNode> itemsXNode = new List<XNode>();
            if (rootNode == null)
            {
                return null;
            }
            else
            {
                if (rootNode.Name == "rss")
                {
                    itemsXNode = RSSHelper.FindNodesWithName(rootNode, "item");
                }
                else if(rootNode.Name == "feed")
                {
                    itemsXNode = RSSHelper.FindNodesWithName(rootNode, "entry");
                }
                else if (rootNode.Name == "rdf:rdf")
                {
                    itemsXNode = RSSHelper.FindNodesWithName(rootNode, "item");
                }
                else
                {
                    return null;
                }
            }

            foreach (XNode itemXNode in itemsXNode)
            {
                Photo photo = new Photo();

                Dictionary<string, object> itemInfo = new Dictionary<string, object>();
                if (rootNode.Name == "rss")
                {
                    itemInfo = RSSHelper.FilterRSSItemInfo(itemXNode);
                }
                else if (rootNode.Name == "feed")
                {
                    itemInfo = RSSHelper.FilterAtomEntryInfo(itemXNode);
                }
                else if (rootNode.Name == "rdf:rdf")
                {
                    itemInfo = RSSHelper.FilterRDFItemInfo(itemXNode);
                }


                if (itemInfo.ContainsKey("title"))
                {
                    photo.Title = itemInfo["title"] as string;
                }

                // Only one text goes into Desc, in this order: description, content:encoded,
                // content, summary.
                if (itemInfo.ContainsKey("description"))
                {
                    photo.Desc.Add(itemInfo["description"] as string);
                }
                else if (itemInfo.ContainsKey("content:encoded"))
                {
                    photo.Desc.Add(itemInfo["content:encoded"] as string);
                }
                else if (itemInfo.ContainsKey("content"))
                {
                    photo.Desc.Add(itemInfo["content"] as string);
                }
                else if (itemInfo.ContainsKey("summary"))
                {
                    photo.Desc.Add(itemInfo["summary"] as string);
                }

                // Date order: lastbuilddate, pubdate, updated, modified, dc:date. An RSS item with
                // both pubdate and dc:date gets pubdate.
                if (itemInfo.ContainsKey("lastbuilddate"))
                {
                    photo.PubDate = itemInfo["lastbuilddate"] as string;
                }
                else if (itemInfo.ContainsKey("pubdate"))
                {
                    photo.PubDate = itemInfo["pubdate"] as string;
                }
                else if (itemInfo.ContainsKey("updated"))
                {
                    photo.PubDate = itemInfo["updated"] as string;
                }
                else if (itemInfo.ContainsKey("modified"))
                {
                    photo.PubDate = itemInfo["modified"] as string;
                }
                else if (itemInfo.ContainsKey("dc:date"))
                {
                    photo.PubDate = itemInfo["dc:date"] as string;
                }

                if (itemInfo.ContainsKey("link"))
                {
                    photo.Link = itemInfo["link"] as string;
                }

                // Every item filter adds the image list before reading any child, so the key is
                // present here for all three formats.
                if((itemInfo["image"] as List<string>).Count > 0)
                {
                    foreach (string imageUrl in itemInfo["image"] as List<string>)
                    {
                        Uri img = RSSHelper.TryCreateAbsoluteURI(imageUrl, this.feed);
                        if (img != null)
                        {
                            photo.WebPath.Add(img.AbsoluteUri);
                        }
                        else
                        {
                            // Each unresolvable URL opens a modal dialog, which blocks until the
                            // user closes it; the rest of that item's images still follow.
                            MessageBox.Show("error image:" + imageUrl);
                        }
                    }
                    
                }

                items.Add(photo);
            }

            return items;
        }//eof
		
		/// <summary>
		/// Downloads url with a 30-second timeout and copies the response body unchanged to
		/// filepath, 256 bytes per read. A null filepath only opens and closes the response.
		/// </summary>
		public int SaveRSS (string url, string filepath){
			int retVal = 1;
			
			// download the channel file
			try{
				req = (HttpWebRequest) HttpWebRequest.Create (url);
				req.Timeout = 30000;
				req.KeepAlive = false;
				req.Referer = url;
				res = (HttpWebResponse) req.GetResponse ();
			}catch (Exception){
				if (req != null) {
					req.Abort ();
				}
				return retVal;
			}

			if (filepath != null) {
				int bufSize = 0x100;
				byte[] buf = new byte[bufSize];
				int read = 0;

				FileStream nfs = null;
				BinaryWriter bw = null;
				
				BinaryReader br = new BinaryReader (res.GetResponseStream ());
				read = br.Read (buf, 0, bufSize);

				// The file is created only after the first read returns data, so an empty body
				// leaves no file. FileMode.Create overwrites an existing file.
				if (read > 0){
					try{
						// If the file cannot be opened, the response is closed and the method
						// returns without writing.
						nfs = new FileStream (filepath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
					}catch (Exception){
						res.Close ();
						return retVal;
					}
					bw = new BinaryWriter (nfs);
	
					while (read > 0) {
						bw.Write (buf, 0, read);
						read = br.Read (buf, 0, bufSize);
					}
					bw.Close ();
					nfs.Close ();
				}
				
				
				br.Close ();
				
			}
			res.Close ();
			return retVal;
		}//eof
	}//eof
}//eof
