using Microsoft.Win32.SafeHandles;

namespace Lanmeria.Libs.Utils.Mailslots
{
	/// <summary>
	/// handle of a mailslot or of a file opened on it, closed through CloseHandle
	/// </summary>
	public sealed class SafeMailslotHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		private SafeMailslotHandle()
			: base(true)
		{
		}

		protected override bool ReleaseHandle()
		{
			return NativeMethods.CloseHandle(handle);
		}
	}
}
