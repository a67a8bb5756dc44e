/*
 * Exercises the program's non-UI classes directly, without any window. It covers parsing proxy
 * answers into dynamic results, turning card answers into card items, saving and loading client
 * settings, the proxy client factory singleton, quarter date arithmetic, serializing card data
 * read from an encoded byte structure, and reading patient names from an XML bundle. The static
 * constructor registers an encoding provider before any test runs, which the card data test
 * depends on. The settings and factory tests touch shared state, so the settings test puts back
 * what it found.
 */
using System;
using System.Linq;
using System.Text;
using Lanmeria.TIProxyService.Lib.API.Proxy;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Din66003;
using TI;
using TI.StaticClasses;
using Xunit;

namespace Lanmeria.Tests
{
    /// <summary>
    /// The program's (001, TI.exe) non-UI code, loaded under Mono without WPF.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Runs once before the first test in this class. Without the provider, the
        /// Encoding.GetEncoding call in KvkCardDataToJson would find no encoding for its code page.
        /// </summary>
        static ProgramTests()
        {
            Encoding.RegisterProvider(new Din66003EncodingProvider());
        }

        [Fact]
        public void RegisterClientAnswerParsesWithDynamicResult()
        {
            // as MainWindow.RegisterClient reads it
            var rv = ResultValue.ResultValueFromString(
                "{\"valid\":true,\"ValueResultType\":\"RegisterClientResponse\",\"value\":{\"Result\":{\"ClientId\":\"c-17\",\"Status\":1},\"Valid\":true,\"Error\":null},\"error\":null}");

            Assert.True(rv.valid);
            // Status arrives as a dynamic JSON value, so it is cast to int first and then to the
            // enum. The assertion shows that status 1 maps to RegisterClientStatus.OK.
            Assert.Equal(RegisterClientStatus.OK, (RegisterClientStatus)(int)rv.value.Result.Status);
            string clientid = rv.value.Result.ClientId;
            Assert.Equal("c-17", clientid);
        }

        [Fact]
        public void InvalidAnswerTakesFaultMessageFromFaultEx()
        {
            var rv = ResultValue.ResultValueFromString(
                "{\"valid\":false,\"ValueResultType\":\"FaultEx\",\"value\":{\"Result\":null,\"Valid\":false,\"Error\":{\"FaultEx\":{\"Message\":\"Karte gesperrt\"}}}," +
                "\"error\":{\"FaultEx\":{\"Message\":\"Konnektor\"},\"FaultMessage\":\"schon gesetzt\"}}");

            Assert.False(rv.valid);
            // value.Error has no FaultMessage key, so its message must come from the nested
            // FaultEx.Message. The top-level error keeps the FaultMessage it was given, even
            // though its FaultEx.Message differs.
            Assert.Equal("Karte gesperrt", rv.value.Error.FaultMessage);
            Assert.Equal("schon gesetzt", rv.error.FaultMessage);
            // Input that is not JSON yields null rather than an exception.
            Assert.Null(ResultValue.ResultValueFromString("kein JSON"));
        }

        [Fact]
        public void ConnectorCardsAnswerFillsCardItems()
        {
            // as MainWindow.UpdateCards and HBAStatusWindow.RefreshCarddata read it
            var rv = ResultValue.ResultValueFromString(
                "{\"valid\":true,\"ValueResultType\":\"Cards\",\"value\":{\"Result\":[" +
                "{\"CardType\":1,\"CardHolderName\":\"Erika Mustermann\",\"Kvnr\":\"X110411675\",\"CardHandle\":\"h1\",\"Iccsn\":\"8027\",\"SlotId\":\"1\",\"CtId\":\"CT1\",\"InsertTime\":\"2024-05-14T09:30:00\",\"CertificateExpirationDate\":null}," +
                "{\"CardType\":3,\"CardHolderName\":\"Dr. Hans Arzt\",\"Kvnr\":null,\"CardHandle\":\"h2\",\"Iccsn\":\"8028\",\"SlotId\":\"2\",\"CtId\":\"CT1\",\"InsertTime\":null,\"CertificateExpirationDate\":\"2027-01-31T00:00:00\"}" +
                "],\"Valid\":true}}");

            // Result is a JArray. Each element is handed over as dynamic so that CardDataItem can
            // read its properties by name.
            var cards = ((JArray)rv.value.Result).Select(x => new CardDataItem((dynamic)x)).ToList();

            // The numeric card types become names: 1 gives "EGK" and 3 gives "HBA".
            Assert.Equal(new[] { "EGK", "HBA" }, cards.Select(c => c.CardType));
            Assert.Equal("X110411675", cards[0].Versichertennummer);
            Assert.Equal(new DateTime(2024, 5, 14, 9, 30, 0), cards[0].InsertTime);
            // A null InsertTime stays null and does not fall back to a default date.
            Assert.Null(cards[1].InsertTime);
            Assert.Equal(new DateTime(2027, 1, 31), cards[1].CertExpirationDate);
        }

