/*
 * Holds a data-contract-serializable snapshot of a card record: the insured's ID, names, birth
 * date, coverage start and end, last read time, and a status with its timestamp. The static
 * factory fills it field by field from an EGKCardData.
 */
using Lanmeria.TIProxyService.Lib.ENUM;
using System;
using System.Runtime.Serialization;

namespace Lanmeria.TIProxyService.Lib.DB.Model
{
    [DataContract]
    public class EGKCardInfo : IEGKCardInfo
    {
        [DataMember] public String VersichertenID { get; set; }
        [DataMember] public DateTime? LastRead { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Vorname { get; set; }
        [DataMember] public TIEnums.PNErgebnis? PNStatus { get; set; }
        [DataMember] public DateTime? PNTimestamp { get; set; }
        [DataMember] public DateTime? VersicherungsschutzBeginn { get; set; }
        [DataMember] public DateTime? VersicherungsschutzEnde { get; set; }
        [DataMember] public DateTime Geburtsdatum { get; set; }
        
        /// <summary>
        /// Copies each of the nine values from cd into a new instance. cd must not be null, because
        /// the first property read would throw a NullReferenceException.
        /// </summary>
        public static EGKCardInfo InfoFromEGKCardData(EGKCardData cd)
        {
            return new EGKCardInfo()
            {
                VersichertenID = cd.VersichertenID,
                Geburtsdatum = cd.Geburtsdatum,
                LastRead = cd.LastRead,
                Name = cd.Name,
                Vorname = cd.Vorname,
                PNStatus = cd.PNStatus,
                PNTimestamp = cd.PNTimestamp,
                VersicherungsschutzBeginn = cd.VersicherungsschutzBeginn,
                VersicherungsschutzEnde = cd.VersicherungsschutzEnde
            };
        }
    }
}
