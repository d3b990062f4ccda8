using System;
using System.Runtime.InteropServices;

namespace DPFLite
{
	partial class VFClass
	{
		//////////////////////////////////////////////////////////////////////////////////
		// NAME    : TransferFrame(int,int) 
		//     
		// PURPOSE : transfer a display buffer out on the USB line
		/////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Writes frame fidx of display buffer bidx to the video pipe, or all m_nFrame frames of it
		/// when fidx is -1 (Play). As TransferAudio: the caller gets this buffer's event to wait on
		/// when the write is queued, and -1 otherwise.
		/// </summary>
		public unsafe Int32 TransferFrame(Int32 bidx, Int32 fidx) 
		{
			Byte* src = (Byte*) m_lpDspBufs[bidx];
			Int32 size = m_nFrame * m_FrameSize;
			if (fidx != -1) 
			{
				src += fidx * m_FrameSize;
				size = m_FrameSize;
			}
			PInvoke.OVERLAPPED * overlapped = (PInvoke.OVERLAPPED*) m_lpDspOvlps[bidx];

			overlapped->Offset = 0;
			overlapped->InternalHigh = 0;
			overlapped->hEvent = m_hDspBufRdyEvts[bidx];
			PInvoke.WriteFile(m_devWriteHandle, src, size, (IntPtr) m_pNumberOfBytesWrittens[bidx], overlapped);

			if (PInvoke.GetLastError() == PInvoke.ERROR_IO_PENDING) 
			{
				return m_hDspBufRdyEvts[bidx];
			}
			return -1;
		}

		/// <summary>
		/// Sends the request set by SetupPacket, followed by size bytes of buf, as a vendor control
		/// transfer on the device handle. For a read (bTarget 1) the device answers in the same
		/// place, and the answer is copied back into buf. Waits until the request has completed, as
		/// GetPanelInfo does.
		/// </summary>
		public unsafe void USBControlTransfer(ref Byte[] buf, Int32 size) 
		{
			m_CtrlEndPt.wLength = (UInt16) size;
			Int32 hdrSize = (Int32) Marshal.OffsetOf(typeof(PInvoke.tagControlEndPoint), "bBuffer");
			Byte[] packet = new Byte[hdrSize + size];
			fixed (PInvoke.tagControlEndPoint* ep = &m_CtrlEndPt) 
			{
				Marshal.Copy((IntPtr) ep, packet, 0, hdrSize);
			}
			Array.Copy(buf, 0, packet, hdrSize, size);

			Int32 hEvent = PInvoke.CreateEvent(null, Convert.ToInt32(true), Convert.ToInt32(true), null);
			Int32 Ovlp = (Int32) Marshal.AllocHGlobal(SIZE_OF_OVERLAPPED_STRUCT);
			PInvoke.OVERLAPPED* overlapped = (PInvoke.OVERLAPPED*) Ovlp;
			overlapped->Offset = 0;
			overlapped->InternalHigh = 0;
			overlapped->hEvent = hEvent;

			fixed (Byte* p = packet) 
			{
				WaitForRequest(PInvoke.DeviceIoControl((IntPtr) m_devHandle, PInvoke.IOCTL_VENDOR_CONTROL_TRANSFER, p, (UInt32) packet.Length, p, (UInt32) packet.Length, IntPtr.Zero, overlapped), hEvent);
			}
			if (m_CtrlEndPt.bTarget == 1) 
			{
				Array.Copy(packet, hdrSize, buf, 0, size);
			}

			Marshal.FreeHGlobal((IntPtr) Ovlp);
			PInvoke.CloseHandle(hEvent);
		}
	}
}
