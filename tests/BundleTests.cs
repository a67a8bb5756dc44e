/*
 * Tests a library that turns an eAU input record (eaudata) into FHIR document bundles in two
 * profile versions, cancels them, writes them as XML or HTML, validates and stores base data,
 * derives fixed GUIDs and passes data through a memory-mapped file. Most tests fill a fresh input
 * from Sample, convert it with EAUBundle_102 or EAUBundle_110 (directly or through Build), and
 * then look up resources with First and Profile. Each instance owns a temporary directory, created
 * in the constructor and deleted in Dispose. xUnit makes a new instance for every test, so every
 * test gets its own directory and German culture.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Hl7.Fhir.Model;
using Lanmeria.Libs.Utils.TI;
using LanmeRia.EAUBundle;
using LanmeRia.FHIRBundle;
using LanmeRia.FHIRBundle.XML;
using Xunit;

namespace Lanmeria.Tests
{
    /// <summary>
    /// Implements IDisposable so xUnit calls Dispose after each test and the temporary directory is
    /// removed.
    /// </summary>
    public class BundleTests : IDisposable
    {
        /// <summary>
        /// A new random GUID per instance keeps the files of different tests in separate folders.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "bundletests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs before every test, because xUnit builds one instance per test.
        /// </summary>
        public BundleTests()
        {
            // The program runs on German Windows: the input's dates are German.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every file the tests wrote, so files such as the
            // memory-mapped one must already be closed by their using blocks.
            Directory.Delete(dir, true);
        }

        /// <summary>A made-up eAU input as the calling program hands it over (eaudata.xml).</summary>
        private static eaudata Sample()
        {
            // Fills every doctor and practice field the checks require, writes all dates as
            // day.month.year, and gives one diagnosis. Each call returns a new object, so tests
            // can change it freely.
            return new eaudata
            {
                Datum = "02.05.2024",
                Erstbescheinigung = "1",
                ArbeitsunfaeigSeit = "02.05.2024",
                VorausArbeitsunfaeig = "10.05.2024",
                FestgestelltAm = "03.05.2024",
                KBV_Pruefnummer = "Y/400/2401/36/999",
                Krankengeld = new eaudataKrankengeld { SiebteWoche = "0", Endbescheinigung = "0" },
                Krankenkasse = new eaudataKrankenkasse { IK = "101575519", Kostentraeger = "Musterkasse", BesonderePg = "00", Dmp = "00", Status = "1", Versicherungsbeginn = "01.01.2020" },
                Patient = new eaudataPatient { Patientennummer = "42", Name = "Berg", Vorname = "Erika", GebDatum = "15.03.1980", Strasse = "Hauptstraße", Hausnummer = "5", Plz = "10115", Ort = "Berlin", Nat = "D", Versichertennummer = "A123456789", Status = "00" },
                Arzt = new eaudataArzt { ArztNr = "7", LANR = "123456601", Name = "Huber", Vorname = "Hans", Prefix = "Dr. med." },
                KlinikPraxis = new eaudataKlinikPraxis { IK = "109876543", BSNr = "031234567", Name = "Praxis Huber", Strasse = "Lindenweg", Hausnummer = "3", Plz = "10117", Ort = "Berlin", Tel = "030 123456" },
                Diagnosen = new[] { new eaudataIcd { Value = "J06.9", Version = "2024", Sicherheit = "G", Lokalisation = "" } }
            };
        }

        /// <summary>
        /// Any version other than 102 selects the 1.1.0 builder, so theories that pass 110 take the
        /// else branch.
        /// </summary>
        private static Bundle Build(int version, eaudata data)
        {
            return version == 102 ? new EAUBundle_102().GetBundle(data) : new EAUBundle_110().GetBundle(data);
        }

        /// <summary>
        /// Returns the first resource of type T in entry order. First throws when there is none,
        /// which fails the calling test.
        /// </summary>
        private static T First<T>(Bundle b) where T : Resource
        {
            return b.Entry.Select(e => e.Resource).OfType<T>().First();
        }

        /// <summary>
        /// Single throws when a resource has no profile or more than one, so every call also checks
        /// for exactly one profile.
        /// </summary>
        private static string Profile(Resource r)
        {
            return r.Meta.Profile.Single();
        }

        // Job 1
        [Fact]
        public void Eau110BundleCarriesInputAndProfiles()
        {
            var b = new EAUBundle_110().GetBundle(Sample());

            // Profiles are canonical URLs with the version after a "|", here 1.1.0.
            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Bundle|1.1.0", Profile(b));
            Assert.Equal(Bundle.BundleType.Document, b.Type);
            var comp = Assert.IsType<Composition>(b.Entry[0].Resource);
            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Composition|1.1.0", Profile(comp));
            // The input date, given as day.month.year, comes out in FHIR year-month-day form.
            Assert.Equal("2024-05-02", comp.Date);
            // ERST is chosen because Erstbescheinigung is "1" and no final certificate is flagged.
            // The second coding follows it.
            Assert.Equal(new[] { "ERST", "e010" }, comp.Type.Coding.Select(c => c.Code));

            var pat = First<Patient>(b);
            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Patient|1.1.0", Profile(pat));
            Assert.Equal("1980-03-15", pat.BirthDate);
            Assert.Equal("Berg", pat.Name[0].Family);
            Assert.Equal("A123456789", pat.Identifier[0].Value);
            // The patient id is the GUID from patient number 42, table Patient, flag PADAT and the
            // practice IK (not the insurer IK), so the same patient in another practice gets
            // another id.
            Assert.Equal(IDtoGuid.GetGuidforID(42, IDtoGuid.TableIDs.Patient, IDtoGuid.TableIDFlag.PADAT, "109876543").ToString(), pat.Id);

            var arzt = First<Practitioner>(b);
            Assert.Equal("123456601", arzt.Identifier[0].Value);
            Assert.Equal("Dr. med.", arzt.Name[0].Prefix.Single());
            Assert.Equal("031234567", First<Organization>(b).Identifier[0].Value);
            var cov = First<Coverage>(b);
            Assert.Equal("101575519", cov.Payor[0].Identifier.Value);
            Assert.Equal("2020-01-01", cov.Period.Start);

            // The conditions are kept in entry order, so conds[0] is the first condition in the
            // bundle.
            var conds = b.Entry.Select(e => e.Resource).OfType<Condition>().ToList();
            // The onset period runs from ArbeitsunfaeigSeit to VorausArbeitsunfaeig.
            Assert.Equal("2024-05-02", ((Period)conds[0].Onset).Start);
            Assert.Equal("2024-05-10", ((Period)conds[0].Onset).End);
            // Single also proves that exactly one condition carries the 1.1.0 ICD profile.
            var icd = conds.Single(c => Profile(c).Contains("Condition_ICD|1.1.0"));
            // Version 1.1.0 uses the bfarm ICD-10-GM code system, while 1.0.2 uses the dimdi one
            // (see the 1.0.2 test).
            Assert.Equal("http://fhir.de/CodeSystem/bfarm/icd-10-gm", icd.Code.Coding[0].System);
            Assert.Equal("J06.9", icd.Code.Coding[0].Code);
            Assert.Equal("2024", icd.Code.Coding[0].Version);
        }

        // Job 2
        [Fact]
        public void Eau102BundleCarriesInputAndProfiles()
        {
            var b = new EAUBundle_102().GetBundle(Sample());

            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Bundle|1.0.2", Profile(b));
            var comp = Assert.IsType<Composition>(b.Entry[0].Resource);
            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Composition|1.0.2", Profile(comp));
            Assert.Equal("2024-05-02", comp.Date);
            var pat = First<Patient>(b);
            // In the 1.0.2 bundle the patient profile has its own version, 1.0.3.
            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Patient|1.0.3", Profile(pat));
            Assert.Equal("1980-03-15", pat.BirthDate);
            // Version 1.0.2 derives the patient id from another table and flag than 1.1.0, so ids
            // differ between the versions for the same input.
            Assert.Equal(IDtoGuid.GetGuidforID(42, IDtoGuid.TableIDs.fhir_patient, IDtoGuid.TableIDFlag.AddIKNRHash, "109876543").ToString(), pat.Id);
            Assert.Equal("123456601", First<Practitioner>(b).Identifier[0].Value);
            Assert.Equal("Praxis Huber", First<Organization>(b).Name);
            Assert.Equal("101575519", First<Coverage>(b).Payor[0].Identifier.Value);
            var icd = b.Entry.Select(e => e.Resource).OfType<Condition>().Single(c => Profile(c).Contains("Condition_ICD|1.0.2"));
            Assert.Equal("http://fhir.de/CodeSystem/dimdi/icd-10-gm", icd.Code.Coding[0].System);
            Assert.Equal("J06.9", icd.Code.Coding[0].Code);
        }

        // Job 3
        [Fact]
        public void StornoPointsAtCancelledBundle()
        {
            var eau = new EAUBundle_110();
            var b = eau.GetBundle(Sample());

            // The cancellation date is passed as a day.month.year string and appears converted in
            // the Composition date.
            var s = eau.CreateStorno(b, "11.05.2024");

            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Bundle|1.1.0", Profile(s));
            var comp = Assert.IsType<Composition>(s.Entry[0].Resource);
            Assert.Equal("e013", comp.Type.Coding[0].Code);
            Assert.Equal("2024-05-11", comp.Date);
            // The author reference is the urn:uuid form of the practitioner id from the cancelled
            // bundle.
            Assert.Equal("urn:uuid:" + First<Practitioner>(b).Id, comp.Author[0].Reference);
            Assert.Equal("Practitioner", comp.Author[0].Type);
            // The List's one entry is flagged deleted and names the cancelled bundle by its
            // identifier.
            var item = First<List>(s).Entry.Single();
            Assert.True(item.Deleted);
            Assert.Equal(b.Identifier.Value, item.Item.Identifier.Value);
            // The cancellation bundle has exactly four entries.
            Assert.Equal(4, s.Entry.Count);
        }

        // Job 4
        [Fact]
        public void BundleXmlParsesBack()
        {
            var b = new EAUBundle_110().GetBundle(Sample());

            // The XML string is turned back into UTF-8 bytes, because ParseBundle takes a byte
            // array.
            string xml = RenderHTML.BundleAsXML(b);
            var parsed = EAUBundleBase.ParseBundle(Encoding.UTF8.GetBytes(xml));

            // The root element opens the string at once, with the FHIR namespace and no XML
            // declaration before it.
            Assert.StartsWith("<Bundle xmlns=\"http://hl7.org/fhir\"", xml);
            Assert.Equal(b.Identifier.Value, parsed.Identifier.Value);
            Assert.Equal(b.Entry.Count, parsed.Entry.Count);
            // The title with its umlaut survives the UTF-8 round trip unchanged.
            Assert.Equal("Arbeitsunfähigkeit", ((Composition)parsed.Entry[0].Resource).Title);
        }

        // Job 5
        [Fact]
        public void BundleRendersThroughCallersStylesheet()
        {
            // The stylesheet picks the Composition title and the patient birth date by the FHIR
            // namespace. Excluding prefix f keeps that namespace out of the HTML.
            string xslt = Path.Combine(dir, "eau.xslt"), html = Path.Combine(dir, "eau.html");
            File.WriteAllText(xslt,
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:f=\"http://hl7.org/fhir\" exclude-result-prefixes=\"f\">" +
                "<xsl:template match=\"/\"><html><body><h1><xsl:value-of select=\"f:Bundle/f:entry/f:resource/f:Composition/f:title/@value\"/></h1>" +
                "<p><xsl:value-of select=\"f:Bundle/f:entry/f:resource/f:Patient/f:birthDate/@value\"/></p></body></html></xsl:template></xsl:stylesheet>");

            // Render returns true when it has written the output file.
            Assert.True(RenderHTML.Render(new EAUBundle_110().GetBundle(Sample()), xslt, html));

            byte[] bytes = File.ReadAllBytes(html);
            // The whole file is compared byte for byte. This proves there is no declaration and no
            // indentation, and that the umlaut is written as UTF-8.
            Assert.Equal("<html><body><h1>Arbeitsunfähigkeit</h1><p>1980-03-15</p></body></html>", Encoding.UTF8.GetString(bytes));
        }

        // Job 6
        [Fact]
        public void BaseDataSavesLoadsAndValidates()
        {
            // The base data is filled by hand, field by field, with the same made-up practice
            // values as Sample.
            var data = new BundleBaseData { KBV_Pruefnummer = "Y/400/2401/36/999" };
            data.Patient.Nachname = "Berg"; data.Patient.Vorname = "Erika"; data.Patient.Patientennummer = "42";
            data.Patient.Versichertennummer = "A123456789"; data.Patient.Status = "1"; data.Patient.GebDatum = "15.03.1980";
            data.Patient.Strasse = "Hauptstraße"; data.Patient.Hausnummer = "5"; data.Patient.Plz = "10115"; data.Patient.Ort = "Berlin";
            data.Krankenkasse.IK = "101575519"; data.Krankenkasse.Kostentraeger = "Musterkasse";
            data.Arzt.Nachname = "Huber"; data.Arzt.Vorname = "Hans"; data.Arzt.ArztNr = "7"; data.Arzt.LANR = "123456601";
            data.KlinikPraxis.Name = "Praxis Huber"; data.KlinikPraxis.BSNr = "031234567"; data.KlinikPraxis.IK = "109876543";
            data.KlinikPraxis.Strasse = "Lindenweg"; data.KlinikPraxis.Hausnummer = "3"; data.KlinikPraxis.Plz = "10117"; data.KlinikPraxis.Ort = "Berlin";
            string file = Path.Combine(dir, "basedata.xml");

            // Validate returns an empty string when no rule is broken.
            Assert.Equal(string.Empty, ValidateModel.Validate(data));
            // SavetoFile also writes a second file with ".json" added to the name, which is
            // checked below.
            data.SavetoFile(file);
            var loaded = BundleBaseData.LoadFromFile<BundleBaseData>(file);

            Assert.True(File.Exists(file + ".json"));
            Assert.Equal("Hauptstraße", loaded.Patient.Strasse);
            Assert.Equal("Huber", loaded.Arzt.Nachname);
            Assert.Equal(data.Datum, loaded.Datum);
            // The attester is never set here, so it stays null after saving and loading.
            Assert.Null(loaded.Attester);
        }

        // Job 6
        [Fact]
        public void GuidIsDeterministicFromIdTableFlagAndIK()
        {
            // Fixes the exact GUID for these four inputs. Any change in how IDtoGuid combines them
            // changes ids that are already stored.
            Assert.Equal(new Guid("abffdeac-044a-1de6-0300-08032a000000"),
                IDtoGuid.GetGuidforID(42, IDtoGuid.TableIDs.Patient, IDtoGuid.TableIDFlag.PADAT, "109876543"));
        }

        // Job 6
        [Fact]
        public void BundleIdentifierHelpers()
        {
            var b = new EAUBundle_110().GetBundle(Sample());
            // BundleIdentifierUuid returns the identifier value without its "urn:uuid:" prefix.
            Assert.Equal(b.Identifier.Value.Substring("urn:uuid:".Length), b.BundleIdentifierUuid());
            // Setting a prescription id fails while the identifier has the uuid system, and the
            // getter then returns an empty string.
            Assert.False(b.SetBundleIdentifier_PrescriptionId("160.000.000.000.000.01"));
            Assert.Equal(string.Empty, b.BundleIdentifier_PrescriptionId());

            // Switching the identifier to the prescription-id naming system, with no value yet,
            // lets the setter succeed.
            b.Identifier = new Identifier("https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId", null);
            Assert.True(b.SetBundleIdentifier_PrescriptionId("160.000.000.000.000.01"));
            Assert.Equal("160.000.000.000.000.01", b.BundleIdentifier_PrescriptionId());
            // With a non-uuid identifier, BundleIdentifierUuid falls back to the string of
            // Guid.Empty.
            Assert.Equal(Guid.Empty.ToString(), b.BundleIdentifierUuid());
        }

        // Job 7: the calling program's header and XML in, 001's result and file header out.
        [Fact]
        public void HandOverStructsThroughMemoryMap()
        {
            byte[] xml = Encoding.UTF8.GetBytes(RenderHTML.BundleAsXML(new EAUBundle_110().GetBundle(Sample())));
            // Marshal.SizeOf gives the struct's unmanaged size with its marshalled fields, the
            // same size ReadStructFromVA reads.
            int hsize = Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCHEADER));
            // Layout: the header is at 0 and the XML follows at hsize. The HTML slot (size 0)
            // starts after the XML, and the result starts 16 bytes after that. For XML of n bytes,
            // the XML fills hsize up to hsize+n and the result starts at hsize+n+16.
            var header = new MMFTIClient_EAU._EAUBUNDLEIPCHEADER
            {
                version = 1, maxsize = 200000, receiverIK = "10157551", offset_xml = hsize, size_xml = xml.Length,
                offset_html = hsize + xml.Length, size_html = 0, offset_result = hsize + xml.Length + 16
            };
            var result = new MMFTIClient_EAU._EAUBUNDLEIPCRESULT { version = 1, statuscode = 0, statustext = "OK", exceptiontext = "" };
            var fh = new MMFTIClient_EAU._EAUBUNDLE_FILEHEADER { version = 1, fileno = 0, datalen = 3, filetag = "signed", filename = "eau.p7s" };
            int rsize = Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLEIPCRESULT));
            // The file header starts one byte after the end of the result struct.
            result.offset_beginFH = header.offset_result + rsize + 1;

            // FileMode.Create makes or overwrites the file with a capacity of 200000 bytes, the
            // same value as maxsize.
            using (var mmf = MemoryMappedFile.CreateFromFile(Path.Combine(dir, "eau.mmf"), FileMode.Create, null, 200000))
            {
                // This view spans the whole map, so the header and the XML can both be written
                // through it.
                using (var va = mmf.CreateViewAccessor())
                {
                    MMFTIClient.WriteStructToVA(va, 0, ref header);
                    va.WriteArray(header.offset_xml, xml, 0, xml.Length);
                }

                MMFTIClient_EAU._EAUBUNDLEIPCHEADER read;
                // The read-only view covers only hsize bytes, just enough for the header struct.
                using (var va = mmf.CreateViewAccessor(0, hsize, MemoryMappedFileAccess.Read))
                    read = MMFTIClient.ReadStructFromVA<MMFTIClient_EAU._EAUBUNDLEIPCHEADER>(va, 0);
                // ReadFileData returns size_xml bytes from offset_xml, taken from the header read
                // back and not from the local struct.
                var bundle = EAUBundleBase.ParseBundle(MMFTIClient.ReadFileData(mmf, read.offset_xml, read.size_xml));

                // Each view is opened exactly at a struct's offset and length, so it writes at
                // position 0 of that view.
                using (var va = mmf.CreateViewAccessor(read.offset_result, rsize, MemoryMappedFileAccess.Write))
                    MMFTIClient.WriteStructToVA(va, 0, ref result);
                using (var va = mmf.CreateViewAccessor(result.offset_beginFH, Marshal.SizeOf(typeof(MMFTIClient_EAU._EAUBUNDLE_FILEHEADER)), MemoryMappedFileAccess.Write))
                    MMFTIClient.WriteStructToVA(va, 0, ref fh);

                // The receiver IK survives the marshalled string field unchanged.
                Assert.Equal("10157551", read.receiverIK);
                Assert.Equal(xml.Length, read.size_xml);
                Assert.Equal("Arbeitsunfähigkeit", ((Composition)bundle.Entry[0].Resource).Title);
                MMFTIClient_EAU._EAUBUNDLEIPCRESULT rread;
                using (var va = mmf.CreateViewAccessor(read.offset_result, rsize, MemoryMappedFileAccess.Read))
                    rread = MMFTIClient.ReadStructFromVA<MMFTIClient_EAU._EAUBUNDLEIPCRESULT>(va, 0);
                Assert.Equal("OK", rread.statustext);
                // ReadFileHeader opens the map at the given offset itself and returns the struct.
                var fread = MMFTIClient_EAU.ReadFileHeader(mmf, rread.offset_beginFH);
                // Comparing tuples checks all three fields in one assertion.
                Assert.Equal(("signed", "eau.p7s", 3), (fread.filetag, fread.filename, fread.datalen));
            }
        }

        // Rules: CheckData refuses missing doctor and practice fields and lists each one.
        [Theory]
        [InlineData(102, "Arzt.Name")]
        [InlineData(110, "Arzt.Name")]
        [InlineData(102, "Arzt.LANR")]
        [InlineData(110, "Arzt.ArztNr")]
        [InlineData(102, "KlinikPraxis.BSNr")]
        [InlineData(110, "KlinikPraxis.Ort")]
        public void CheckDataRefusesEmptyRequiredField(int version, string field)
        {
            var data = Sample();
            // A field path such as "Arzt.Name" splits into an eaudata property and a property of
            // the part it returns.
            string[] p = field.Split('.');
            object part = typeof(eaudata).GetProperty(p[0]).GetValue(data);
            // Only that one field is emptied, so the message can name it alone.
            part.GetType().GetProperty(p[1]).SetValue(part, "");

            // Assert.Throws needs the exact type Exception, so the builders throw the base type
            // and not a subclass.
            var ex = Assert.Throws<Exception>(() => Build(version, data));

            Assert.StartsWith("Bundle konnte wegen fehlender Eingabedaten nicht erzeugt werden!", ex.Message);
            // Each empty field is reported as "<path> ist leer!".
            Assert.Contains(field + " ist leer!", ex.Message);
        }

        [Theory]
        [InlineData(102)]
        [InlineData(110)]
        public void CheckDataRefusesNoInputAndListsAllMissing(int version)
        {
            // A null input is refused with the same exception type.
            Assert.Throws<Exception>(() => Build(version, null));
            var data = Sample();
            data.Arzt.Vorname = null;
            data.KlinikPraxis.Plz = null;

            // Both fields appear in one message, so the check collects every empty field before it
            // throws.
            var ex = Assert.Throws<Exception>(() => Build(version, data));

            Assert.Contains("Arzt.Vorname ist leer!", ex.Message);
            Assert.Contains("KlinikPraxis.Plz ist leer!", ex.Message);
        }

        // A null field with a check rule is reported invalid, required or optional, instead of
        // making the rule throw.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CheckDataFieldWithRuleRefusesNullField(bool allowempty)
        {
            // The private CheckDataField is looked up by its exact parameter list. The fifth
            // parameter is a bool passed by reference.
            var check = typeof(EAUBundleBase).GetMethod("CheckDataField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                new[] { typeof(string), typeof(string), typeof(bool), typeof(string), typeof(bool).MakeByRefType(), typeof(System.Collections.Generic.List<string>) }, null);
            // The arguments are a null value, the field name, the allowempty flag, a nine-digit
            // pattern, the by-reference flag set to true, and an empty list.
            var args = new object[] { null, "Arzt.LANR", allowempty, "^[0-9]{9}$", true, new System.Collections.Generic.List<string>() };

            // Invoke writes the by-reference result back into args[4]. Starting it at true means a
            // false proves the method cleared it.
            check.Invoke(new EAUBundleBase(), args);

            Assert.False((bool)args[4]);
        }

        // Krankengeld is optional: absent counts as not set (1.1.0 read it without "?.").
        [Theory]
        [InlineData(102, "1", null, "ERST")]
        [InlineData(110, "1", null, "ERST")]
        [InlineData(110, "0", null, "FOLGE")]
        [InlineData(110, "1", "1", "ERST_END")]
        [InlineData(110, "0", "1", "FOLGE_END")]
        public void AuTypeFromFirstAndFinalCertificate(int version, string erst, string end, string type)
        {
            var data = Sample();
            data.Erstbescheinigung = erst;
            // Krankengeld is set only when a final certificate is tested, so the other rows check
            // that a null Krankengeld is accepted.
            data.Krankengeld = end == null ? null : new eaudataKrankengeld { Endbescheinigung = end };

            var b = Build(version, data);

            Assert.Equal(type, ((Composition)b.Entry[0].Resource).Type.Coding[0].Code);
            var onset = (Period)b.Entry.Select(e => e.Resource).OfType<Condition>().First().Onset;
            // Only a first certificate puts the start date into the onset. A follow-up certificate
            // leaves Start null.
            Assert.Equal(erst == "1" ? "2024-05-02" : null, onset.Start);
        }

        [Theory]
        [InlineData(102, "V", "provisional")]
        [InlineData(102, "A", "confirmed")]
        [InlineData(110, "V", "provisional")]
        [InlineData(110, "A", "refuted")]
        [InlineData(110, "Z", "differential")]
        [InlineData(110, null, "confirmed")]
        public void DiagnosisCertaintyGivesVerificationStatus(int version, string sicherheit, string status)
        {
            var data = Sample();
            // The second diagnosis has an empty code. Single below proves it produces no ICD
            // condition.
            data.Diagnosen = new[] { new eaudataIcd { Value = "J06.9", Sicherheit = sicherheit }, new eaudataIcd { Value = "" } };

            var icd = Build(version, data).Entry.Select(e => e.Resource).OfType<Condition>().Where(c => Profile(c).Contains("Condition_ICD")).Single();

            // V gives provisional in both versions. A gives confirmed in 1.0.2 but refuted in
            // 1.1.0, Z gives differential, and no certainty gives confirmed.
            Assert.Equal(status, icd.VerificationStatus.Coding[0].Code);
            // The coding extension is present only when a certainty was given.
            Assert.Equal(sicherheit != null, icd.Code.Coding[0].Extension.Any());
        }

        // A deputy of Typ 2 makes the doctor one in training and attests; the cancellation keeps the doctor.
        [Theory]
        [InlineData(102)]
        [InlineData(110)]
        public void AttesterTyp2IsLegalAttester(int version)
        {
            var data = Sample();
            // Typ 2 marks the deputy whose role the test comment describes.
            data.Attester = new eaudataAttester { Typ = 2, ArztNr = "8", LANR = "654321601", Name = "Vogel", Vorname = "Vera" };

            var b = Build(version, data);
            var docs = b.Entry.Select(e => e.Resource).OfType<Practitioner>().ToList();
            var comp = (Composition)b.Entry[0].Resource;

            Assert.Equal(2, docs.Count);
            // docs[0] is the doctor from Arzt, who now carries the training qualification code and
            // text.
            Assert.Equal("03", docs[0].Qualification[0].Code.Coding[0].Code);
            Assert.Equal("Arzt in Weiterbildung", docs[0].Qualification[1].Code.Text);
            // The attester party points at the second practitioner, the deputy.
            Assert.Equal("urn:uuid:" + docs[1].Id, comp.Attester.Single().Party.Reference);
            var storno = version == 102 ? new EAUBundle_102().CreateStorno(b) : new EAUBundle_110().CreateStorno(b);
            // The cancellation keeps the doctor from Arzt as its first practitioner, not the
            // deputy.
            Assert.Equal(docs[0].Id, First<Practitioner>(storno).Id);
            // Without a date argument, CreateStorno dates the cancellation with the current UTC
            // day.
            Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), ((Composition)storno.Entry[0].Resource).Date);
        }

        // Optional parts: without attester, further steps, free text and coverage dates none of them appears.
        [Theory]
        [InlineData(102)]
        [InlineData(110)]
        public void OptionalPartsOnlyWhenGiven(int version)
        {
            var data = Sample();
            // An empty Versicherungsbeginn must lead to no coverage period.
            data.Krankenkasse.Versicherungsbeginn = "";
            var plain = Build(version, data);
            // The same object is changed after plain is built, so full also keeps the empty
            // Versicherungsbeginn.
            data.Durchgangsarzt = "1"; data.LeistungenZurMedReh = "1"; data.StufenweiseWiedereingl = "1";
            data.Sonstige = "Physiotherapie"; data.Diagnosetext = "Erkältung"; data.Arzt.ASVTeamnummer = "001234567";
            var full = Build(version, data);

            Assert.Null(First<Coverage>(plain).Period);
            // The wop extension of the coverage carries the code "00".
            Assert.Equal("00", ((Coding)First<Coverage>(plain).Extension.Single(x => x.Url.EndsWith("/wop")).Value).Code);
            Assert.Empty(((Composition)plain.Entry[0].Resource).Attester);
            // Without the optional inputs, the Composition has no attester and no further-steps or
            // free-text sections.
            Assert.DoesNotContain(((Composition)plain.Entry[0].Resource).Section, s => s.Code.Coding[0].Code == "AU_weiter" || s.Code.Coding[0].Code == "ICD_Text");
            var codes = ((Composition)full.Entry[0].Resource).Section.Select(s => s.Code.Coding[0].Code).ToList();
            // The three flags and Sonstige each give one AU_weiter section, four in all.
            Assert.Equal(4, codes.Count(c => c == "AU_weiter"));
            Assert.Single(codes, "ICD_Text");
            // Diagnosetext gives one ICD_Text section, and the ASVTeamnummer gives one
            // FOR_PractitionerRole section.
            Assert.Single(codes, "FOR_PractitionerRole");
            // The Sonstige text ends up as the code text of the ServiceRequest coded "sonstige".
            Assert.Equal("Physiotherapie", full.Entry.Select(e => e.Resource).OfType<ServiceRequest>().Single(r => r.Code.Coding[0].Code == "sonstige").Code.Text);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("kein XML")]
        [InlineData("<Patient xmlns=\"http://hl7.org/fhir\"><id value=\"1\"/><name><family value=\"Berg\"/></name></Patient>")]
        [InlineData("<Bundle xmlns=\"http://hl7.org/fhir\"><type value=\"kaputt\"/></Bundle>")]
        public void ParseBundleGivesNullForNonBundle(string input)
        {
            // A null input, text that is not XML, a resource that is not a Bundle, and a Bundle
            // with an invalid type each give null instead of an exception.
            Assert.Null(EAUBundleBase.ParseBundle(input == null ? null : Encoding.UTF8.GetBytes(input)));
        }

        [Fact]
        public void BaseDataLoadRefusesInvalidModel()
        {
            // A default base data object with a five-digit IK breaks several rules at once.
            var data = new BundleBaseData();
            data.Krankenkasse.IK = "12345";
            // ToString yields the XML that LoadFromXMLString reads.
            string xml = data.ToString();

            // Loading validates the model and throws a ValidationException that lists the broken
            // rules.
            var ex = Assert.Throws<ValidationException>(() => BundleBaseData.LoadFromXMLString<BundleBaseData>(xml));

            // Each entry names the class and the property, for example the insurer's IK and the
            // Nachname on NameBase.
            Assert.Contains("Krankenkasse: IK:", ex.Message);
            Assert.Contains("NameBase: Nachname:", ex.Message);
            // A null stream gives null and not an exception.
            Assert.Null(BundleBaseData.LoadFromStream<BundleBaseData>(null));
        }

        [Fact]
        public void GuidWithoutNineDigitIKUsesMarkers()
        {
            // Fixes the GUID for an empty IK. Inputs without a nine-digit IK still map to one
            // fixed value.
            Assert.Equal(new Guid("abffdeac-ffff-ffff-ff00-ff0001000000"), IDtoGuid.GetGuidforID(1, IDtoGuid.TableIDs.NOTDEF, IDtoGuid.TableIDFlag.KEY, ""));
        }
    }
}