        [Fact]
        public void SettingsRoundTripEveryField()
        {
            // Saving writes to the real settings store. The current values are captured here so
            // that the finally block can restore them.
            var before = TIClientSettingsLoader.LoadSettings();
            try
            {
                var settings = new TIClientSettingsLoader.TIClientSettings
                {
                    WorkplaceID = "WP-Empfang",
                    modeOnline_Check = ModeOnline_Check.USER,
                    kartendaten_Filter = Kartendaten_Filter.AKTUELLES_QUARTAL,
                    eausignpreview_Filter = EAUSignPreview_Filter.NEVER,
                    erpsignpreview_Filter = ERPSignPreview_Filter.NEVER
                };
                Assert.True(TIClientSettingsLoader.SaveSettings(settings));
                // Comparing the serialized JSON of both objects checks every field at once,
                // including enum values.
                Assert.Equal(JsonConvert.SerializeObject(settings), JsonConvert.SerializeObject(TIClientSettingsLoader.LoadSettings()));

                // a null string deletes the stored value
                settings.WorkplaceID = null;
                Assert.True(TIClientSettingsLoader.SaveSettings(settings));
                Assert.Null(TIClientSettingsLoader.LoadSettings().WorkplaceID);
            }
            finally
            {
                // Restores the captured settings even if an assertion failed.
                TIClientSettingsLoader.SaveSettings(before);
            }
        }

        [Fact]
        public void ProxyClientFactoryReplacesClientOnlyOnNewWorkplace()
        {
            // The factory is looked up by name in the program assembly and used only through
            // reflection.
            var type = typeof(ResultValue).Assembly.GetType("TI.ProxyClientFactory");
            // Instance is static, so every call works on the same object.
            object factory = type.GetProperty("Instance").GetValue(null);
            Func<string, int> connect = wp => (int)type.GetMethod("ConnectProxy").Invoke(factory, new object[] { wp });
            Func<object> current = () => type.GetProperty("CurrentClient").GetValue(factory);

            // The return value is not checked, because it depends on which workplace the singleton
            // last saw.
            connect("WP-A");
            var first = current();
            Assert.NotNull(first);
            // Connecting again with the same workplace returns 0 and keeps the same client
            // instance.
            Assert.Equal(0, connect("WP-A"));
            Assert.Same(first, current());
            // A different workplace returns 1 and replaces the client.
            Assert.Equal(1, connect("WP-B"));
            Assert.NotSame(first, current());
        }

        [Theory]
        [InlineData("14.05.2024", 2, "01.04.2024", "30.06.2024")]
        [InlineData("01.01.2025", 1, "01.01.2025", "31.03.2025")]
        [InlineData("31.12.2024 23:59", 4, "01.10.2024", "31.12.2024")]
        public void QuarterDates(string date, int quarter, string first, string last)
        {
            // The tuple holds the quarter number, its first day and its last day. For example, a
            // May date lands in quarter 2, which spans April through June.
            var q = DateTools.QuartalFromDate(DateTime.Parse(date));
            Assert.Equal(quarter, q.Item1);
            Assert.Equal(DateTime.Parse(first), q.Item2);
            // In the third case the input carries a late evening time, yet the expected last day
            // has no time part. So Item3 is a plain date.
            Assert.Equal(DateTime.Parse(last), q.Item3);
        }

