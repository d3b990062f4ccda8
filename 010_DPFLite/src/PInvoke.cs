/*
 * Collects the Win32 constants, kernel32/user32/setupapi entry points and interop layouts used to
 * find a USB device, open it, talk to it through DeviceIoControl, ReadFile and WriteFile, and
 * follow its arrival and removal. Handles are declared as int or IntPtr depending on the entry
 * point, so callers must keep each handle in the type the matching import expects. The static
 * IOCTL codes are built from the device type and function numbers by CTL_CODE when the type is
 * first initialized. The nested structs and classes mirror native layouts passed or returned by
 * these calls.
 */
using System;

namespace DPFLite
{
	internal class PInvoke
	{
		/// <summary>
		/// Key code byte values, each a distinct number from 6 to 40.
		/// </summary>
		public const byte KEY_STOP = 6;

		public const byte KEY_UP = 9;

		public const byte KEY_DOWN = 10;

		public const byte KEY_PRE = 11;

		public const byte KEY_NEXT = 12;

		public const byte KEY_PLAY = 13;

		public const byte KEY_MENU = 36;

		public const byte KEY_SAVE = 37;

		public const byte KEY_TEXT = 38;

		public const byte KEY_GOTO = 39;

		public const byte KEY_DORMETRO = 40;

		/// <summary>
		/// Access rights are bit flags and can be OR-ed, e.g. GENERIC_READ | GENERIC_WRITE for a
		/// read/write open.
		/// </summary>
		public const uint GENERIC_READ = 2147483648u;

		public const uint GENERIC_WRITE = 1073741824u;

		public const uint FILE_SHARE_READ = 1u;

		public const uint FILE_SHARE_WRITE = 2u;

		/// <summary>
		/// Shares its value with GENERIC_WRITE but belongs to the dwFlagsAndAttributes argument of
		/// CreateFile, not dwDesiredAccess.
		/// </summary>
		public const uint FILE_FLAG_OVERLAPPED = 1073741824u;

		/// <summary>
		/// CreateFile is imported returning int, so a failed open compares equal to -1 here.
		/// </summary>
		public const int INVALID_HANDLE_VALUE = -1;

		public const short OPEN_EXISTING = 3;

		public const int WAIT_TIMEOUT = 258;

		public const short WAIT_OBJECT_0 = 0;

		/// <summary>
		/// GetLastError value after an overlapped ReadFile, WriteFile or DeviceIoControl reports
		/// failure: the request was queued and finishes later, signalling the event in
		/// OVERLAPPED.hEvent.
		/// </summary>
		public const uint ERROR_IO_PENDING = 997u;

		/// <summary>
		/// The function numbers passed to CTL_CODE below start at this value.
		/// </summary>
		public const uint IOCTL_INDEX = 2048u;

		public const uint FILE_DEVICE_DORMETRO2W = 414976u;

		public const uint FILE_ANY_ACCESS = 0u;

		public const uint FILE_SPECIAL_ACCESS = 0u;

		public const uint FILE_READ_ACCESS = 1u;

		public const uint FILE_WRITE_ACCESS = 2u;

		/// <summary>
		/// Transfer method for the low two bits of a control code; it sets how the I/O manager
		/// hands the in/out buffers to the driver.
		/// </summary>
		public const uint METHOD_BUFFERED = 0u;

		public const uint METHOD_IN_DIRECT = 1u;

		public const uint METHOD_OUT_DIRECT = 2u;

		public const uint METHOD_NEITHER = 3u;

		/// <summary>
		/// Static rather than const because each value comes from a CTL_CODE call, which runs once
		/// when the class is first used.
		/// </summary>
		public static uint IOCTL_USBSAMP_GET_CONFIG_DESCRIPTOR = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2048u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_USBSAMP_RESET_DEVICE = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2049u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_USBSAMP_RESET_PIPE = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2050u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_DORMETRO2W_PRINT_INFO = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2051u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_FILL_BACK_PROCH = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2052u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_SEND_CONTROL_TRANSFER = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2053u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_READ_BLANK_AREA = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2054u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_WRITE_BLANK_AREA = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2055u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_GET_PANEL_CONFIG = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2056u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_CHANGE_PANEL_ID = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2057u, METHOD_BUFFERED, 0u);

