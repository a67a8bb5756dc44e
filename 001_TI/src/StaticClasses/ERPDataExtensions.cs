using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using System.Linq;
using System.Text;

namespace TI.StaticClasses
{
    internal static class ERPDataExtensions
    {
        /// <summary>
        /// Returns (family name, first given name) of the first Patient in the FHIR XML bundle. It
        /// returns (null, null) when there is no data or the bundle is empty, and null for a name
        /// part the bundle lacks, such as a missing Patient or name entry.
        /// </summary>
        public static (string, string) Patient(this ERPData value)
        {
            if (value != null && value.BundleXML != null && value.BundleXML.Length > 0) {
				// The bundle bytes are decoded as UTF-8 before the FHIR XML parser reads them.
				string xml = Encoding.UTF8.GetString(value.BundleXML);
				FhirXmlParser parser = new FhirXmlParser();
				var bundle = parser.Parse<Bundle>(xml);
				var patientsR = bundle.GetResources().Where(x => x.TypeName == "Patient");
				var patient = patientsR.FirstOrDefault() as Patient;
				var name = patient?.Name.FirstOrDefault();
                return (name?.Family, name?.Given.FirstOrDefault());
            }
            return (null, null);
        }
    }
}
