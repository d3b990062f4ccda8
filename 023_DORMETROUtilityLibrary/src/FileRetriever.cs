/*
 * Moves bytes from InputStream to OutputStream one buffer per Transmit call, counting them and
 * notifying an optional Reporter callback. Subclasses supply the two streams, and callers repeat
 * Transmit until it returns 0.
 */
using System.IO;

namespace DORMETRO.UtilityLibrary
{
    public class FileRetriever
    {
        public virtual Stream InputStream
        {
            get
            {
                return inputStream;
            }
            set
            {
                inputStream = value;
            }
        }

        public virtual Stream OutputStream
        {
            get
            {
                return outputStream;
            }
            set
            {
                outputStream = value;
            }
        }

        public bool IsOpen
        {
            get
            {
                return InputStream != null && OutputStream != null;
            }
        }

        /// <summary>
        /// Reads at most BufferSize bytes into a fresh buffer and writes what was read. With
        /// BufferSize 4096 and a 10000-byte MemoryStream, successive calls return 4096, 4096, 1808,
        /// then 0.
        /// </summary>
        public int Transmit()
        {
            int bytes = 0;
            // A BufferSize of 0 makes every call return 0, and a negative one throws here.
            byte[] buffer = new byte[BufferSize];

            if (IsOpen)
            {
                bytes = InputStream.Read(buffer, 0, buffer.Length);
                if (bytes > 0)
                {
                    OutputStream.Write(buffer, 0, bytes);
                    bytesTransmitted += bytes;
                }
            }

            // Reporter fires on every call, including the final 0-byte call and calls made while
            // not open, so the callback also sees the end of the transfer.
            if (Reporter != null)
            {
                Reporter(bytes, this);
            }

            return bytes;
        }

        public int BufferSize
        {
            get
            {
                return bufferSize;
            }
            set
            {
                bufferSize = value;
            }
        }

        public long BytesTransmitted
        {
            get
            {
                return bytesTransmitted;
            }
        }

        /// <summary>
        /// Not updated by Transmit. A subclass or caller sets it, and it stays 0 otherwise.
        /// </summary>
        public long TotalBytes
        {
            get
            {
                return totalBytes;
            }
            set
            {
                totalBytes = value;
            }
        }

        public ProgressReporter Reporter
        {
            get
            {
                return reporter;
            }
            set
            {
                reporter = value;
            }
        }

        // protected properties
        private Stream inputStream;
        private Stream outputStream;
        private ProgressReporter reporter;
        private long bytesTransmitted = 0;
        private long totalBytes = 0;
        private int bufferSize = 4096;

        // delegate
        public delegate void ProgressReporter(int count, FileRetriever This);
    }
}
