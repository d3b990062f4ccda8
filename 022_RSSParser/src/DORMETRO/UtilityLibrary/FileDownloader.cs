using System;
using System.IO;
using System.Net;
namespace DORMETRO.UtilityLibrary
{
	/// <summary>
	/// FileDownloader is derived from the abstract FileRetriever base class.  It's
	/// sole purpose is to open InputStreams and OutputStreams, which allow it to
	/// download a file over HTTP or read it from a local path via the FileStream and Request/
	/// Response mechanisms in the .Net protocol.  The FileRetriever hides the details
	/// for retrieving data from protocols unified under one streaming paradigm. Its
	/// InputStreams and OutputStreams are the only visible members to descendent
	/// communications classes, allowing the descendents
	/// to make simple <-- read/write --> calls to facilitate file movement.
	/// </summary>

	public class FileDownloader : FileRetriever, IDisposable
	{
		public FileDownloader()
		{}

		//Simple method for releasing the streams from the FileDownloader instance
		public void Dispose()
		{
			if(closeInputStream)
			{
				if(InputStream != null)
				{
					InputStream.Close();
					InputStream.Dispose();
				}

				if(response != null)
				{
					response.Close();
					response = null;
				}

				if(request != null)
				{
					request.Abort();
					request = null;
				}
			}
			// The output stream is closed only when this instance opened it from LocalFilePath.
			if(closeOutputStream && OutputStream != null)
			{
				OutputStream.Close();
				OutputStream.Dispose();
			}
		}

		public override Stream InputStream
		{
			get
			{
				return(base.InputStream);
			}
			set
			{
				// Assigning a stream here hands ownership to the caller, so Dispose will not close
				// it unless RemoteURL is set again later.
				closeInputStream = false;
				base.InputStream = value;

				return;
			}
		}

		public override Stream OutputStream
		{
			get
			{
				return(base.OutputStream);
			}
			set
			{
				closeOutputStream = false;
				base.OutputStream = value;

				return;
			}
		}

		public long ContentLength
		{
			get
			{
				return(contentLength);
			}
		}

		public string Referer
		{
			get
			{
				return( referer );
			}

			set
			{
				referer = value;
				return;
			}
		}

		//Uri from which the file is retrieved
		public Uri RemoteURL
		{
			get
			{
				return(remoteURL);
			}
			set
			{
				// Setting a URL makes this instance the owner of the input stream, request and
				// response that Open creates, and Dispose releases them.
				closeInputStream = true;
				remoteURL = value;
				return;
			}
		}

		//Local path to which we decided to save the article
		public string LocalFilePath
		{
			get
			{
				return(localFilePath);
			}
			set
			{
				closeOutputStream = true;
				localFilePath = value;
				return;
			}
		}

		//This opens the streaming pathways into and out of the downloader.
		public void Open()
		{
			if (closeInputStream)
			{
				// A loopback URI is read straight from disk through its LocalPath rather than
				// requested over HTTP.
				if( RemoteURL.IsLoopback )
				{
					BufferSize = 1024 * 16;
					base.InputStream = new FileStream(RemoteURL.LocalPath, 
												 FileMode.Open, 
												 FileAccess.Read, 
												 FileShare.Read);
					contentLength = new FileInfo( RemoteURL.LocalPath).Length;
				}
				else
				{
					//Construct the HttpWebRequest instance to begin downloading the file
					request = (HttpWebRequest) WebRequest.Create( RemoteURL );
					// Without an explicit Referer the request names its own URL as the referring
					// address.
					if(Referer == null)
						request.Referer = RemoteURL.ToString();
					else
						request.Referer = Referer;

					//Attempt to make the file request, otherwise return without throwing
					try
					{
						response = (HttpWebResponse) request.GetResponse();
					}
					catch(Exception)
					{
						// On a failed request the input stream stays unset, ContentLength stays -1
						// and no output file is opened, so callers must check InputStream for
						// null.
						return ;
					}

					BufferSize =1024* 1;

					//Open up the input stream from the real source
					base.InputStream = response.GetResponseStream();
					// ContentLength can be -1 when the server sends no length.
					contentLength = response.ContentLength;
				}
			}


			//Downloaders optionally instantiated with the local save path associated to the RemoteURI
			if (closeOutputStream)
			{
				//If there is a local file path
				if (LocalFilePath != null && LocalFilePath != String.Empty)
				{
					FileInfo fileInfo = new FileInfo(LocalFilePath);
					// FileMode.Create truncates an existing file at this path.
					base.OutputStream = fileInfo.Open(FileMode.Create, FileAccess.ReadWrite);
				}
			}

			return ;
		}

		Uri remoteURL;
		string localFilePath,referer;
		HttpWebRequest request;
		HttpWebResponse response;
		long contentLength=-1;
		bool closeInputStream=false,closeOutputStream=false;
	}
}
