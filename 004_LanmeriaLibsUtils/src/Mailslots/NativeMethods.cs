/*
 * Declares the kernel32 calls behind the mailslot types; the calls that return a handle give a
 * SafeMailslotHandle, which closes itself through CloseHandle.
 */
using System;
using System.Runtime.InteropServices;
using static Lanmeria.Libs.Utils.Mailslots.Mailslot;

namespace Lanmeria.Libs.Utils.Mailslots
{
	/// <summary>
	/// kernel32 declarations of the mailslot and file calls
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// CharSet.Unicode passes the name as UTF-16 and binds the W entry point; SetLastError
		/// keeps the error code, so a Win32Exception created right after a failing call reports it.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern SafeMailslotHandle CreateMailslot(string mailslotName, uint nMaxMessageSize, int lReadTimeout, IntPtr securityAttributes);

		/// <summary>
		/// The unused size and timeout arguments are IntPtr so that IntPtr.Zero can be passed;
		/// lpNextSize and lpMessageCount return the next message's size and the number of queued
		/// messages.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetMailslotInfo(SafeMailslotHandle hMailslot, IntPtr lpMaxMessageSize, out int lpNextSize, out int lpMessageCount, IntPtr lpReadTimeout);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool ReadFile(SafeMailslotHandle handle, byte[] bytes, int numBytesToRead, out int numBytesRead, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool WriteFile(SafeMailslotHandle handle, byte[] bytes, int numBytesToWrite, out int numBytesWritten, IntPtr overlapped);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern SafeMailslotHandle CreateFile(string fileName, FileDesiredAccess desiredAccess, FileShareMode shareMode, IntPtr securityAttributes, FileCreationDisposition creationDisposition, int flagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool CloseHandle(IntPtr handle);
	}
}
