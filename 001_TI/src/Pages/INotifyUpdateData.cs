namespace TI.Pages
{
    /// <summary>
    /// Seiten im Navigationsframe, die nach geänderten Daten neu geladen werden.
    /// </summary>
    public interface INotifyUpdateData
    {
        void UpdateData();
    }
}
