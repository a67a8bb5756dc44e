/*
 * KIM operation outcomes, each with a German display text in a System.ComponentModel Description
 * attribute that can be read back by reflection.
 */
using System.ComponentModel;

namespace Lanmeria.TIProxyService.Lib.ENUM
{
	/// <summary>
	/// Status of a KIM operation. Failures are below ResultOk, successful results above it.
	/// </summary>
	public enum KimStatusCode
	{
		/// <summary>
		/// _UNKNOWN sits at -100, far below the failure codes -6 to -1, so a check for values below
		/// zero also counts it as a failure.
		/// </summary>
		[Description("Unbekannter Status")]
		_UNKNOWN = -100,
		[Description("Fehler bei der Adressprüfung")]
		addressCheckFailure = -6,
		[Description("Adresse nicht gefunden")]
		addressNotFound = -5,
		[Description("Konto gefunden, Passwort falsch")]
		AccountFound_WrongPassword = -3,
		[Description("Konto nicht gefunden")]
		AccountNotFound = -2,
		[Description("Ausnahmefehler")]
		KIM_E_EXCEPTION = -1,
		[Description("OK")]
		ResultOk = 0,
		/// <summary>
		/// KIM_OK is an alias of ResultOk; both are 0, so ToString or Enum.GetName on 0 may give
		/// either name.
		/// </summary>
		[Description("OK")]
		KIM_OK = ResultOk,
		[Description("Erfolgreich")]
		SUCCESS = 1,
		[Description("Konto gefunden, kein Passwort gespeichert")]
		AccountFound_NoPasswordSaved = 2,
		[Description("Konto gefunden, Passwort gespeichert")]
		AccountFound_PasswordSaved = 3,
		[Description("Adresse geprüft")]
		addressChecked = 4,
		[Description("Nachricht gespeichert")]
		messageSaved = 5,
		[Description("Nachrichtenstatus gesetzt")]
		mailStatusSet = 6,
		[Description("Nachricht gesendet")]
		mailSent = 7,
		[Description("Anhang heruntergeladen")]
		Mail_DownloadAnhang = 8,
		[Description("Suche abgeschlossen")]
		searchCompletedOK = 9,
	}
}
