/*
 * Clinic or practice record holding an AnschriftBase together with its own identifiers and contact
 * fields. The IAnschrift members forward to the Anschrift object, so address fields can be set on
 * the record itself. The forwarders carry no DataMember attribute, so the address serializes once,
 * inside Anschrift, and ValidateModel checks it under the AnschriftBase type name.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanmeRia.FHIRBundle.XML;

namespace LanmeRia.FHIRBundle.XML.BaseData
{
    [DataContract(Namespace = "http://www.lanmeria.de/2023/XML/KA/basedata:kp")]
    public class KlinikPraxis : Base.IAnschrift
    {
        /// <summary>
        /// Creates Anschrift so the forwarders work right after construction. Deserialization skips
        /// this constructor and fills Anschrift from its element.
        /// </summary>
        public KlinikPraxis()
        {
            Anschrift = new Base.AnschriftBase();
        }

        [DataMember]
        [Required]
        public Base.AnschriftBase Anschrift { get; set; }

        [DataMember]
        [Required]
        public string BSNr { get; set; }

        [DataMember]
        public string eMail { get; set; }

        [DataMember]
        public string Fax { get; set; }

        /// <summary>
        /// Unlike Krankenkasse.IK, this IK is only Required and has no nine-digit pattern check.
        /// </summary>
        [DataMember]
        [Required]
        public string IK { get; set; }

        [DataMember]
        [Required]
        public string Name { get; set; }

        [DataMember]
        public string Tel { get; set; }

        #region IAnschrift
        /// <summary>
        /// Setting Strasse here and then reading Anschrift.Strasse returns the same value, because
        /// both go through one AnschriftBase instance.
        /// </summary>
        public string Strasse
        {
            get => ((Base.IAnschrift)Anschrift).Strasse;
            set => ((Base.IAnschrift)Anschrift).Strasse = value;
        }

        public string Hausnummer
        {
            get => ((Base.IAnschrift)Anschrift).Hausnummer;
            set => ((Base.IAnschrift)Anschrift).Hausnummer = value;
        }

        public string Nat
        {
            get => ((Base.IAnschrift)Anschrift).Nat;
            set => ((Base.IAnschrift)Anschrift).Nat = value;
        }

        public string Plz
        {
            get => ((Base.IAnschrift)Anschrift).Plz;
            set => ((Base.IAnschrift)Anschrift).Plz = value;
        }

        public string Ort
        {
            get => ((Base.IAnschrift)Anschrift).Ort;
            set => ((Base.IAnschrift)Anschrift).Ort = value;
        }

        public string Anschriftenzusatz
        {
            get => ((Base.IAnschrift)Anschrift).Anschriftenzusatz;
            set => ((Base.IAnschrift)Anschrift).Anschriftenzusatz = value;
        }
        #endregion
    }
}
