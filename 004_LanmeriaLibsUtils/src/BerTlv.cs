using System.Collections.Generic;

namespace Lanmeria.Libs.Utils
{
    /// <summary>
    /// Implementation of a BER-TIV encoder and decoder.
    /// </summary>
    public class BerTlv
    {
        /// <summary>
        /// Create a new instance of the <see cref="BerTlv"/> class.
        /// </summary>
        /// <param name="tag">Tag of this node.</param>
        /// <param name="length">Length of this node.</param>
        /// <param name="valueOffset">Offset to the value field in the raw byte array.</param>
        /// <param name="rawData">The complete raw data of this node, inclusive sub nodes.</param>
        private BerTlv(int tag, int length, int valueOffset, byte[] rawData)
        {
            this.tag = tag;
            this.length = length;
            this.valueOffset = valueOffset;
            this.rawData = rawData;
            subTlv = new List<BerTlv>();
        }

        /// <summary>
        /// Gets the tag of this node.
        /// </summary>
        public int Tag { get { return tag; } }

        /// <summary>
        /// Gets the raw data of the node, inclusive all sub nodes.
        /// </summary>
        public byte[] RawData { get { return rawData; } }

        /// <summary>
        /// Gets the value of this node, without sub nodes.
        /// </summary>
        public byte[] Value
        {
            // Every read allocates a new copy, so changing the returned array never alters
            // RawData.
            get { var val = new byte[length]; System.Array.Copy(rawData, valueOffset, val, 0, length); return val; }
        }

        /// <summary>
        /// Gets the list sub tags, if this node is an constructed node (as per BER-TLV specification).
        /// Otherwise, the returned list will be empty.
        /// </summary>
        public List<BerTlv> SubTlv { get { return subTlv; } }

        /// <summary>
        /// Parses a byte array that represents the BER-TIV encoded data.
        /// </summary>
        /// <param name="rawTlv">The raw byte array with the BER-TIV encoded tag length and value fields.</param>
        /// <returns>A list of all nodes. Node that are embedded into the BER-TIV structure are contained in the <see cref="BerTlv.SubTlv"/> list of the embedding node.</returns>
        public static List<BerTlv> ParseTlv(byte[] rawTlv)
        {
            var result = new List<BerTlv>();
            ParseTlv(rawTlv, result);
            return result;
        }

        /// <summary>
        /// Internal method to parse the BER-TIV encoded data.
        /// </summary>
        /// <param name="rawTlv">The raw byte array with the BER-TIV encoded tag length and value fields.</param>
        /// <param name="result">The list of 'root' nodes.</param>
        private static void ParseTlv(byte[] rawTlv, List<BerTlv> result)
        {
            int I = 0; // position counter in the raw byte array with the BER-TIV encoded data
            int lastpos = 0; // position counter of the end of the last parsed node
            while (I < rawTlv.Length)
            {
                bool constructed = (rawTlv[I] & 0x20) != 0; // constructed node (with embedded sub nodes) flag
                bool tag16 = (rawTlv[I] & 0x1F) == 0x1F;
                while (tag16) // low bits 0x1F mean that the tag is longer than 1 byte: read on until a byte without the 0x80 flag
                {
                    if (++I >= rawTlv.Length)
                        throw new System.ArgumentException("Truncated tag field in BER-TLV data.", nameof(rawTlv));
                    if ((rawTlv[I] & 0x80) == 0)
                        break;
                }
                I++;
                if (I >= rawTlv.Length)
                    throw new System.ArgumentException("Missing length field in BER-TLV data.", nameof(rawTlv));

                // The tag spans every byte from the node start up to the length field, so a
                // multi-byte tag such as 9F 02 becomes 0x9F02; tags longer than four bytes lose
                // their leading bytes in the int.
                int tag = Util.GetInt(rawTlv, lastpos, I - lastpos); // compose current tag from raw data
                // Bit 0x80 set means the low bits give the count of following length bytes (long
                // form); otherwise this byte is the length itself, 0 to 127.
                int len2 = (rawTlv[I] & 0x80) != 0 ? 1 : 0; // is length field more than 1 byte wide?
                int lenBytes = len2 != 0 ? rawTlv[I] & 0x1F : 0;
                // More than four length bytes cannot fit an int, and the count must not run past
                // the end of the data.
                if (lenBytes > sizeof(int) || lenBytes > rawTlv.Length - I - 1)
                    throw new System.ArgumentException("Invalid length field in BER-TLV data.", nameof(rawTlv));
                int len = len2 != 0 ? Util.GetInt(rawTlv, I + 1, lenBytes) : rawTlv[I]; // compose length from read length field
                I = len2 != 0 ? I + lenBytes + 1 : I + 1;
                // Four length bytes with the top bit set compose a negative int, which is rejected
                // here together with values longer than the remaining data.
                if (len < 0 || len > rawTlv.Length - I)
                    throw new System.ArgumentException("Value length exceeds the BER-TLV data.", nameof(rawTlv));
                I += len; // go behind length of current value
                // Each node keeps its own copy of tag, length and value bytes, so valueOffset is
                // the copy's size minus the value length.
                byte[] rawVal = new byte[I - lastpos];
                System.Array.Copy(rawTlv, lastpos, rawVal, 0, I - lastpos); // copy raw data
                BerTlv btlv = new BerTlv(tag, len, rawVal.Length - len, rawVal); // create new BerTlv object
                result.Add(btlv);
                if (constructed) // if constructed: parse sub node recursively
                {
                    // Sub nodes are parsed from a fresh copy of the value, so their RawData
                    // offsets are relative to the parent value, not to the outer array.
                    ParseTlv(btlv.Value, btlv.subTlv);
                }
                // lastpos marks where the next tag starts; data shorter than a full node throws
                // ArgumentException instead of producing a partial node.
                lastpos = I; // increment last position pointer
            }
        }

        #region --- internal variables ---
        readonly int tag;
        readonly int length;
        readonly int valueOffset;
        readonly byte[] rawData;
        readonly List<BerTlv> subTlv;
        #endregion
    }
}
