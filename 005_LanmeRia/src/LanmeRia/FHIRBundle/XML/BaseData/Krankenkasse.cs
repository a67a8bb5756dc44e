/*
 * Health-insurer record. IK and Kostentraeger are Required, and IK must also be exactly nine
 * digits. The remaining fields are optional strings with no format checks.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using LanmeRia.FHIRBundle.XML;

namespace LanmeRia.FHIRBundle.XML.BaseData
{
    [DataContract(Namespace = "http://www.lanmeria.de/2023/XML/KA/basedata:ktr")]
    public class Krankenkasse
    {
        [DataMember]
        public string BesonderePg { get; set; }

        [DataMember]
        public string Dmp { get; set; }

        /// <summary>
        /// RegularExpressionAttribute requires the match to cover the whole string. So "123456789"
        /// passes, while "12345678" and "1234567890" fail. Null passes the pattern but fails
        /// Required.
        /// </summary>
        [DataMember]
        [Required]
        [RegularExpression("[0-9]{9}")]
        public string IK { get; set; }

        [DataMember]
        [Required]
        public string Kostentraeger { get; set; }

        [DataMember]
        public string Versichertenart { get; set; }

        [DataMember]
        public string Wop { get; set; }

        /// <summary>
        /// The insurance start and end are kept as free text; nothing checks their format.
        /// </summary>
        [DataMember]
        public string Versicherungsbeginn { get; set; }
        [DataMember]
        public string Versicherungsende { get; set; }
    }
}