        [Fact]
        public void QuarterKeyOrdersAcrossYears()
        {
            // VSDMView asks for an online check when the stored proof is from an earlier quarter
            Assert.True(DateTools.QuartalFromDate(new DateTime(2024, 12, 20)).Item4 < DateTools.QuartalFromDate(new DateTime(2025, 1, 3)).Item4);
            // Item4 is a key that compares across years: the last quarter of one year sorts before
            // the first quarter of the next. Dates in the same quarter share a key.
            Assert.Equal(DateTools.QuartalFromDate(new DateTime(2025, 2, 1)).Item4, DateTools.QuartalFromDate(new DateTime(2025, 3, 31)).Item4);
        }

        [Fact]
        public void KvkCardDataToJson()
        {
            // Builds one tag-length-value entry: a tag byte, a length byte taken from the string
            // length, then the encoded text. The single length byte limits each entry to short
            // strings.
            Func<int, string, byte[]> tlv = (tag, s) => new byte[] { (byte)tag, (byte)s.Length }.Concat(Encoding.GetEncoding(20106).GetBytes(s)).ToArray();
            var inner = tlv(0x80, "AOK").Concat(tlv(0x85, "Anna")).Concat(tlv(0x87, "Beck")).ToArray();
            // The inner entries are wrapped in an outer tag whose length byte is the total inner
            // size, and the whole is then Base64 encoded.
            string asn1 = Convert.ToBase64String(new byte[] { 0x60, (byte)inner.Length }.Concat(inner).ToArray());

            // as VSDMView hands a KVK over by mailslot or return file
            var json = JObject.Parse("{\"kvk\":" + JsonConvert.SerializeObject(new KVKKartenDaten(asn1)) + "}");

            Assert.Equal("Beck", (string)json["kvk"]["KvkDaten"]["Familienname"]);
            Assert.Equal("Anna", (string)json["kvk"]["KvkDaten"]["Vorname"]);
            Assert.Equal("AOK", (string)json["kvk"]["KvkDaten"]["Krankenkassenname"]);
            // The serialized object keeps the original Base64 input alongside the parsed fields.
            Assert.Equal(asn1, (string)json["kvk"]["KVKASN1"]);
        }

        [Fact]
        public void ErpDataGivesPatientNames()
        {
            const string bundle = "<Bundle xmlns=\"http://hl7.org/fhir\"><type value=\"document\"/>" +
                "<entry><fullUrl value=\"http://pvs.praxis.local/fhir/Patient/1\"/><resource><Patient><id value=\"1\"/>" +
                "<name><use value=\"official\"/><family value=\"Königsstein\"/><given value=\"Ludger\"/><given value=\"Max\"/></name></Patient></resource></entry></Bundle>";

            // The explicit conversion to ERPDataEx exposes the patient names read from BundleXML.
            var erp = (ERPDataEx)new ERPData("160.000.100.000.001.05") { BundleXML = Encoding.UTF8.GetBytes(bundle) };

            Assert.Equal("Königsstein", erp.Name);
            // Only the first given name is returned, not the second.
            Assert.Equal("Ludger", erp.Vorname);
            // An ERPData without any BundleXML yields a null Name.
            Assert.Null(new ERPDataEx(new ERPData("160.000.100.000.002.02")).Name);

            // a bundle without a Patient, and a Patient without a name, give no names
            var noPatient = (ERPDataEx)new ERPData("160.000.100.000.003.96") { BundleXML = Encoding.UTF8.GetBytes("<Bundle xmlns=\"http://hl7.org/fhir\"><type value=\"document\"/></Bundle>") };
            Assert.Null(noPatient.Name);
            var noName = (ERPDataEx)new ERPData("160.000.100.000.004.93") { BundleXML = Encoding.UTF8.GetBytes("<Bundle xmlns=\"http://hl7.org/fhir\"><type value=\"document\"/>" +
                "<entry><fullUrl value=\"http://pvs.praxis.local/fhir/Patient/1\"/><resource><Patient><id value=\"1\"/></Patient></resource></entry></Bundle>") };
            Assert.Null(noName.Vorname);
        }
    }
}
