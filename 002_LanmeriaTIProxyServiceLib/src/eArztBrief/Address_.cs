/*
 * Street name, postal code and city, written by the XML writer as an addr element.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Address_
    {
        public string StreetName { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
    }
}
