using System;
using System.ComponentModel;
using System.Text;

namespace Lanmeria.Libs.Utils.Mailslots
{
	/// <summary>
	/// writes messages to the local mailslot a MailslotServer of the same name reads
	/// </summary>
	public class MailslotClient : IDisposable
	{
		SafeMailslotHandle _handle;

		public MailslotClient(string name)
		{
			_handle = Mailslot.CreateFile(@"\\.\mailslot\" + name, Mailslot.FileDesiredAccess.GenericWrite, Mailslot.FileShareMode.FileShareRead, IntPtr.Zero, Mailslot.FileCreationDisposition.OpenExisting, 0, IntPtr.Zero);
			if (_handle.IsInvalid)
				throw new Win32Exception();
		}

		public void SendMessage(string message)
		{
			// UTF-16, as MailslotServer decodes it
			byte[] bytes = Encoding.Unicode.GetBytes(message);
			int written;
			if (!Mailslot.WriteFile(_handle, bytes, bytes.Length, out written, IntPtr.Zero))
				throw new Win32Exception();
		}

		public void Dispose()
		{
			if (_handle != null)
			{
				_handle.Close();
				_handle = null;
			}
		}
	}
}
