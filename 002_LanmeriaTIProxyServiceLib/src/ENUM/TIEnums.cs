using System.ComponentModel;

namespace Lanmeria.TIProxyService.Lib.ENUM
{
	/// <summary>
	/// Card and connector states as the proxy service reports them. Names written in several ways
	/// by the callers stand for one state and share its value.
	/// </summary>
	public class TIEnums
	{
		/// <summary>
		/// Card types; the descriptions are the card type strings of the connector events.
		/// </summary>
		public enum CardTypeEnum
		{
			[Description("UNKNOWN")]
			Unknown = 0,
			[Description("EGK")]
			EGK = 1,
			[Description("KVK")]
			KVK = 2,
			[Description("HBA")]
			HBA = 3,
			[Description("SMC-B")]
			SMCB = 4,
			[Description("SMC-B")]
			SMC_B = SMCB,
		}

		/// <summary>
		/// PIN state of a card: 1 transport PIN, 2 changed PIN, 3 to unblock with the PUK, 4 to
		/// unblock with the PIN.
		/// </summary>
		public enum PinStatusEnum
		{
			NOTKNOWN = 0,
			TRANSPORT_PIN = 1,
			VerifiableTransportPIN = TRANSPORT_PIN,
			UNBLOCK_PUK = 3,
			PINblocked = UNBLOCK_PUK,
			BLOCKED = UNBLOCK_PUK,
			UNBLOCK_PIN = 4,
			PINverifiable = UNBLOCK_PIN,
			UNDEFINED = 5,
			VerificationOK = UNDEFINED,
			DISABLED = 6,
			SUSPENDED = 7,
		}

		/// <summary>
		/// Result of a PIN operation (verify, change, unblock); 1 is success.
		/// </summary>
		public enum PinResultEnum
		{
			OK = 1,
			ERROR = 2,
			WASBLOCKED = 3,
			NOWBLOCKED = 4,
			TRANSPORT_PIN = 5,
		}

		public enum ComfortSignatureStatusEnum
		{
			DISABLED = 0,
			NotActivated = DISABLED,
			ENABLED = 1,
			Activated = ENABLED,
		}

		/// <summary>
		/// Signature mode of an HBA: a PIN entry per signature, or comfort signature.
		/// </summary>
		public enum SignatureModeEnum
		{
			Undefined = 0,
			PIN = 1,
			SingleSignature = PIN,
			COMFORT = 2,
			Comfort = COMFORT,
		}

		/// <summary>
		/// Result codes of the proof of check (Pruefungsnachweis, element E).
		/// </summary>
		public enum PNErgebnis
		{
			[Description("kein Prüfungsnachweis vorhanden")]
			NICHT_VORHANDEN = 0,
			[Description("Aktualisierungen durchgeführt")]
			AKTUALISIERUNGEN_DURCHGEFUEHRT = 1,
			[Description("Keine Aktualisierung erforderlich")]
			KEINE_AKTUALISIERUNG_ERFORDERLICH = 2,
			[Description("Aktualisierung technisch nicht möglich")]
			UNGUELTIG_KEINE_TI = 3,
			[Description("Authentifizierungszertifikat eGK ungültig")]
			UNGUELTIG_INVALIDE_SIGNATUR = 4,
			[Description("Online-Prüfung des Authentifizierungszertifikats technisch nicht möglich")]
			UNGUELTIG_SIGNATURPRUEFUNG_FEHLGESCHLAGEN = 5,
			[Description("Aktualisierung technisch nicht möglich und maximaler Offline-Zeitraum überschritten")]
			ERR_Verbindung_unterbrochen = 6,
			[Description("Prüfungsnachweis nicht geprüft")]
			NICHT_GEPRUEFT = -1,
			[Description("Protokollierung fehlgeschlagen")]
			UNGUELTIG_PROTOKOLLIERUNG_FEHLGESCHLAGEN = -2,
		}
	}
}
