/*
 * Sends image frames and audio to a panel device over overlapped I/O, and can also load files into
 * the device over control transfers. Open finds the device, opens it, reads the panel layout
 * through GetPanelInfo and allocates native display and audio buffers with InitBuffer; the
 * formatting and transfer methods all rely on that having happened first. Post and PostX repack
 * 24-bit bitmap rows into the panel's 18-, 20- or 24-bit line format inside a display buffer and
 * hand it to TransferFrame. The audio Post byte-swaps and scales 16-bit samples and queues them
 * with TransferAudio. Display and audio buffers each form a ring, and every buffer has its own
 * event and OVERLAPPED block that the wait before reuse depends on.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DPFLite
{
	partial class VFClass
	{
		const int SIZE_OF_OVERLAPPED_STRUCT = 20;			// sizeof(OVERLAPPED)
		/// <summary>
		/// Values of spDotSeq: RGB keeps the outer-byte swap in CopyAndFormatVideo, while BGR turns
		/// it off so source bytes are copied in place.
		/// </summary>
		const uint SUPINFOHEADER_SPDOTSEQ_RGB = 0;
		const uint SUPINFOHEADER_SPDOTSEQ_BGR = 1;

		/// <summary>
		/// Handles and native addresses are kept as Int32, so the code relies on a 32-bit process;
		/// -1 marks a handle that is not open.
		/// </summary>
		Int32 m_devHandle = -1;
		Int32 m_devWriteHandle = -1;				
		/// <summary>
		/// Filled by GetPanelInfo during Open; its bitmap size, overscan, stride and span fields
		/// fix the frame layout that every copy routine writes into.
		/// </summary>
		PInvoke.tagPANELINFOHEADER m_pnlHeader;
		PInvoke.tagControlEndPoint m_CtrlEndPt;

		/// <summary>
		/// Per-buffer native blocks indexed together: display buffer i uses OVERLAPPED block i,
		/// ready event i and byte-count cell i, and the audio arrays share an index the same way.
		/// InitBuffer allocates them and the finalizer releases them.
		/// </summary>
		Int32[] m_lpDspBufs;
		Int32[] m_lpDspOvlps;
		Int32[] m_hDspBufRdyEvts;
		Int32[] m_pNumberOfBytesWrittens;
		Int32[] m_lpAudioBufs;
		Int32[] m_lpAudioOvlps;
		Int32[] m_hAudioBufRdyEvts;

		/// <summary>
		/// Ring positions for the next Post; each wraps modulo its buffer count.
		/// </summary>
		Int32 m_CurDspBufIdx;
		Int32 m_CurAudioBufIdx;

		/// <summary>
		/// When set, CopyAndFormatVideo fills rows from the bottom video row upwards.
		/// </summary>
		Boolean m_UpsideDown;
		/// <summary>
		/// Bytes per frame: (biHeight + spOverscan_D) rows of spStride bytes, set by GetPanelInfo.
		/// </summary>
		Int32 m_FrameSize;

		/// <summary>
		/// Linear multiplier applied to every audio sample in CopyAndFormatAudio.
		/// </summary>
		float m_adjAudiodb = 1.0F;

		/// <summary>
		/// Defaults used by the parameterless constructor: two display buffers of one frame each
		/// and two audio buffers of 4096 bytes.
		/// </summary>
		private Int32 m_nDBuf = 2;
		private Int32 m_nFrame = 1;
		private Int32 m_nABuf = 2;
		private Int32 m_ABufSize = 4096;

		/// <summary>
		/// True makes CopyAndFormatVideo zero the audio-span bytes of each row; Post sets it and
		/// PostX clears it.
		/// </summary>
		private Boolean m_bClrAudioSpan = true;

		/// <summary>
		/// Only the managed index arrays are sized here; native memory waits for Open, because the
		/// frame size comes from the panel.
		/// </summary>
		public VFClass(Int32 nDBuf, Int32 nFrame, Int32 nABuf, Int32 ABufSize) 
		{
			m_nDBuf = nDBuf;
			m_nFrame = nFrame;
			m_nABuf = nABuf;
			m_ABufSize = ABufSize;
			PrepareBuffer(m_nDBuf, m_nFrame, m_nABuf, m_ABufSize);
			m_CtrlEndPt = new PInvoke.tagControlEndPoint();
		}

		public VFClass() 
		{
			PrepareBuffer(m_nDBuf, m_nFrame, m_nABuf, m_ABufSize);
		}

		/// <summary>
		/// Closes the device handles, then frees every native block and event. Entries stay zero
		/// when InitBuffer never ran, and FreeHGlobal does nothing for a zero pointer.
		/// </summary>
		~VFClass() 
		{
			Close();
			int i;
			for (i = 0; i < m_nDBuf; i++) 
			{
				
				Marshal.FreeHGlobal((IntPtr)m_lpDspBufs[i]);
				Marshal.FreeHGlobal((IntPtr)m_lpDspOvlps[i]);
				Marshal.FreeHGlobal((IntPtr)m_pNumberOfBytesWrittens[i]);
				PInvoke.CloseHandle(m_hDspBufRdyEvts[i]);
			}

			for (i = 0; i < m_nABuf; i++) 
			{
				Marshal.FreeHGlobal((IntPtr)m_lpAudioBufs[i]);
				Marshal.FreeHGlobal((IntPtr)m_lpAudioOvlps[i]);
				PInvoke.CloseHandle(m_hAudioBufRdyEvts[i]);
			}
			Console.WriteLine("@@@ VFC DECONSTRUCT @@@");
		}

		/// <summary>
		/// Returns the write-pipe handle, or -1 when no device is found or opening fails;
		/// exceptions are written to the console and not rethrown.
		/// </summary>
		public Int32 Open() 
		{
			Boolean retValue = false;

			String[] DevicePathName = new String[128];	// max 128 VF devices
			Guid myGuid = new Guid(0x5D338934, 0xA30B, 0x4940, 0x9B, 0x0A, 0xA9, 0xF7, 0x70, 0x52, 0x9F, 0xD0);
			
			PInvoke.SECURITY_ATTRIBUTES mySecurityAttributes;
			try 
			{
				mySecurityAttributes = new PInvoke.SECURITY_ATTRIBUTES();
				mySecurityAttributes.lpSecurityDescriptor = 0;
				mySecurityAttributes.bInheritHandle = Convert.ToInt32(true);
				mySecurityAttributes.nLength = Marshal.SizeOf(mySecurityAttributes);

				// Only the first path found is used.
				retValue = FindDeviceFromGuid(myGuid, ref DevicePathName);

				// When the device is already open, nothing is reopened and the current write
				// handle is returned.
				if (retValue && m_devHandle == -1) 
				{
					// Share mode 0x03 allows other read and write opens; overlapped mode is needed
					// because every request below passes an OVERLAPPED block.
					m_devHandle = PInvoke.CreateFile(DevicePathName[0], PInvoke.GENERIC_READ | PInvoke.GENERIC_WRITE, 0x03, ref mySecurityAttributes, PInvoke.OPEN_EXISTING, PInvoke.FILE_FLAG_OVERLAPPED, 0);

					if (m_devHandle != -1) 
					{
						m_devWriteHandle = PInvoke.CreateFile(DevicePathName[0] + "\\pipe00", PInvoke.GENERIC_WRITE, 0x03, ref mySecurityAttributes, PInvoke.OPEN_EXISTING, PInvoke.FILE_FLAG_OVERLAPPED, 0);
						Console.WriteLine("@VFC: " + DevicePathName[0] + "\\pipe0");
						Console.WriteLine("@VFC: WriteHandle = " + m_devWriteHandle);
						// GetPanelInfo must run before InitBuffer, which sizes the display buffers
						// from m_FrameSize; both run even when the write handle failed to open.
						GetPanelInfo();
						InitBuffer();
					}
				}
			} 
			catch (Exception ex) 
			{
				Console.WriteLine(ex.StackTrace, "VFC.Open Exception " + ex.Message + " thrown by " + ex.Source);
			}
			return m_devWriteHandle;
		}

		/// <summary>
		/// Closes the write handle before the device handle, pausing 100 ms after each, and resets
		/// both to -1, so a second call (as from the finalizer) does nothing.
		/// </summary>
		public void Close() 
		{
			Console.WriteLine("@VFC: Close");
			if (m_devWriteHandle != -1) 
			{
				PInvoke.CloseHandle(m_devWriteHandle);
				System.Threading.Thread.Sleep(100);
				m_devWriteHandle = -1;
			}
			if (m_devHandle != -1) 
			{
				PInvoke.CloseHandle(m_devHandle);
				System.Threading.Thread.Sleep(100);
				m_devHandle = -1;
			}
		}

		public void AudioCancel() 
		{
			// CancelIo cancels I/O that the calling thread issued on the device handle, including
			// audio requests still pending.
			PInvoke.CancelIo(m_devHandle);
		}

		public void Silence() 
		{
			// Sends zeroed audio buffers until the total sent covers (biHeight + |spOverscan_D| +
			// |spOverscan_U|) * nBlockAlign bytes. Example: height 240 with overscans 2 and 30 and
			// nBlockAlign 4 gives 1088 bytes, so with 4096-byte buffers one post is made.
			Int32 shSize = (m_pnlHeader.bmiHeader.biHeight + Math.Abs(m_pnlHeader.spiHeader.spOverscan_D) + Math.Abs(m_pnlHeader.spiHeader.spOverscan_U)) * m_pnlHeader.wvHeader.nBlockAlign;
			Byte[] buf = new byte[m_ABufSize];
			Int32 i = 0;
			while (i < shSize) 
			{
				Array.Clear(buf, 0, m_ABufSize);
				Post(ref m_pnlHeader.wvHeader, ref buf, m_ABufSize);
				i += m_ABufSize;
			}
		}

		public unsafe Int32 Post(ref System.Drawing.Imaging.BitmapData bmInfo, IntPtr psrc) 
		{
			m_bClrAudioSpan = true;
			Console.WriteLine("@VFC: Post()");
			// Waits up to 200 ms for the current display buffer, then formats and sends it whether
			// or not that wait succeeded.
			PInvoke.WaitForSingleObject(m_hDspBufRdyEvts[m_CurDspBufIdx], 200);

			CopyAndFormatVideo(m_CurDspBufIdx, 0, ref bmInfo, psrc);

			Int32 retValue = TransferFrame(m_CurDspBufIdx, 0);
			m_CurDspBufIdx = (m_CurDspBufIdx + 1) % m_nDBuf;

			return retValue;
		}

		public unsafe Int32 PostX(ref System.Drawing.Imaging.BitmapData bmInfo, IntPtr psrc) 
		{
			// Always uses display buffer 0. The frame is formatted at once but sent only if buffer
			// 0's event is already signalled; otherwise this event handle is returned so the
			// caller can wait on it.
			Int32 readyEvent = m_hDspBufRdyEvts[0];

			m_bClrAudioSpan = false;
			Console.WriteLine("@VFC: PostX()");
			CopyAndFormatVideo(0, 0, ref bmInfo, psrc);
			if (PInvoke.WaitForSingleObject(m_hDspBufRdyEvts[0], 0) == PInvoke.WAIT_OBJECT_0) 
			{
				readyEvent = TransferFrame(0, 0);
			}
			return readyEvent;
		}

		public Int32 Post(ref PInvoke.tagWAVEFORMATEX wvf, ref Byte[] buf, Int32 s) 
		{
			// Audio counterpart of the video Post: s must not exceed m_ABufSize, and TransferAudio
			// sends the full m_ABufSize bytes whatever s was.
			PInvoke.WaitForSingleObject(m_hAudioBufRdyEvts[m_CurAudioBufIdx], 200);

			CopyAndFormatAudio(m_CurAudioBufIdx, ref buf, s);
			Int32 retValue = TransferAudio(m_CurAudioBufIdx);
			m_CurAudioBufIdx = (m_CurAudioBufIdx + 1) % m_nABuf;

			return retValue;
		}

		public Int32 Show(Int32 bidx) 
		{
			Console.WriteLine("@VFC: Show()");
			// Sends display buffer bidx as it already stands, without formatting.
			Int32 retValue = TransferFrame(bidx, 0);
			Console.WriteLine("@VFC: TransferFrame: " + retValue);
			return retValue;
					
		}

		public Int32 Play(int idx) 
		{
			// Same as Show, except that -1 is passed as TransferFrame's second argument.
			return TransferFrame(idx, -1);
		}


		public void GetBufferDimension(out Int32 nDBuf, out Int32 nFrame, out Int32 nAbuf, out Int32 ABufSize) 
		{
			nDBuf = m_nDBuf;
			nFrame = m_nFrame;
			nAbuf = m_nABuf;
			ABufSize = m_ABufSize;
		}

		public void GetBufferList(out Int32[] lpDBufList, out Int32[] lpEventList) 
		{
			// Hands out the internal arrays themselves rather than copies, so a caller's changes
			// alter this object's buffers and events.
			lpDBufList = m_lpDspBufs;
			lpEventList = m_hDspBufRdyEvts;
		}

		public void SetOrientation(Boolean bUpsideDown) 
		{
			m_UpsideDown = bUpsideDown;
		}

		public void QueryPanelInformation(ref PInvoke.tagWAVEFORMATEX wv, ref PInvoke.tagBITMAPINFOHEADER bim) 
		{
			wv = m_pnlHeader.wvHeader;
			bim = m_pnlHeader.bmiHeader;
			// Only the returned copy is changed; 24 is reported because CopyAndFormatVideo reads
			// three bytes per source pixel, whatever packing the panel uses.
			bim.biBitCount = 24;
		}

		public void GetPanelDimension(out Int32 x, out Int32 y) 
		{
			// Meaningful only after Open has read the panel header.
			x = m_pnlHeader.bmiHeader.biWidth;
			y = m_pnlHeader.bmiHeader.biHeight;
		}

		public void GetClassVersion(ref String ver) 
		{
			ver = "VFC Ver. : 0.0.1.2";
		}

		public void SetAudioAttenuation(float val) 
		{
			m_adjAudiodb = val;
		}

		///////////////////////////////////////////////////////////////////
		// NAME    : CopyAndFormatAudio(int,LPBYTE,DWORD)
		//     
		// PURPOSE : scale the audio samples by the attenuation and
		//			 byte swap them into an audio buffer
		///////////////////////////////////////////////////////////////////
		public unsafe void CopyAndFormatAudio(Int32 bidx, ref Byte[] sour, Int32 size) 
		{
			// Each 16-bit sample is complemented with bit 0 set, scaled, and complemented again
			// with bit 0 set. Example with attenuation 0.5: 1000 becomes -1001, then -500 after
			// truncation, then 499. With 1.0, 100 comes out as 101.
			Byte* dst = (Byte*)m_lpAudioBufs[bidx];

			Byte[] sampleBytes = new Byte[2];
			// Each step reads two source bytes and writes two, so size is taken as even and no
			// larger than either the source array or m_ABufSize.
			for (Int32 i = 0;i < size; i += 2) 
			{
				Int16 sample = BitConverter.ToInt16(sour, i);
				sample =(Int16)((~sample) | 1);
				sample = (Int16)(sample * m_adjAudiodb);
				sample = (Int16)((~sample) | 1);
				// GetBytes returns machine byte order; storing [0] at dst+1 and [1] at dst swaps
				// the pair, so on a little-endian machine the high byte is stored first.
				sampleBytes = BitConverter.GetBytes(sample);

				*(dst + 1) = sampleBytes[0];
				*(dst) = sampleBytes[1];
				dst += 2;
			}
		}

		///////////////////////////////////////////////////////////////////
		// NAME    : CopyAndFormatVideo(int,int,LPBYTE,LPBITMAPINFOHEADER)
		//     
		// PURPOSE : bit swap of a single video buffer line 
		//			 depending on the Operation Mode, this may or may not add audio data to the frame
		///////////////////////////////////////////////////////////////////
		public void CopyAndFormatVideo (Int32 bufidx, Int32 fidx, ref System.Drawing.Imaging.BitmapData srcbmInfo, IntPtr psour) 
		{
			// Only the row stride is taken from the BitmapData; source rows must hold three bytes
			// per pixel for at least biWidth pixels.
			CopyAndFormatVideo(bufidx, fidx, srcbmInfo.Stride, psour);
		}

		// direct copy : diff -> stride
		public unsafe void CopyAndFormatVideo (Int32 bufidx, Int32 fidx, Int32 stride, IntPtr psour) 
		{
			Byte* src  = (Byte*)(void*) psour;
			Byte* dst;

			Int32 iDst;
			Int32 f;
			Int32 h;

			// Source bytes per row, the count that every OneLineCopy routine walks.
			Int32 dLineSize = m_pnlHeader.bmiHeader.biWidth * 3;

			// Offset added to the source index for each byte position within a pixel: byte 0 reads
			// byte 2, byte 1 reads itself and byte 2 reads byte 0, so the outer bytes of each
			// pixel are swapped.
			Int32[] dst2src = {2,0,-2};

			if (m_UpsideDown) 
			{
				// Starts at the last video row of frame fidx, which begins (spOverscan_D + 1)
				// strides before the frame's end. Example: stride 1000, height 240 and overscan 2
				// give a 242000-byte frame, and for frame 0 a start offset of 239000 plus
				// spPrefixSpan.
				dst = (Byte*) (m_lpDspBufs[bufidx] + (fidx+1)*m_FrameSize - (m_pnlHeader.spiHeader.spOverscan_D+1) * (long) m_pnlHeader.spiHeader.spStride + (Int32) m_pnlHeader.spiHeader.spPrefixSpan);
				// A negative step walks the rows upward.
				iDst = -(Int32) m_pnlHeader.spiHeader.spStride;				
			} 
			else 
			{
				dst = (Byte*) (m_lpDspBufs[bufidx] + fidx*m_FrameSize + (Int32) m_pnlHeader.spiHeader.spPrefixSpan);
				iDst = (Int32) m_pnlHeader.spiHeader.spStride;
			}
			switch (m_pnlHeader.spiHeader.spDotSeq) 
			{
				case SUPINFOHEADER_SPDOTSEQ_RGB: // pixel seq : RGB
				break;
				case SUPINFOHEADER_SPDOTSEQ_BGR: // pixel seq : BGR
					dst2src[0] = 0;
					dst2src[1] = 0;
					dst2src[2] = 0;
				break;
				default:
				break;
			}

			for (h = 0; h < m_pnlHeader.bmiHeader.biHeight; h++) 
			{
				// Any other biBitCount copies no pixels, although the audio-span bytes are still
				// cleared.
				switch (m_pnlHeader.bmiHeader.biBitCount) 
				{
					case 18:
						OneLineCopy_18(src, dst, dLineSize, ref dst2src);
						break;
					case 20:
						OneLineCopy_20(src, dst, dLineSize, ref dst2src);
						break;
					case 24:
						OneLineCopy_24(src, dst, dLineSize, ref dst2src);
						break;
				}
				// Zeroes the four bytes just past the video span in this row; PostX skips this
				// step, so whatever those bytes hold is kept.
				if (m_pnlHeader.spiHeader.spAudioSpan != 0 && m_bClrAudioSpan) 
				{
					*(Int32*)(dst + (Int32) m_pnlHeader.spiHeader.spVideoSpan) = 0;
				}
				// The source always moves down by its own stride, while the destination moves by
				// plus or minus spStride.
				src += stride;
				dst += iDst;
			}

			// Overscan rows follow the video rows in both orientations, so their address needs no
			// flip; only their four audio-span bytes are zeroed.
			if (m_pnlHeader.spiHeader.spOverscan_D != 0 && m_pnlHeader.spiHeader.spAudioSpan != 0 && m_bClrAudioSpan) 
			{
				dst = (Byte*) (m_lpDspBufs[bufidx] + fidx*m_FrameSize + m_pnlHeader.bmiHeader.biHeight * (long) m_pnlHeader.spiHeader.spStride + (m_pnlHeader.spiHeader.spPrefixSpan + m_pnlHeader.spiHeader.spVideoSpan));
				for (f = 0; f < m_pnlHeader.spiHeader.spOverscan_D; f++) 
				{
					*((UInt32*)dst) = 0;
					dst += m_pnlHeader.spiHeader.spStride;
				}
			}
		}

		///////////////////////////////////////////////////////////////////
		public unsafe Boolean SendBlankArea() 
		{
			// Builds |spOverscan_U| rows of spStride bytes: row 26 is filled with 255 and every
			// other row with zeros, so with fewer than 27 rows every byte is zero.
			Int32 shSize = Math.Abs(m_pnlHeader.spiHeader.spOverscan_U);
			Int32 lineSize = (Int32) m_pnlHeader.spiHeader.spStride;
			IntPtr src;
			Boolean retI = false;
			Byte* dst;
			Int32 i, j, k;

			src = Marshal.AllocHGlobal(shSize * lineSize);
			Int32 hEvent = PInvoke.CreateEvent(null, Convert.ToInt32(true), Convert.ToInt32(true), null);
			Int32 Ovlp = (Int32) Marshal.AllocHGlobal(SIZE_OF_OVERLAPPED_STRUCT);
			PInvoke.OVERLAPPED* overlapped = (PInvoke.OVERLAPPED*) Ovlp;
			overlapped->Offset = 0;
			overlapped->InternalHigh = 0;
			overlapped->hEvent = hEvent;

			dst = (Byte*) (void*) src;
			for (i = 0; i < shSize; i++) 
			{
				if (i == 26) 
				{
					for (j = 0; j < lineSize; j++) 
					{
						dst[j] = 255;
					}
				} 
				else 
				{
					for (k = 0; k < lineSize; k++) 
					{
						dst[k] = 0;
					}
					dst[0] = 0;
				}
				dst += lineSize;
			}
			
			// The write is issued only when the device is open, and each request then gets at most
			// 200 ms.
			if (m_devHandle != -1) 
			{
				retI = PInvoke.DeviceIoControl((IntPtr) m_devHandle, PInvoke.IOCTL_WRITE_BLANK_AREA, (void*) src, (UInt32) (shSize * lineSize), null, 0, IntPtr.Zero, overlapped);
			}
			// The method returns the result of the read-back request, not of the write.
			PInvoke.WaitForSingleObject(hEvent, 200);			

			// read back
			retI = PInvoke.DeviceIoControl((IntPtr) m_devHandle, PInvoke.IOCTL_READ_BLANK_AREA, null, 0, (void*) src, (UInt32) (shSize*lineSize), IntPtr.Zero, overlapped);
			PInvoke.WaitForSingleObject(hEvent, 200);			
			
			Marshal.FreeHGlobal(src);
			Marshal.FreeHGlobal((IntPtr) Ovlp);
			PInvoke.CloseHandle(hEvent);
			return retI;
		}

		private void PrepareBuffer(Int32 nBuf, Int32 nFrame, Int32 nABuf, Int32 ABufSize) 
		{
			// Managed arrays start zeroed, which InitBuffer reads as not yet allocated.
			m_lpDspBufs = new Int32[nBuf];
			m_lpDspOvlps = new Int32[nBuf];
			m_hDspBufRdyEvts = new Int32[nBuf];
			m_pNumberOfBytesWrittens = new Int32[nBuf];
			m_lpAudioBufs = new Int32[nABuf];
			m_lpAudioOvlps = new Int32[nABuf];
			m_hAudioBufRdyEvts = new Int32[nABuf];
			m_CurDspBufIdx = 0;
			m_CurAudioBufIdx = 0;
		}

		private unsafe void InitBuffer() 
		{
			// Buffers allocated on an earlier Open are reused, keeping the frame size from that
			// time.
			if (m_lpDspBufs[0] != 0) 
				return;

			Int32 i;
			for (i = 0; i < m_nDBuf; i++) 
			{
				// Each display buffer holds m_nFrame frames of m_FrameSize bytes; for example,
				// 242000-byte frames with m_nFrame 2 give 484000 bytes.
				m_lpDspBufs[i] = (Int32) Marshal.AllocHGlobal(m_nFrame * m_FrameSize);
				Console.WriteLine("@VFC: lpDisplayBuffers[" + i + "] = " + m_lpDspBufs[i]);
				m_lpDspOvlps[i] = (Int32) Marshal.AllocHGlobal(SIZE_OF_OVERLAPPED_STRUCT);
				m_pNumberOfBytesWrittens[i] = (Int32) Marshal.AllocHGlobal(Marshal.SizeOf(m_pNumberOfBytesWrittens[i]));
				// The events start signalled, so the first Post on each buffer does not wait.
				m_hDspBufRdyEvts[i] = PInvoke.CreateEvent(null, Convert.ToInt32(true), Convert.ToInt32(true), null);
				Console.WriteLine("@VFC: hBufferReadyEvents[" + i + "] = " + m_hDspBufRdyEvts[i]);
			}
			for (i = 0; i < m_nABuf; i++) 
			{
				m_lpAudioBufs[i] = (Int32) Marshal.AllocHGlobal(m_ABufSize);
				Console.WriteLine("@VFC: lpAudioBuffers[" + i + "] = " + m_lpAudioBufs[i]);
				m_lpAudioOvlps[i] = (Int32) Marshal.AllocHGlobal(SIZE_OF_OVERLAPPED_STRUCT);
				m_hAudioBufRdyEvts[i] = PInvoke.CreateEvent(null, Convert.ToInt32(true), Convert.ToInt32(true), null);
				Console.WriteLine("@VFC: hAudioRdyEvts[" + i + "] = " + m_hAudioBufRdyEvts[i]);
			}
			// Prepares the areas that the video copy does not always write: audio-span bytes and
			// overscan rows.
			if (m_pnlHeader.spiHeader.spAudioSpan != 0) 
			{
				InitDBufAudioSpan();
			}
			if (m_pnlHeader.spiHeader.spOverscan_D != 0) 
			{
				InitDBufOverScan();
			}
		}

		/// <summary>
		/// Zeroes the four audio-span bytes at spPrefixSpan + spVideoSpan in every video and
		/// overscan row of every frame in every display buffer.
		/// </summary>
		private unsafe void InitDBufAudioSpan() 
		{
			Console.WriteLine("@@ InitAudioBuf @@ ");
			Byte* dst;
			Int32 i, j, k;
			for (k = 0; k < m_nDBuf; k++) 
			{
				for (i = 0; i < m_nFrame; i++) 
				{
					dst = (Byte*) (m_lpDspBufs[k] + i*m_FrameSize + (Int32) (m_pnlHeader.spiHeader.spPrefixSpan + m_pnlHeader.spiHeader.spVideoSpan));
					for (j = 0; j < m_pnlHeader.bmiHeader.biHeight + m_pnlHeader.spiHeader.spOverscan_D; j++) 
					{
						*(UInt32*)dst = 0;
						dst += m_pnlHeader.spiHeader.spStride;
					}
				}
			}
		}

		/// <summary>
		/// Zeroes only the first byte after spPrefixSpan of each overscan row; the first overscan
		/// row begins spOverscan_D strides before the frame's end.
		/// </summary>
		private unsafe void InitDBufOverScan() 
		{
			Console.WriteLine("@@ InitOverScanBuf @@");
			Byte* dst;
			Int32 i, j, k;
			for (k = 0; k < m_nDBuf; k++) 
			{
				for (i = 0; i < m_nFrame; i++) 
				{
					dst = (Byte*) (m_lpDspBufs[k] + (i+1)*m_FrameSize - m_pnlHeader.spiHeader.spOverscan_D*(long) m_pnlHeader.spiHeader.spStride + m_pnlHeader.spiHeader.spPrefixSpan);
					for (j = 0; j < m_pnlHeader.spiHeader.spOverscan_D; j++) 
					{
						*((SByte*)dst ) = 0;
						dst += m_pnlHeader.spiHeader.spStride;
					}
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////
		// faster display line copy functions
		private unsafe void OneLineCopy_24 (Byte* psrc, Byte* pdst, Int32 nSrcSpan, ref Int32[] SrcShuffles) 
		{
			Int32 dstIdx = 0;
			Int32 srcIdx = 0;
			// The first destination byte is source byte 0 with bit 0 set and bit 6 cleared, so
			// 0xFF becomes 0xBF and 0x00 becomes 0x01; each later byte goes through the shuffle
			// unchanged, one destination byte per source byte.
			pdst[dstIdx++] =(Byte) ((psrc[srcIdx]|1)&0xbf);

			for (Int32 srcIdx1 = 1;srcIdx1 < nSrcSpan; srcIdx1++) 
			{
				srcIdx = SrcShuffles[(srcIdx1)%3];
				pdst[dstIdx++] = psrc[srcIdx1 + srcIdx];
			}
		}

		//  quick display for test hardware
		private unsafe void OneLineCopy_20(Byte* psrc, Byte* pdst, Int32 nSrcSpan, ref Int32[] SrcShuffles) 
		{
			// Packs six source bytes (two pixels) into five destination bytes, keeping the top 7,
			// 7, 6, 7, 7 and 6 bits of the six in turn: 40 bits per pair, 20 per pixel. Each
			// destination byte is filled from its low bits upward.
			Int32 dstIdx = 0;
			Int32 srcIdx = 0;
			Int32 srcIdx1 = 0;

			/*              bbbbbbbb gggggggg rrrrrrrr
			//              p0       p1       p2
			//              Int32 Int32 Int32
			//              str      stg      [stb| ggggbbbb]
			//              dst0     dst1     dst2  dst3  dst4
			//  write Int32 p0-p1-p2 p0-p1-p2 p0-p1-p2 p0-p1-p2
			*/
			// we are writing IN UNSIGNED CHAR! // THIS IS TEST CODE FOR NEW HARDWARE!
			//
			//  dot 0
			srcIdx = SrcShuffles[0];
			// Source bytes 0 and 1 are handled before the loop so that the first output byte gets
			// bit 0 set and bit 6 cleared, as in the 24-bit copy; those forced bits replace bits
			// taken from the source.
			Byte firstByte = (Byte) ((psrc[srcIdx] >> 1) & 0x7f);

			//
			//  dot 1
			srcIdx = SrcShuffles[1];
			firstByte |= (Byte) ((psrc[1+srcIdx] << 6) & 0x80);
			pdst[dstIdx++] = (Byte) ((firstByte|1)&0xbf);
			pdst[dstIdx] = (Byte) ((psrc[1+srcIdx] >> 2) & 0x3f);
			//
			//  dot 2~
			for (srcIdx1 = 2; srcIdx1 < nSrcSpan; srcIdx1++) 
			{
				srcIdx = SrcShuffles[srcIdx1%3];
				// For bytes 2 to 5: byte 2 adds its bits 2-3 to the top of the open byte and
				// starts the next with its top 4 bits; byte 3 adds bits 1-4 and carries 3; byte 4
				// adds bits 1-5 and carries 2; byte 5 adds its top 6 bits and closes the byte, so
				// case 0 starts a new byte by assignment.
				switch ( srcIdx1%6 ) 
				{
					case 0:
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 1) & 0x7f);
						break;
					case 1:
						pdst[dstIdx++] |= (Byte) ((psrc[srcIdx1+srcIdx] << 6) & 0x80);
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 2) & 0x3f);
						break;
					case 2:
						pdst[dstIdx++] |= (Byte) ((psrc[srcIdx1+srcIdx] << 4) & 0xc0);
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 4) & 0x0f);
						break;
					case 3:
						pdst[dstIdx++] |= (Byte) ((psrc[srcIdx1+srcIdx] << 3) & 0xf0);
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 5) & 0x07);
						break;
					case 4:
						pdst[dstIdx++] |= (Byte) ((psrc[srcIdx1+srcIdx] << 2) & 0xf8);
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 6) & 0x03);
						break;
					case 5:
						pdst[dstIdx++] |= (Byte) (psrc[srcIdx1+srcIdx] & 0xfc);
						break;
				}
			}
		}

		//  quick display for test hardware
		private unsafe void OneLineCopy_18 (Byte* psrc, Byte* pdst, Int32 nSrcSpan, ref Int32[] SrcShuffles) 
		{
			// Packs four source bytes into three destination bytes, keeping the top 6 bits of
			// each; the cycle runs on bytes, not pixels. Example: four bytes of 0xFC pack to 0xFF,
			// 0xFF, 0xFF, and the first becomes 0xBF after the bit forcing.
			Int32 dstIdx = 0;
			Int32 srcIdx = 0;
			Int32 srcIdx1 = 0;
			/*              bbbbbbbb gggggggg rrrrrrrr
			//              p0       p1       p2
			//              Int32 Int32 Int32
			//              str      stg      [stb| ggggbbbb]
			//              dst0     dst1     dst2  dst3  dst4
			//  write Int32 p0-p1-p2 p0-p1-p2 p0-p1-p2 p0-p1-p2
			*/
			// we are writing IN UNSIGNED CHAR! // THIS IS TEST CODE FOR NEW HARDWARE!
			//
			//  dot 0
			srcIdx = SrcShuffles[0];
			Byte firstByte = (Byte) ((psrc[srcIdx] >> 2) & 0x3f);

			//
			//  dot 1
			srcIdx = SrcShuffles[1];
			firstByte |= (Byte) ((psrc[1+srcIdx] << 4) & 0xc0);
			pdst[dstIdx++] = (Byte) ((firstByte|1)&0xbf);
			pdst[dstIdx] = (Byte) ((psrc[1+srcIdx] >> 4) & 0x0f);
			//
			//  dot 2~
			for (srcIdx1 = 2;srcIdx1 < nSrcSpan; srcIdx1++) 
			{
				srcIdx = SrcShuffles[srcIdx1%3];
				// Byte 1 of each group of four puts its bits 2-3 at the top of the open byte and
				// starts the next with its top 4 bits; byte 2 adds bits 2-5 and carries its top 2;
				// byte 3 adds its top 6 bits and closes the byte, so case 0 starts a new one.
				switch ( srcIdx1%4 ) 
				{
					case 0:
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 2) & 0x3f);
						break;
					case 1:
						pdst[dstIdx++] |= (Byte) ((psrc[srcIdx1+srcIdx] << 4) & 0xc0);
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 4) & 0x0f);
						break;
					case 2:
						pdst[dstIdx++] |= (Byte) ((psrc[srcIdx1+srcIdx] << 2) & 0xf0);
						pdst[dstIdx] = (Byte) ((psrc[srcIdx1+srcIdx] >> 6) & 0x03);
						break;
					case 3:
						pdst[dstIdx++] |= (Byte) (psrc[srcIdx1+srcIdx] & 0xfc);
						break;
				}
			}
		}


		//////////////////////////////////////////////////////////////////////////////////
		// NAME    : TransferAudio(int,LPVOID) 
		//     
		// PURPOSE : transfer audio data out on the USB line
		/////////////////////////////////////////////////////////////////////////////////

		public unsafe Int32 TransferAudio(Int32 bidx) 
		{
			Byte* src = (Byte*) m_lpAudioBufs[bidx];
			// The OVERLAPPED block is rewritten for every request so that it points at this
			// buffer's event.
			PInvoke.OVERLAPPED * overlapped = (PInvoke.OVERLAPPED*) m_lpAudioOvlps[bidx];

			overlapped->Offset = 0;
			overlapped->InternalHigh = 0;
			overlapped->hEvent = m_hAudioBufRdyEvts[bidx];
			PInvoke.DeviceIoControl((IntPtr) m_devHandle, PInvoke.IOCTL_AUDIO_REQUEST, src, (UInt32) m_ABufSize, null, 0, IntPtr.Zero, overlapped);
			
			// ERROR_IO_PENDING means the request was queued. The caller gets this
			// buffer's event to wait on; any other result returns -1.
			if (PInvoke.GetLastError() == PInvoke.ERROR_IO_PENDING) 
			{
				return m_hAudioBufRdyEvts[bidx];
			}
			return -1;
		}

		////////////////////////////////////////////////////////////////////////////////////////////
		private Boolean FindDeviceFromGuid(Guid myGuid, ref String[] devicePathName) 
		{
			Boolean retValue = false;
			IntPtr hardwareDeviceInfo;
			Boolean lastDevice = false;
			Int32 memberIndex = 0;
			Int32 requiredSize = 0;
			Int32 resultI;

			PInvoke.SP_DEVICE_INTERFACE_DETAIL_DATA functionClassDeviceData = new PInvoke.SP_DEVICE_INTERFACE_DETAIL_DATA();
			PInvoke.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new PInvoke.SP_DEVICE_INTERFACE_DATA();

			try 
			{
				// Lists present devices that expose the interface class given by the GUID; members
				// are then read by index until enumeration fails.
				hardwareDeviceInfo = PInvoke.SetupDiGetClassDevs(ref myGuid, null, 0, PInvoke.DIGCF_PRESENT | PInvoke.DIGCF_DEVICEINTERFACE);
				retValue = false;
				memberIndex = 0;
			
				do 
				{
					deviceInterfaceData.cbSize = 28;
					resultI = PInvoke.SetupDiEnumDeviceInterfaces(hardwareDeviceInfo, 0, ref myGuid, memberIndex, ref deviceInterfaceData);
				
					if (resultI == 0) 
					{  // ERROR_NO_MORE_ITEMS is 259
						lastDevice = true;
					} 
					else 
					{
						// The first call only reports the size that the detail block needs; the
						// second call fills a block allocated to that size.
						PInvoke.SetupDiGetDeviceInterfaceDetail(hardwareDeviceInfo, ref deviceInterfaceData, IntPtr.Zero, 0, ref requiredSize, IntPtr.Zero);
						functionClassDeviceData.cbSize = Marshal.SizeOf(functionClassDeviceData);
						String strDevicePath;
						IntPtr ptrDetailData = Marshal.AllocHGlobal(requiredSize);
						// The leading cbSize field gets 4 plus one character, the value the detail
						// structure takes in a 32-bit process; the device path string starts at
						// offset 4.
						Marshal.WriteInt32(ptrDetailData, (4 + Marshal.SystemDefaultCharSize));
						PInvoke.SetupDiGetDeviceInterfaceDetail(hardwareDeviceInfo, ref deviceInterfaceData, ptrDetailData, requiredSize, ref requiredSize, IntPtr.Zero);
						IntPtr ptrDevicePath = new System.IntPtr((Int32) ptrDetailData + 4);
						strDevicePath = Marshal.PtrToStringAuto(ptrDevicePath);
						// Paths are stored by member index, so the array needs room for every
						// member found; the result is true once at least one path has been read.
						devicePathName[memberIndex] = strDevicePath;
						Marshal.FreeHGlobal(ptrDetailData);
						retValue = true;
					}
					memberIndex++;
				} 
				while (!lastDevice);

				resultI = PInvoke.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
			} 
			catch (Exception ex) 
			{
				Console.WriteLine(ex.StackTrace, "VFC.FindDevice Exception " + ex.Message + " thrown by " + ex.Source);
			}
			return retValue;
		}

		// Waits until a request that completed at once (done) or was queued (ERROR_IO_PENDING)
		// has signalled its event; a request that failed is not waited for.
		private static void WaitForRequest(Boolean done, Int32 hEvent) 
		{
			if (done || PInvoke.GetLastError() == PInvoke.ERROR_IO_PENDING) 
			{
				// Waits in 200 ms slices with no overall limit.
				while (PInvoke.WaitForSingleObject(hEvent, 200) != PInvoke.WAIT_OBJECT_0) 
				{
				}
			}
		}

		// retrieve the information we will need about the panel
		private unsafe void GetPanelInfo() 
		{
			// The device fills this buffer. It is read back once the request has completed.
			IntPtr pPanelInfoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(m_pnlHeader));

			Int32 hEvent = PInvoke.CreateEvent(null, Convert.ToInt32(true), Convert.ToInt32(true), null);

			Int32 Ovlp = (Int32) Marshal.AllocHGlobal(SIZE_OF_OVERLAPPED_STRUCT);

			PInvoke.OVERLAPPED* overlapped = (PInvoke.OVERLAPPED*) Ovlp;

			overlapped->Offset = 0;
			overlapped->InternalHigh = 0;
			overlapped->hEvent = hEvent;

			// The current header is copied in first, so if the device writes nothing, the header
			// read back after the wait is unchanged.
			Marshal.StructureToPtr(m_pnlHeader, pPanelInfoBuffer, false);

			Boolean done = PInvoke.DeviceIoControl((IntPtr) m_devHandle, PInvoke.IOCTL_GET_PANEL_CONFIG, null, 0, (void*) pPanelInfoBuffer, (UInt32) Marshal.SizeOf(m_pnlHeader), IntPtr.Zero, overlapped);

			WaitForRequest(done, hEvent);
			
			m_pnlHeader = (PInvoke.tagPANELINFOHEADER) Marshal.PtrToStructure (pPanelInfoBuffer, typeof(PInvoke.tagPANELINFOHEADER));
			
			Marshal.FreeHGlobal(pPanelInfoBuffer);
			Marshal.FreeHGlobal((IntPtr) Ovlp);
			PInvoke.CloseHandle(hEvent);
			
			// Example: biHeight 480, spOverscan_D 4 and spStride 2048 give 484 * 2048 = 991232
			// bytes.
			m_FrameSize = (m_pnlHeader.bmiHeader.biHeight + m_pnlHeader.spiHeader.spOverscan_D) * (Int32) m_pnlHeader.spiHeader.spStride;
		}

		public void SetupPacket(PInvoke.tagControlEndPoint sp) 
		{
			// ProgramEEPROM calls this before each USBControlTransfer.
			m_CtrlEndPt = sp;
		}

		public Boolean ProgramEEPROM(String iicFile) 
		{
			PInvoke.tagControlEndPoint sp = new PInvoke.tagControlEndPoint();
			// The file name is opened relative to the current directory.
			String vend_axFile = "Vend_ax.bix";

			System.IO.FileStream fs = System.IO.File.OpenRead(vend_axFile);
			// Example: a 3000-byte file goes out as 2048 bytes with wValue 0, then 952 bytes with
			// wValue 2048.
			Int32 size = (Int32) (fs.Length > 2048?2048:fs.Length);		// Page Size for Loading code is 2K
			Byte[] buf = new Byte[2048*2];

			// Vend_ax start up
			sp.bTarget = 0;
			sp.bRequestType = 0;
			sp.bRequestCode = 0xa0;
			sp.bDirection = 0;
			sp.wValue = 0xe600;
			sp.wIndex = 0;
			SetupPacket(sp);
			// A single data byte of 1 here and of 0 after the loop brackets the file load; both
			// are sent with request 0xa0 and wValue 0xe600.
			buf[0] = 1;
			USBControlTransfer(ref buf, 1);

			// load code into RAM
			Console.WriteLine("Load " + vend_axFile + " To Ram");
			while (fs.Length != fs.Position) 
			{
				sp.bTarget = 0;
				sp.bRequestType = 0;
				sp.bRequestCode = 0xa0;
				sp.bDirection = 0;
				// The chunk's file offset becomes wValue, truncated to 16 bits.
				sp.wValue = (UInt16) fs.Position;
				sp.wIndex = 0;
				fs.Read(buf, 0, size);
				SetupPacket(sp);
				USBControlTransfer(ref buf, size);
				//  page size is 2048, we writing page by page
				size = (Int32) (fs.Length - fs.Position < 2048?fs.Length - fs.Position:2048);	// Page Size for Loading code is 2K
			}
			fs.Close();

			// Run from RAM
			sp.bTarget = 0;
			sp.bRequestType = 0;
			sp.bRequestCode = 0xa0;
			sp.bDirection = 0;
			sp.wValue = 0xe600;
			sp.wIndex = 0;
			SetupPacket(sp);
			buf[0] = 0;
			USBControlTransfer(ref buf, 1);

			// Pauses 500 ms before the 0xa9 requests begin.
			System.Threading.Thread.Sleep(500);

			// load eeprom to chip

			fs = System.IO.File.OpenRead(iicFile);
			// Same paging with 4096-byte chunks: a 5000-byte file goes out as 4096 bytes and then
			// 904 bytes.
			size = (Int32) (fs.Length > (2 * 2048) ? (2 * 2048) : fs.Length);		// Page Size for EEPROM writes is 4K
			Console.WriteLine("Load " + iicFile + " To EEPROM ");
			while (fs.Length != fs.Position) 
			{
				sp.bTarget = 0;
				sp.bRequestType = 0;
				sp.bRequestCode = 0xa9;  // Program Write
				sp.bDirection = 0;
				sp.wValue = (UInt16) fs.Position;
				sp.wIndex = 0;
				fs.Read(buf, 0, size);
				SetupPacket(sp);
				USBControlTransfer(ref buf, size);
				//  page size is 4096, we writing page by page
				size = (Int32) (fs.Length - fs.Position < (2 * 2048) ? fs.Length - fs.Position : (2 * 2048));	// Page Size for EEPROM writes is 4K
			}			
			// Rewinding is needed so that the final Read fills src from the start of the file.
			fs.Position = 0;
			size = (Int32) (fs.Length > (2 * 2048) ? (2 * 2048) : fs.Length);

			// read the eeprom & verify it.
			Boolean retFlag;
			Byte[] src = new Byte[fs.Length];
			Byte[] dst = new Byte[fs.Length];
			Int32 totalread = 0;
			while (fs.Length != totalread) 
			{
				// bTarget 1 with the same request code reads pages back into buf, and each page is
				// appended to dst at offset totalread.
				sp.bTarget = 1;
				sp.bRequestType = 0;
				sp.bRequestCode = 0xa9;
				sp.bDirection = 0;
				sp.wValue = (UInt16) totalread;
				sp.wIndex = 0;
				SetupPacket(sp);
				USBControlTransfer(ref buf, size);
				Array.Copy(buf, 0, dst, totalread, size);
				totalread += size;
				size = (Int32) (fs.Length - totalread < (2 * 2048) ? fs.Length - totalread : (2 * 2048));	// Page Size for EEPROM reads is 4K
			}
			fs.Read(src, 0, (Int32) fs.Length);
			// True only when every byte read back matches the file.
			retFlag = compare(ref src, ref dst, (Int32) fs.Length);

			fs.Close();
			return retFlag;
		}

		/// <summary>
		/// Stops at the first mismatch; len must not exceed the length of either array.
		/// </summary>
		private Boolean compare (ref Byte[] src, ref Byte[] dst, Int32 len) 
		{
			for (Int32 i = 0; i < len; i++) 
			{
				if (src[i] != dst[i]) 
				{
					return false;
				}
			}
			return true;
		}
	}
}
