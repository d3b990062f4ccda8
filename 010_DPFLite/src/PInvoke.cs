using System;

namespace DPFLite
{
	// Token: 0x02000009 RID: 9
	internal class PInvoke
	{
		// Token: 0x0400003C RID: 60
		public const byte KEY_STOP = 6;

		// Token: 0x0400003D RID: 61
		public const byte KEY_UP = 9;

		// Token: 0x0400003E RID: 62
		public const byte KEY_DOWN = 10;

		// Token: 0x0400003F RID: 63
		public const byte KEY_PRE = 11;

		// Token: 0x04000040 RID: 64
		public const byte KEY_NEXT = 12;

		// Token: 0x04000041 RID: 65
		public const byte KEY_PLAY = 13;

		// Token: 0x04000042 RID: 66
		public const byte KEY_MENU = 36;

		// Token: 0x04000043 RID: 67
		public const byte KEY_SAVE = 37;

		// Token: 0x04000044 RID: 68
		public const byte KEY_TEXT = 38;

		// Token: 0x04000045 RID: 69
		public const byte KEY_GOTO = 39;

		// Token: 0x04000046 RID: 70
		public const byte KEY_DORMETRO = 40;

		// Token: 0x04000047 RID: 71
		public const uint GENERIC_READ = 2147483648u;

		// Token: 0x04000048 RID: 72
		public const uint GENERIC_WRITE = 1073741824u;

		// Token: 0x04000049 RID: 73
		public const uint FILE_SHARE_READ = 1u;

		// Token: 0x0400004A RID: 74
		public const uint FILE_SHARE_WRITE = 2u;

		// Token: 0x0400004B RID: 75
		public const uint FILE_FLAG_OVERLAPPED = 1073741824u;

		// Token: 0x0400004C RID: 76
		public const int INVALID_HANDLE_VALUE = -1;

		// Token: 0x0400004D RID: 77
		public const short OPEN_EXISTING = 3;

		// Token: 0x0400004E RID: 78
		public const int WAIT_TIMEOUT = 258;

		// Token: 0x0400004F RID: 79
		public const short WAIT_OBJECT_0 = 0;

		// Token: 0x04000050 RID: 80
		public const uint ERROR_IO_PENDING = 997u;

		// Token: 0x04000051 RID: 81
		public const uint IOCTL_INDEX = 2048u;

		// Token: 0x04000052 RID: 82
		public const uint FILE_DEVICE_DORMETRO2W = 414976u;

		// Token: 0x04000053 RID: 83
		public const uint FILE_ANY_ACCESS = 0u;

		// Token: 0x04000054 RID: 84
		public const uint FILE_SPECIAL_ACCESS = 0u;

		// Token: 0x04000055 RID: 85
		public const uint FILE_READ_ACCESS = 1u;

		// Token: 0x04000056 RID: 86
		public const uint FILE_WRITE_ACCESS = 2u;

		// Token: 0x04000057 RID: 87
		public const uint METHOD_BUFFERED = 0u;

		// Token: 0x04000058 RID: 88
		public const uint METHOD_IN_DIRECT = 1u;

		// Token: 0x04000059 RID: 89
		public const uint METHOD_OUT_DIRECT = 2u;

		// Token: 0x0400005A RID: 90
		public const uint METHOD_NEITHER = 3u;

		// Token: 0x0400005B RID: 91
		public static uint IOCTL_USBSAMP_GET_CONFIG_DESCRIPTOR = PInvoke.CTL_CODE(414976u, 2048u, 0u, 0u);

		// Token: 0x0400005C RID: 92
		public static uint IOCTL_USBSAMP_RESET_DEVICE = PInvoke.CTL_CODE(414976u, 2049u, 0u, 0u);

		// Token: 0x0400005D RID: 93
		public static uint IOCTL_USBSAMP_RESET_PIPE = PInvoke.CTL_CODE(414976u, 2050u, 0u, 0u);

		// Token: 0x0400005E RID: 94
		public static uint IOCTL_DORMETRO2W_PRINT_INFO = PInvoke.CTL_CODE(414976u, 2051u, 0u, 0u);

		// Token: 0x0400005F RID: 95
		public static uint IOCTL_FILL_BACK_PROCH = PInvoke.CTL_CODE(414976u, 2052u, 0u, 0u);

		// Token: 0x04000060 RID: 96
		public static uint IOCTL_SEND_CONTROL_TRANSFER = PInvoke.CTL_CODE(414976u, 2053u, 0u, 0u);

		// Token: 0x04000061 RID: 97
		public static uint IOCTL_READ_BLANK_AREA = PInvoke.CTL_CODE(414976u, 2054u, 0u, 0u);

		// Token: 0x04000062 RID: 98
		public static uint IOCTL_WRITE_BLANK_AREA = PInvoke.CTL_CODE(414976u, 2055u, 0u, 0u);

