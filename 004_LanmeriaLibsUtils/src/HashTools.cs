/*
 * Computes MD5, SHA-1 and SHA-256 digests of byte arrays and renders them as uppercase hexadecimal
 * text, with each string variant hashing first and then formatting the digest. The resulting
 * strings are 32, 40 and 64 characters long.
 */
using System.Security.Cryptography;
using System.Text;

namespace Lanmeria.Libs.Utils
{
    public static class HashTools
    {
        public static string ByteArrayToHexString(byte[] Bytes)
        {
            var Result = new StringBuilder(Bytes.Length * 2);
            var HexAlphabet = "0123456789ABCDEF";

            foreach (byte B in Bytes)
            {
                // The high nibble is written first, so the byte 0x3C becomes "3C"; indexing the
                // alphabet avoids a format call per byte.
                Result.Append(HexAlphabet[(int)(B >> 4)]);
                Result.Append(HexAlphabet[(int)(B & 0xF)]);
            }

            return Result.ToString();

        }

        public static byte[] CreateMD5(byte[] inputBytes)
        {

            // Each call creates and disposes its own hash object, so calls share no state.
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(inputBytes);
            }
        }
        public static byte[] CreateSHA1(byte[] inputBytes)
        {
            using (var sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(inputBytes);
            }
        }

        public static byte[] CreateSHA256(byte[] inputBytes)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(inputBytes);
            }
        }
        public static string CreateMD5String(byte[] inputBytes)
        {
            return ByteArrayToHexString(CreateMD5(inputBytes));
        }
        public static string CreateSHA1String(byte[] inputBytes)
        {
            return ByteArrayToHexString(CreateSHA1(inputBytes));
        }

        public static string CreateSHA256String(byte[] inputBytes)
        {
            return ByteArrayToHexString(CreateSHA256(inputBytes));
        }
    }

}
