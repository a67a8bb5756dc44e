/*
 * Wraps GZip compression and decompression of byte arrays in memory streams, and adds a Base64
 * entry point that decodes text and passes the bytes to the byte-array decompressor. Null or empty
 * input yields null rather than an empty array, and any stream error is rethrown unchanged.
 */
using System.IO;
using System.IO.Compression;

namespace Lanmeria.Libs.Utils
{
    public static class Compression
    {
        public static byte[] CompressGZIP(byte[] data)
        {
            try
            {
                if (data != null && data.Length > 0)
                {
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        // Passing true for leaveOpen keeps outStream usable after the GZip stream
                        // is disposed; that disposal flushes the final compressed block and
                        // trailer, so the buffer is read only after this using block ends.
                        using (GZipStream gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                        {
                            gzipStream.Write(data, 0, data.Length);
                        }
                        outStream.Position = 0;
                        // ToArray copies the whole buffer whatever Position is, so resetting the
                        // position does not change the result.
                        return outStream.ToArray();
                    }
                }
                return null;
            }
            catch (System.Exception)
            {

                throw;
            }
        }
        public static byte[] DecompressGZIP(byte[] data)
        {
            try
            {
                using (MemoryStream outStream = new MemoryStream())
                {
                    if (data != null && data.Length > 0)
                    {
                        using (MemoryStream inStream = new MemoryStream())
                        {
                            inStream.Write(data, 0, data.Length);
                            // Writing leaves the position at the end, so it must be reset before
                            // the GZip stream starts reading.
                            inStream.Position = 0;
                            using (GZipStream gzip = new GZipStream(inStream, CompressionMode.Decompress))
                            {
                                gzip.CopyTo(outStream);
                            }
                            outStream.Position = 0;
                            return outStream.ToArray();
                        }
                    }
                    return null;
                }
            }
            catch (System.Exception)
            {

                throw;
            }
        }
        public static byte[] DecompressGZIP(string Base64String)
        {
            if (!string.IsNullOrEmpty(Base64String))
            {
                // Text that is not valid Base64 makes Convert.FromBase64String throw a
                // FormatException before any decompression starts.
                return DecompressGZIP(System.Convert.FromBase64String(Base64String));
            }
            return null;
        }
    }
}
