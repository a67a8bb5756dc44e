/*
 * Builds a deterministic Guid from an integer key, a table code, an id flag and a nine-digit IK
 * string, so the same inputs always give the same Guid. The first Guid field is a fixed constant,
 * and the remaining fields carry the IK digits, the table code, the flag and the key's bytes.
 */
using System;

// ReSharper disable once CheckNamespace
namespace LanmeRia.FHIRBundle
{
    /* Convert ID (int) to GUID as 
	 * Path/paramID =GUID !
	 * https://svn.forge.osor.eu/svn/rezeptsignierung/_protected/FHIR_STU3_C%230/Hl7.Fhir.Support/Support/ID.cs
	 */
    public class IDtoGuid
    {
        #region For SDK
        public enum TableIDs
        {
            /// <summary>
            /// Cast to byte in GetGuidforID, this gives 255 in the table slot.
            /// </summary>
            NOTDEF = 0xFF,

            PATIENT = 1,
            ARZT = 2,
            DIAG = 3,
            PROZ = 4,

            fhir_patient = 5,
            fhir_doctors = 6,
            fhir_practice = 7,

            Patient = 8,
            Practitioner = 9,
            Organization = 10
        }

        public enum TableIDFlag
        {
            KEY = 0,
            IDNR = 1,
            AddIKNRHash = 2,
            PADAT = 3
        }

        /// <summary>
        /// Example: IK "123456789" gives 1234 and 5678 as the two 16-bit fields and 9 as the next
        /// byte. An IK whose length is not 9 leaves these as 0xFFFF, 0xFFFF and 0xFF. A
        /// nine-character IK containing non-digits throws FormatException from Convert.
        /// </summary>
        public static Guid GetGuidforID(int value, TableIDs tableid = TableIDs.NOTDEF, TableIDFlag idflag = TableIDFlag.KEY, string IK = "259999999")
        {
            var Bytes = new byte[8];
            var bClass = BitConverter.GetBytes(value);
            // Only Bytes[4..7] are read later, so copying at offset 4 puts the key's four bytes
            // there, in BitConverter's machine byte order.
            bClass.CopyTo(Bytes, 4);

            ushort ikValue1 = 0xFFFF;
            ushort ikValue2 = 0xFFFF;
            byte ikValue3 = 0xFF;
            if (IK.Length == 9)
            {
                ikValue1 = Convert.ToUInt16(IK.Substring(0, 4));
                ikValue2 = Convert.ToUInt16(IK.Substring(4, 4));
                ikValue3 = Convert.ToByte(IK.Substring(8, 1));
            }
            //val 1 - IK
            //val  - 0 
            //val  - IDtype
            //val  - IDFlag
            var g = new Guid(2885672620u,
                ikValue1, ikValue2,
                ikValue3,
                0,
                (byte)tableid,
                (byte)idflag,
                Bytes[4],
                Bytes[5],
                Bytes[6],
                Bytes[7]);

            return g;
        }
        #endregion
    }
}