		// Token: 0x04000063 RID: 99
		public static uint IOCTL_GET_PANEL_CONFIG = PInvoke.CTL_CODE(414976u, 2056u, 0u, 0u);

		// Token: 0x04000064 RID: 100
		public static uint IOCTL_CHANGE_PANEL_ID = PInvoke.CTL_CODE(414976u, 2057u, 0u, 0u);

		// Token: 0x04000065 RID: 101
		public static uint IOCTL_AUDIO_REQUEST = PInvoke.CTL_CODE(414976u, 2058u, 0u, 0u);

		// Token: 0x04000066 RID: 102
		public static uint IOCTL_VENDOR_CONTROL_TRANSFER = PInvoke.CTL_CODE(414976u, 2060u, 1u, 0u);

		// Token: 0x04000067 RID: 103
		public static uint IOCTL_FX2_CHECK_EEPROM = PInvoke.CTL_CODE(414976u, 2061u, 2u, 1u);

		// Token: 0x04000068 RID: 104
		public static uint IOCTL_DEBUG_MODE = PInvoke.CTL_CODE(414976u, 2068u, 0u, 0u);

		// Token: 0x0400006E RID: 110
		public const int DBT_DEVICEARRIVAL = 32768;

		// Token: 0x0400006F RID: 111
		public const int DBT_DEVICEREMOVECOMPLETE = 32772;

		// Token: 0x04000070 RID: 112
		public const int DBT_DEVTYP_DEVICEINTERFACE = 5;

		// Token: 0x04000071 RID: 113
		public const int DBT_DEVTYP_HANDLE = 6;

		// Token: 0x04000072 RID: 114
		public const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

		// Token: 0x04000073 RID: 115
		public const int DEVICE_NOTIFY_SERVICE_HANDLE = 1;

		// Token: 0x04000074 RID: 116
		public const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

		// Token: 0x04000075 RID: 117
		public const int WM_DEVICECHANGE = 537;

		// Token: 0x04000076 RID: 118
		public const short DIGCF_PRESENT = 2;

		// Token: 0x04000077 RID: 119
		public const short DIGCF_DEVICEINTERFACE = 16;

		// Token: 0x06000089 RID: 137
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CancelIo")]
		public static extern int CancelIo(int hFile);

		// Token: 0x0600008A RID: 138
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
		public static extern int CloseHandle(int hObject);

