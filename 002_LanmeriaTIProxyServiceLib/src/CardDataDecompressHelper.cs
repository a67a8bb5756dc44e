using Lanmeria.Libs.Utils;
using System.Text;

namespace Lanmeria.TIProxyService.Lib
{
    /// <summary>
    /// Card data documents arrive as base64 of the GZip-packed XML, encoded ISO-8859-15 as on the
    /// card.
    /// </summary>
    public static class CardDataDecompressHelper
    {
        public static string Decompress2String(string base64)
        {
            byte[] data = Compression.DecompressGZIP(base64);
            return data != null ? Encoding.GetEncoding("ISO-8859-15").GetString(data) : null;
        }
    }
}
