using System;
using System.Security;

namespace Lanmeria.Libs.Utils.Mailslots
{
	#region Enums
	/// <summary>
	/// Thin public wrappers over the native mailslot and file calls, keeping all P/Invoke in
	/// NativeMethods.
	/// </summary>
	public static class Mailslot
	{
		/// <summary>
		/// value of the next message size when no message is waiting
		/// </summary>
		public const int MailslotNoMessage = -1;

		/// <summary>
		/// creates a mailslot with the given name
		/// </summary>
		public static SafeMailslotHandle CreateMailslot(string mailslotName, uint nMaxMessageSize, int lReadTimeout, IntPtr securityAttributes)
		{
			// nMaxMessageSize 0 allows messages of any size; lReadTimeout 0 makes reads return at
			// once.
			return NativeMethods.CreateMailslot(mailslotName, nMaxMessageSize, lReadTimeout, securityAttributes);
		}

		/// <summary>
		/// reads the information about the mailslot
		/// </summary>
		public static bool GetMailslotInfo(SafeMailslotHandle hMailslot, IntPtr lpMaxMessageSize, out int lpNextSize, out int lpMessageCount, IntPtr lpReadTimeout)
		{
			// Pass IntPtr.Zero for the values that are not needed.
			return NativeMethods.GetMailslotInfo(hMailslot, lpMaxMessageSize, out lpNextSize, out lpMessageCount, lpReadTimeout);
		}

		/// <summary>
		/// reads data from the handle
		/// </summary>
		public static bool ReadFile(SafeMailslotHandle handle, byte[] bytes, int numBytesToRead, out int numBytesRead, IntPtr overlapped)
		{
			// Failures are reported through the return value only, so the caller must check it and
			// read the last Win32 error.
			return NativeMethods.ReadFile(handle, bytes, numBytesToRead, out numBytesRead, overlapped);
		}

		/// <summary>
		/// writes data to the handle
		/// </summary>
		public static bool WriteFile(SafeMailslotHandle handle, byte[] bytes, int numBytesToWrite, out int numBytesWritten, IntPtr overlapped)
		{
			return NativeMethods.WriteFile(handle, bytes, numBytesToWrite, out numBytesWritten, overlapped);
		}

		/// <summary>
		/// opens a handle to a mailslot
		/// </summary>
		public static SafeMailslotHandle CreateFile(string fileName, FileDesiredAccess desiredAccess, FileShareMode shareMode, IntPtr securityAttributes, FileCreationDisposition creationDisposition, int flagsAndAttributes, IntPtr hTemplateFile)
		{
			// A client opens a mailslot written as "\\server\mailslot\name" by name for writing;
			// the returned handle must be checked for IsInvalid.
			return NativeMethods.CreateFile(fileName, desiredAccess, shareMode, securityAttributes, creationDisposition, flagsAndAttributes, hTemplateFile);
		}

		/// <summary>
		/// Values match the native creation disposition constants and are passed through unchanged.
		/// </summary>
		public enum FileCreationDisposition : uint
		{
			/// <summary>
			/// Creates a new file. The function fails if a specified file exists.
			/// </summary>
			CreateNew = 1,

			/// <summary>
			/// Creates a new file, always.  If a file exists, the function overwrites the file, clears the existing attributes, combines the specified file attributes,  and flags with FILE_ATTRIBUTE_ARCHIVE, but does not set the security descriptor that the SECURITY_ATTRIBUTES structure specifies.
			/// </summary>
			CreateAlways = 2,

			/// <summary>
			/// Opens a file or device, only if it exists.  If the specified file or device does not exist, the function fails and the last-error code is set to ERROR_FILE_NOT_FOUND (2).
			/// </summary>
			OpenExisting = 3,

			/// <summary>
			/// Opens a file, always.
			/// </summary>
			OpenAlways = 4,

			/// <summary>
			/// Opens a file and truncates it so that its size is 0 (zero) bytes.  The function fails if the file does not exist.
			/// </summary>
			TruncateExisting = 5
		}

		/// <summary>
		/// The generic access rights sit in the top four bits and can be combined.
		/// </summary>
		[Flags]
		public enum FileDesiredAccess : uint
		{
			GenericRead = 0x80000000,
			GenericWrite = 0x40000000,
			GenericExecute = 0x20000000,
			GenericAll = 0x10000000
		}

		/// <summary>
		/// Share flags combine bitwise; Zero denies other opens any shared access.
		/// </summary>
		[Flags]
		public enum FileShareMode : uint
		{
			Zero = 0x00000000,
			/// <summary>
			/// Enables subsequent open operations on an object to request delete access.
			/// Otherwise, other processes cannot open the object if they request delete access.
			/// If this flag is not specified, but the object has been opened for delete access, the function fails.
			/// FILE_SHARE_DELETE Windows Server 2003 and Windows XP:  This flag is not supported until Windows Vista.
			/// </summary>
			FileShareDelete = 0x00000004,
			/// <summary>
			/// Enables subsequent open operations on an object to request read access.
			/// Otherwise, other processes cannot open the object if they request read access.
			/// If this flag is not specified, but the object has been opened for read access, the function fails.
			/// </summary>
			FileShareRead = 0x00000001,
			/// <summary>
			/// Enables subsequent open operations on an object to request write access.
			/// Otherwise, other processes cannot open the object if they request write access.
			/// If this flag is not specified, but the object has been opened for write access or has a file mapping with write access, the function fails.
			/// </summary>
			FileShareWrite = 0x00000002
		}
	}
	#endregion Enums
}
