/*
 * Serializes a DataTable into an XML string of datapacket version 2.000: a root stamped with the
 * current local time, a metadata section describing each column, and a recorddata section with one
 * row element per table row. Every column is declared as datatype string. Each cell's text is
 * converted to the system default encoding, then Base64-encoded inside a CDATA section.
 */
using System;
using System.Data;
using System.Xml.Linq;

namespace Lanmeria.Libs.Utils
{
    public static class DataTableConverter
    {
        public static string DataPacketV2XML(DataTable dt)
        {
            XElement root = XDocument.Parse("<datapacket version=\"2.000\" />").Root;
            root.Add(new XAttribute("destination", ""));

            // All the time attributes are split out of this single DateTime.Now reading, so every
            // part comes from the same instant.
            var mse = DateTime.Now;
            root.Add(new XAttribute("day", mse.Day));
            root.Add(new XAttribute("month", mse.Month));
            root.Add(new XAttribute("year", mse.Year));
            root.Add(new XAttribute("hour", mse.Hour));
            root.Add(new XAttribute("min", mse.Minute));
            root.Add(new XAttribute("sec", mse.Second));
            root.Add(new XAttribute("msec", mse.Millisecond));
            var elm = new XElement("metadata");
            root.Add(elm);
            elm.Add(new XAttribute("fielddefs", "yes"));
            elm.Add(new XAttribute("indexdefs", "no"));
            elm.Add(new XAttribute("recorddata", "yes"));
            elm.Add(new XAttribute("changes", "yes"));
            XElement el = new XElement("fielddefs");
            elm.Add(el);
            el.Add(new XAttribute("count", dt.Columns.Count));
            var index = 0;
            foreach (DataColumn col in dt.Columns)
            {
                var cel = new XElement("fielddef");
                el.Add(cel);
                cel.Add(new XAttribute("name", col.ColumnName));
                cel.Add(new XAttribute("fieldkind", "Data"));
                cel.Add(new XAttribute("datatype", "string"));
                // A column without a set MaxLength reports -1, so it gets a field size of 50.
                cel.Add(new XAttribute("fieldsize", col.MaxLength > 0 ? col.MaxLength : 50));
                cel.Add(new XAttribute("displaylabel", col.Caption));
                cel.Add(new XAttribute("editmask", ""));
                cel.Add(new XAttribute("displaywidth", "50"));
                // fieldindex counts from zero in the table's column order, which is also the order
                // of the fields written in each row.
                cel.Add(new XAttribute("fieldindex", index));
                cel.Add(new XAttribute("required", !col.AllowDBNull));
                cel.Add(new XAttribute("readonly", col.ReadOnly));
                index++;
            }
            var iel = new XElement("indexdefs");
            elm.Add(iel);
            iel.Add(new XAttribute("count", 0));

            var rel = new XElement("recorddata");
            root.Add(rel);
            rel.Add(new XAttribute("count", dt.Rows.Count));
            foreach (DataRow row in dt.Rows)
            {
                var rowel = new XElement("row");
                rel.Add(rowel);
                foreach (DataColumn col in dt.Columns)
                {
                    var cel = new XElement("field");
                    rowel.Add(cel);
                    cel.Add(new XAttribute("name", col.ColumnName));
                    // DBNull converts to an empty string, which gives a size of 0 and an empty
                    // Base64 payload.
                    var val = row[col].ToString();
                    // size counts the UTF-16 characters of the text, not the bytes of the encoded
                    // payload, so the two can differ for non-ASCII text.
                    cel.Add(new XAttribute("size", val.Length));
                    var bytes = System.Text.Encoding.UTF8.GetBytes(val);
                    // Encoding.Default is UTF-8 on .NET Core, where this conversion leaves the
                    // bytes as they are; on .NET Framework it is the system ANSI code page, and
                    // characters outside that page are replaced.
                    var actual_bytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Default, bytes);
                    cel.Add(new XCData(System.Convert.ToBase64String(actual_bytes)));
                }

            }

            return root.ToString();
        }
    }
}
