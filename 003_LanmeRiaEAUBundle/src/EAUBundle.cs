/*
 * Defines the eAU data contract that is serialized as XML, and the fixed binary records that are
 * exchanged through a memory-mapped file. EAUDataXML keeps its flag and date fields as plain
 * strings and nests a Krankengeld section and a Diagnosen section. MMFTIClient_EAU declares three
 * packed structs for that shared memory, and ReadFileHeader maps a view of exactly one file header
 * at a given position and copies it out.
 */
using LanmeRia.FHIRBundle.XML;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.ComponentModel.DataAnnotations;
using Lanmeria.Libs.Utils.TI;

namespace LanmeRia.EAUBundle
{
    #region eaudata.xml

    [DataContract(Name = "eaudata", Namespace = "http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class EAUDataXML : BundleBaseData
    {

        #region ei:eaudata
        [DataMember]
        public string Erstbescheinigung { get; set; }

        [DataMember]
        public string Arbeitsunfall { get; set; }

        [DataMember]
        public string Berufskrankheit { get; set; }

        [DataMember]
        public string Durchgangsarzt { get; set; }

        [DataMember]
        public string ArbeitsunfaeigSeit { get; set; }

        [DataMember]
        public string VorausArbeitsunfaeig { get; set; }

        [DataMember]
        public string FestgestelltAm { get; set; }

        [DataMember]
        public string SonstigerUnfall { get; set; }

        [DataMember]
        public string Versorgungsleiden { get; set; }

        [DataMember]
        public string LeistungenZurMedReh { get; set; }

        [DataMember]
        public string StufenweiseWiedereingl { get; set; }

        [DataMember]
        public Krankengeld Krankengeld { get; set; }
        #endregion

        [DataMember]
        public Diagnosen Diagnosen { get; set; }
    }

    #endregion eaudata.xml

    #region Diagnosen.cs

    [DataContract(Namespace = "http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class Icd
    {
        [DataMember]
        [XmlAttribute()]
        public string Version { get; set; }

        /// <summary>
        /// RegularExpressionAttribute treats null or empty as valid, so Sicherheit may be missing;
        /// it rejects any other value unless it is a single A, G, V or Z, and only when
        /// DataAnnotations validation runs.
        /// </summary>
        [DataMember]
        [XmlAttribute()]
        [RegularExpression("^(A|G|V|Z)$", ErrorMessage = "Ungültiger Wert für Sicherheit. Erlaubt sind nur 'A', 'G', 'V' oder 'Z'.")]
        public string Sicherheit { get; set; }

        /// <summary>
        /// The XmlAttribute and XmlText markers only affect XmlSerializer, which writes Version and
        /// Sicherheit as attributes and this value as element text; DataContractSerializer ignores
        /// them and writes all three as child elements.
        /// </summary>
        [DataMember]
        [XmlText()]
        public string value { get; set; }
    }

    #endregion Diagnosen.cs

    #region Krankengeld.cs

    [DataContract(Namespace = "http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class Krankengeld
    {
        [DataMember]
        public string SiebteWoche { get; set; }

        [DataMember]
        public string Endbescheinigung { get; set; }
    }

    #endregion Krankengeld.cs

    public enum EAUBundleVersion : ushort
    {
        bv102 = 102,
        bv110 = 110
    }

    public class MMFTIClient_EAU : MMFTIClient
    {
        /// <summary>
        /// Pack = 1 removes padding, so the field offsets follow the declared order byte for byte;
        /// any other process reading this memory must use the same layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _EAUBUNDLEIPCHEADER
        {
            public Int32 version;
            public Int32 maxsize;
            /// <summary>
            /// With the default ANSI marshalling this is a fixed 9-byte character field, which
            /// makes the struct 4+4+9+5*4 = 37 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string receiverIK;
            public Int32 offset_xml;
            public Int32 size_xml;
            public Int32 offset_html;
            public Int32 size_html;
            public Int32 offset_result;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _EAUBUNDLEIPCRESULT
        {
            public Int32 version;
            public Int32 statuscode;
            public Int32 offset_beginFH;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string statustext;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string exceptiontext;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct _EAUBUNDLE_FILEHEADER
        {
            public Int32 version;
            public Int32 fileno;
            public Int32 datalen;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string filetag;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string filename;
        };

        /// <summary>
        /// The position is an absolute offset in the mapping, and position plus the struct size
        /// must lie inside it, or CreateViewAccessor throws.
        /// </summary>
        public static _EAUBUNDLE_FILEHEADER ReadFileHeader(MemoryMappedFile mmf, long position)
        {
            // Under ANSI marshalling the view is 524 bytes long (three Int32 fields plus two
            // 256-byte strings), and the using block disposes it once the struct has been copied
            // out.
            using (MemoryMappedViewAccessor data = mmf.CreateViewAccessor(position, Marshal.SizeOf(typeof(_EAUBUNDLE_FILEHEADER))))
            {
                return MMFTIClient.ReadStructFromVA<_EAUBUNDLE_FILEHEADER>(data, 0);
            }
        }
    }
}
