/*
 * Converts files and Base64 text to and from compressed forms. It can GZip-compress a file into
 * bytes, or into Base64 text broken into lines. It can also decode Base64 GZip or zlib payloads
 * into a memory stream rewound to its start.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Lanmeria.Libs.Utils
{
    public class FileTools
    {
        public static string BinFileToCompBase64String(string Filename)
        {
            if (File.Exists(Filename) == true)
            {
                byte[] ba = File.ReadAllBytes(Filename);
                MemoryStream outStream = new MemoryStream();
                using (GZipStream gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(ba, 0, ba.Length);
                }
                outStream.Position = 0;
                byte[] bo = new byte[outStream.Length];
                // After the rewind, a single Read fills the whole array, since a MemoryStream
                // returns every requested byte that is available.
                outStream.Read(bo, 0, bo.Length);
                string base64 = System.Convert.ToBase64String(bo);
                StringBuilder sb = new StringBuilder(base64);
                // Newlines are inserted from the last multiple of 64 backwards, so earlier offsets
                // stay valid. For 130 characters they go in at 128 and then 64; exactly 128
                // characters also get a trailing newline at 128.
                for (int i = (base64.Length / 64) * 64; i >= 64; i -= 64)
                    sb.Insert(i, Environment.NewLine);
                return sb.ToString();

            }
            // A missing file yields an empty string, just as BinFileToCompArray returns an empty
            // array.
            return "";
        }
        public static byte[] BinFileToCompArray(string Filename)
        {
            if (File.Exists(Filename))
            {
                byte[] ba = File.ReadAllBytes(Filename);
                MemoryStream outStream = new MemoryStream();
                using (GZipStream gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    gzipStream.Write(ba, 0, ba.Length);
                }
                outStream.Position = 0;
                byte[] bo = new byte[outStream.Length];
                outStream.Read(bo, 0, bo.Length);

                return bo;
            }
            return new byte[0];
        }
        public static Stream CompBase64StringToStream(Stream CompBase64Stream)
        {
            CompBase64Stream.Position = 0;
            var str = "";
            // The whole stream is read as text in Encoding.Default and then decoded as Base64;
            // disposing the reader also closes the input stream.
            using (var sr = new StreamReader(CompBase64Stream, Encoding.Default))
            {
                str = sr.ReadToEnd();
            }
            return CompBase64StringToStream(str);
        }
        public static Stream CompBase64StringToStream(string CompBase64String)
        {
            byte[] ba = System.Convert.FromBase64String(CompBase64String);
            using (MemoryStream ms = new MemoryStream())
            {
                var k = BitConverter.ToInt32(ba, 0);
                ms.Write(ba, 0, ba.Length);
                ms.Position = 0;
                // outStream is not disposed here, so it outlives ms and is handed to the caller.
                MemoryStream outStream = new MemoryStream();

                using (Stream gzip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    gzip.CopyTo(outStream);
                    outStream.Position = 0;

                    return outStream;
                }

            }

        }
        public static Stream CompZLibBase64StringToStream(string CompBase64String)
        {
            using (var inStream = new MemoryStream(System.Convert.FromBase64String(CompBase64String)))
            {
                // skip the two zlib header bytes
                inStream.Position = 0;
                inStream.ReadByte();
                inStream.ReadByte();
                MemoryStream outStream = new MemoryStream();

                // DeflateStream expects raw deflate data, which is why reading starts after the
                // zlib header; the Adler-32 checksum that follows the compressed data is not
                // checked.
                using (DeflateStream decompressionStream = new DeflateStream(inStream, CompressionMode.Decompress))
                {

                    decompressionStream.CopyTo(outStream);
                    outStream.Position = 0;
                    return outStream;
                }
            }
        }
    }
}
