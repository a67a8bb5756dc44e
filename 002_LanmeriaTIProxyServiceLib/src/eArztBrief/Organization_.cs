/*
 * An organization's identifier, name and address, written as nested id, name and addr elements.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Organization_
    {
        public RootExtension_ Id { get; set; }
        public string Name { get; set; }
        public Address_ Address { get; set; }
    }
}
