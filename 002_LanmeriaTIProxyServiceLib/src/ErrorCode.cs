namespace Lanmeria.TIProxyService.Lib
{
    /// <summary>
    /// One entry of <see cref="ErrorCodes"/>: the connector error codes it answers, what happened,
    /// the signs of it and what staff should do.
    /// </summary>
    public class ErrorCode
    {
        public int[] Code { get; set; }
        public string Ereignis { get; set; }
        public string Anzeichen { get; set; }
        public string Handlungsanweisung { get; set; }
    }
}
