/*
 * Stores a person's name parts as data-contract members.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanmeRia.FHIRBundle.XML.BaseData.Base
{
    [DataContract(Namespace = "http://www.vendor.example/2023/XML/KA/basedata:name")]
    public class NameBase : IName
    {
        /// <summary>
        /// Only Nachname and Vorname carry [Required]. The other three parts may stay null when
        /// validated with data annotations.
        /// </summary>
        [DataMember]
        [Required]
        public string Nachname { get; set; }

        [DataMember]
        [Required]
        public string Vorname { get; set; }

        [DataMember]
        public string Namenszusatz { get; set; }

        [DataMember]
        public string Prefix { get; set; }

        [DataMember]
        public string Vorsatzwort { get; set; }
    }
}
