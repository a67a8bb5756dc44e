/*
 * Address record for the data-contract serializer. Strasse, Hausnummer, Plz and Ort are Required,
 * so ValidateModel reports them when they are null, empty or only whitespace. Nat and
 * Anschriftenzusatz may be left empty.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanmeRia.FHIRBundle.XML.BaseData.Base
{
    /** Base data
	 *
	 */


    [DataContract(Namespace = "http://www.lanmeria.de/2023/XML/KA/basedata:anschrift")]
    public class AnschriftBase : IAnschrift
    {
        [DataMember]
        [Required]
        public string Strasse { get; set; }
        [DataMember]
        [Required]
        public string Hausnummer { get; set; }
        [DataMember]
        [Required]
        public string Plz { get; set; }
        [DataMember]
        [Required]
        public string Ort { get; set; }
        [DataMember]
        public string Nat { get; set; }
        [DataMember]
        public string Anschriftenzusatz { get; set; }
    }
}