		public static uint IOCTL_AUDIO_REQUEST = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2058u, METHOD_BUFFERED, 0u);

		/// <summary>
		/// Unlike the buffered codes around it, this one uses METHOD_IN_DIRECT.
		/// </summary>
		public static uint IOCTL_VENDOR_CONTROL_TRANSFER = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2060u, METHOD_IN_DIRECT, 0u);

		/// <summary>
		/// Uses METHOD_OUT_DIRECT and access value 1 (FILE_READ_ACCESS), so the handle must have
		/// been opened with read rights.
		/// </summary>
		public static uint IOCTL_FX2_CHECK_EEPROM = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2061u, METHOD_OUT_DIRECT, 1u);

		public static uint IOCTL_DEBUG_MODE = PInvoke.CTL_CODE(FILE_DEVICE_DORMETRO2W, 2068u, METHOD_BUFFERED, 0u);

		/// <summary>
		/// wParam values of WM_DEVICECHANGE; for these the lParam points to a structure that begins
		/// with DEV_BROADCAST_HDR.
		/// </summary>
		public const int DBT_DEVICEARRIVAL = 32768;

		public const int DBT_DEVICEREMOVECOMPLETE = 32772;

		public const int DBT_DEVTYP_DEVICEINTERFACE = 5;

		public const int DBT_DEVTYP_HANDLE = 6;

		/// <summary>
		/// Flags for RegisterDeviceNotification: whether hRecipient is a window or service handle,
		/// and whether to ignore the class GUID in the filter.
		/// </summary>
		public const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

		public const int DEVICE_NOTIFY_SERVICE_HANDLE = 1;

		public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

		public const int WM_DEVICECHANGE = 537;

		/// <summary>
		/// OR-ed for SetupDiGetClassDevs to list only present devices by interface class (2 | 16 =
		/// 18).
		/// </summary>
		public const short DIGCF_PRESENT = 2;

		public const short DIGCF_DEVICEINTERFACE = 16;

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CancelIo")]
		public static extern int CancelIo(int hFile);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
		public static extern int CloseHandle(int hObject);

		/// <summary>
		/// Takes a pointer so a caller can pass null for default security; the returned event
		/// handle can go into OVERLAPPED.hEvent.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "CreateEvent")]
		public static extern unsafe int CreateEvent(PInvoke.SECURITY_ATTRIBUTES* SecurityAttributes, int bManualReset, int bInitialState, string lpName);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "CreateFile")]
		public static extern int CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, ref PInvoke.SECURITY_ATTRIBUTES lpSecurityAttributes, int dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile);

		/// <summary>
		/// Callers pass ref buffer[0] so the read lands in the array starting at that element.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "ReadFile")]
		public static extern int ReadFile(int hFile, ref byte lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, ref PInvoke.OVERLAPPED lpOverlapped);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject")]
		public static extern int WaitForSingleObject(int hHandle, int dwMilliseconds);

		/// <summary>
		/// hHandles points to nCount consecutive handle values in unmanaged memory.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WaitForMultipleObjects")]
		public static extern int WaitForMultipleObjects(int nCount, IntPtr hHandles, bool fWaitAll, int dwMilliseconds);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetEvent")]
		public static extern int SetEvent(int hHandle);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "ResetEvent")]
		public static extern int ResetEvent(int hHandle);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WriteFile")]
		public static extern unsafe int WriteFile(int hFile, void* lpBuffer, int nNumberOfBytesToWrite, IntPtr lpNumberOfBytesWritten, PInvoke.OVERLAPPED* lpOverlapped);

		/// <summary>
		/// Unlike the file calls, the device handle is IntPtr here; buffers are raw pointers, so
		/// callers need an unsafe, fixed context.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern unsafe bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, IntPtr lpBytesReturned, PInvoke.OVERLAPPED* lpOverlapped);

		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetLastError")]
		public static extern uint GetLastError();

		/// <summary>
		/// Packs an I/O control code: device type from bit 16, access in bits 14-15, function in
		/// bits 2-13, method in bits 0-1. For function 2061, method 2, access 1: 1&lt;&lt;14 =
		/// 16384, 2061&lt;&lt;2 = 8244, OR with 2 gives 24630 in the low 16 bits before the device
		/// type is OR-ed in.
		/// </summary>
		private static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
		{
			return DeviceType << 16 | Access << 14 | Function << 2 | Method;
		}

		[System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "PostMessage")]
		public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		/// <summary>
		/// NotificationFilter points to an unmanaged copy of a broadcast structure, such as
		/// DEV_BROADCAST_DEVICEINTERFACE; the returned handle is what UnregisterDeviceNotification
		/// takes.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "RegisterDeviceNotification")]
		public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, int Flags);

		[System.Runtime.InteropServices.DllImport("setupapi.dll", EntryPoint = "SetupDiCreateDeviceInfoList")]
		public static extern int SetupDiCreateDeviceInfoList(ref Guid ClassGuid, int hwndParent);

		[System.Runtime.InteropServices.DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList")]
		public static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		[System.Runtime.InteropServices.DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces")]
		public static extern int SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, int DeviceInfoData, ref Guid InterfaceClassGuid, int MemberIndex, ref PInvoke.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

		[System.Runtime.InteropServices.DllImport("setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "SetupDiGetClassDevs")]
		public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, int hwndParent, int Flags);

		/// <summary>
		/// Usually called twice: once with a null buffer to learn RequiredSize, then with a buffer
		/// of that size to receive the device path.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "SetupDiGetDeviceInterfaceDetail")]
		public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref PInvoke.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, int DeviceInterfaceDetailDataSize, ref int RequiredSize, IntPtr DeviceInfoData);

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification")]
		public static extern bool UnregisterDeviceNotification(IntPtr Handle);

		/// <summary>
		/// Declared as classes with sequential layout so Marshal can copy them to and from the
		/// pointers WM_DEVICECHANGE and RegisterDeviceNotification use. Here the name is a single
		/// short, holding only the first UTF-16 unit of the name.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public class DEV_BROADCAST_DEVICEINTERFACE
		{
			public int dbcc_size;

			public int dbcc_devicetype;

			public int dbcc_reserved;

			public Guid dbcc_classguid;

			public short dbcc_name;
		}

		/// <summary>
		/// Variant that keeps the class GUID as 16 raw bytes and reads up to 255 Unicode characters
		/// of the device name inline.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public class DEV_BROADCAST_DEVICEINTERFACE_1
		{
			public int dbcc_size;

			public int dbcc_devicetype;

			public int dbcc_reserved;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1, SizeConst = 16)]
			public byte[] dbcc_classguid;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 255)]
			public char[] dbcc_name;
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public class DEV_BROADCAST_HANDLE
		{
			public int dbch_size;

			public int dbch_devicetype;

			public int dbch_reserved;

			public int dbch_handle;

			public int dbch_hdevnotify;
		}

		/// <summary>
		/// Common header shared by every broadcast structure; reading dbch_devicetype first tells
		/// which full layout the pointer holds.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public class DEV_BROADCAST_HDR
		{
			public int dbch_size;

			public int dbch_devicetype;

			public int dbch_reserved;
		}

		/// <summary>
		/// Native OVERLAPPED with every field as int; hEvent holds an event handle, e.g. from
		/// CreateEvent, that is signalled when the queued I/O finishes.
		/// </summary>
		public struct OVERLAPPED
		{
			public int Internal;

			public int InternalHigh;

			public int Offset;

			public int OffsetHigh;

			public int hEvent;
		}

		/// <summary>
		/// nLength is expected to be the struct size before the struct is passed.
		/// </summary>
		public struct SECURITY_ATTRIBUTES
		{
			public int nLength;

			public int lpSecurityDescriptor;

			public int bInheritHandle;
		}

		/// <summary>
		/// cbSize must be set to the struct size before SetupDiEnumDeviceInterfaces fills the rest.
		/// </summary>
		public struct SP_DEVICE_INTERFACE_DATA
		{
			public int cbSize;

			public Guid InterfaceClassGuid;

			public int Flags;

			public int Reserved;
		}

		public struct SP_DEVICE_INTERFACE_DETAIL_DATA
		{
			public int cbSize;

			public string DevicePath;
		}

		public struct SP_DEVINFO_DATA
		{
			public int cbSize;

			public Guid ClassGuid;

			public int DevInst;

			public int Reserved;
		}

		/// <summary>
		/// Same fields and order as the GDI BITMAPINFOHEADER.
		/// </summary>
		public struct tagBITMAPINFOHEADER
		{
			public uint biSize;

			public int biWidth;

			public int biHeight;

			public ushort biPlanes;

			public ushort biBitCount;

			public uint biCompression;

			public uint biSizeImage;

			public uint biXPelsPerMeter;

			public uint biYPelsPerMeter;

			public uint biClrUsed;

			public uint biClrImportant;
		}

		/// <summary>
		/// wValue, wIndex and wLength follow the USB setup packet; bBuffer is a single byte field
		/// at the end of the layout.
		/// </summary>
		public struct tagControlEndPoint
		{
			public byte bTarget;

			public byte bDirection;

			public byte bRequestCode;

			public byte bRequestType;

			public ushort wValue;

			public ushort wIndex;

			public ushort wLength;

			public byte bBuffer;
		}

		/// <summary>
		/// Groups audio, bitmap and supplementary headers in one sequential layout, in that order.
		/// </summary>
		public struct tagPANELINFOHEADER
		{
			public PInvoke.tagWAVEFORMATEX wvHeader;

			public PInvoke.tagBITMAPINFOHEADER bmiHeader;

			public PInvoke.tagSUPINFOHEADER spiHeader;
		}

		public struct tagSUPINFOHEADER
		{
			public uint spSize;

			public uint spFeatures;

			public int spOverscan_U;

			public int spOverscan_D;

			public uint spStride;

			public uint spPrefixSpan;

			public uint spVideoSpan;

			public uint spAudioSpan;

			public uint spPostfixSpan;

			public uint spAvgTimePerFrame;

			public byte spDotDepth_R;

			public byte spDotDepth_G;

			public byte spDotDepth_B;

			public byte spDotDepth_A;

			public uint spDotSeq;
		}

		/// <summary>
		/// Same fields and order as the multimedia WAVEFORMATEX, ending with cbSize for extra
		/// format bytes.
		/// </summary>
		public struct tagWAVEFORMATEX
		{
			public ushort wFormatTag;

			public ushort nChannels;

			public uint nSamplesPerSec;

			public uint nAvgBytesPerSec;

			public ushort nBlockAlign;

			public ushort wBitsPerSample;

			public ushort cbSize;
		}
	}
}
