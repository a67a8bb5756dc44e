/*
 * Owns a Windows mailslot at \\.\mailslot\<name> and reads its messages one at a time as text.
 * GetNextMessage polls, returning null when nothing is waiting. Dispose closes the handle and can
 * be called more than once.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace Lanmeria.Libs.Utils.Mailslots
{
	public class MailslotServer : IDisposable
	{
		SafeMailslotHandle _handle;

		public MailslotServer(string name)
		{
			// A max message size of 0 accepts any size, and a read timeout of 0 makes reads return
			// without waiting.
			_handle = Mailslot.CreateMailslot(@"\\.\mailslot\" + name, 0, 0, IntPtr.Zero);
			if (_handle.IsInvalid)
				throw new Win32Exception();
		}

		public string GetNextMessage()
		{
			int cbMessage;
			int cMessage;
			if (!Mailslot.GetMailslotInfo(_handle, IntPtr.Zero, out cbMessage, out cMessage, IntPtr.Zero))
				throw new Win32Exception();

			if (cbMessage == Mailslot.MailslotNoMessage)
				return null;

			int cbBytesRead;
			// The buffer is sized from the next message's byte count, so a single ReadFile takes
			// exactly that message.
			byte[] message = new byte[cbMessage];
			if (!Mailslot.ReadFile(_handle, message, cbMessage, out cbBytesRead, IntPtr.Zero)
				|| cbBytesRead == 0)
				throw new Win32Exception();
			// Decodes as UTF-16, so senders must write Encoding.Unicode bytes.
			return Encoding.Unicode.GetString(message);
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
