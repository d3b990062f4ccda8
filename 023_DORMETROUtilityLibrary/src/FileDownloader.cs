/*
 * Copies a resource into a stream, opening it either from a local file URI or with an HTTP GET,
 * and writing it to a local file or to a stream the caller supplies. Setting RemoteURL or
 * LocalFilePath marks that side as owned by this object. Setting InputStream or OutputStream
 * directly marks it as the caller's, so whichever setter ran last decides. Open must run before
 * the inherited Transmit loop and opens only owned sides. Dispose closes only owned sides and
 * leaves caller streams open.
 */
using System;
using System.IO;
using System.Net;

namespace DORMETRO.UtilityLibrary
{
    public class FileDownloader : FileRetriever, IDisposable
    {
        private Uri remoteURL;
        private String localFilePath;
        private HttpWebRequest request;
        private HttpWebResponse response;
        /// <summary>
        /// True when the input was chosen via RemoteURL, so Open creates it and Dispose closes it
        /// along with the response and request.
        /// </summary>
        private bool closeInputStream;
        private bool closeOutputStream;
        /// <summary>
        /// Stays -1 until Open. For HTTP it takes response.ContentLength, which is also -1 when the
        /// server sends no length header.
        /// </summary>
        private long contentLength = -1;
        private string referer = null;

        public void Dispose()
        {
            if (closeInputStream)
            {
                if (InputStream != null)
                {
                    InputStream.Close();
                    InputStream.Dispose();
                }

                if (response != null)
                {
                    response.Close();
                    response = null;
                }

                if (request != null)
                {
                    request.Abort();
                    request = null;
                }
            }

            if (closeOutputStream)
            {
                if (OutputStream != null)
                {
                    OutputStream.Close();
                    OutputStream.Dispose();
                }
            }
        }

        public override Stream InputStream
        {
            get
            {
                return base.InputStream;
            }
            set
            {
                // Taking a caller's stream clears ownership, so Dispose will not close it and Open
                // will not replace it.
                closeInputStream = false;
                base.InputStream = value;
            }
        }

        public override Stream OutputStream
        {
            get
            {
                return base.OutputStream;
            }
            set
            {
                closeOutputStream = false;
                base.OutputStream = value;
            }
        }

        public long ContentLength
        {
            get
            {
                return contentLength;
            }
        }

        public string Referer
        {
            get
            {
                return referer;
            }
            set
            {
                referer = value;
            }
        }

        public Uri RemoteURL
        {
            get
            {
                return remoteURL;
            }
            set
            {
                closeInputStream = true;
                remoteURL = value;
            }
        }

        public String LocalFilePath
        {
            get
            {
                return localFilePath;
            }
            set
            {
                closeOutputStream = true;
                localFilePath = value;
            }
        }

        public void Open()
        {
            if (closeInputStream)
            {

                if (RemoteURL.IsFile)
                {
                    // Local File
                    BufferSize = 16384;
                    // Assigned through base rather than the overridden property, because that
                    // setter would clear closeInputStream and Dispose would then leave the file
                    // open. The output at the end of Open is set the same way for the same reason.
                    base.InputStream = new FileStream(RemoteURL.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    contentLength = new FileInfo(RemoteURL.LocalPath).Length;
                }
                else
                {
                    // Remote File
                    request = (HttpWebRequest)HttpWebRequest.Create(RemoteURL);
                    if (Referer == null)
                    {
                        // With no Referer set, the request names its own URL as referer.
                        request.Referer = RemoteURL.ToString();
                    }
                    else
                    {
                        request.Referer = Referer;
                    }
                    // GetResponse sends the request. An HTTP error status throws WebException
                    // here, so InputStream stays unset.
                    response = (HttpWebResponse)request.GetResponse();
                    BufferSize = 1024;
                    base.InputStream = response.GetResponseStream();
                    contentLength = response.ContentLength;
                }
            }

            if (closeOutputStream)
            {
                if (localFilePath != null && localFilePath != String.Empty)
                {
                    FileInfo fileInfo = new FileInfo(LocalFilePath);
                    // FileMode.Create truncates an existing file. With an empty LocalFilePath no
                    // output is opened, IsOpen stays false and Transmit returns 0.
                    base.OutputStream = fileInfo.Open(FileMode.Create, FileAccess.ReadWrite);
                }
            }
        }
    }
}
