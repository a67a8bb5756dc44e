/*
 * Builds an HL7 CDA XML document from a ClinicalDocument. Write rejects null and hands off to
 * WriteAsXML. WriteAsXML creates the declaration, a stylesheet instruction and the
 * ClinicalDocument root, then appends the header elements, recordTarget, author, custodian,
 * legalAuthenticator and participant in that fixed order. Small static helpers each create one
 * element in the urn:hl7-org:v3 namespace and append it to a given parent. They return without
 * writing when their input is null, empty or the default DateTime, so absent data yields no
 * element. Composite helpers call the smaller ones to nest ids, names, addresses and codes.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Lanmeria.TIProxyService.Lib.eArztBrief
{

	public class ClinicalDocumentXMLWriter
	{
        /// <summary>
        /// Writes an element with a root attribute, adding an extension attribute only when
        /// Extension is non-empty.
        /// </summary>
        private static void WriteRootExtension(XmlDocument xml, string elementname, XmlElement parent, RootExtension_ rootExtension)
        {
            if (rootExtension == null) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.SetAttribute("root", rootExtension.Root);
            if (!string.IsNullOrEmpty(rootExtension.Extension)) sub.SetAttribute("extension", rootExtension.Extension);
            parent.AppendChild(sub);
        }
        /// <summary>
        /// Always writes the code attribute. codeSystem, codeSystemName and displayName appear only
        /// when non-empty; for example, the signatureCode element gets just code=S.
        /// </summary>
        private static void WriteCodeSystem(XmlDocument xml, string elementname, XmlElement parent, CodeSystem_ codeSystem)
        {
            if (codeSystem == null) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.SetAttribute("code", codeSystem.Code);
            if (!string.IsNullOrEmpty(codeSystem.CodeSystem)) sub.SetAttribute("codeSystem", codeSystem.CodeSystem);
            if (!string.IsNullOrEmpty(codeSystem.CodeSystemName)) sub.SetAttribute("codeSystemName", codeSystem.CodeSystemName);
            if (!string.IsNullOrEmpty(codeSystem.DisplayName)) sub.SetAttribute("displayName", codeSystem.DisplayName);
            parent.AppendChild(sub);
        }
        /// <summary>
        /// Null or empty text produces no element at all rather than an empty one.
        /// </summary>
        private static void WriteString(XmlDocument xml, string elementname, XmlElement parent, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.InnerText = value;
            parent.AppendChild(sub);
        }
        /// <summary>
        /// Writes fourteen digits, year through seconds, with no separators. DateTime.MinValue
        /// counts as no value and writes nothing.
        /// </summary>
        private static void WriteDateTime(XmlDocument xml, string elementname, XmlElement parent, DateTime value)
        {
            if (value == default(DateTime)) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.SetAttribute("value", value.ToString("yyyyMMddHHmmss"));
            parent.AppendChild(sub);
        }
        /// <summary>
        /// Drops the time of day and writes only the eight yyyyMMdd digits. default(DateTime)
        /// writes nothing.
        /// </summary>
        private static void WriteDate(XmlDocument xml, string elementname, XmlElement parent, DateTime value)
        {
            if (value == default(DateTime)) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.SetAttribute("value", value.ToString("yyyyMMdd"));
            parent.AppendChild(sub);
        }
        /// <summary>
        /// Creates the organization element with classCode ORG and determinerCode INSTANCE, then
        /// nests id, name and addr under it; each is skipped when missing.
        /// </summary>
        private static void WriteOrganization(XmlDocument xml, string elementname, XmlElement parent, Organization_ providerOrganization)
        {
            if (providerOrganization == null) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.SetAttribute("classCode", "ORG");
            sub.SetAttribute("determinerCode", "INSTANCE");
            parent.AppendChild(sub);

            WriteRootExtension(xml, "id", sub, providerOrganization.Id);
            WriteString(xml, "name", sub, providerOrganization.Name);
            WriteAddress(xml, sub, providerOrganization.Address);
        }
        /// <summary>
        /// The name element is always created, so a person with no family, given or prefix still
        /// gets an empty name element.
        /// </summary>
        private static void WritePerson(XmlDocument xml, string elementname, XmlElement parent, Person_ person)
        {
            if (person == null) return;
            XmlElement sub = xml.CreateElement(elementname, "urn:hl7-org:v3");
            sub.SetAttribute("classCode", "PSN");
            sub.SetAttribute("determinerCode", "INSTANCE");
            parent.AppendChild(sub);

            XmlElement child = xml.CreateElement("name", "urn:hl7-org:v3");
            sub.AppendChild(child);
            WriteString(xml, "family", child, person.Family);
            WriteString(xml, "given", child, person.Given);
            WriteString(xml, "prefix", child, person.Prefix);

            // The code system and its name are fixed; only the code value comes from the person.
            if (!string.IsNullOrEmpty(person.GenderCode)) WriteCodeSystem(xml, "administrativeGenderCode", sub,
                new CodeSystem_()
                {
                    Code = person.GenderCode,
                    CodeSystem = "2.16.840.1.113883.5.1",
                    CodeSystemName = "Administrativ Gender V3"
                });
            // Read as yyyyMMdd, dd.MM.yyyy or yyyy-MM-dd whatever the culture; other text throws.
            if (!string.IsNullOrEmpty(person.BirthTime)) WriteDate(xml, "birthTime", sub, DateTime.ParseExact(person.BirthTime, new[] { "yyyyMMdd", "d.M.yyyy", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None));
        }
        /// <summary>
        /// Writes id, addr, patient and providerOrganization in that order under patientRole.
        /// Nothing is written when patientdata is null.
        /// </summary>
        private static void WritePatientRole(XmlDocument xml, XmlElement parent, Patient_ patientdata, Organization_ providerOrganization)
        {
            if (patientdata == null) return;
            XmlElement sub = xml.CreateElement("patientRole", "urn:hl7-org:v3");
            sub.SetAttribute("classCode", "PAT");
            parent.AppendChild(sub);

            WriteRootExtension(xml, "id", sub, patientdata.Id);
            WriteAddress(xml, sub, patientdata.Address);
            WritePerson(xml, "patient", sub, patientdata.Person);
            if (providerOrganization != null)
                WriteOrganization(xml, "providerOrganization", sub, providerOrganization);
        }
        /// <summary>
        /// Every address is marked use=HP, whoever it belongs to.
        /// </summary>
        private static void WriteAddress(XmlDocument xml, XmlElement parent, Address_ addressdata)
        {
            if (addressdata == null) return;
            XmlElement sub = xml.CreateElement("addr", "urn:hl7-org:v3");
            sub.SetAttribute("use", "HP");
            parent.AppendChild(sub);

            WriteString(xml, "streetName", sub, addressdata.StreetName);
            WriteString(xml, "postalCode", sub, addressdata.PostalCode);
            WriteString(xml, "city", sub, addressdata.City);
        }

     

        /// <summary>
        /// Builds the whole document in one pass. Element order in the output follows the order of
        /// the append calls below, so moving a block changes the document structure.
        /// </summary>
        private static XmlDocument WriteAsXML(ClinicalDocument cd)
        {
			XmlDocument xml = new XmlDocument();
			XmlDeclaration dec = xml.CreateXmlDeclaration("1.0", "UTF-8", null);
			xml.AppendChild(dec);

            // The declaration must be the first node, and appending the root after this
            // instruction keeps the instruction ahead of the root element.
            xml.AppendChild(xml.CreateProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"vhitg-cda-v3.xsl\""));

            xml.AppendChild(xml.CreateElement("ClinicalDocument", "urn:hl7-org:v3"));
			// The root is already created in urn:hl7-org:v3; these attributes also declare that
			// default namespace and the xsi and xsd prefixes on it.
			xml.DocumentElement.SetAttribute("xmlns", "urn:hl7-org:v3");
			xml.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
			xml.DocumentElement.SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			xml.DocumentElement.SetAttribute("moodCode", "EVN");

            WriteRootExtension(xml, "typeId", xml.DocumentElement, cd.TypeId);
            WriteRootExtension(xml, "id", xml.DocumentElement, cd.Id);
            WriteCodeSystem(xml, "code", xml.DocumentElement, cd.Code);
            WriteString(xml, "title", xml.DocumentElement, cd.Title);
            // Uses the current UTC date at the moment of writing, cut to yyyyMMdd. The author and
            // legalAuthenticator time elements below do the same.
            WriteDate(xml, "effectiveTime", xml.DocumentElement, DateTime.UtcNow);
            WriteCodeSystem(xml, "confidentialityCode", xml.DocumentElement, cd.ConfidentialityCode);
            WriteCodeSystem(xml, "languageCode", xml.DocumentElement, cd.LanguageCode);

            // record target
            XmlElement sub = xml.CreateElement("recordTarget", "urn:hl7-org:v3");
            sub.SetAttribute("typeCode", "RCT");
            sub.SetAttribute("contextControlCode", "OP");
            xml.DocumentElement.AppendChild(sub);

            // Passing SenderOrganisation makes it the patient's providerOrganization.
            WritePatientRole(xml, sub, cd.Patient, cd.SenderOrganisation);
            // record target

            // Author
            XmlElement element = xml.CreateElement("author", "urn:hl7-org:v3");
            element.SetAttribute("typeCode", "AUT");
            element.SetAttribute("contextControlCode", "OP");
            xml.DocumentElement.AppendChild(element);
            WriteDate(xml, "time", element, DateTime.UtcNow);

            XmlElement child = xml.CreateElement("assignedAuthor", "urn:hl7-org:v3");
            child.SetAttribute("classCode", "ASSIGNED");
            element.AppendChild(child);

            // cd.Author, and below cd.LegalAuthenticator and cd.Participant, must be non-null; if
            // any is null, a NullReferenceException is thrown here.
            WriteRootExtension(xml, "id", child, cd.Author.Id);
            WritePerson(xml, "assignedPerson", child, cd.Author.Person);
            WriteOrganization(xml, "representedOrganization", child, cd.SenderOrganisation);
            // Author

            //Custodian
            element = xml.CreateElement("custodian", "urn:hl7-org:v3");
            element.SetAttribute("typeCode", "CST");
            xml.DocumentElement.AppendChild(element);
            // The custodian gets a fixed templateId root with no extension.
            WriteRootExtension(xml, "templateId", element, new RootExtension_() {  Root = "1.2.276.0.76.10.2004" });

            child = xml.CreateElement("assignedCustodian", "urn:hl7-org:v3");
            child.SetAttribute("classCode", "ASSIGNED");
            element.AppendChild(child);

            WriteOrganization(xml, "representedCustodianOrganization", child, cd.SenderOrganisation);
            //Custodian

            //Legal authenticator
            element = xml.CreateElement("legalAuthenticator", "urn:hl7-org:v3");
            element.SetAttribute("typeCode", "LA");
            element.SetAttribute("contextControlCode", "OP");
            xml.DocumentElement.AppendChild(element);
            WriteDate(xml, "time", element, DateTime.UtcNow);
            WriteCodeSystem(xml, "signatureCode", element, new CodeSystem_() { Code = "S"});

            child = xml.CreateElement("assignedEntity", "urn:hl7-org:v3");
            child.SetAttribute("classCode", "ASSIGNED");
            element.AppendChild(child);

            // Writes two id elements under one parent, LANR and BSNR, each under its own fixed
            // root. An empty value still writes the id, just without the extension attribute.
            WriteRootExtension(xml, "id", child, new RootExtension_() { Root = "1.2.276.0.76.4.16", Extension = cd.LegalAuthenticator.LANR });
            WriteRootExtension(xml, "id", child, new RootExtension_() { Root = "1.2.276.0.76.4.17", Extension = cd.LegalAuthenticator.BSNR });

            WritePerson(xml, "assignedPerson", child, cd.LegalAuthenticator.AssignedPerson);
            //Legal Authenticator


            //Participant
            element = xml.CreateElement("participant", "urn:hl7-org:v3");
            element.SetAttribute("typeCode", "HLD");
            element.SetAttribute("contextControlCode", "OP");
            xml.DocumentElement.AppendChild(element);
            WriteRootExtension(xml, "templateId", element, new RootExtension_() { Root = "1.2.276.0.76.10.2022" });

            child = xml.CreateElement("associatedEntity", "urn:hl7-org:v3");
            child.SetAttribute("classCode", "POLHOLD");
            element.AppendChild(child);

            // Unlike the other ids, the card id is written only when eGKNummer is non-empty.
            if(!string.IsNullOrEmpty(cd.Participant.eGKNummer))
                WriteRootExtension(xml, "id", child, new RootExtension_() { Root = "1.2.276.0.76.4.8" , Extension = cd.Participant.eGKNummer });

            WritePerson(xml, "associatedPerson", child, cd.Participant.AssociatedPerson);
            WriteOrganization(xml, "scopingOrganization", child, cd.Participant.ScopingOrganization);
            //Participant

            return xml;
		}

        /// <summary>
        /// Public entry point: throws ArgumentNullException for null and otherwise returns a new
        /// XmlDocument on each call.
        /// </summary>
        public static XmlDocument Write(ClinicalDocument clinicalDocument)
        {
            if (clinicalDocument == null)
            {
                throw new ArgumentNullException("clinicalDocument");
            }

            return WriteAsXML(clinicalDocument);
        }

    }
}