		// Token: 0x0600008B RID: 139
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "CreateEvent")]
		public static extern unsafe int CreateEvent(PInvoke.SECURITY_ATTRIBUTES* SecurityAttributes, int bManualReset, int bInitialState, string lpName);

		// Token: 0x0600008C RID: 140
		[System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "CreateFile")]
		public static extern int CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, ref PInvoke.SECURITY_ATTRIBUTES lpSecurityAttributes, int dwCreationDisposition, uint dwFlagsAndAttributes, int hTemplateFile);

		// Token: 0x0600008D RID: 141
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "ReadFile")]
		public static extern int ReadFile(int hFile, ref byte lpBuffer, int nNumberOfBytesToRead, ref int lpNumberOfBytesRead, ref PInvoke.OVERLAPPED lpOverlapped);

		// Token: 0x0600008E RID: 142
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject")]
		public static extern int WaitForSingleObject(int hHandle, int dwMilliseconds);

		// Token: 0x0600008F RID: 143
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WaitForMultipleObjects")]
		public static extern int WaitForMultipleObjects(int nCount, IntPtr hHandles, bool fWaitAll, int dwMilliseconds);

		// Token: 0x06000090 RID: 144
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetEvent")]
		public static extern int SetEvent(int hHandle);

		// Token: 0x06000091 RID: 145
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "ResetEvent")]
		public static extern int ResetEvent(int hHandle);

		// Token: 0x06000092 RID: 146
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WriteFile")]
		public static extern unsafe int WriteFile(int hFile, void* lpBuffer, int nNumberOfBytesToWrite, IntPtr lpNumberOfBytesWritten, PInvoke.OVERLAPPED* lpOverlapped);

		// Token: 0x06000093 RID: 147
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern unsafe bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, void* lpInBuffer, uint nInBufferSize, void* lpOutBuffer, uint nOutBufferSize, IntPtr lpBytesReturned, PInvoke.OVERLAPPED* lpOverlapped);

		// Token: 0x06000094 RID: 148
		[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetLastError")]
		public static extern uint GetLastError();

		// Token: 0x06000095 RID: 149 RVA: 0x00005050 File Offset: 0x00003250
		private static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
		{
			// Packs the four fields into one Windows I/O control code: Method fills bits 0-1,
			// Function bits 2-13, Access bits 14-15 and DeviceType the upper 16 bits.
			return DeviceType << 16 | Access << 14 | Function << 2 | Method;
		}

		// Token: 0x06000096 RID: 150
		[System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "PostMessage")]
		public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		// Token: 0x06000097 RID: 151
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "RegisterDeviceNotification")]
		public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, int Flags);

		// Token: 0x06000098 RID: 152
		[System.Runtime.InteropServices.DllImport("setupapi.dll", EntryPoint = "SetupDiCreateDeviceInfoList")]
		public static extern int SetupDiCreateDeviceInfoList(ref Guid ClassGuid, int hwndParent);

		// Token: 0x06000099 RID: 153
		[System.Runtime.InteropServices.DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList")]
		public static extern int SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

		// Token: 0x0600009A RID: 154
		[System.Runtime.InteropServices.DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces")]
		public static extern int SetupDiEnumDeviceInterfaces(IntPtr DeviceInfoSet, int DeviceInfoData, ref Guid InterfaceClassGuid, int MemberIndex, ref PInvoke.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

		// Token: 0x0600009B RID: 155
		[System.Runtime.InteropServices.DllImport("setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "SetupDiGetClassDevs")]
		public static extern IntPtr SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, int hwndParent, int Flags);

		// Token: 0x0600009C RID: 156
		[System.Runtime.InteropServices.DllImport("setupapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "SetupDiGetDeviceInterfaceDetail")]
		public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr DeviceInfoSet, ref PInvoke.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, int DeviceInterfaceDetailDataSize, ref int RequiredSize, IntPtr DeviceInfoData);

		// Token: 0x0600009D RID: 157
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification")]
		public static extern bool UnregisterDeviceNotification(IntPtr Handle);

		// Token: 0x02000026 RID: 38
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public class DEV_BROADCAST_DEVICEINTERFACE
		{
			// Token: 0x04000078 RID: 120
			public int dbcc_size;

			// Token: 0x04000079 RID: 121
			public int dbcc_devicetype;

			// Token: 0x0400007A RID: 122
			public int dbcc_reserved;

			// Token: 0x0400007B RID: 123
			public Guid dbcc_classguid;

			// Token: 0x0400007C RID: 124
			public short dbcc_name;
		}

		// Token: 0x02000027 RID: 39
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public class DEV_BROADCAST_DEVICEINTERFACE_1
		{
			// Token: 0x0400007D RID: 125
			public int dbcc_size;

			// Token: 0x0400007E RID: 126
			public int dbcc_devicetype;

			// Token: 0x0400007F RID: 127
			public int dbcc_reserved;

			// Token: 0x04000080 RID: 128
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1, SizeConst = 16)]
			public byte[] dbcc_classguid;

			// Token: 0x04000081 RID: 129
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 255)]
			public char[] dbcc_name;
		}

		// Token: 0x02000028 RID: 40
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public class DEV_BROADCAST_HANDLE
		{
			// Token: 0x04000082 RID: 130
			public int dbch_size;

			// Token: 0x04000083 RID: 131
			public int dbch_devicetype;

			// Token: 0x04000084 RID: 132
			public int dbch_reserved;

			// Token: 0x04000085 RID: 133
			public int dbch_handle;

			// Token: 0x04000086 RID: 134
			public int dbch_hdevnotify;
		}

		// Token: 0x02000029 RID: 41
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public class DEV_BROADCAST_HDR
		{
			// Token: 0x04000087 RID: 135
			public int dbch_size;

			// Token: 0x04000088 RID: 136
			public int dbch_devicetype;

			// Token: 0x04000089 RID: 137
			public int dbch_reserved;
		}

		// Token: 0x0200002A RID: 42
		public struct OVERLAPPED
		{
			// Token: 0x0400008A RID: 138
			public int Internal;

			// Token: 0x0400008B RID: 139
			public int InternalHigh;

			// Token: 0x0400008C RID: 140
			public int Offset;

			// Token: 0x0400008D RID: 141
			public int OffsetHigh;

			// Token: 0x0400008E RID: 142
			public int hEvent;
		}

		// Token: 0x0200002B RID: 43
		public struct SECURITY_ATTRIBUTES
		{
			// Token: 0x0400008F RID: 143
			public int nLength;

			// Token: 0x04000090 RID: 144
			public int lpSecurityDescriptor;

			// Token: 0x04000091 RID: 145
			public int bInheritHandle;
		}

		// Token: 0x0200002C RID: 44
		public struct SP_DEVICE_INTERFACE_DATA
		{
			// Token: 0x04000092 RID: 146
			public int cbSize;

			// Token: 0x04000093 RID: 147
			public Guid InterfaceClassGuid;

			// Token: 0x04000094 RID: 148
			public int Flags;

			// Token: 0x04000095 RID: 149
			public int Reserved;
		}

		// Token: 0x0200002D RID: 45
		public struct SP_DEVICE_INTERFACE_DETAIL_DATA
		{
			// Token: 0x04000096 RID: 150
			public int cbSize;

			// Token: 0x04000097 RID: 151
			public string DevicePath;
		}

		// Token: 0x0200002E RID: 46
		public struct SP_DEVINFO_DATA
		{
			// Token: 0x04000098 RID: 152
			public int cbSize;

			// Token: 0x04000099 RID: 153
			public Guid ClassGuid;

			// Token: 0x0400009A RID: 154
			public int DevInst;

			// Token: 0x0400009B RID: 155
			public int Reserved;
		}

		// Token: 0x0200002F RID: 47
		public struct tagBITMAPINFOHEADER
		{
			// Token: 0x0400009C RID: 156
			public uint biSize;

			// Token: 0x0400009D RID: 157
			public int biWidth;

			// Token: 0x0400009E RID: 158
			public int biHeight;

			// Token: 0x0400009F RID: 159
			public ushort biPlanes;

			// Token: 0x040000A0 RID: 160
			public ushort biBitCount;

			// Token: 0x040000A1 RID: 161
			public uint biCompression;

			// Token: 0x040000A2 RID: 162
			public uint biSizeImage;

			// Token: 0x040000A3 RID: 163
			public uint biXPelsPerMeter;

			// Token: 0x040000A4 RID: 164
			public uint biYPelsPerMeter;

			// Token: 0x040000A5 RID: 165
			public uint biClrUsed;

			// Token: 0x040000A6 RID: 166
			public uint biClrImportant;
		}

		// Token: 0x02000030 RID: 48
		public struct tagControlEndPoint
		{
			// Token: 0x040000A7 RID: 167
			public byte bTarget;

			// Token: 0x040000A8 RID: 168
			public byte bDirection;

			// Token: 0x040000A9 RID: 169
			public byte bRequestCode;

			// Token: 0x040000AA RID: 170
			public byte bRequestType;

			// Token: 0x040000AB RID: 171
			public ushort wValue;

			// Token: 0x040000AC RID: 172
			public ushort wIndex;

			// Token: 0x040000AD RID: 173
			public ushort wLength;

			// Token: 0x040000AE RID: 174
			public byte bBuffer;
		}

		// Token: 0x02000031 RID: 49
		public struct tagPANELINFOHEADER
		{
			// Token: 0x040000AF RID: 175
			public PInvoke.tagWAVEFORMATEX wvHeader;

			// Token: 0x040000B0 RID: 176
			public PInvoke.tagBITMAPINFOHEADER bmiHeader;

			// Token: 0x040000B1 RID: 177
			public PInvoke.tagSUPINFOHEADER spiHeader;
		}

		// Token: 0x02000032 RID: 50
		public struct tagSUPINFOHEADER
		{
			// Token: 0x040000B2 RID: 178
			public uint spSize;

			// Token: 0x040000B3 RID: 179
			public uint spFeatures;

			// Token: 0x040000B4 RID: 180
			public int spOverscan_U;

			// Token: 0x040000B5 RID: 181
			public int spOverscan_D;

			// Token: 0x040000B6 RID: 182
			public uint spStride;

			// Token: 0x040000B7 RID: 183
			public uint spPrefixSpan;

			// Token: 0x040000B8 RID: 184
			public uint spVideoSpan;

			// Token: 0x040000B9 RID: 185
			public uint spAudioSpan;

			// Token: 0x040000BA RID: 186
			public uint spPostfixSpan;

			// Token: 0x040000BB RID: 187
			public uint spAvgTimePerFrame;

			// Token: 0x040000BC RID: 188
			public byte spDotDepth_R;

			// Token: 0x040000BD RID: 189
			public byte spDotDepth_G;

			// Token: 0x040000BE RID: 190
			public byte spDotDepth_B;

			// Token: 0x040000BF RID: 191
			public byte spDotDepth_A;

			// Token: 0x040000C0 RID: 192
			public uint spDotSeq;
		}

		// Token: 0x02000033 RID: 51
		public struct tagWAVEFORMATEX
		{
			// Token: 0x040000C1 RID: 193
			public ushort wFormatTag;

			// Token: 0x040000C2 RID: 194
			public ushort nChannels;

			// Token: 0x040000C3 RID: 195
			public uint nSamplesPerSec;

			// Token: 0x040000C4 RID: 196
			public uint nAvgBytesPerSec;

			// Token: 0x040000C5 RID: 197
			public ushort nBlockAlign;

			// Token: 0x040000C6 RID: 198
			public ushort wBitsPerSample;

			// Token: 0x040000C7 RID: 199
			public ushort cbSize;
		}
	}
}
