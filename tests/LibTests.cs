/*
 * Tests library code that needs no service process. It covers writing the letter XML from a
 * ClinicalDocument, moving KIM mails between MimeKit, System.Net.Mail, DTO and LiteDB forms,
 * parsing card documents into EGKCardData and event XML into CardEventArgs, saving and loading the
 * configuration, and enum value mappings. xUnit creates a new instance for each test, so the
 * constructor and Dispose give every test its own temporary folder for the files it writes. The
 * static helpers build the XML inputs: Pvd, Avd and Gvd use one shared namespace, and ParseEvent
 * wraps parameters into an Event for XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Lanmeria.Libs.Utils;
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.TIProxyService.Lib;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result;
using Lanmeria.TIProxyService.Lib.ConnectorClasses;
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.DB.Model;
using Lanmeria.TIProxyService.Lib.eArztBrief;
using Lanmeria.TIProxyService.Lib.ENUM;
using Lanmeria.TIProxyService.Lib.XML;
using LiteDB;
using MimeKit;
using Newtonsoft.Json;
using Xunit;
using static Lanmeria.TIProxyService.Lib.ENUM.TIEnums;

namespace Lanmeria.Tests
{
    public class LibTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format, 32 hex digits without dashes, gives each test instance a folder
        /// that no other run shares.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "libtests_" + Guid.NewGuid().ToString("N"));

        public LibTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive delete, so the config and database files a test leaves behind go with the
            // folder.
            Directory.Delete(dir, true);
        }

        const string Vsd = "http://ws.gematik.de/fa/vsdm/vsd/v5.2";

        /// <summary>
        /// The birth parameter lets a test pass a badly formatted date. The default is the compact
        /// year-month-day form the parser reads.
        /// </summary>
        static string Pvd(string birth = "19700102") =>
            $"<UC_PersoenlicheVersichertendatenXML xmlns=\"{Vsd}\"><Versicherter><Versicherten_ID>A123456789</Versicherten_ID>" +
            $"<Person><Geburtsdatum>{birth}</Geburtsdatum><Vorname>Jörg</Vorname><Nachname>Müller</Nachname></Person></Versicherter></UC_PersoenlicheVersichertendatenXML>";

        /// <summary>
        /// The given inner XML goes inside Versicherungsschutz, so each test chooses which of the
        /// begin, end and cost-bearer elements exist.
        /// </summary>
        static string Avd(string schutz) =>
            $"<UC_AllgemeineVersicherungsdatenXML xmlns=\"{Vsd}\"><Versicherter><Versicherungsschutz>{schutz}</Versicherungsschutz></Versicherter></UC_AllgemeineVersicherungsdatenXML>";

        const string Gvd = "<UC_GeschuetzteVersichertendatenXML xmlns=\"http://ws.gematik.de/fa/vsdm/vsd/v5.2\"><Versichertenart>1</Versichertenart></UC_GeschuetzteVersichertendatenXML>";

        /// <summary>
        /// E is the code that EGKCardData maps to a PNErgebnis. TS is read as a yyyyMMddHHmmss
        /// timestamp into PNTimestamp.
        /// </summary>
        static string Pn(int e) =>
            $"<PN xmlns=\"http://ws.gematik.de/fa/vsdm/pnw/v1.0\"><TS>20240131123045</TS><E>{e}</E><PZ>WjEyMzQ1</PZ></PN>";

        /// <summary>
        /// Builds a whole Event element in the namespace of the event type, with a fixed type,
        /// severity and subscription id, and lets XmlSerializer fill the Event object.
        /// </summary>
        static Event ParseEvent(string parameters, string topic = "CARD/INSERTED") =>
            (Event)new XmlSerializer(typeof(Event)).Deserialize(new StringReader(
                "<Event xmlns=\"http://ws.gematik.de/conn/EventService/v7.2\"><Topic>" + topic + "</Topic><Type>Operation</Type>" +
                "<Severity>Info</Severity><SubscriptionID>sub-7</SubscriptionID><Message>" + parameters + "</Message></Event>"));

        /// <summary>
        /// One key/value pair for the Message element of an event.
        /// </summary>
        static string Param(string key, string value) => $"<Parameter><Key>{key}</Key><Value>{value}</Value></Parameter>";

        /// <summary>
        /// BirthTime uses the dotted day.month.year form. The writer must turn it into
        /// year-month-day digits, as both CDA tests assert.
        /// </summary>
        static Person_ Person(string family, string given) => new Person_ { Family = family, Given = given, Prefix = "Dr.", GenderCode = "M", BirthTime = "02.01.1970" };

        // --- one test per job ---

        [Fact]
        public void CdaWriterWritesLetterHeader()
        {
            // The organization given to the constructor appears both as the patient's provider
            // organization and as the custodian, as the assertions below show.
            var praxis = new Organization_ { Id = new RootExtension_ { Root = "1.2.276.0.76.4.17", Extension = "123456700" }, Name = "Praxis Dr. Groß", Address = new Address_ { StreetName = "Hauptstraße 1", PostalCode = "80331", City = "München" } };
            var cd = new ClinicalDocument(praxis)
            {
                Id = new RootExtension_ { Root = "1.2.276.0.76.3.1.1", Extension = "brief-1" },
                Title = "Arztbrief",
                Patient = new Patient_ { Id = new RootExtension_ { Root = "1.2.276.0.76.4.8", Extension = "A123456789" }, Person = Person("Müller", "Jörg"), Address = new Address_ { City = "Köln" } },
                Author = new Author_ { Id = new RootExtension_ { Root = "1.2.276.0.76.4.16", Extension = "999999900" }, Person = Person("Groß", "Anna") },
                LegalAuthenticator = new LegalAuthenticator_ { LANR = "999999900", BSNR = "123456700", AssignedPerson = Person("Groß", "Anna") },
                Participant = new Participant_ { eGKNummer = "A123456789", AssociatedPerson = Person("Müller", "Jörg"), ScopingOrganization = new Organization_ { Name = "AOK Bayern" } },
            };

            XmlDocument xml = ClinicalDocumentXMLWriter.Write(cd);

            var ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("h", "urn:hl7-org:v3");
            // The null-conditional means a path that matches nothing yields null. A missing node
            // therefore shows up as an Equal failure and not as a NullReferenceException.
            string V(string path) => xml.SelectSingleNode(path, ns)?.Value;
            Assert.Equal("ClinicalDocument", xml.DocumentElement.LocalName);
            Assert.Equal("brief-1", V("/h:ClinicalDocument/h:id/@extension"));
            Assert.Equal("Arztbrief", V("/h:ClinicalDocument/h:title/text()"));
            // effectiveTime holds the UTC day of writing as yyyyMMdd.
            Assert.Equal(DateTime.UtcNow.ToString("yyyyMMdd"), V("/h:ClinicalDocument/h:effectiveTime/@value"));
            Assert.Equal("A123456789", V("//h:recordTarget/h:patientRole/h:id/@extension"));
            Assert.Equal("Müller", V("//h:patientRole/h:patient/h:name/h:family/text()"));
            Assert.Equal("19700102", V("//h:patientRole/h:patient/h:birthTime/@value"));
            Assert.Equal("Köln", V("//h:patientRole/h:addr/h:city/text()"));
            Assert.Equal("Praxis Dr. Groß", V("//h:patientRole/h:providerOrganization/h:name/text()"));
            Assert.Equal("Anna", V("//h:author/h:assignedAuthor/h:assignedPerson/h:name/h:given/text()"));
            Assert.Equal("München", V("//h:custodian//h:representedCustodianOrganization/h:addr/h:city/text()"));
            // The legal authenticator gets two ids in this order: the LANR first, then the BSNR.
            Assert.Equal(new[] { "999999900", "123456700" }, xml.SelectNodes("//h:legalAuthenticator/h:assignedEntity/h:id/@extension", ns).Cast<XmlNode>().Select(n => n.Value));
            Assert.Equal("A123456789", V("//h:participant/h:associatedEntity/h:id/@extension"));
            Assert.Equal("AOK Bayern", V("//h:participant//h:scopingOrganization/h:name/text()"));
        }

        // The birth date is read in its own format, not in the machine's culture.
        [Theory]
        [InlineData("19700102")]
        [InlineData("02.01.1970")]
        public void CdaWriterReadsBirthDateWhateverTheCulture(string birth)
        {
            // The culture belongs to the thread, so it is saved and restored in finally. Otherwise
            // later tests on this thread would run under en-US.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                var person = Person("Müller", "Jörg");
                person.BirthTime = birth;
                var cd = new ClinicalDocument(new Organization_ { Name = "Praxis" })
                {
                    // Author, legal authenticator and participant stay empty. The writer must
                    // still succeed, and only the birth date is checked.
                    Patient = new Patient_ { Person = person }, Author = new Author_(), LegalAuthenticator = new LegalAuthenticator_(), Participant = new Participant_()
                };

                XmlDocument xml = ClinicalDocumentXMLWriter.Write(cd);

                var ns = new XmlNamespaceManager(xml.NameTable);
                ns.AddNamespace("h", "urn:hl7-org:v3");
                Assert.Equal("19700102", xml.SelectSingleNode("//h:patientRole/h:patient/h:birthTime/@value", ns).Value);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void KimMailFromMimeToMailMessageAndDtoRoundTrip()
        {
            var mime = new MimeMessage();
            mime.From.Add(new MailboxAddress("Praxis Groß", "praxis@kim.example"));
            mime.To.Add(new MailboxAddress("Klinik", "klinik@kim.example"));
            mime.Cc.Add(new MailboxAddress("", "kopie@kim.example"));
            mime.Subject = "Befund Müller";
            mime.MessageId = "abc-1@kim.example";
            mime.Date = new DateTimeOffset(2024, 1, 31, 12, 30, 0, TimeSpan.FromHours(1));
            mime.Headers.Add("X-KIM-Dienstkennung", "Arztbrief;VHitG-Versand;V1.2");
            var builder = new BodyBuilder { TextBody = "Sehr geehrte Kollegin" };
            builder.Attachments.Add("befund.pdf", new byte[] { 1, 2, 3, 4 });
            mime.Body = builder.ToMessageBody();

            // An explicit conversion turns the MimeKit message into the library's mail type,
            // including the address lists, the custom KIM header and the attachments.
            var kmm = (KimMailMessage)mime;

            Assert.Equal("praxis@kim.example", kmm.From.Address);
            Assert.Equal("Praxis Groß", kmm.From.DisplayName);
            Assert.Equal(new[] { "klinik@kim.example" }, kmm.To.Select(a => a.Address));
            Assert.Equal("kopie@kim.example", kmm.Cc.Single().Address);
            Assert.Equal("abc-1@kim.example", kmm.ServerMessageId);
            Assert.Equal("Arztbrief;VHitG-Versand;V1.2", kmm.KimDienstkennung);
            // The header's clock time is kept and its offset dropped, so Date equals the time as
            // written, with no shift to UTC or local time.
            Assert.Equal(new DateTime(2024, 1, 31, 12, 30, 0), kmm.Date);
            Assert.Equal("befund.pdf", kmm.Attachments.Single().FileName);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, kmm.Attachments.Single().Data);

            // A second conversion yields a System.Net.Mail message. Disposing it also releases the
            // attachment's content stream read below.
            using (var mm = (System.Net.Mail.MailMessage)kmm)
            {
                Assert.Equal("praxis@kim.example", mm.From.Address);
                Assert.Equal("Befund Müller", mm.Subject);
                // TrimEnd is needed because the body may gain a trailing line break through MIME
                // encoding.
                Assert.Equal("Sehr geehrte Kollegin", mm.Body.TrimEnd());
                Assert.Equal("kopie@kim.example", mm.CC.Single().Address);
                var att = mm.Attachments.Single();
                Assert.Equal("befund.pdf", att.Name);
                var ms = new MemoryStream();
                att.ContentStream.CopyTo(ms);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, ms.ToArray());
            }

            // ids as the database gives them
            kmm.Id = ObjectId.NewObjectId();
            kmm.Attachments[0].Id = ObjectId.NewObjectId();
            kmm.Attachments[0].MailId = kmm.Id;
            kmm.Status = KimMailMessageStatus.INBOX;
            // The DTO carries ids as strings and attachment sizes, not contents. Converting back
            // restores the ids but leaves the attachment's Data null.
            var dto = new DTO_KimMailMessage(kmm);
            Assert.Equal(kmm.Id.ToString(), dto.MailId);
            Assert.Equal(4, dto.Attachments.Single().Size);

            var back = new KimMailMessage(dto);
            Assert.Equal(kmm.Id, back.Id);
            Assert.Equal("Praxis Groß", back.From.DisplayName);
            Assert.Equal("klinik@kim.example", back.To.Single().Address);
            Assert.Equal("Befund Müller", back.Subject);
            Assert.Equal(kmm.Attachments[0].Id, back.Attachments.Single().Id);
            Assert.Null(back.Attachments[0].Data);
        }

        [Fact]
        public void KimMailFromMimeKeepsForwardedMailAttachment()
        {
            var forwarded = new MimeMessage();
            forwarded.From.Add(new MailboxAddress("Labor", "labor@kim.example"));
            forwarded.Subject = "Laborwerte";
            forwarded.Body = new TextPart("plain") { Text = "Kalium normal" };
            var mime = new MimeMessage();
            mime.From.Add(new MailboxAddress("Praxis Groß", "praxis@kim.example"));
            mime.To.Add(new MailboxAddress("Klinik", "klinik@kim.example"));
            mime.Subject = "WG: Laborwerte";
            var builder = new BodyBuilder { TextBody = "siehe Anhang" };
            // The forwarded mail is attached as a message part with a file name. The conversion
            // must turn it into attachment bytes that MimeMessage.Load can parse back into the
            // original mail.
            builder.Attachments.Add(new MessagePart { Message = forwarded, ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = "Laborwerte.eml" } });
            mime.Body = builder.ToMessageBody();

            var kmm = (KimMailMessage)mime;

            var att = kmm.Attachments.Single();
            Assert.Equal("Laborwerte.eml", att.FileName);
            var back = MimeMessage.Load(new MemoryStream(att.Data));
            Assert.Equal("Laborwerte", back.Subject);
            Assert.Equal("Kalium normal", back.TextBody.TrimEnd());
        }

        [Fact]
        public void KimAccountsAndMailsStoredInLiteDb()
        {
            var file = Path.Combine(dir, "kim.db");
            var dtoAccount = new DTO_KimAccount { KimAddress = "praxis@kim.example", UserName = "praxis", CM_SmtpPort = 465, WorkplaceId = new List<string> { "WP1" } };
            // The password is set on the stored account entity after it is built from the DTO.
            var account = new KimMailAccount(dtoAccount) { Password = "geheim" };
            var mail = new KimMailMessage { Subject = "Entwurf", Status = KimMailMessageStatus.draft, Direction = KimMailMessageDirection.outgoing, KimMailAccount = account };
            mail.To.Add(new KimMailAddress("klinik@kim.example"));
            mail.Attachments.Add(new KimMailAttachment { FileName = "a.txt", Data = Encoding.UTF8.GetBytes("Hallo") });

            // The first database is disposed before the second is opened, so the reads below come
            // from the file on disk and not from the first instance's memory.
            using (var db = new LiteDatabase(file))
            {
                db.GetCollection<KimMailAccount>("accounts").Insert(account);
                db.GetCollection<KimMailMessage>("mails").Insert(mail);
            }
            // Insert assigned the Id on the entity itself, and the finds below use it.
            Assert.NotNull(account.Id);

            using (var db = new LiteDatabase(file))
            {
                var readAccount = db.GetCollection<KimMailAccount>("accounts").FindById(account.Id);
                Assert.Equal("praxis@kim.example", readAccount.KimAddress);
                Assert.Equal(465, readAccount.CM_SmtpPort);
                Assert.Equal(new[] { "WP1" }, readAccount.WorkplaceId);

                var readMail = db.GetCollection<KimMailMessage>("mails").FindById(mail.Id);
                Assert.Equal("Entwurf", readMail.Subject);
                // Saved as draft but read back as DRAFT, because both names share one value (see
                // NamesOfOneStateShareItsValue).
                Assert.Equal(KimMailMessageStatus.DRAFT, readMail.Status);
                Assert.Equal(KimMailMessageDirection.outgoing, readMail.Direction);
                Assert.Equal("klinik@kim.example", readMail.To.Single().Address);
                // The mail refers to its account, so the id read back matches the id of the stored
                // account.
                Assert.Equal(account.Id, readMail.KimMailAccount.Id);
                var att = readMail.Attachments.Single();
                Assert.Equal("a.txt", att.FileName);
                // A size of 5 is the UTF-8 byte count of "Hallo". It is kept even though the
                // content is dropped.
                Assert.Equal(5, att.Size);
                Assert.Null(att.Data); // content is not stored with the mail

                Assert.Equal(account.Id.ToString(), new DTO_KimAccount(readAccount).AccountId);
                Assert.Equal(account.Id.ToString(), new DTO_KimMailMessage(readMail).AccountId);
            }
        }

        [Fact]
        public void EgkCardDataFromCardDocuments()
        {
            // Gives a begin, an end, and a cost bearer with a separate billing cost bearer nested
            // inside it, so each maps to its own property.
            var avd = Avd("<Beginn>20200101</Beginn><Ende>20301231</Ende><Kostentraeger><Kostentraegerkennung>108310400</Kostentraegerkennung>" +
                          "<AbrechnenderKostentraeger><Kostentraegerkennung>109519005</Kostentraegerkennung></AbrechnenderKostentraeger></Kostentraeger>");

            // All four documents are given, and code 2 in the last one maps to the
            // no-update-needed result.
            var cd = new EGKCardData(Pvd(), avd, Gvd, Pn(2));

            Assert.Equal("A123456789", cd.VersichertenID);
            Assert.Equal("Müller", cd.Name);
            Assert.Equal("Jörg", cd.Vorname);
            Assert.Equal(new DateTime(1970, 1, 2), cd.Geburtsdatum);
            Assert.Equal(new DateTime(2020, 1, 1), cd.VersicherungsschutzBeginn);
            Assert.Equal(new DateTime(2030, 12, 31), cd.VersicherungsschutzEnde);
            Assert.Equal("108310400", cd.KostentraegerKostentraegerkennung);
            Assert.Equal("109519005", cd.AbrechnenderKostentraegerKostentraegerkennung);
            Assert.Equal(PNErgebnis.KEINE_AKTUALISIERUNG_ERFORDERLICH, cd.PNStatus);
            Assert.Equal(new DateTime(2024, 1, 31, 12, 30, 45), cd.PNTimestamp);
            // The third document is kept as the raw XML string, without any parsing.
            Assert.Equal(Gvd, cd.UC_GeschuetzteVersichertendatenXML);

            // The info object copies the identifying fields, the last read time and the PN status
            // from the card data.
            IEGKCardInfo info = EGKCardInfo.InfoFromEGKCardData(cd);
            Assert.Equal("A123456789", info.VersichertenID);
            Assert.Equal("Müller", info.Name);
            Assert.Equal(cd.LastRead, info.LastRead);
            Assert.Equal(cd.PNStatus, info.PNStatus);
            Assert.Equal(new DateTime(2030, 12, 31), ((EGKCardInfo)info).VersicherungsschutzEnde);
        }

        [Fact]
        public void CardInsertedEventFillsCardEventArgs()
        {
            // Nine parameters are given, and all nine must appear in MessageParams as well as fill
            // the typed fields.
            var ev = ParseEvent(Param("CardHandle", "H-42") + Param("CardType", "EGK") + Param("ICCSN", "8027612345") + Param("CtID", "CT1") +
                                Param("SlotID", "2") + Param("InsertTime", "2024-01-31T12:30:45") + Param("CardHolderName", "Jörg Müller") +
                                Param("KVNR", "A123456789") + Param("CertExpirationDate", "2029-12-31"));

            Assert.Equal(EventType.Operation, ev.Type);
            Assert.Equal(EventSeverityType.Info, ev.Severity);

            var args = new CardEventArgs(ev);
            Assert.Equal("CARD/INSERTED", args.Topic);
            Assert.Equal("Operation", args.Type);
            Assert.Equal("Info", args.Severity);
            Assert.Equal("sub-7", args.SubscriptionID);
            Assert.Equal("H-42", args.CardHandle);
            // CardType holds the enum's description string. For EGK the text equals the raw value.
            Assert.Equal(CardTypeEnum.EGK.GetDescription(), args.CardType);
            Assert.Equal("CT1", args.CtID);
            Assert.Equal("2", args.SlotID);
            Assert.Equal("Jörg Müller", args.CardHolderName);
            Assert.Equal("A123456789", args.KVNR);
            // InsertTime is parsed from the ISO date-time string and CertExpirationDate from the
            // date-only string.
            Assert.Equal(new DateTime(2024, 1, 31, 12, 30, 45), args.InsertTime);
            Assert.Equal(new DateTime(2029, 12, 31), args.CertExpirationDate);
            Assert.Equal(9, args.MessageParams.Count);
            Assert.Equal("8027612345", args.MessageParams["ICCSN"]);

            // EventMessageArgs gives the same parameter dictionary without the card fields.
            var plain = new EventMessageArgs(ev);
            Assert.Equal("H-42", plain.MessageParams["CardHandle"]);
        }

        [Fact]
        public void ErrorGuidanceForListedAndUnknownCode()
        {
            // A listed code returns guidance text and an unlisted code returns null, not an empty
            // string.
            Assert.StartsWith("Die eGK ist fehlerhaft/defekt.", ErrorCodes.GetHAW(105));
            Assert.Null(ErrorCodes.GetHAW(4711));
        }

        [Fact]
        public void ServiceConfigSavedAndLoaded()
        {
            var file = Path.Combine(dir, "TIProxyServiceConfig.xml");
            // Load creates the file with default values when none exists, so the root element and
            // the empty KAPath can be checked straight away.
            var created = ServiceConfigBase.Load<TIProxyServiceConfig>(file);
            Assert.Equal("", created.KAPath);
            Assert.Equal("TIProxyServiceConfig", XDocument.Load(file).Root.Name.LocalName);

            // A path with a non-ASCII character shows that saving and loading keep the text as it
            // is.
            created.KAPath = "C:\\TI\\Kartenlesegeräte";
            created.Save(file);
            var loaded = ServiceConfigBase.Load<TIProxyServiceConfig>(file);

            Assert.Equal("C:\\TI\\Kartenlesegeräte", loaded.KAPath);
            Assert.Equal(DebugFlags.None, loaded.Debug);
            // The defaults plus a KAPath pass CheckConfig with no messages.
            Assert.True(loaded.CheckConfig(out var messages));
            Assert.Empty(messages);
        }

        [Fact]
        public void SendErpResultKeepsOneEntryPerPrescription()
        {
            var result = new SendERPResult();
            // Adding an id that already exists updates that entry in place. The third call
            // therefore changes only the first entry's message, and the list keeps two entries in
            // their first-seen order.
            result.AddResult("160.000.000.000.001.01", SendERPResultItemStatus.Unknown);
            result.AddResult("160.000.000.000.002.02", SendERPResultItemStatus.Unknown);
            result.AddResult("160.000.000.000.001.01", SendERPResultItemStatus.Unknown, "Signatur fehlgeschlagen");

            Assert.Equal(new[] { "160.000.000.000.001.01", "160.000.000.000.002.02" }, result.SendERPResults.Select(r => r.PrescriptionId));
            Assert.Equal("Signatur fehlgeschlagen", result.SendERPResults[0].ErrorMessage);
            // An entry added without a message holds an empty string, not null.
            Assert.Equal("", result.SendERPResults[1].ErrorMessage);
        }

        [Fact]
        public void LdapSearchCloneCopiesEveryField()
        {
            var search = new DTO_LDAPSearch { Name = "Groß", Vorname = "Anna", PraxisKlinik = "Praxis", IK_LANR = "999999900", Plz = "80331", Ort = "München", KimAddress = "praxis@kim.example", EntryType = "Person" };

            var copy = (DTO_LDAPSearch)search.Clone();

            Assert.NotSame(search, copy);
            // Compares every public property by reflection, so any property that Clone leaves
            // uncopied fails the test.
            Assert.All(typeof(DTO_LDAPSearch).GetProperties(), p => Assert.Equal(p.GetValue(search), p.GetValue(copy)));
        }

        [Fact]
        public void CardDataDecompressesToXml()
        {
            var xml = Pvd();
            // Encodes the text as ISO-8859-15, compresses it with GZip and then encodes it as
            // base64. Decompress2String must return the identical text, umlauts included.
            var packed = Convert.ToBase64String(Compression.CompressGZIP(Encoding.GetEncoding("ISO-8859-15").GetBytes(xml)));

            var text = CardDataDecompressHelper.Decompress2String(packed);

            Assert.Equal(xml, text);
            Assert.Equal("Müller", new EGKCardData(text).Name);
        }

        // --- rules and error paths ---

        [Theory]
        [InlineData(114, "gültiger Leistungsanspruchsnachweis")]
        [InlineData(113, "Leseversuch unbekannte Karte.")]   // listed after the entry without code
        [InlineData(4192, "Leseversuch unbekannte Karte.")]  // second code of the same entry
        public void ErrorGuidanceFindsEveryListedCode(int code, string part)
        {
            Assert.Contains(part, ErrorCodes.GetHAW(code));
        }

        [Fact]
        public void UnsavedMailAttachmentAndAccountConvertToDtoWithoutId()
        {
            // Entities that were never stored have no ids. The DTOs must show them as null and not
            // as the string of an empty id.
            var mail = new KimMailMessage { Subject = "neu" };
            mail.Attachments.Add(new KimMailAttachment { FileName = "a.txt", Data = new byte[] { 65 } });
            var account = new KimMailAccount { KimAddress = "praxis@kim.example" };

            var dto = new DTO_KimMailMessage(mail);
            Assert.Null(dto.MailId);
            Assert.Null(dto.AccountId);
            Assert.Null(dto.Attachments.Single().AttachmentID);
            Assert.Null(dto.Attachments[0].MailID);
            // A single byte with value 65 gives "QQ==" in base64.
            Assert.Equal("QQ==", new DTO_KimMailAttachmentData(mail.Attachments[0]).DataBase64);
            Assert.Null(new DTO_KimAccount(account).AccountId);
            // The explicit cast of the account to its base DTO keeps the address.
            Assert.Equal("praxis@kim.example", ((DTO_KimAccountBase)account).KimAddress);
        }

        [Fact]
        public void EgkCardDataOptionalDocumentsAndBrokenXml()
        {
            // With only the first document, the fields that come from the other documents stay
            // null.
            var onlyPersonal = new EGKCardData(Pvd());
            Assert.Equal("A123456789", onlyPersonal.VersichertenID);
            Assert.Null(onlyPersonal.PNStatus);
            Assert.Null(onlyPersonal.VersicherungsschutzBeginn);

            // no Ende, no Kostentraeger
            var open = new EGKCardData(Pvd(), Avd("<Beginn>20200101</Beginn>"));
            Assert.Equal(new DateTime(2020, 1, 1), open.VersicherungsschutzBeginn);
            Assert.Null(open.VersicherungsschutzEnde);
            Assert.Null(open.KostentraegerKostentraegerkennung);

            // a bad birth date stops the parsing after the names; later documents are not read
            var broken = new EGKCardData(Pvd("1970-01-02"), null, null, Pn(1));
            Assert.Equal("Müller", broken.Name);
            Assert.Equal(DateTime.MinValue, broken.Geburtsdatum);
            Assert.Null(broken.PNStatus);

            // Input that is not XML leaves the fields null instead of throwing.
            Assert.Null(new EGKCardData("<kein xml").VersichertenID);
        }

        [Theory]
        [InlineData(1, PNErgebnis.AKTUALISIERUNGEN_DURCHGEFUEHRT, "Aktualisierungen durchgeführt")]
        [InlineData(3, PNErgebnis.UNGUELTIG_KEINE_TI, "Aktualisierung technisch nicht möglich")]
        [InlineData(4, PNErgebnis.UNGUELTIG_INVALIDE_SIGNATUR, "Authentifizierungszertifikat eGK ungültig")]
        [InlineData(5, PNErgebnis.UNGUELTIG_SIGNATURPRUEFUNG_FEHLGESCHLAGEN, "Online-Prüfung des Authentifizierungszertifikats technisch nicht möglich")]
        [InlineData(6, PNErgebnis.ERR_Verbindung_unterbrochen, "Aktualisierung technisch nicht möglich und maximaler Offline-Zeitraum überschritten")]
        public void ProofOfCheckCodesMapToResult(int e, PNErgebnis expected, string description)
        {
            // Only the last document is given. Its code is mapped to a PNErgebnis, whose
            // description is the expected text.
            var cd = new EGKCardData(Pvd(), null, null, Pn(e));
            Assert.Equal(expected, cd.PNStatus);
            Assert.Equal(description, cd.PNStatus.Value.GetDescription());
        }

        [Fact]
        public void NamesOfOneStateShareItsValue()
        {
            // card type strings of the events and of CardDataItem
            Assert.Equal(new[] { "EGK", "KVK", "HBA", "SMC-B", "SMC-B" },
                new[] { CardTypeEnum.EGK, CardTypeEnum.KVK, CardTypeEnum.HBA, CardTypeEnum.SMCB, CardTypeEnum.SMC_B }.Select(c => c.GetDescription()));
            Assert.Equal("SMC-B", ((CardTypeEnum)4).GetDescription());
            // SMC-B, HBA and main window vocabularies of the PIN state
            Assert.Equal(PinStatusEnum.TRANSPORT_PIN, PinStatusEnum.VerifiableTransportPIN);
            Assert.Equal(PinStatusEnum.UNBLOCK_PUK, PinStatusEnum.PINblocked);
            Assert.Equal(PinStatusEnum.BLOCKED, PinStatusEnum.PINblocked);
            Assert.Equal(PinStatusEnum.UNBLOCK_PIN, PinStatusEnum.PINverifiable);
            Assert.Equal(PinStatusEnum.UNDEFINED, PinStatusEnum.VerificationOK);
            // default of SMCBInfo gives a zeroed pinStatus, so NOTKNOWN is the value 0 of
            // PinStatusEnum.
            Assert.Equal(PinStatusEnum.NOTKNOWN, default(ConnectorInitStatusBase.SMCBInfo).pinStatus);
            Assert.Equal(ComfortSignatureStatusEnum.ENABLED, ComfortSignatureStatusEnum.Activated);
            Assert.Equal(ComfortSignatureStatusEnum.DISABLED, ComfortSignatureStatusEnum.NotActivated);
            Assert.Equal(SignatureModeEnum.PIN, SignatureModeEnum.SingleSignature);
            Assert.Equal(SignatureModeEnum.COMFORT, SignatureModeEnum.Comfort);
            // Value 1 of PinResultEnum is named OK, which is why ClientTests compare PinResult
            // with 1.
            Assert.Equal("OK", Enum.GetName(typeof(PinResultEnum), 1));
            Assert.Equal(KimMailMessageStatus.DRAFT, KimMailMessageStatus.draft);
        }

        [Fact]
        public void KimStatusFailuresBelowResultOkSuccessesAbove()
        {
            var failures = new[] { KimStatusCode._UNKNOWN, KimStatusCode.KIM_E_EXCEPTION, KimStatusCode.AccountNotFound, KimStatusCode.AccountFound_WrongPassword, KimStatusCode.addressNotFound, KimStatusCode.addressCheckFailure };
            // The listed failure codes are below 1 and below ResultOk. Every code above ResultOk
            // is at least 1, so one comparison with ResultOk separates success from failure.
            Assert.All(failures, c => Assert.True((int)c < 1 && c < KimStatusCode.ResultOk));
            var successes = Enum.GetValues(typeof(KimStatusCode)).Cast<KimStatusCode>().Where(c => c > KimStatusCode.ResultOk);
            Assert.All(successes, c => Assert.True((int)c >= 1));
            Assert.Contains(KimStatusCode.SUCCESS, successes);
            Assert.Contains(KimStatusCode.AccountFound_PasswordSaved, successes);

            // Status follows StatusCode as its description
            var result = new KimAccountBaseResult { StatusCode = KimStatusCode.AccountNotFound };
            // Status is not stored. It is read from the description of StatusCode, so setting the
            // code alone gives the text.
            Assert.Equal("Konto nicht gefunden", result.Status);
            // Every status code must have a description, so Status can never come out empty.
            Assert.All(Enum.GetValues(typeof(KimStatusCode)).Cast<KimStatusCode>(), c => Assert.False(string.IsNullOrEmpty(c.GetDescription())));
        }

        [Fact]
        public void ConnectorStatusJsonReadsEndpointAndPinState()
        {
            var cisb = JsonConvert.DeserializeObject<ConnectorInitStatusBase>(
                "{\"SMCBValid\":false,\"CurrentSMCB\":{\"cardholdername\":\"Praxis\",\"id\":\"1\",\"pinStatus\":3}," +
                "\"ConnectedEndpoints\":[{\"Name\":\"EventService\",\"Status\":0,\"Version\":\"7.2\"},{\"Name\":\"CardService\",\"Status\":\"ServiceVersionNotSupported\"}]}");

            // The numeric pinStatus 3 reads as BLOCKED.
            Assert.Equal(PinStatusEnum.BLOCKED, cisb.CurrentSMCB.pinStatus);
            // Endpoint Status is accepted both as the number 0 and as an enum name string, and
            // both deserialize to the enum.
            Assert.Equal(ConnectorInitStatusBase.ConnectorEndpointStatus.OK, cisb.ConnectedEndpoints[0].Status);
            Assert.Equal(ConnectorInitStatusBase.ConnectorEndpointStatus.ServiceVersionNotSupported, cisb.ConnectedEndpoints[1].Status);
        }

        [Fact]
        public void EventParametersWithoutFieldOnlyInMessageParams()
        {
            // A parameter with no matching field is kept only in MessageParams. Fields with no
            // parameter keep their defaults: InsertTime stays default and KVNR stays null.
            var ev = ParseEvent(Param("CardHandle", "H-1") + Param("Unbekannt", "x"), "CARD/REMOVED");
            var args = new CardEventArgs(ev);
            Assert.Equal("H-1", args.CardHandle);
            Assert.Equal("x", args.MessageParams["Unbekannt"]);
            Assert.Equal(default(DateTime), args.InsertTime);
            Assert.Null(args.KVNR);

            // A null event gives empty arguments, with a null Topic and an empty dictionary,
            // instead of throwing.
            var none = new CardEventArgs(null);
            Assert.Null(none.Topic);
            Assert.Empty(none.MessageParams);

            // an event without a parameter list
            var noParams = new CardEventArgs(new Event { Topic = "CARD/REMOVED" });
            Assert.Equal("CARD/REMOVED", noParams.Topic);
            Assert.Empty(noParams.MessageParams);
        }

        [Fact]
        public void KimMailFromNetMailReadsHeaders()
        {
            // The header value "null" is not taken as an id. A new id is generated, and it differs
            // from the one another new KimMailMessage gets.
            var mm = new System.Net.Mail.MailMessage("praxis@kim.example", "klinik@kim.example", "Betreff", "Text");
            mm.Headers.Add("Message-ID", "null");
            mm.Headers.Add("X-KIM-Dienstkennung", "eAU;Lieferung;V1.0");
            var generated = new KimMailMessage().ServerMessageId;

            var kmm = new KimMailMessage(mm);

            Assert.Equal("klinik@kim.example", kmm.To.Single().Address);
            Assert.NotEqual("null", kmm.ServerMessageId);
            Assert.False(string.IsNullOrEmpty(kmm.ServerMessageId));
            Assert.NotEqual(generated, kmm.ServerMessageId);
            Assert.Equal("eAU;Lieferung;V1.0", kmm.KimDienstkennung);
        }

        [Fact]
        public void ErpItemWithErrorIsNotOk()
        {
            var item = new SendERPResultItem { IsOk = true };
            Assert.True(item.IsOk);
            // Setting an error message makes IsOk false, even though it was true before.
            item.ErrorMessage = "Fehler";
            Assert.False(item.IsOk);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void CardDataDecompressGivesNullForNoData(string data)
        {
            // Both null and empty input give null and not an empty string.
            Assert.Null(CardDataDecompressHelper.Decompress2String(data));
        }
    }
}
