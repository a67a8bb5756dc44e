/*
 * Runs an action on the object's owning thread, going through Invoke only when the caller is on
 * another thread.
 */
using System;
using System.ComponentModel;

namespace Lanmeria.Libs.Utils.Extensions
{
	public static class ISynchronizeInvokeExtensions
	{
		public static void InvokeEx<T>(this T @this, Action<T> action) where T : ISynchronizeInvoke
		{
			if (@this.InvokeRequired)
				@this.Invoke(action, new object[] { @this });
			else
				action(@this);
		}
	}
}
