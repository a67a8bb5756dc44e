/*
 * Arzt is an ArztBase under its own data-contract namespace. Attester holds an ArztBase plus a
 * Typ, and forwards the IArztBase and IName members to that ArztBase so doctor fields can be set
 * on the attester directly. Only Arzt and Typ are data members, so the doctor's details serialize
 * once, nested inside Arzt.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanmeRia.FHIRBundle.XML.BaseData
{
    [DataContract(Namespace = "http://www.lanmeria.de/2023/XML/KA/basedata:arzt")]
    public class Arzt : Base.ArztBase
    { }

    [DataContract(Namespace = "http://www.lanmeria.de/2023/XML/KA/basedata:attester")]
    public class Attester : Base.IArztBase, Base.IName
    {
        /// <summary>
        /// Creates Arzt so the forwarding properties work right after construction.
        /// DataContractSerializer does not run this constructor when deserializing, so Arzt is then
        /// filled only from its serialized element.
        /// </summary>
        public Attester()
        {
            Arzt = new Base.ArztBase();
        }

        [DataMember]
        [Required]
        public Base.ArztBase Arzt { get; set; }

        /// <summary>
        /// Typ is a value type, so Required always passes for it. ValidateModel also does not
        /// recurse into it.
        /// </summary>
        [DataMember]
        [Required]
        public int Typ { get; set; }
        #region IArztBase
        /// <summary>
        /// Every forwarder reads and writes through Arzt, so replacing or nulling Arzt changes what
        /// they see. A null Arzt makes them throw NullReferenceException.
        /// </summary>
        public string ArztNr
        {
            get => ((Base.IArztBase)Arzt).ArztNr;
            set => ((Base.IArztBase)Arzt).ArztNr = value;
        }

        public string ASVTeamnummer
        {
            get => ((Base.IArztBase)Arzt).ASVTeamnummer;
            set => ((Base.IArztBase)Arzt).ASVTeamnummer = value;
        }

        public string Berufsbezeichnung
        {
            get => ((Base.IArztBase)Arzt).Berufsbezeichnung;
            set => ((Base.IArztBase)Arzt).Berufsbezeichnung = value;
        }

        public string LANR
        {
            get => ((Base.IArztBase)Arzt).LANR;
            set => ((Base.IArztBase)Arzt).LANR = value;
        }
        #endregion
        #region IName
        public string Nachname
        {
            get => ((Base.IName)Arzt).Nachname;
            set => ((Base.IName)Arzt).Nachname = value;
        }

        public string Vorname
        {
            get => ((Base.IName)Arzt).Vorname;
            set => ((Base.IName)Arzt).Vorname = value;
        }

        public string Namenszusatz
        {
            get => ((Base.IName)Arzt).Namenszusatz;
            set => ((Base.IName)Arzt).Namenszusatz = value;
        }

        public string Prefix
        {
            get => ((Base.IName)Arzt).Prefix;
            set => ((Base.IName)Arzt).Prefix = value;
        }

        public string Vorsatzwort
        {
            get => ((Base.IName)Arzt).Vorsatzwort;
            set => ((Base.IName)Arzt).Vorsatzwort = value;
        }
        #endregion

    }
}
