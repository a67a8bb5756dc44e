/*
 * Builds a fixed table of card error entries and answers lookups by code against it. Each entry
 * pairs one or more numeric codes with German event text and Handlungsanweisung text. The
 * constructor fills the list in a set order, and ErrorCodeList exposes or replaces that list on
 * one instance. GetHAW builds a fresh table on every call, so a list replaced on some other
 * instance never affects it. It returns the Handlungsanweisung of the first entry whose Code array
 * contains the code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmeria.TIProxyService.Lib
{
    public class ErrorCodes
    {
        /// <summary>
        /// Lookups search entries in insertion order, so if two entries ever shared a code, the
        /// earlier one would be returned.
        /// </summary>
        List<ErrorCode> errorCodes = new List<ErrorCode>();
        public ErrorCodes()
        {
            // Codes 114, 106 and 107 all carry the same Handlungsanweisung text.
            errorCodes.Add(new ErrorCode()
            {
                Code = new int[] { 114 },
                Ereignis = "Gesundheitsanwendung auf eGK gesperrt(offline)",
                Handlungsanweisung = "Die eGK ist kein gültiger Leistungsanspruchsnachweis.\r\n" +
                    "Der Versicherte soll gefragt werden, ob er nicht in der Zwischenzeit eine neuere eGK von der Kasse zugeschickt bekommen hat. " +
                    "Nur wenn der Versicherte keine aktuellere eGK besitzt, soll er an seine Krankenkasse verwiesen werden."
            }
            );
            errorCodes.Add(new ErrorCode()
            {
                Code = new int[] { 106 },
                Ereignis = "AUT-Zertifikat auf eGK gesperrt",
                Handlungsanweisung = "Die eGK ist kein gültiger Leistungsanspruchsnachweis.\r\n" +
                    "Der Versicherte soll gefragt werden, ob er nicht in der Zwischenzeit eine neuere eGK von der Kasse zugeschickt bekommen hat. " +
                    "Nur wenn der Versicherte keine aktuellere eGK besitzt, soll er an seine Krankenkasse verwiesen werden."
            }
            );
            errorCodes.Add(new ErrorCode()
            {
                Code = new int[] { 107 },
                Ereignis = "AUT-Zertifikat der eGK ungültig(online oder offline)",
                Handlungsanweisung = "Die eGK ist kein gültiger Leistungsanspruchsnachweis.\r\n" +
                    "Der Versicherte soll gefragt werden, ob er nicht in der Zwischenzeit eine neuere eGK von der Kasse zugeschickt bekommen hat. " +
                    "Nur wenn der Versicherte keine aktuellere eGK besitzt, soll er an seine Krankenkasse verwiesen werden."
            }
            );
            // This entry has an empty Ereignis. GetHAW reads only Handlungsanweisung, so lookups
            // of 105 still get its text.
            errorCodes.Add(new ErrorCode()
            {
                
                Code = new int[] {105 },
                Ereignis = "",
                Handlungsanweisung = "Die eGK ist fehlerhaft/defekt. Bitte setzen Sie sich mit Ihrer Krankenversicherung in Verbindung"
            }
            );
            // This entry sets no Code array, so GetHAW never returns it.
            errorCodes.Add(new ErrorCode()
            {

                Anzeichen = "Prüfungsnachweis 4 = Authentifizierungszertifikat eGK ungültig (nur Standalone-Szenario)",
                Ereignis = "Authentifizierungszertifikat der eGK nach OnlinePrüfung nicht gültig (Standalone - Szenario)",
                Handlungsanweisung = "Die eGK ist kein gültiger Leistungsanspruchsnachweis.\r\n" +
                    "Der Versicherte soll gefragt werden, ob er nicht in der Zwischenzeit eine neuere eGK von der Kasse zugeschickt bekommen hat. " +
                    "Nur wenn der Versicherte keine aktuellere eGK besitzt, soll er an seine Krankenkasse verwiesen werden."
            }
            );
            // This one entry covers two codes: GetHAW(113) and GetHAW(4192) both return its text.
            errorCodes.Add(new ErrorCode()
            {
                Anzeichen = "Fehlercode 113, 4192 oder CardType bzw. Card.type = UNKNOWN",
                Code = new int[] { 113, 4192 },
                Ereignis = "Leseversuch unbekannte Karte. Mögliche Fehlerursachen: - keine eGK / KVK gesteckt - Kontaktierungsprobleme - Karte falsch gesteckt - technisch nicht mehr unterstützte Kartengeneration (z.B.eGK älter als Generation G1 +)",
                Handlungsanweisung = "Leseversuch unbekannte Karte.\r\n\r\n" +
                "Mögliche Fehlerursachen:\r\n\r\n" +
                " - keine eGK / KVK gesteckt\r\n" +
                " - Kontaktierungsprobleme\r\n" +
                " - Karte falsch gesteckt\r\n" +
                " - technisch nicht mehr unterstützte Kartengeneration (z.B.eGK älter als Generation G1 +)\r\n\r\n" +
                "Im Fall einer \"alten\" EGK ist diese kein gültiger Leistungsanspruch. Bitte beim Versicherten nachfragen, ob diese Karte seine aktuelle eGK ist. " +
                "Nur wenn der Versicherte keine aktuellere eGK besitzt, soll er an seine Krankenkasse verwiesen werden."
            }
            );

        }

        /// <summary>
        /// Returns this instance's own list, not a copy, so changes made through it affect only
        /// this instance and never what GetHAW sees.
        /// </summary>
        public List<ErrorCode> ErrorCodeList
        {
            get { return errorCodes; }
            set { errorCodes = value; }
        }

        /// <summary>
        /// Example: GetHAW(107) matches the third entry and returns its text. GetHAW(999) matches
        /// nothing, so FirstOrDefault yields null and the ?. makes the result null. Code?. turns a
        /// missing array into null, and == true treats that null as no match.
        /// </summary>
        public static string GetHAW(int code)
        {
            return new ErrorCodes().errorCodes.Where(_ => _.Code?.Any(c => c.Equals(code)) == true).FirstOrDefault()?.Handlungsanweisung;
        }
    }
}
