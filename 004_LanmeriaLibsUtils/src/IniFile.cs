using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Lanmeria.Libs.Utils
{
	/// <summary>
	/// wrapper for INI file
	/// </summary>
	public class IniFile
	{
		readonly string fileName;

		/// <summary>
		/// constructor with the filename of the used ini file
		/// </summary>
		/// <param name="fileName">Filepath for the open file</param>
		public IniFile(string fileName)
		{
			// The file must exist up front, because the profile API quietly returns defaults for a
			// missing file instead of failing.
			if (!File.Exists(fileName))
				throw new FileNotFoundException(fileName + " does not exist", fileName);
			this.fileName = fileName;
		}

		/// <summary>
		/// wrapper of WinAPI function
		/// </summary>
		internal static class NativeMethods
		{
			/// <summary>
			/// CharSet.Auto binds the Unicode entry points on current Windows, so sizes passed
			/// below are counted in characters.
			/// </summary>
			[DllImport("kernel32", EntryPoint = "GetPrivateProfileString", SetLastError = true, CharSet = CharSet.Auto)]
			internal static extern int GetPrivateProfileString(string section, string key,
												string def, StringBuilder retVal, int size, string filePath);
			[DllImport("kernel32", EntryPoint = "GetPrivateProfileSection", SetLastError = true, CharSet = CharSet.Auto)]
			internal static extern int GetPrivateProfileSection(string section, IntPtr lpReturnedString, int nSize, string lpFileName);
			[DllImport("kernel32", EntryPoint = "WritePrivateProfileString", SetLastError = true, CharSet = CharSet.Auto)]
			internal static extern int WritePrivateProfileString(string section, string key, string value, string lpFileName);

		}

		/// <summary>
		/// read a string value
		/// </summary>
		/// <param name="section">name of section</param>
		/// <param name="key">name of value</param>
		/// <param name="defstring">default for string value</param>
		/// <returns>the string readed from inifile</returns>
		public string ReadString(string section, string key, string defstring)
		{
			// Values longer than 254 characters are cut off, since the buffer holds 255 characters
			// including the terminator.
			StringBuilder temp = new StringBuilder(255);
			NativeMethods.GetPrivateProfileString(section, key, defstring, temp, 255, fileName);
			return temp.ToString();

		}

		/// <summary>
		/// Reads a section in a string array
		/// </summary>
		/// <param name="section">name of section</param>
		/// <returns>the array of entries in the section</returns>
		public string[] ReadSection(string section)
		{
			StringBuilder returnedString = new StringBuilder();
			// Buffer of 0x800 characters (4096 bytes); a larger section is truncated by the API.
			IntPtr pReturnedString = Marshal.AllocCoTaskMem(0x800 * sizeof(char));
			string entries;
			try
			{
				// The result is a run of "key=value" strings each ended by a null, plus a final
				// null; the count excludes that last null.
				int bytesReturned = NativeMethods.GetPrivateProfileSection(section, pReturnedString, 0x800, fileName);
				// Dropping one more character removes the null after the last entry, so Split
				// yields no empty trailing element.
				if (bytesReturned > 1)
					returnedString.Append(Marshal.PtrToStringAuto(pReturnedString, bytesReturned - 1));
			}
			finally
			{
				Marshal.FreeCoTaskMem(pReturnedString);
			}
			entries = returnedString.ToString();
			//Convert to string array
			if (entries != String.Empty)
				return entries.Split('\0');
			else
				return new string[0];
		}

		/// <summary>
		/// Read a section in a dictionary
		/// </summary>
		/// <param name="section">name of section</param>
		/// <returns>the dictionary of entries in the form key value</returns>
		public Dictionary<string, string> ReadSectionDict(string section)
		{
			string[] sectionlines = ReadSection(section);
			Dictionary<string, string> result = new Dictionary<string, string>();

			// Each line is split at its first '=' only, so a value may itself contain '='.
			foreach (string line in sectionlines)
			{
				string[] linepairs = line.Split(new[] { '=' }, 2);
				// A line without '=' throws at linepairs[1], and a key repeated in the file makes
				// Add throw.
				if (linepairs[0] != String.Empty)
					result.Add(linepairs[0], linepairs[1]);
			}
			return result;

		}

		/// <summary>
		/// write a string value
		/// </summary>
		/// <param name="section">name of section</param>
		/// <param name="key">name of value</param>
		/// <param name="value">string value to saved</param>
		/// <returns>true if the value was written</returns>
		public bool WriteString(string section, string key, string value)
		{
			// The API returns nonzero on success, so the result maps straight to true or false.
			return NativeMethods.WritePrivateProfileString(section, key, value, fileName) > 0;
		}
	}
}
