/*
 * Exposes an XML element tree to dynamic member access. Reading a member name looks first for an
 * attribute, then for repeated child elements, then for a single child element. Nested elements
 * come back wrapped in a new instance, so chained member access keeps working.
 */
using System.Dynamic;
using System.Linq;
using System.Xml.Linq;


namespace Lanmeria.Libs.Utils
{
    public class DynamicXml : DynamicObject
    {
        readonly XElement _root;

        private DynamicXml(XElement root)
        {
            _root = root;
        }

        public static DynamicXml Parse(string xmlString)
        {
            return new DynamicXml(XDocument.Parse(xmlString).Root);
        }

        public static DynamicXml Load(string filename)
        {
            return new DynamicXml(XDocument.Load(filename).Root);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;

            // first try to get an attribute of the element
            XAttribute attribute = _root.Attribute(binder.Name);
            if (attribute != null)
            {
                // An attribute takes precedence over child elements that have the same name.
                result = attribute.Value;
                return true;
            }

            var elements = _root.Elements(binder.Name);
            if (elements.Count() > 1)
            {
                // With repeated children, each child becomes a wrapper if it has child elements
                // and its text otherwise; unlike the single-element case below, attributes alone
                // do not cause wrapping.
                result = (from n in elements select n.HasElements ? (object)new DynamicXml(n) : (object)n.Value).ToList();
                return true;
            }

            XElement el = _root.Element(binder.Name);
            if (el != null)
            {
                result = (el.HasElements || el.HasAttributes) ? (object)new DynamicXml(el) : (object)el.Value;
                return true;
            }
            // An unknown name still reports success with a null result, so a missing member reads
            // as null instead of raising a binder exception.
            return true;
        }
    }
}
