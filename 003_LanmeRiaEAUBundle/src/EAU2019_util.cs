/*
 * Base-class helpers for validating fields, building urn:uuid links to resources and reading an
 * XML FHIR Bundle from bytes. GenUrnfromResource and GenReferenceFromResource both produce
 * "urn:uuid:" followed by the resource Id. This means an entry added by AddResourceToBundle
 * matches a reference generated for the same resource. The validation flag is passed by ref and is
 * only ever cleared, so a caller can run many checks and then read one combined result.
 */
namespace LanmeRia.EAUBundle
{
    using Hl7.Fhir.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Hl7.Fhir.Serialization;

    [DataContract(Namespace ="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class Diagnosen
    {
        [DataMember]
        public Icd[] Icd { get; set; }
    }

    public class EAUBundleBase
    {

        /// <summary>
        /// Checks a required field with no pattern.
        /// </summary>
        internal bool CheckDataField(string field, string fieldname, ref bool res, List<string> errormsg)
        {
            return CheckDataField(field, fieldname, false, "", ref res, errormsg);
        }

        /// <summary>
        /// Returns true when the field was found empty, and also true when emptiness is not
        /// checked. Example: field null, allowempty false, rule "^[0-9]+$". The message is added
        /// and res becomes false. The rule then fails on "", and the method returns true.
        /// </summary>
        internal bool CheckDataField(string field, string fieldname, bool allowempty, string checkrule, ref bool res, List<string> errormsg)
        {
            bool result = true;
            if (allowempty == false)
            {
                result = string.IsNullOrEmpty(field);
                if (result == true)
                {
                    errormsg.Add(fieldname + " ist leer!");
                    res = !result & res;
                }

            }

            // A rule is tested even on an empty field when allowempty is true; a null field is
            // tested as empty text.
            if (!string.IsNullOrEmpty(checkrule))
            {
                // The pattern is built on every call and matched ignoring case.
                Regex r = new Regex(checkrule, RegexOptions.IgnoreCase);
                var ablechecken = r.IsMatch(field ?? "");
                // A rule mismatch clears res but adds no message.
                res = ablechecken & res;
            }

            return result;
        }

        internal FhirUri GenUrnfromResource(Resource resource)
        {
            if (resource != null)
                return new FhirUri("urn:uuid:" + resource.Id);
            else return new FhirUri("urn:uuid:");
        }

        internal ResourceReference GenReferenceFromResource(Resource resource, bool withResourceType = false)
        {
            if (resource != null)
            {
                var result = new ResourceReference("urn:uuid:" + resource.Id);
                if (withResourceType)
                {
                    result.Type = resource.ResourceIdentity().ResourceType;
                }
                return result;
            }
            else return new ResourceReference();
        }

        internal void AddResourceToBundle(Bundle b, Resource r)
        {
            b.Entry.Add(new Bundle.EntryComponent()
            {
                FullUrlElement = GenUrnfromResource(r),
                Resource = r,
            });
        }

        /// <summary>
        /// Parse einen String als FHIR-Bundle
        /// </summary>
        public static Bundle ParseBundle(byte[] bundlexml)
        {
            try
            {
                // convert the string to XML file format
                var xDocument = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                xDocument.XmlResolver = null;
                // since string is not saved as document need to create memory stream
                using (MemoryStream m = new MemoryStream())
                {
                    m.Write(bundlexml, 0, bundlexml.Length);
                    m.Position = 0;

                    xDocument.Load(m);
                }

                var parser = new FhirXmlParser();
                // The loaded root is turned back into text because the parser here takes a string.
                return parser.Parse<Bundle>(xDocument.DocumentElement.OuterXml);
            }
            catch (Exception)
            {
                // Any failure, including null input or malformed XML, returns null instead of
                // throwing.
                return null;
            }
        }
    }
}
