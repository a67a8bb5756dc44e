// Stand-in for code page 20106 (DIN 66003, German ISO 646), which .NET Framework on Windows has
// and Mono lacks. Registered through Encoding.RegisterProvider before the KVK template is read.
using System.Text;

namespace Stubs.Din66003
{
    public class Din66003EncodingProvider : EncodingProvider
    {
        public override Encoding GetEncoding(int codepage) => codepage == 20106 ? new Din66003Encoding() : null;

        public override Encoding GetEncoding(string name) => name == "DIN_66003" ? new Din66003Encoding() : null;
    }

    /// <summary>
    /// 7-bit ASCII with § for @, Ä Ö Ü for [ \ ], ä ö ü for { | } and ß for ~
    /// </summary>
    public class Din66003Encoding : Encoding
    {
        const string Ascii = "@[\\]{|}~";
        const string German = "§ÄÖÜäöüß";

        public override int CodePage => 20106;

        public override int GetByteCount(char[] chars, int index, int count) => count;

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            for (int i = 0; i < charCount; i++)
            {
                char c = chars[charIndex + i];
                int g = German.IndexOf(c);
                bytes[byteIndex + i] = (byte)(g >= 0 ? Ascii[g] : (c < 0x80 && Ascii.IndexOf(c) < 0 ? c : '?'));
            }
            return charCount;
        }

        public override int GetCharCount(byte[] bytes, int index, int count) => count;

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            for (int i = 0; i < byteCount; i++)
            {
                char c = (char)(bytes[byteIndex + i] & 0x7F);
                int a = Ascii.IndexOf(c);
                chars[charIndex + i] = a >= 0 ? German[a] : c;
            }
            return byteCount;
        }

        public override int GetMaxByteCount(int charCount) => charCount;

        public override int GetMaxCharCount(int byteCount) => byteCount;
    }
}
