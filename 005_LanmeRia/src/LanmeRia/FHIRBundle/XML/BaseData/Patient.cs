/*
 * Patient record built from an AnschriftBase and a NameBase plus its own identifiers. The
 * IAnschrift and IName members are forwarded to those two parts. The constructor creates both
 * parts so the forwarders work immediately. ValidateModel recurses into Anschrift and Name because
 * they are reference-typed properties, and it skips the string forwarders, so each address or name
 * field is checked once, under its part's type name. Only the parts are data members, so nothing
 * serializes twice.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanmeRia.FHIRBundle.XML;

namespace LanmeRia.FHIRBundle.XML.BaseData
{
    [DataContract(Namespace = "http://www.lanmeria.de/2023/XML/KA/basedata:pat")]
    public class Patient : Base.IAnschrift, Base.IName
    {
        /// <summary>
        /// Not called on deserialization; Anschrift and Name then come from their serialized
        /// elements.
        /// </summary>
        public Patient()
        {
            Anschrift = new Base.AnschriftBase();
            Name = new Base.NameBase();
        }

        [DataMember]
        [Required]
        public Base.AnschriftBase Anschrift { get; set; }

        [DataMember]
        [Required]
        public Base.NameBase Name { get; set; }

        /// <summary>
        /// Null and "" fail Required. A string of 101 characters fails StringLength, while lengths
        /// 1 to 100 pass.
        /// </summary>
        [DataMember]
        [Required]
        [StringLength(100, MinimumLength = 1)]
        public string Patientennummer { get; set; }

        [DataMember]
        [Required]
        public string Versichertennummer { get; set; }

        [DataMember]
        [Required]
        public string Status { get; set; }

        /// <summary>
        /// The birth date is free text; only its presence is checked.
        /// </summary>
        [DataMember]
        [Required]
        public string GebDatum { get; set; }

        #region IAnschrift
        /// <summary>
        /// The address forwarders throw NullReferenceException if Anschrift has been set to null.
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

        #region IName
        /// <summary>
        /// The name forwarders go through Name the same way, and fail the same way if Name is null.
        /// </summary>
        public string Nachname
        {
            get => ((Base.IName)Name).Nachname;
            set => ((Base.IName)Name).Nachname = value;
        }

        public string Vorname
        {
            get => ((Base.IName)Name).Vorname;
            set => ((Base.IName)Name).Vorname = value;
        }

        public string Namenszusatz
        {
            get => ((Base.IName)Name).Namenszusatz;
            set => ((Base.IName)Name).Namenszusatz = value;
        }

        public string Prefix
        {
            get => ((Base.IName)Name).Prefix;
            set => ((Base.IName)Name).Prefix = value;
        }

        public string Vorsatzwort
        {
            get => ((Base.IName)Name).Vorsatzwort;
            set => ((Base.IName)Name).Vorsatzwort = value;
        }
        #endregion
    }
}
