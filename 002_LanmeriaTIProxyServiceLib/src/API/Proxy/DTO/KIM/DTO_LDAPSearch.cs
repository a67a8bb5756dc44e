/*
 * Holds LDAP search criteria or result fields. Clone copies itself by using reflection to copy
 * every public property value onto a new instance.
 */
using System;
using System.Reflection;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM
{
    public class DTO_LDAPSearch : ICloneable
    {
        public DTO_LDAPSearch()
        { }

        private DTO_LDAPSearch(DTO_LDAPSearch c)
        {
            if (c == null)
                return;


            var c1 = typeof(DTO_LDAPSearch);

            // The lookup by name returns the same property again. All properties are strings, so
            // copying their references gives a clone independent of the source.
            foreach (var item in c1.GetProperties())
            {
                var propinfo = c1.GetProperty(item.Name);
                if (propinfo != null)
                    propinfo.SetValue(this, item.GetValue(c));
            }
        }

        public string Name { get; set; }
        public string Vorname { get; set; }
        public string PraxisKlinik { get; set; }
        public string IK_LANR { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string KimAddress { get; set; }
        public string EntryType { get; set; }

        public object Clone()
        {
            return new DTO_LDAPSearch(this);
        }

    }
}
