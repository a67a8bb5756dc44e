namespace TI.Dialogs.KIM
{
    /// <summary>
    /// Prüfstatus einer Empfängeradresse (Format und Verzeichnisdienst).
    /// </summary>
    public enum RecipientAddressCheck
    {
        NotDef,
        addressOK,
        addressCheckLDAPPending,
        addressCheckFormatFailure,
        addressCheckLDAPNotFound,
        addressCheckLDAPFailure
    }
}
