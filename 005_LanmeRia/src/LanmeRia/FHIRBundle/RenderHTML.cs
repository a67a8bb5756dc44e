/*
 * Turns a FHIR Bundle into an output file through XSLT. The Bundle is serialized to XML with the
 * FHIR serializer and reloaded as an XPathDocument. That document is then transformed with a
 * stylesheet loaded from a path, and the resulting bytes are written to the target file.
 * ParseBundle goes the other way, from raw XML bytes to a Bundle, and returns null on any failure.
 */
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System;
using Hl7.Fhir.Model;
using Hl7.Fhir.Rest;
using Hl7.Fhir.Serialization;
using System.Text;

// ReSharper disable once CheckNamespace
namespace LanmeRia.FHIRBundle
{
    public class RenderHTML
    {
        private static XPathDocument LoadXMLFromString(string xml)
        {
            using var stringReader = new StringReader(xml);
            using var xmlReader = XmlReader.Create(stringReader);
            return new XPathDocument(xmlReader);
        }

        /// <summary>
        /// Compiles the stylesheet on every call. Output is UTF-8 without a BOM and without
        /// indentation. Flush is needed before ToArray because the writer buffers, so unflushed
        /// output would be missing from the returned bytes.
        /// </summary>
        private static byte[] _Render(string stylesheet, XPathDocument document)
        {
            var transform = new XslCompiledTransform();
            transform.Load(stylesheet);

            using var memoryStream = new MemoryStream();
            using var writer = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
            writer.Formatting = Formatting.None;
            transform.Transform(document, null, writer, null);
            writer.Flush();

            return memoryStream.ToArray();
        }
        /// <summary>
        /// Parse XML to Bundle - load as fhir Model
        /// </summary>
        /// <param name="bundlexml"></param>
        /// <returns></returns>
        public static Bundle ParseBundle(byte[] bundlexml)
        {
            try
            {
                var doc = new XmlDocument();
                using (var memStream = new MemoryStream())
                {
                    memStream.Write(bundlexml, 0, bundlexml.Length);
                    memStream.Position = 0;
                    doc.Load(memStream);
                }

                var parser = new FhirXmlParser();
                // Passing the root element's OuterXml hands the parser only the element text,
                // without the XML declaration. Any error, including a null byte array failing at
                // Length or invalid FHIR content, ends in the catch and returns null.
                return parser.Parse<Bundle>(doc.DocumentElement.OuterXml);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string BundleAsXML(Bundle b)
        {
            var fhirXmlSerializer = new FhirXmlSerializer(SerializerSettings.CreateDefault());
            // SummaryType.False serializes the full resource rather than a summary subset.
            return fhirXmlSerializer.SerializeToString(b, SummaryType.False);
        }

        /// <summary>
        /// Returns true whenever it returns at all. Failures in loading the stylesheet,
        /// transforming or writing the file surface as exceptions.
        /// </summary>
        public static bool Render(XPathDocument bundlexml, string stylesheet, string outfile)
        {
            var xslt = _Render(stylesheet, bundlexml);
            File.WriteAllBytes(outfile, xslt);
            return true;
        }

        public static bool Render(Bundle b, string stylesheet, string outfile)
        {
            string s_bundle = BundleAsXML(b);
            var bundle = LoadXMLFromString(s_bundle);
            return Render(bundle, stylesheet, outfile);

        }
    }
}
