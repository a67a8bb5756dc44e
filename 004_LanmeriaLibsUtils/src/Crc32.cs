/*
 * Computes the standard reflected CRC-32 checksum (generator 0xEDB88320, initial register of all
 * ones, final complement) over a byte sequence or a UTF-8 encoded string. The constructor builds a
 * 256-entry lookup table once per instance, and Get then folds each input byte through that table;
 * conversion failures are rethrown as CrcException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lanmeria.Libs.Utils
{
    public class Crc32
    {
        public Crc32()
        {
            // Each entry is the CRC of one byte value, made by eight shift steps that XOR in the
            // generator whenever a 1 bit falls out; entry 0 stays 0 because no bit is ever set.
            m_checksumTable = Enumerable.Range(0, 256).Select(i =>
            {
                var tableEntry = (uint)i;
                for (var j = 0; j < 8; ++j)
                {
                    tableEntry = ((tableEntry & 1) != 0)
                        ? s_generator ^ (tableEntry >> 1)
                        : (tableEntry >> 1);
                }
                return tableEntry;
            }).ToArray();
        }

        /// <summary>
        /// T may be any type Convert.ToByte accepts; values outside 0..255 raise OverflowException
        /// and non-numeric text raises FormatException, and both are rewrapped below.
        /// </summary>
        public uint Get<T>(IEnumerable<T> byteStream)
        {
            try
            {
                // Each step indexes the table with the register's low byte XORed with the input
                // byte, then XORs in the register shifted right by eight; the final complement
                // means an empty sequence returns 0.
                return ~byteStream.Aggregate(
                    0xFFFFFFFF,
                    (checksumRegister, currentByte) =>
                    (m_checksumTable[(checksumRegister & 0xFF)
                        ^ Convert.ToByte(currentByte)] ^ (checksumRegister >> 8)));
            }
            catch (FormatException e)
            {
                throw new CrcException("Could not read the stream out as bytes.", e);
            }
            catch (InvalidCastException e)
            {
                throw new CrcException("Could not read the stream out as bytes.", e);
            }
            catch (OverflowException e)
            {
                throw new CrcException("Could not read the stream out as bytes.", e);
            }
        }

        public uint Get(string s)
        {
            byte[] encodedString = Encoding.UTF8.GetBytes(s);
            // The byte array is an IEnumerable<byte>, so this calls the generic overload with T as
            // byte.
            return Get(encodedString);
        }

        private const uint s_generator = 0xEDB88320;

        private readonly uint[] m_checksumTable;
    }

    [Serializable]
    internal class CrcException : Exception
    {
        public CrcException()
        {
        }

        public CrcException(string message)
            : base(message)
        {
        }

        public CrcException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected CrcException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
