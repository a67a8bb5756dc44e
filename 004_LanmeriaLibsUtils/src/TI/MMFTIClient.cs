/*
 * Helpers for exchanging data through a memory-mapped file: copying a struct to and from a view
 * accessor byte for byte, and reading a raw block at an offset. Both struct helpers size their
 * buffer with Marshal.SizeOf, so the bytes moved match the struct's marshalled layout, not its
 * managed size.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Lanmeria.Libs.Utils.TI
{
	/// <summary>
	/// Aufspielcontainer
	/// </summary>
	public class MMFTIClient
	{
		/// <summary>
		/// Pack = 1 leaves no padding: three ints take 12 bytes, and with the default ANSI charset
		/// each ByValTStr field takes 256 bytes, so Marshal.SizeOf gives 12 + 512 = 524.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct _IPC_FILEHEADER
		{
			public int version;
			public int fileno;
			public int datalen;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string filetag;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string filename;
		};

		public const int STRING_LEN1 = 128;
		public const int STRING_LEN2 = 256;

		public static T ReadStructFromVA<T>(MemoryMappedViewAccessor va, long position) where T : struct
		{
			int structSize = Marshal.SizeOf(typeof(T));
			byte[] byteArray = new byte[structSize];
			va.ReadArray<byte>(position, byteArray, 0, structSize);
			// The buffer is pinned so PtrToStructure reads from a stable address, and the finally
			// frees the handle even if marshalling throws.
			GCHandle handle = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
			try
			{
				return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
			}
			finally
			{
				handle.Free();
			}
		}

		public static void WriteStructToVA<T>(MemoryMappedViewAccessor va, long position, ref T structure) where T : struct
		{
			int structSize = Marshal.SizeOf(typeof(T));
			IntPtr iPtr = Marshal.AllocHGlobal(structSize);
			try
			{
				byte[] byteArray = new byte[structSize];
				// The false argument skips freeing old contents, since the freshly allocated block
				// holds no earlier structure.
				Marshal.StructureToPtr(structure, iPtr, false);
				Marshal.Copy(iPtr, byteArray, 0, structSize);
				va.WriteArray(position, byteArray, 0, byteArray.Length);
			}
			finally
			{
				Marshal.FreeHGlobal(iPtr);
				iPtr = IntPtr.Zero;
			}
		}
		/// <summary>
		/// Liefert einen Block vom MMF
		/// </summary>
		/// <param name="mmf">Memory Mapped File</param>
		/// <param name="position">Offset im MMF</param>
		/// <param name="length">Länge des Blocks</param>
		/// <returns>Ein Byte-Array</returns>
		public static byte[] ReadFileData(MemoryMappedFile mmf, long position, int length)
		{
			// The view begins at position, so reads inside it start at offset 0; the view is
			// released when the array is returned.
			using (MemoryMappedViewAccessor va = mmf.CreateViewAccessor(position, length))
			{
				var unsecureData = new Byte[length];
				va.ReadArray(0, unsecureData, 0, length);
				return unsecureData;
			}
		}



	}
}
