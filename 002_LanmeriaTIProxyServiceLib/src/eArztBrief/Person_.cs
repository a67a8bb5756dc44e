namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    /// <summary>
    /// BirthTime is text that DateTime.Parse must be able to read.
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
