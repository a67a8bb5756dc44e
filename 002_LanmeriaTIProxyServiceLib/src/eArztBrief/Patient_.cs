/*
 * Patient identifier, person and address, written under patientRole by the XML writer.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Patient_
    {
        public RootExtension_ Id { get; set; }
        public Person_ Person { get; set; }
        public Address_ Address { get; set; }
    }
}
