/*
 * Reads a named column of the current DbDataReader row, returning a fallback instead of a typed
 * value when the field is DBNull: an empty string, DateTime.MinValue or null.
 */
using System;
using System.Data.Common;
using System.IO;

namespace Lanmeria.Libs.Utils.Extensions
{
	public static class DbDataReaderExtension
	{
		/// <summary>
		/// Resolves the column ordinal once and reports whether it holds a non-null value, so
		/// callers reuse ord for the typed read.
		/// </summary>
		static bool CheckField(DbDataReader rdr, string fn, out int ord)
		{
			ord = rdr.GetOrdinal(fn);
			if ((ord > -1) && (!rdr.IsDBNull(ord)))
				return true;
			return false;
		}
		public static string ReadStringValue(this DbDataReader rdr,string fn)
		{
			int ord;
			if (CheckField(rdr, fn, out ord))
				return rdr.GetString(ord);
			return string.Empty;
		}
		public static DateTime ReadDateValue(this DbDataReader rdr, string fn)
		{
			int ord;
			if (CheckField(rdr, fn, out ord))
				return rdr.GetDateTime(ord);
			return DateTime.MinValue;
		}
		public static byte[] ReadBlobValue(this DbDataReader rdr, string fn)
		{
			int ord;
			if (CheckField(rdr, fn, out ord))
				return ((MemoryStream)rdr.GetStream(ord)).ToArray();
			return null;
		}

	}
}
