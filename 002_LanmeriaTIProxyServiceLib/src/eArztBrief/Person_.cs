namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    /// <summary>
    /// BirthTime is a date as yyyyMMdd, dd.MM.yyyy or yyyy-MM-dd.
    /// </summary>
    public class Person_
    {
        public string Family { get; set; }
        public string Given { get; set; }
        public string Prefix { get; set; }
        public string GenderCode { get; set; }
        public string BirthTime { get; set; }
    }
}
