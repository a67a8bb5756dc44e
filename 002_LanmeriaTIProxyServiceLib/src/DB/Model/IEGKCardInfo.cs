using Lanmeria.TIProxyService.Lib.ENUM;
using System;

namespace Lanmeria.TIProxyService.Lib.DB.Model
{
    /// <summary>
    /// Card summary shown in the patient list.
    /// </summary>
    public interface IEGKCardInfo
    {
        string VersichertenID { get; set; }
        string Name { get; set; }
        string Vorname { get; set; }
        DateTime? LastRead { get; set; }
        TIEnums.PNErgebnis? PNStatus { get; set; }
        DateTime? PNTimestamp { get; set; }
    }
}
