/*
 * Provides byte helpers: hexadecimal formatting and parsing, and big-endian integer assembly,
 * which BerTlv uses to compose its tag and length values.
 */
using System;
using System.Text;

namespace Lanmeria.Libs.Utils
{

    class Util
    {
        public static string GetHexString(byte[] arr)
        {
            StringBuilder hex = new StringBuilder(arr.Length * 2);
            foreach (byte b in arr)
                hex.AppendFormat("{0:X2}", b);
            return hex.ToString();
        }

        public static byte[] GetBytes(string str)
        {
            // The length is halved by a shift, so an odd-length string drops its final character.
            byte[] data = new byte[str.Length >> 1];
            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = Convert.ToByte(Convert.ToInt32(str.Substring(i * 2, 2), 16));
            }
            return data;
        }

        public static int GetInt(byte[] data, int offset, int length)
        {
            int res = 0;
            for (int i = 0; i < length; ++i)
            {
                // Bytes are combined most significant first, so 0x01 0x02 gives 258; with more
                // than four bytes the earlier ones shift out, and a length of 0 returns 0.
                res = (res << 8) | data[offset + i];
            }
            return res;
        }
    }
}
