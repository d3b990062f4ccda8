/*
 * Uploads one local file as an HTTP multipart/form-data POST, alongside the Uid and SessionID held
 * by SessionInfo.CurrentSession. Open assembles the whole body in a MemoryStream, records its size
 * in TotalBytes, rewinds it and opens the request stream as OutputStream. The inherited Transmit
 * loop then copies the body out. Dispose aborts the request and closes both streams.
 */
using System;
using System.IO;
using System.Net;
using DORMETRO.UtilityLibrary.InstantPictureWeb;

namespace DORMETRO.UtilityLibrary.InstantPictureWeb
{
    public class FileUploader : FileRetriever, IDisposable
    {
        // private properties
        private HttpWebRequest req;

        // IDisopsable
        public void Dispose()
        {
            if (req != null)
            {
                // Abort comes first, then each stream is closed and cleared, so IsOpen is false
                // afterwards and a repeated Dispose skips every step.
                req.Abort();
                req = null;
            }

            if (OutputStream != null)
            {
                OutputStream.Close();
                OutputStream.Dispose();
                OutputStream = null;
            }

            if (InputStream != null)
            {
                InputStream.Close();
                InputStream.Dispose();
                InputStream = null;
            }
        }

        // public properties
        private System.Text.Encoding enc = System.Text.Encoding.UTF8;

        private String fileName = String.Empty;
        private String localFilePath = String.Empty;
        private String contentType = "image/jpeg";
        /// <summary>
        /// Built when the uploader is constructed, so it uses the ServerIP value at that moment.
        /// </summary>
        private Uri remoteURL = new Uri(SessionInfo.ServerIP + "_upload/upload.php");
        /// <summary>
        /// Tick count of the construction time. The same boundary separates every part and appears
        /// in the Content-Type header, so that text must not occur inside the file data.
        /// </summary>
        private String boundary = DateTime.Now.Ticks.ToString();

        public System.Text.Encoding Enc
        {
            get
            {
                return enc;
            }
            set
            {
                enc = value;
            }
        }

        public String FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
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
                localFilePath = value;
            }
        }

        public String ContentType
        {
            get
            {
                return contentType;
            }
            set
            {
                contentType = value;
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
                remoteURL = value;
            }
        }

        // public methods

        public void Open()
        {
            // The leading CRLF ends the previous part's content before each new delimiter line.
            byte[] boundarybytes = enc.GetBytes("\r\n--" + boundary + "\r\n");

            // begin of upload data buffer
            InputStream = new MemoryStream();
            InputStream.Write(boundarybytes, 0, boundarybytes.Length);

            // header of image data
            String header = String.Concat(
                "Content-Disposition: form-data; name=\"pic\"; filename=\"", FileName,
                "\"\r\nContent-Transfer-Encoding: binary",
                "\r\nContent-Type: ", ContentType,
                "\r\n\r\n");

            InputStream.Write(enc.GetBytes(header), 0, enc.GetBytes(header).Length);

            #region // add image data into Input Stream

            // FileShare.Read lets other readers keep the file open. The whole file is copied into
            // memory, so the body size grows with the file.
            Stream tfileStream = new FileStream(LocalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

            int bytesRead = 0;
            byte[] buffer = new byte[16384];

            while ((bytesRead = tfileStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                InputStream.Write(buffer, 0, bytesRead);
            }

            tfileStream.Close();
            tfileStream.Dispose();

            #endregion

            // header of session id
            InputStream.Write(boundarybytes, 0, boundarybytes.Length);

            // The sid and uid parts follow the file. Both read SessionInfo.CurrentSession, so its
            // SessionID and Uid are sent as they stand, empty if not yet set.
            header = "Content-Disposition: form-data; name=\"sid\"" + "\r\n\r\n";
            InputStream.Write(enc.GetBytes(header), 0, enc.GetBytes(header).Length);

            // add session id into Input Stream
            InputStream.Write(enc.GetBytes(SessionInfo.CurrentSession.SessionID), 0, enc.GetBytes(SessionInfo.CurrentSession.SessionID).Length);

            // header of user id
            InputStream.Write(boundarybytes, 0, boundarybytes.Length);

            header = "Content-Disposition: form-data; name=\"uid\"" + "\r\n\r\n";
            InputStream.Write(enc.GetBytes(header), 0, enc.GetBytes(header).Length);

            // add user id into Input Stream
            InputStream.Write(enc.GetBytes(SessionInfo.CurrentSession.Uid), 0, enc.GetBytes(SessionInfo.CurrentSession.Uid).Length);

            // end of upload data buffer
            byte[] trailerbytes = enc.GetBytes("\r\n--" + boundary + "--\r\n");
            // The closing delimiter, marked by its trailing two dashes, ends the multipart body.
            InputStream.Write(trailerbytes, 0, trailerbytes.Length);

            // set total bytes (from base class)
            TotalBytes = InputStream.Length;

            // sets the starting position of input memory stream
            InputStream.Position = 0;

            // initial the connection
            req = (HttpWebRequest)HttpWebRequest.Create(RemoteURL);

            req.ContentType = "multipart/form-data; boundary=" + boundary;
            req.Method = "POST";
            req.KeepAlive = true;
            // Supplies the credentials of the current security context if the server asks for
            // authentication.
            req.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // Equals the body size measured before the rewind above. Without that rewind, Transmit
            // would read from the end and send nothing, so Transmit must copy the whole stream to
            // match this length.
            req.ContentLength = InputStream.Length;

            // bind with output stream
            OutputStream = req.GetRequestStream();

            // buffer size setting
            BufferSize = 4096;
        }
    }
}
