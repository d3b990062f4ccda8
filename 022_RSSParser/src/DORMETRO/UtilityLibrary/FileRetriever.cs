/*
 * Copies data from one stream to another one buffer at a time and keeps a running count of the
 * bytes moved. Each Transmit call allocates a buffer of the current BufferSize, reads once, writes
 * what it got, adds that count to BytesTransmitted and then passes the same count to Reporter.
 * IsOpen gates every copy on both streams being set. TotalBytes is only stored here and is never
 * compared or updated.
 */
using System;
using System.IO;

namespace DORMETRO.UtilityLibrary
{
	/// <summary>
	/// Copies one buffer per Transmit call from InputStream to OutputStream. The caller loops until
	/// it returns 0. BufferSize starts at 4096; Open in FileDownloader sets its own.
	/// </summary>
	public class FileRetriever
	{
		private Stream inputStream;
		private Stream outputStream;
		/// <summary>
		/// Called after every Transmit with the bytes moved by that call, 0 included, and with the
		/// retriever, so a handler can read BytesTransmitted or TotalBytes.
		/// </summary>
		public delegate void ProgressReporter(int count, FileRetriever This);
		private ProgressReporter reporter;

		 /// <summary>
		 /// Running sum of the counts returned by Transmit; nothing here resets it when the streams
		 /// are replaced.
		 /// </summary>
		 private long bytesTransmitted;
		 private long totalBytes;
		 
		 private int bufferSize = 4096;
		
		public virtual Stream InputStream {
			get{
				return this.inputStream;
				}
			set {
				inputStream = value;
				}		
		}
		
		public virtual Stream OutputStream {
			get{
				return this.outputStream;
				}
			set {
				outputStream = value;
				}		
		}
		public bool IsOpen {
			get{
				return (InputStream != null && OutputStream != null);
				}
		}
		
		public int Transmit(){
			int iSizeOf = 0 ;
			// BufferSize is read on each call, so changing it affects the next Transmit.
			byte[] buffer = new byte[this.BufferSize];
			Console.WriteLine ("");
			if (this.IsOpen) {
				if( (iSizeOf = (this.InputStream.Read (buffer, 0, buffer.Length))) > 0 ) {
					this.OutputStream.Write (buffer, 0, iSizeOf);
					this.bytesTransmitted += iSizeOf;
				}
			}
			// Runs even when the streams are not open or the read returned 0, so a reporter sees a
			// final 0.
			if (this.Reporter != null) {
				this.Reporter(iSizeOf, this);
			}
			return iSizeOf;
		}
		
		public int BufferSize {
			get{
				return this.bufferSize;
				}
			set {
				this.bufferSize = value;
				}
		}
		
		public long BytesTransmitted {
			get{
				return this.bytesTransmitted;
				}
		}
		
		public long TotalBytes {
			get{
				return this.totalBytes;
				}
			set {
				this.totalBytes = value;
				}
		}
		
		public ProgressReporter Reporter{
			get{
				return reporter;
			}
			set {
				reporter = value;
			}
		}
		
		public FileRetriever ()
		{
			
		}
		
	}
}
