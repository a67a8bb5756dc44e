namespace TI
{
    /// <summary>
    /// Online-Prüfung beim Lesen der eGK (VSDMView.ReadCard).
    /// </summary>
    public enum ModeOnline_Check
    {
        ALWAYS,
        FIRST,
        NEVER,
        USER
    }

    /// <summary>
    /// Gespeicherte Kartendaten: alle oder nur die des aktuellen Quartals.
    /// </summary>
    public enum Kartendaten_Filter
    {
        ALL,
        AKTUELLES_QUARTAL
    }

    /// <summary>
    /// Signaturvorschau eAU (Einstellungen).
    /// </summary>
    public enum EAUSignPreview_Filter
    {
        ALWAYS,
        NEVER
    }

    /// <summary>
    /// Signaturvorschau eRezept (Einstellungen).
    /// </summary>
    public enum ERPSignPreview_Filter
    {
        ALWAYS,
        NEVER
    }
}
