/*
 * Unit tests for the utility library, covering BER-TLV parsing, checksums and hashes, GZIP and
 * Base64 packing, fixed-width and TLV card records, XML config files, memory-mapped structs,
 * dynamic XML, enum helpers, DataTable cursors and exports, and string, date and command-line
 * helpers. Each test builds its input in memory or in a private temporary folder, calls one part
 * of the library and asserts on the exact values. The helpers Tlv, Bytes and Din encode test
 * input. Patients supplies a shared two-row table. The first half checks normal use; the second
 * half checks rules, edge cases and error paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Lanmeria.Libs.Utils;
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.Libs.Utils.TI;
using Stubs.Din66003;
using Xunit;

namespace Lanmeria.Tests
{
    /// <summary>
    /// xUnit creates a fresh instance for every test, so each test gets its own temporary folder
    /// from the constructor, and Dispose removes it together with all of its contents.
    /// </summary>
    public class UtilsTests : IDisposable
    {
        /// <summary>
        /// Runs once before the type is first used. Registering the provider makes code page 20106
        /// available to Encoding.GetEncoding, which Din needs.
        /// </summary>
        static UtilsTests()
        {
            Encoding.RegisterProvider(new Din66003EncodingProvider());
        }

        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) makes the folder name unique, so tests
        /// that run in parallel do not share files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "utilstests_" + Guid.NewGuid().ToString("N"));

        public UtilsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds one BER-TLV node: tag bytes, then a length, then the concatenated values. Nesting
        /// calls builds constructed nodes.
        /// </summary>
        static byte[] Tlv(int tag, params byte[][] values)
        {
            var value = values.SelectMany(v => v).ToArray();
            var head = new List<byte>();
            // A tag above 0xFF is written as two bytes, high byte first. For example, 0x9F02
            // becomes 9F 02.
            if (tag > 0xFF)
                head.Add((byte)(tag >> 8));
            head.Add((byte)tag);
            // Chooses the BER length form. Up to 127 bytes use one byte. For 128–255 bytes, 0x81
            // is followed by one byte, so 200 gives 81 C8. From 256 bytes, 0x82 is followed by two
            // big-endian bytes, so 300 gives 82 01 2C.
            if (value.Length > 0xFF)
                head.AddRange(new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length });
            else if (value.Length > 0x7F)
                head.AddRange(new byte[] { 0x81, (byte)value.Length });
            else
                head.Add((byte)value.Length);
            return head.Concat(value).ToArray();
        }

        /// <summary>
        /// Produces a non-repeating-looking byte pattern (i*7+3, wrapping at 256): 3, 10, 17, ….
        /// Any lost or shifted byte therefore changes the result.
        /// </summary>
        static byte[] Bytes(int count) => Enumerable.Range(0, count).Select(i => (byte)(i * 7 + 3)).ToArray();

        // --- one test per job ---

        [Fact]
        public void BerTlvParsesNestedTags()
        {
            // Two top-level nodes. The first, 0x70, holds the primitive 0x5F24 and the constructed
            // 0xA1, which in turn holds 0x80 with three bytes and 0x81 with no bytes.
            var data = Tlv(0x70, Tlv(0x5F24, new byte[] { 0x25, 0x12 }), Tlv(0xA1, Tlv(0x80, new byte[] { 1, 2, 3 }), Tlv(0x81, new byte[0])))
                .Concat(Tlv(0x9F02, new byte[] { 9 })).ToArray();

            var nodes = BerTlv.ParseTlv(data);

            Assert.Equal(new[] { 0x70, 0x9F02 }, nodes.Select(n => n.Tag));
            Assert.Equal(new[] { 0x5F24, 0xA1 }, nodes[0].SubTlv.Select(n => n.Tag));
            Assert.Equal(new byte[] { 0x25, 0x12 }, nodes[0].SubTlv[0].Value);
            var inner = nodes[0].SubTlv[1].SubTlv;
            Assert.Equal(new[] { 0x80, 0x81 }, inner.Select(n => n.Tag));
            Assert.Equal(new byte[] { 1, 2, 3 }, inner[0].Value);
            Assert.Empty(inner[1].Value);
            // RawData is the node's full encoding (tag, length and value), not only its value.
            Assert.Equal(new byte[] { 0x80, 3, 1, 2, 3 }, inner[0].RawData);
            Assert.Equal(new byte[] { 9 }, nodes[1].Value);
            Assert.Empty(nodes[1].SubTlv);
        }

        [Fact]
        public void Crc32OfCheckString()
        {
            // 0xCBF43926 is the usual CRC-32 check value for the ASCII text "123456789".
            Assert.Equal(0xCBF43926u, new Crc32().Get("123456789"));
        }

        [Fact]
        public void HashToolsGiveKnownDigests()
        {
            var abc = Encoding.ASCII.GetBytes("abc");
            // The digests of "abc" are well-known reference values, and the hex output is
            // uppercase with no separators.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HashTools.CreateMD5String(abc));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", HashTools.CreateSHA1String(abc));
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", HashTools.CreateSHA256String(abc));
            // Each byte becomes two uppercase hex digits: 10 gives 0A and 11 gives 0B.
            Assert.Equal("0A0B", HashTools.ByteArrayToHexString(new byte[] { 10, 11 }));
        }

        [Fact]
        public void CompressionRoundTripsBytesAndBase64()
        {
            // Fifty repeats of the same short text give GZIP enough redundancy to shrink the data,
            // and the umlaut checks that multi-byte UTF-8 content survives.
            var data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("<VSD>Müller</VSD>", 50)));
            var packed = Compression.CompressGZIP(data);

            // 1F 8B is the GZIP magic number, so the output is a real GZIP stream rather than raw
            // deflate.
            Assert.Equal(new byte[] { 0x1F, 0x8B }, packed.Take(2));
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, Compression.DecompressGZIP(packed));
            // The string overload takes Base64 text and decodes it before decompressing.
            Assert.Equal(data, Compression.DecompressGZIP(Convert.ToBase64String(packed)));
        }

        [Fact]
        public void FileToolsRoundTripFileThroughCompressedBase64()
        {
            var file = Path.Combine(dir, "data.bin");
            var data = Bytes(300);
            File.WriteAllBytes(file, data);

            // Reads the file, compresses it and Base64-encodes it as text with line breaks.
            var base64 = FileTools.BinFileToCompBase64String(file);

            // The encoded text is longer than 64 characters, so it must contain at least one
            // break. Every line between breaks may hold at most 64 characters.
            Assert.Contains(Environment.NewLine, base64);
            Assert.All(base64.Split(new[] { Environment.NewLine }, StringSplitOptions.None), line => Assert.True(line.Length <= 64));
            // The result is cast to MemoryStream, so the test relies on the returned stream being
            // one. Both the string overload and the stream-of-ASCII-text overload must give back
            // the original 300 bytes.
            using (var ms = (MemoryStream)FileTools.CompBase64StringToStream(base64))
                Assert.Equal(data, ms.ToArray());
            using (var ms = (MemoryStream)FileTools.CompBase64StringToStream(new MemoryStream(Encoding.ASCII.GetBytes(base64))))
                Assert.Equal(data, ms.ToArray());
            // BinFileToCompArray gives the GZIP bytes without Base64, so plain decompression
            // restores the file.
            Assert.Equal(data, Compression.DecompressGZIP(FileTools.BinFileToCompArray(file)));
        }

        [Fact]
        public void KbvFestformatWritesAndReadsBackUmlauts()
        {
            var kbv = new KBV_FESTFORMAT
            {
                KrankenKassenName = "AOK Bayern Die Gesundheitsk.", KrankenKassenNummer = "1234567", VersichertenNummer = "A123456789",
                VKNR = "12345", VersichertenStatus = "1000", StatusErgaenzung = "1", Titel = "Dr.", VorName = "Jörg",
                Namenszusatz_Vorsatzwort = "von", FamilienName = "Müller-Lüdenscheidt", GeburtsDatum = "01011970",
                StrassenName_HausNummer = "Königstraße 5", WohnsitzLaenderCode = "D", Postleitzahl = "80331", OrtsName = "München",
                GueltigkeitsDatum = "1225", Geschlecht = "M", Pruefsumme = 0
            };
            var text = kbv.ToString();
            // The record text is 218 characters plus two more.
            Assert.Equal(218 + 2, text.Length);

            var file = Path.Combine(dir, "kvk.dat");
            File.WriteAllText(file, text, Encoding.Default);
            Assert.Equal(text.Length, new FileInfo(file).Length); // one byte per character in the ANSI code page

            var fromString = new KBV_FESTFORMAT();
            fromString.LoadFromString(text);
            var fromFile = new KBV_FESTFORMAT();
            fromFile.LoadFromFile(file);

            foreach (var read in new[] { fromString, fromFile })
            {
                // Text fields come back padded with spaces to their fixed width, so they are
                // trimmed before comparing. The four-character validity date fills its field
                // exactly.
                Assert.Equal("Jörg", read.VorName.TrimEnd());
                Assert.Equal("Müller-Lüdenscheidt", read.FamilienName.TrimEnd());
                Assert.Equal("Königstraße 5", read.StrassenName_HausNummer.TrimEnd());
                Assert.Equal("München", read.OrtsName.TrimEnd());
                Assert.Equal("1225", read.GueltigkeitsDatum);
                Assert.Equal("M", read.Geschlecht);
                // Writing the read record again reproduces the original text, except that the
                // comparison stops before the last character.
                Assert.Equal(text.Substring(0, 219), read.ToString().Substring(0, 219));
            }

            // a record that ends after the family name: the missing fields stay empty
            var shortRecord = new KBV_FESTFORMAT();
            // The first 145 characters end after the family name. Fields past that point stay
            // empty strings and are not padded.
            shortRecord.LoadFromString(text.Substring(0, 145));
            Assert.Equal("Müller-Lüdenscheidt", shortRecord.FamilienName.TrimEnd());
            Assert.Equal("", shortRecord.GeburtsDatum);
            Assert.Equal("", shortRecord.OrtsName);
            Assert.Equal("", shortRecord.Geschlecht);
        }

        [Fact]
        public void EnumerationExtensionListsNullableEnum()
        {
            // dynamic, as the tests do not reference System.Xaml where MarkupExtension lives
            dynamic extension = Activator.CreateInstance(typeof(EnumerationExtension), typeof(DayOfWeek?));
            // Passing a nullable enum type still lists the members of the underlying enum, in
            // declaration order.
            var members = (EnumerationExtension.EnumerationMember[])extension.ProvideValue(null);

            Assert.Equal(Enum.GetValues(typeof(DayOfWeek)).Cast<object>(), members.Select(m => m.Value));
            // DayOfWeek members have no description attribute, so the description falls back to
            // the member name.
            Assert.Equal("Sunday", members[0].Description);
        }

        /// <summary>
        /// Encodes card text with the code page 20106 encoding that the static constructor
        /// registered.
        /// </summary>
        static byte[] Din(string s) => Encoding.GetEncoding(20106).GetBytes(s);

        [Fact]
        public void KvkTemplateDecodesRecord()
        {
            // A 0x60 record with tags 0x80 to 0x90 as field values. Tag 0x8E gets a raw byte
            // instead of encoded text.
            var record = Tlv(0x60,
                Tlv(0x80, Din("AOK Bayern")), Tlv(0x81, Din("1087200")), Tlv(0x8F, Din("61101")), Tlv(0x82, Din("1234567890")),
                Tlv(0x83, Din("1000")), Tlv(0x90, Din("1")), Tlv(0x84, Din("Dr.")), Tlv(0x85, Din("Jörg")), Tlv(0x86, Din("von")),
                Tlv(0x87, Din("Groß-Müller")), Tlv(0x88, Din("01011970")), Tlv(0x89, Din("Königstraße 5")), Tlv(0x8A, Din("D")),
                Tlv(0x8B, Din("80331")), Tlv(0x8C, Din("München")), Tlv(0x8D, Din("1225")), Tlv(0x8E, new byte[] { 0x42 }));
            Assert.Equal(0x81, record[1]); // longer than 127 bytes: long length form, as on real cards

            var kvk = new KVKVersicherungsdatenTemplate(record);

            Assert.Equal("AOK Bayern", kvk.Krankenkassenname);
            Assert.Equal("1087200", kvk.Krankenkassennummer);
            Assert.Equal("61101", kvk.VKNRWOPKennzeichen);
            Assert.Equal("1234567890", kvk.Versichertennummer);
            Assert.Equal("Jörg", kvk.Vorname);
            Assert.Equal("Groß-Müller", kvk.Familienname);
            Assert.Equal("Königstraße 5", kvk.StraßennameHausnummer);
            Assert.Equal("München", kvk.Ortsname);
            Assert.Equal("01011970", kvk.Geburtsdatum);
            Assert.Equal("1225", kvk.Gültigkeitsdatum);
            Assert.Equal("1", kvk.Statusergänzung);
            // ToString lists each field as its hex tag, a colon and the value, ending with CRLF.
            Assert.StartsWith("80: AOK Bayern\r\n81: 1087200\r\n", kvk.ToString());
            // as 001's ShowKVKWindow reads it: every property gives a string
            Assert.All(typeof(KVKVersicherungsdatenTemplate).GetProperties(), p => Assert.NotNull(p.GetValue(kvk)));
        }

        /// <summary>
        /// A minimal configuration: public fields with defaults, and a check that always passes.
        /// </summary>
        public class SampleConfig : ServiceConfigBase
        {
            public string KAPath = "C:\\TI\\KA";
            public int Port = 4711;
            public override bool CheckConfig(out List<string> Message)
            {
                Message = new List<string>();
                return true;
            }
        }

        [Fact]
        public void ServiceConfigWritesDefaultsWhenMissingAndLoadsSaved()
        {
            var file = Path.Combine(dir, "config.xml");

            // The file does not exist yet, so Load returns the defaults and writes them to the
            // file.
            var config = ServiceConfigBase.Load<SampleConfig>(file);

            Assert.Equal(4711, config.Port);
            Assert.True(File.Exists(file));
            // Each field is stored as a child element of the root, named after the field.
            Assert.Equal("4711", XDocument.Load(file).Root.Element("Port").Value);

            config.Port = 8080;
            config.KAPath = "D:\\Ä";
            // Saving and loading again must keep a changed int and a path with a non-ASCII letter.
            config.Save(file);
            var loaded = ServiceConfigBase.Load<SampleConfig>(file);
            Assert.Equal(8080, loaded.Port);
            Assert.Equal("D:\\Ä", loaded.KAPath);
        }

        [Fact]
        public void MmfStructWriteAndReadOnFileBackedMap()
        {
            var file = Path.Combine(dir, "ipc.mmf");
            var header = new MMFTIClient._IPC_FILEHEADER { version = 2, fileno = 3, datalen = 5, filetag = "EAU", filename = "bundle.xml" };
            // The marshalled header takes 524 bytes, so file data placed right after a header
            // written at offset 100 starts at 624.
            Assert.Equal(524, System.Runtime.InteropServices.Marshal.SizeOf(typeof(MMFTIClient._IPC_FILEHEADER)));

            using (var mmf = MemoryMappedFile.CreateFromFile(file, FileMode.Create, null, 1024))
            {
                using (var va = mmf.CreateViewAccessor())
                {
                    // Writes the header through the view accessor at byte offset 100, then places
                    // five data bytes directly behind it.
                    MMFTIClient.WriteStructToVA(va, 100, ref header);
                    va.WriteArray(624, new byte[] { 1, 2, 3, 4, 5 }, 0, 5);
                    var read = MMFTIClient.ReadStructFromVA<MMFTIClient._IPC_FILEHEADER>(va, 100);
                    Assert.Equal(header, read);
                }
                // ReadFileData reads from the map itself after the view is disposed, so it needs
                // no open accessor.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, MMFTIClient.ReadFileData(mmf, 624, 5));
            }
            // The file is read only after the map is disposed, so the written bytes have reached
            // the file.
            var bytes = File.ReadAllBytes(file);
            Assert.Equal(2, BitConverter.ToInt32(bytes, 100));
            // The layout places version at the start of the header (offset 100) and the tag text
            // 12 bytes in (offset 112), as single-byte ASCII.
            Assert.Equal("EAU", Encoding.ASCII.GetString(bytes, 112, 3));
        }

        [Fact]
        public void DynamicXmlReadsAttributesElementsAndLists()
        {
            // The root has both an attribute and a child element named id, repeated tel elements,
            // and a nested element with its own attribute.
            dynamic x = DynamicXml.Parse("<r id=\"7\"><name>Müller</name><adr typ=\"h\"><ort>Köln</ort></adr><tel>1</tel><tel>2</tel><id>child</id></r>");

            // For a name used by both an attribute and an element, the attribute value is
            // returned.
            Assert.Equal("7", (string)x.id);
            Assert.Equal("Müller", (string)x.name);
            Assert.Equal("h", (string)x.adr.typ);
            Assert.Equal("Köln", (string)x.adr.ort);
            // Repeated elements come back as a list of their string values.
            Assert.Equal(new object[] { "1", "2" }, (List<object>)x.tel);
            // An unknown member gives null instead of throwing.
            Assert.Null(x.missing);
        }

        [Fact]
        public void JqDataTableParamsBecomeXml()
        {
            // Keys in bracket form, as jQuery DataTables sends them: each bracket level becomes a
            // nested element.
            var nvc = new NameValueCollection { { "draw", "3" }, { "columns[1][data]", "Name" }, { "columns[1][search][value]", "Mü" } };

            var root = JqDataTableParamParser.Parse(nvc).Root;

            Assert.Equal("paramlist", root.Name.LocalName);
            Assert.Equal("3", root.Element("draw").Value);
            var cols = root.Elements("columns").ToList();
            // Each key gets its own columns element, so the two keys for column 1 give two
            // elements that both carry id 1 and are not merged.
            Assert.Equal(2, cols.Count);
            Assert.All(cols, c => Assert.Equal("1", c.Attribute("id").Value));
            Assert.Equal("Name", cols[0].Element("data").Value);
            Assert.Equal("Mü", cols[1].Element("search").Element("value").Value);
        }

        /// <summary>
        /// Covers each case: a member with both a description and a serialization name, one with
        /// only a description, and one with neither.
        /// </summary>
        public enum CardKind
        {
            [Description("SMC-B"), EnumMember(Value = "smcb")] SMC_B = 1,
            [Description("eGK")] EGK = 2,
            HBA = 5
        }

        [Fact]
        public void EnumHelperAndDescriptions()
        {
            // Maps each numeric value to the member name, including the gap between 2 and 5.
            Assert.Equal(new Dictionary<int, string> { { 1, "SMC_B" }, { 2, "EGK" }, { 5, "HBA" } }, EnumHelper.EnumNamedValues<CardKind>());
            // Serialize uses the EnumMember value where one exists, and the member name otherwise.
            Assert.Equal("smcb", EnumHelper.Serialize(CardKind.SMC_B));
            Assert.Equal("HBA", EnumHelper.Serialize(CardKind.HBA));
            // Deserialize accepts the EnumMember value, the member name or the numeric text.
            Assert.Equal(CardKind.SMC_B, EnumHelper.Deserialize<CardKind>("smcb"));
            Assert.Equal(CardKind.EGK, EnumHelper.Deserialize<CardKind>("EGK"));
            Assert.Equal(CardKind.HBA, EnumHelper.Deserialize<CardKind>("5"));
            // Unknown text gives default(CardKind), which is 0 and no defined member.
            Assert.Equal(default(CardKind), EnumHelper.Deserialize<CardKind>("unbekannt"));
            Assert.Equal("SMC-B", CardKind.SMC_B.GetDescription());
            // GetDescription gives null both for a member without a description and for an
            // undefined value such as 3.
            Assert.Null(CardKind.HBA.GetDescription());
            Assert.Null(((CardKind)3).GetDescription());
        }

        /// <summary>
        /// Two rows covering each column type. The second row has a DBNull date and a number stored
        /// as text.
        /// </summary>
        static DataTable Patients()
        {
            var dt = new DataTable("p");
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Nr", typeof(int));
            dt.Columns.Add("Geb", typeof(DateTime));
            dt.Columns.Add("Datum", typeof(string));
            dt.Rows.Add("Müller", 1, new DateTime(1970, 1, 2, 3, 4, 5), "24.12.2023");
            dt.Rows.Add("Schmidt", 2, DBNull.Value, "17");
            return dt;
        }

        [Fact]
        public void DataTableAsQueryWalksRows()
        {
            var q = new DataTableAsQuery(Patients());
            var seen = new List<string>();
            // Cursor loop: First positions on row one, Next advances, and EOF turns true past the
            // last row.
            for (q.First(); !q.EOF(); q.Next())
                seen.Add(q.FieldbyName("Name").AsString + q.FieldbyName("Nr").AsInteger + q.FieldbyName("Geb").AsString);
            // The DateTime column prints as 02.01.1970 03:04:05. A DBNull value prints as an empty
            // string, which gives "Schmidt2".
            Assert.Equal(new[] { "Müller102.01.1970 03:04:05", "Schmidt2" }, seen);

            q.First();
            // AsDateTime parses a date stored as text, and gives null for a column whose value is
            // not a date.
            Assert.Equal(new DateTime(2023, 12, 24), q.FieldbyName("Datum").AsDateTime);
            Assert.Null(q.FieldbyName("Nr").AsDateTime);
            q.FieldbyName("Name").Value = "Meier";
            Assert.Equal("Meier", q.FieldbyName("Name").AsString);
            // After Clear, the field reads as an empty string, 0 and null, so none of the
            // accessors throws on the cleared value.
            q.FieldbyName("Name").Clear();
            Assert.Equal("", q.FieldbyName("Name").AsString);
            Assert.Equal(0, q.FieldbyName("Name").AsInteger);
            Assert.Null(q.FieldbyName("Name").AsDateTime);
            q.Next();
            // AsInteger parses numeric text as well as reading int columns.
            Assert.Equal(17, q.FieldbyName("Datum").AsInteger);
            Assert.Equal(2, q.FieldbyName("Nr").AsInteger);
            // After Last, EOF reports true.
            q.Last();
            Assert.True(q.EOF());
        }

        [Fact]
        public void DataTableConverterWritesDataPacket()
        {
            // Exports the table as a DataPacket XML document and parses it back to check its
            // structure.
            var root = XElement.Parse(DataTableConverter.DataPacketV2XML(Patients()));

            Assert.Equal("2.000", root.Attribute("version").Value);
            var defs = root.Element("metadata").Element("fielddefs");
            Assert.Equal("4", defs.Attribute("count").Value);
            Assert.Equal(new[] { "Name", "Nr", "Geb", "Datum" }, defs.Elements("fielddef").Select(f => f.Attribute("name").Value));
            // Every field definition gets size 50, whatever the column type.
            Assert.All(defs.Elements("fielddef"), f => Assert.Equal("50", f.Attribute("fieldsize").Value));
            var rows = root.Element("recorddata").Elements("row").ToList();
            Assert.Equal(2, rows.Count);
            var name = rows[0].Elements("field").First();
            // Values are stored as Base64 of their Encoding.Default bytes, and the size attribute
            // counts bytes.
            Assert.Equal("6", name.Attribute("size").Value);
            var bytes = Convert.FromBase64String(name.Value);
            Assert.Equal(6, bytes.Length); // ANSI: one byte for ü
            Assert.Equal("Müller", Encoding.Default.GetString(bytes));
            // A DBNull value is written as an empty field element.
            Assert.Equal("", rows[1].Elements("field").ElementAt(2).Value);
        }

        [Theory]
        [InlineData("1970-01-01T00:00:00", 0L)]
        [InlineData("2001-09-09T01:46:40", 1000000000L)]
        [InlineData("2040-01-01T00:00:00", 2208988800L)] // past the int range of 2038-01-19
        [InlineData("2001-09-09T01:46:40.7", 1000000000L)] // a fraction of a second is cut off
        public void DateTimeAsUnixTimestamp(string date, long expected)
        {
            // Gives whole seconds since 1970-01-01 as a long, so dates after 2038 do not overflow.
            Assert.Equal(expected, DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture).AsUnixTimestamp());
        }

        [Fact]
        public void DbParamHashListKeepsInsertionOrder()
        {
            var list = new DBParamHashList();
            list.Add("zeta", 1);
            list.Add("alpha", "zwei");
            list.Add("mid", 3.0);

            Assert.Equal("zwei", list["alpha"]);
            // Entries can be read by position as well as by key, and the order stays as added
            // rather than sorted.
            Assert.Equal(new object[] { 1, "zwei", 3.0 }, Enumerable.Range(0, list.Count).Select(i => list[i]));
            Assert.Equal(new object[] { "zeta", "alpha", "mid" }, list.Keys.Cast<object>());

            // Removing an entry shifts the later ones down one index. A key that is no longer
            // present reads as null.
            list.Remove("zeta");
            Assert.Equal("zwei", list[0]);
            Assert.Equal(2, list.Count);
            Assert.Null(list["zeta"]);
        }

        [Fact]
        public void CommandLineAsTheProgramPassesIt()
        {
            // Options start with "-". An argument that follows an option and does not start with
            // "-" becomes that option's value.
            var p = new SimpleCommandlineParser(new[] { "-WPID", "123", "-KIM", "-ReturnFileName", "C:\\tmp\\report.xml", "-ReturnFileAddSuffix", "-?" });

            Assert.True(p.IsOptionSet("WPID"));
            Assert.Equal("123", p.GetOptionValue("WPID"));
            Assert.True(p.IsOptionSet("KIM"));
            // An option followed directly by another option is set but has no value.
            Assert.Null(p.GetOptionValue("KIM"));
            Assert.Equal("C:\\tmp\\report.xml", p.GetOptionValue("ReturnFileName"));
            Assert.True(p.IsOptionSet("ReturnFileAddSuffix"));
            Assert.True(p.IsOptionSet("?"));
            Assert.False(p.IsOptionSet("EAU"));
            Assert.Null(p.GetOptionValue("EAU"));
            // An empty argument list is accepted and sets no option.
            Assert.False(new SimpleCommandlineParser(new string[0]).IsOptionSet("?"));
        }

        [Fact]
        public void StringExtensionsAsTheCallersUseThem()
        {
            var clientId = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";
            // Takes at most 5 characters from index 9. The nine characters "3f2504e0-" come first,
            // so the result is "4f89-".
            Assert.Equal("TI-Client (4f89-)", $"TI-Client ({clientId.SubStringMax(9, 5)})");
            Assert.Equal(63, string.Concat(Enumerable.Repeat("x", 100)).SubStringMax(0, 63).Length);
            Assert.Equal("kurz", "kurz".SubStringMax(0, 63));
            // A start beyond the end of the string, or a null string, gives an empty string
            // instead of throwing.
            Assert.Equal("", "kurz".SubStringMax(9, 5));
            Assert.Equal("", ((string)null).SubStringMax(0, 63));

            // The string extension hashes the UTF-8 bytes and gives the same uppercase hex digest
            // as HashTools.
            Assert.Equal(HashTools.CreateSHA1String(Encoding.UTF8.GetBytes("Müller")), "Müller".CreateSHA1());
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", "abc".CreateSHA1());
        }

        [Theory]
        [InlineData("19700102", 1970, 1, 2, 0, 0, 0)]
        [InlineData("20240131123045", 2024, 1, 31, 12, 30, 45)]
        [InlineData("202401311230", 2024, 1, 31, 12, 30, 0)]
        public void ParseReverseDateTimeStringReadsCardDates(string text, int y, int mo, int d, int h, int mi, int s)
        {
            // Reads dates written year first. Seconds, or hours, minutes and seconds, may be left
            // out and then default to zero.
            Assert.Equal(new DateTime(y, mo, d, h, mi, s), text.ParseReverseDateTimeString());
        }

        // --- rules and error paths ---

        [Theory]
        [InlineData(0x81, 200)]
        [InlineData(0x82, 300)]
        public void BerTlvLongLengths(int lengthByte, int length)
        {
            // Lengths of 200 and 300 force the one-byte and two-byte long length forms.
            var data = Tlv(0x04, Bytes(length));
            Assert.Equal(lengthByte, data[1]);

            var node = Assert.Single(BerTlv.ParseTlv(data));

            Assert.Equal(Bytes(length), node.Value);
            // RawData covers the whole encoding, including the multi-byte length.
            Assert.Equal(data, node.RawData);
        }

        [Fact]
        public void BerTlvConstructedTagsOnlyAreParsedInside()
        {
            // 0x04 and 0x9F02 are primitive: content that looks like TLV stays a value
            var primitive = BerTlv.ParseTlv(new byte[] { 0x04, 0x03, 0x80, 0x01, 0x41 });
            // Only tags with bit 0x20 set in their first byte are parsed for children. 0x04 has it
            // clear, so its content stays a plain value.
            Assert.Empty(primitive[0].SubTlv);
            // 0x7F49 is a two-byte constructed tag, 0x30 a constructed universal tag
            var constructed = BerTlv.ParseTlv(Tlv(0x7F49, Tlv(0x30, Tlv(0x86, new byte[] { 0x41 }))));
            // 0x7F has all of its low five bits set, so the tag continues in the next byte and is
            // read as 0x7F49.
            Assert.Equal(0x7F49, constructed[0].Tag);
            Assert.Equal(0x86, constructed[0].SubTlv[0].SubTlv[0].Tag);
            Assert.Equal(new byte[] { 0x86, 0x01, 0x41 }, constructed[0].SubTlv[0].SubTlv[0].RawData);
            // an empty constructed node has no sub nodes; empty input gives no nodes
            Assert.Empty(BerTlv.ParseTlv(new byte[] { 0x60, 0x00 })[0].SubTlv);
            Assert.Empty(BerTlv.ParseTlv(new byte[0]));
        }

        [Theory]
        [InlineData(new byte[] { 0x9F })]                         // tag field cut off
        [InlineData(new byte[] { 0x9F, 0x82 })]                   // multi-byte tag not finished
        [InlineData(new byte[] { 0x80 })]                         // no length byte
        [InlineData(new byte[] { 0x80, 0x03, 0x01, 0x02 })]       // value shorter than its length
        [InlineData(new byte[] { 0x80, 0x82, 0x01 })]             // length bytes cut off
        [InlineData(new byte[] { 0x80, 0x85, 0, 0, 0, 0, 1, 0 })] // more length bytes than an int holds
        [InlineData(new byte[] { 0x80, 0x84, 0x80, 0, 0, 0 })]    // length with top bit set
        [InlineData(new byte[] { 0x60, 0x03, 0x80, 0x05, 0x41 })] // inner node longer than its parent
        public void BerTlvRejectsBrokenData(byte[] data)
        {
            // Each malformed input raises ArgumentException rather than returning partial nodes.
            Assert.Throws<ArgumentException>(() => BerTlv.ParseTlv(data));
        }

        [Theory]
        [InlineData(new byte[] { 0x61, 0x03, 0x80, 0x01, 0x41 })] // other outer tag
        [InlineData(new byte[] { 0x60, 0x00, 0x60, 0x00 })]       // two records
        [InlineData(new byte[0])]                                 // nothing read
        public void KvkTemplateGivesEmptyFieldsForOtherStructures(byte[] data)
        {
            // Anything other than a single 0x60 record leaves every field as an empty string.
            var kvk = new KVKVersicherungsdatenTemplate(data);
            Assert.Equal("", kvk.Krankenkassenname);
            Assert.Equal("", kvk.Familienname);
        }

        [Fact]
        public void KvkTemplateMissingFieldIsEmpty()
        {
            // A record without a given tag leaves that field empty and still fills the fields that
            // are present.
            var kvk = new KVKVersicherungsdatenTemplate(Tlv(0x60, Tlv(0x87, Din("Beck"))));
            Assert.Equal("Beck", kvk.Familienname);
            Assert.Equal("", kvk.Titel);
        }

        [Theory]
        [InlineData(null)]
        [InlineData(new byte[0])]
        public void CompressionGivesNullForNoData(byte[] data)
        {
            // Both directions give null for null or empty input instead of an empty array.
            Assert.Null(Compression.CompressGZIP(data));
            Assert.Null(Compression.DecompressGZIP(data));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void CompressionGivesNullForNoBase64(string text)
        {
            // Null or empty Base64 text also gives null.
            Assert.Null(Compression.DecompressGZIP(text));
        }

        [Fact]
        public void FileToolsMissingFileGivesEmptyResults()
        {
            var missing = Path.Combine(dir, "fehlt.bin");
            // A missing file gives an empty string and an empty array instead of an exception.
            Assert.Equal("", FileTools.BinFileToCompBase64String(missing));
            Assert.Empty(FileTools.BinFileToCompArray(missing));
        }

        [Fact]
        public void ServiceConfigKeepsExistingFile()
        {
            var file = Path.Combine(dir, "config.xml");
            File.WriteAllText(file, "<SampleConfig><Port>99</Port></SampleConfig>");

            var config = ServiceConfigBase.Load<SampleConfig>(file);

            // An existing file is read as it is. Fields it lacks keep their defaults, and the file
            // is not rewritten.
            Assert.Equal(99, config.Port);
            Assert.Equal("C:\\TI\\KA", config.KAPath);
            Assert.Equal("<SampleConfig><Port>99</Port></SampleConfig>", File.ReadAllText(file));
        }

        [Fact]
        public void DataTableAsQueryOnEmptyTableIsAtEof()
        {
            var q = new DataTableAsQuery(new DataTable());
            // On a table with no rows, First leaves the cursor at EOF straight away.
            q.First();
            Assert.True(q.EOF());
        }
    }
}
