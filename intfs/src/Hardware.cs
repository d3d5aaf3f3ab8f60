/*
 * Derives a hex machine id from the system drive. GetId finds the drive letter of the system
 * folder and reads the disk serial through DeviceIoControl into an IDSECTOR block. It reads the
 * volume serial through GetVolumeInformation, appends the OS version digits and hashes the
 * combined string with MD5. The small sequential classes mirror the unmanaged buffers that
 * DeviceIoControl reads and fills, and SwapChars swaps adjacent characters of the returned serial
 * text.
 */
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using System;
using System.IO;

namespace intfs
{
	#region Ancillary Classs (Private)

	#region IDEREGS
	/// <summary>
	/// Represents the IDE registers
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=8)]
	class IDEREGS
	{
		/// <summary>
		/// Eight one-byte registers, matching Size=8; GetHddSerialNumber sets DriveHead, Command,
		/// SectorCount and SectorNumber and leaves the rest at 0.
		/// </summary>
		public byte Features;
		public byte SectorCount;
		public byte SectorNumber;
		public byte CylinderLow;
		public byte CylinderHigh;
		public byte DriveHead;
		public byte Command;
		public byte Reserved;
	}
	#endregion

	#region SENDCMDINPARAMS Structure
	/// <summary>
	/// Size=32 equals 4 + 8 + 1 + 3 + 16, the widths of BufferSize, an eight-byte IDEREGS,
	/// DriveNumber, Reserved and Reserved2.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=32)]
	class SENDCMDINPARAMS
	{
		public int BufferSize;
		public IDEREGS DriveRegs;
		public byte DriveNumber;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
		public byte[] Reserved;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)] 
		public int[] Reserved2;

		/// <summary>
		/// Constructor
		/// </summary>
		public SENDCMDINPARAMS()
		{
			// The arrays are allocated at their SizeConst lengths so the fixed-length fields have
			// matching data to marshal.
			DriveRegs=new IDEREGS();
			Reserved=new byte[3];
			Reserved2=new int[4];
		}
	}
	#endregion

	#region DRIVERSTATUS
	/// <summary>
	/// Size=12 equals 1 + 1 + 2 + 8 bytes for the two status bytes and the two reserved arrays.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=12)]
	class DRIVERSTATUS
	{
		public byte DriveError;
		public byte IDEStatus;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
		public byte[] Reserved;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
		public int[] Reserved2;

		/// <summary>
		/// Constructor
		/// </summary>
		public DRIVERSTATUS()
		{
			Reserved=new byte[2];
			Reserved2=new int[2];
		}
	}
	#endregion

	#region IDSECTOR
	[StructLayout(LayoutKind.Sequential)]
	class IDSECTOR
	{
		public short GenConfig;
		public short NumberCylinders;
		public short Reserved;
		public short NumberHeads;
		public short BytesPerTrack;
		public short BytesPerSector;
		public short SectorsPerTrack;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
		public short[] VendorUnique;
		/// <summary>
		/// Holds the serial text exactly as returned; GetHddSerialNumber passes it through
		/// SwapChars before using it.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=20)]
		public char[] SerialNumber;
		public short BufferClass;
		public short BufferSize;
		public short ECCSize;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
		public char[] FirmwareRevision;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=40)]
		public char[] ModelNumber;
		public short MoreVendorUnique;
		public short DoubleWordIO;
		public short Capabilities;
		public short Reserved1;
		public short PIOTiming;
		public short DMATiming;
		public short BS;
		public short NumberCurrentCyls;
		public short NumberCurrentHeads;
		public short NumberCurrentSectorsPerTrack;
		public int CurrentSectorCapacity;
		public short MultipleSectorCapacity;
		public short MultipleSectorStuff;
		public int TotalAddressableSectors;
		public short SingleWordDMA;
		public short MultiWordDMA;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=382)]
		public byte[] Reserved2;

		/// <summary>
		/// Each array is created at the same length as its SizeConst.
		/// </summary>
		public IDSECTOR()
		{
			VendorUnique=new short[3];
			Reserved2=new byte[382];
			FirmwareRevision=new char[8];
			SerialNumber=new char[20];
			ModelNumber=new char[40];			
		}			
	}
	#endregion

	#region SENDCMDOUTPARAMS
	/// <summary>
	/// Output block for the drive query; GetHddSerialNumber passes Marshal.SizeOf of this class
	/// both as BufferSize in the input block and as the output buffer length.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class SENDCMDOUTPARAMS
	{
		public int BufferSize;
		public DRIVERSTATUS Status;
		public IDSECTOR IDS;

		public SENDCMDOUTPARAMS()
		{
			Status=new DRIVERSTATUS();
			IDS=new IDSECTOR();
		}			
	}
	#endregion

	#endregion

	public static class Hardware
	{
		#region API Declarations

		[DllImport("kernel32.dll")]
		static extern int CloseHandle(int hObject);

		[DllImport("kernel32.dll")]
		static extern int CreateFile(
			string lpFileName,
			uint dwDesiredAccess,
			int dwShareMode,
			int lpSecurityAttributes, 
			int dwCreationDisposition, 
			int dwFlagsAndAttributes, 
			int hTemplateFile
			);

		[DllImport("kernel32.dll")]
		static extern int DeviceIoControl(
			int hDevice, 
			int dwIoControlCode,
			[In, Out] SENDCMDINPARAMS lpInBuffer, 
			int lpInBufferSize, 
			[In, Out] SENDCMDOUTPARAMS lpOutBuffer, 
			int lpOutBufferSize, 
			ref int lpBytesReturned, 
			int lpOverlapped
			);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		static extern bool GetVolumeInformation(
			string rootPathName,
			System.Text.StringBuilder volumeNameBuffer,
			int volumeNameSize,
			ref uint volumeSerialNumber,
			ref uint maximumComponentLength,
			ref uint fileSystemFlags,
			System.Text.StringBuilder fileSystemNameBuffer,
			int nFileSystemNameSize
			); 

		#endregion

		#region Enums

		/// <summary>
		/// The order matches DriveStrings, so DriveStrings[(int)DriveTypes.Removable] is
		/// "Removable".
		/// </summary>
		public enum DriveTypes : int 
		{
			Fixed = 0,
			Removable = 1,
			Unknown = 2
		}

		#endregion

		#region Constants

		private const int CREATE_NEW = 1;
		private const int OPEN_EXISTING = 3;
		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const int FILE_SHARE_READ = 0x00000001;
		private const int FILE_SHARE_WRITE = 0x00000002;
		
		private const int VER_PLATFORM_WIN32_NT = 2; 
		private const int	DFP_RECEIVE_DRIVE_DATA = 0x0007c088;

		/// <summary>
		/// CreateFile is declared here to return int, so a failed open is detected by comparing the
		/// handle with -1.
		/// </summary>
		private const int INVALID_HANDLE_VALUE = -1;
		#endregion

		#region Public fields
		public static string[] DriveStrings = new string[3] {"Fixed","Removable","Unknown"};
		#endregion

        #region Methods

        /// <summary>
        /// Меняет порядок символов в массиве
        /// </summary>
        /// <returns>Строка</returns>
        static string SwapChars(char[] chars)
        {
            // Swaps each adjacent pair in place, so the caller's array changes too;
            // {'B','A','D','C'} becomes "ABCD", and with an odd length the last character stays
            // where it is.
            for (int i = 0; i <= chars.Length - 2; i += 2)
            {
                char c = chars[i];
                chars[i] = chars[i + 1];
                chars[i + 1] = c;
            }
            string result = new string(chars);
            return result;
        }

        /// <summary>
        /// Получить ID HDD
        /// </summary>
        public static string GetId()
        {
            // The drive root comes from the system folder, e.g. C:\Windows\system32 gives the root
            // C:\.
            string szSystemDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string szSystemDrive = Path.GetPathRoot(szSystemDir);

            // Drops the colon and backslash: "C:\" has length 3, so Substring(0, 1) leaves "C",
            // the bare letter both serial helpers expect.
            string szSystemDrivePath = szSystemDrive.Substring(0, szSystemDrive.Length - 2);

            // Get OS version
            string szVersion = string.Format("{0}{1}{2}", Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.Build); 

            // Get HDD ID
            string HDDid = GetHddSerialNumber(szSystemDrivePath);
            // Получить ID тома
            string strDriveSerialNumber = GetDriveSerialNumber(szSystemDrivePath);                

            // Version parts are joined without separators, so version 6.1 build 7601 contributes
            // "617601"; an empty serial from either helper simply drops out of the string.
            string xyz = HDDid + strDriveSerialNumber + szVersion;
                string sHash128 = string.Empty;
            // MD5 yields 16 bytes, each written as two lowercase hex digits, so the id is always
            // 32 characters.
            using (MD5 alg = MD5.Create())
            {
                byte[] hash = alg.ComputeHash(Encoding.UTF8.GetBytes(xyz));

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                    sb.Append(hash[i].ToString("x2"));
                sHash128 = sb.ToString();
            }
              
            return sHash128;
        }

		/// <summary>
		/// Returns the serial number for the drive specified.
		/// </summary>
        /// <param name="driveLetter">The drive letter.</param>
        /// <returns>The serial number if successful, otherwise an empty string.</returns>
		public static string GetDriveSerialNumber(string driveLetter)
		{
			// Only the serial number output is used; the two name buffers hold 255 characters to
			// match the sizes passed.
			StringBuilder volumeName = new StringBuilder(255);
			uint serialNumber=0;
			uint maxComponentLen = 0;
			uint filesystemFlags = 0;
			StringBuilder systemName = new StringBuilder(255);

			// The letter gets ":\" appended to form a root such as C:\. The serial prints as
			// uppercase hex without padding, e.g. 6699 becomes "1A2B".
			if (GetVolumeInformation(driveLetter+":\\", volumeName, 255, ref serialNumber, ref maxComponentLen, ref filesystemFlags, systemName, 255))
				return serialNumber.ToString("X");
			else
				return string.Empty;
		}

		/// <summary>
		/// Returns the serial number for the physical drive specified.
		/// </summary>
		/// <param name="driveLetter">The drive letter.</param>
		/// <returns>The serial number if successful, otherwise an empty string.</returns>
		public static string GetHddSerialNumber(
			string driveLetter
			)
		{			
			// Stays a single space if the open succeeds but the drive query fails, so callers can
			// get " " rather than an empty string.
			string SerialNumber = " ";
			int drivenumber;
			int returnedBytes=0;
			int iDrive=0;

			SENDCMDINPARAMS pic=new SENDCMDINPARAMS();
			SENDCMDOUTPARAMS pOutCmd=new SENDCMDOUTPARAMS();				

			// Opens the volume device path, e.g. \\.\C: for letter C, with read and write access
			// and shared read and write.
			drivenumber=CreateFile(@"\\.\" + driveLetter+ ":",
				(uint)(GENERIC_READ | GENERIC_WRITE),
				FILE_SHARE_READ | FILE_SHARE_WRITE, 
				0,	
				OPEN_EXISTING,
				0,
				0);

			if (drivenumber!=INVALID_HANDLE_VALUE)
			{
				// iDrive is always 0 here, so DriveNumber is 0 and DriveHead is 0xA0 | (0 << 4) =
				// 0xA0.
				pic.DriveNumber=(byte)iDrive;
				// The input block records the output buffer size, the same length passed as
				// lpOutBufferSize below.
				pic.BufferSize=Marshal.SizeOf(pOutCmd);
				pic.DriveRegs.DriveHead =(byte)(0xA0 | iDrive << 4);
				pic.DriveRegs.Command =0xEC;
				pic.DriveRegs.SectorCount =1;
				pic.DriveRegs.SectorNumber =1;

				// A nonzero return counts as success, and only then is the serial taken from the
				// returned IDSECTOR.
				if (DeviceIoControl(drivenumber, DFP_RECEIVE_DRIVE_DATA, 
					pic, Marshal.SizeOf(pic), 
					pOutCmd, Marshal.SizeOf(pOutCmd), ref returnedBytes,0)!=0)
				{
					SerialNumber = SwapChars(pOutCmd.IDS.SerialNumber);
				}

				return SerialNumber;
			}
			else return string.Empty;		
		}


        #endregion
	}
}
