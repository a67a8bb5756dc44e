/*
 * Builds an electronic certificate of incapacity for work as a FHIR document Bundle from an
 * eaudata record, and builds a cancellation Bundle for a bundle made earlier. GetBundle stores the
 * record in the data field and checks required doctor and practice fields through CheckData. It
 * then creates Patient, Practitioner, Organization, Coverage and Condition resources, filling most
 * of them through the private Update methods, which read that shared field. A Composition links
 * the resources through coded sections, and each resource goes into the bundle through
 * AddResourceToBundle, with the Composition added first. CreateStorno needs no record: it works
 * only from the bundle it is given.
 */
using Hl7.Fhir.Model;
using LanmeRia.FHIRBundle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanmeRia.EAUBundle
{
    /// <summary>
    /// Both public methods build a new Bundle on each call; GetBundle also overwrites the data
    /// field that the private Update methods read, so those methods only see the record from the
    /// latest GetBundle call.
    /// </summary>
    public class EAUBundle_102 : EAUBundleBase
    {

        #region Resourcetypes
        /// <summary>
        /// Fills a Patient from data.Patient: a GKV insurance-number identifier, an official name,
        /// a birth date and one address. It does nothing when data is null, so the caller must have
        /// set data first.
        /// </summary>
        private void UpdateFhirPatient(Patient _fhirpatient)
        {
            if (data != null)
            {
                // The identifier is typed GKV under the kvid-10 naming system and carries
                // Versichertennummer exactly as given.
                var identificator = new Identifier("http://fhir.de/NamingSystem/gkv/kvid-10", data.Patient.Versichertennummer);
                identificator.Type = new CodeableConcept("http://fhir.de/CodeSystem/identifier-type-de-basis", "GKV");
                _fhirpatient.Identifier.Add(identificator);
                var humanname = new HumanName().AndFamily(data.Patient.Name).WithGiven(data.Patient.Vorname);
                // An academic title becomes a name prefix marked with the ISO 21090 qualifier
                // "AC". The code adds it only when Titel is non-empty.
                if (!string.IsNullOrEmpty(data.Patient.Titel))
                {
                    FhirString prepart = new FhirString();
                    prepart.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                    prepart.Value = data.Patient.Titel;
                    humanname.PrefixElement.Add(prepart);
                }
                humanname.Use = HumanName.NameUse.Official;
                // This block runs only when AndFamily produced a non-null Family. It keeps the
                // bare surname in an own-name extension, clears the family text, and rebuilds it
                // from its parts.
                if (humanname.Family != null)
                {
                    humanname.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-name", new FhirString(data.Patient.Name));
                    humanname.FamilyElement.Value = string.Empty;
                    if (!string.IsNullOrEmpty(data.Patient.Namenszusatz))
                    {
                        humanname.FamilyElement.AddExtension("http://fhir.de/StructureDefinition/humanname-namenszusatz", new FhirString(data.Patient.Namenszusatz));
                        // The family text is built in a fixed order: Namenszusatz, then
                        // Vorsatzwort, then Name, each part followed by a space. For example,
                        // Namenszusatz "Freiherr", Vorsatzwort "von" and Name "Berg" give
                        // "Freiherr von Berg", and each part also gets its own extension.
                        humanname.FamilyElement.Value += data.Patient.Namenszusatz + " ";
                    }
                    if (!string.IsNullOrEmpty(data.Patient.Vorsatzwort))
                    {
                        humanname.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix", new FhirString(data.Patient.Vorsatzwort));
                        humanname.FamilyElement.Value += data.Patient.Vorsatzwort + " ";
                    }
                    humanname.FamilyElement.Value += data.Patient.Name;
                }
                _fhirpatient.Name.Add(humanname);
                // An unparsable or empty GebDatum leaves BirthDate unset and raises no error. A
                // parsed date is written date-only as yyyy-MM-dd.
                if (DateTime.TryParse(data.Patient.GebDatum, out DateTime dt))
                    _fhirpatient.BirthDate = dt.ToString("yyyy-MM-dd");

                var address = new Address();
                address.Type = Address.AddressType.Both;

                // The first address line joins street and house number with one space, so
                // "Hauptstr" and "5" give "Hauptstr 5". Both parts are also kept separately in the
                // houseNumber and streetName extensions.
                FhirString line = new FhirString(data.Patient.Strasse + " " + data.Patient.Hausnummer);
                line.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", new FhirString(data.Patient.Hausnummer));
                line.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", new FhirString(data.Patient.Strasse));
                address.LineElement.Add(line);

                // An address addition becomes a second line, tagged with the additionalLocator
                // extension. It is added only when Anschriftenzusatz is non-empty.
                if (!string.IsNullOrEmpty(data.Patient.Anschriftenzusatz))
                {
                    var line1 = new FhirString(data.Patient.Anschriftenzusatz);
                    line1.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-additionalLocator", new FhirString(data.Patient.Anschriftenzusatz));
                    address.LineElement.Add(line1);
                }

                address.City = data.Patient.Ort;
                address.PostalCode = data.Patient.Plz;
                address.Country = data.Patient.Nat;
                _fhirpatient.Address.Add(address);
            }
        }

        /// <summary>
        /// Fills the main doctor's Practitioner with a LANR identifier, an official name and two
        /// qualification entries. The first qualification code depends on the attester type in
        /// data.
        /// </summary>
        private void UpdateFhirArzt(Practitioner _arzt)
        {
            var identificator = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_ANR", data.Arzt.LANR) { Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", "LANR") };
            _arzt.Identifier.Add(identificator);
            var humanname = new HumanName().WithGiven(data.Arzt.Vorname).AndFamily(data.Arzt.Name);
            humanname.Use = HumanName.NameUse.Official;
            humanname.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-name", new FhirString(data.Arzt.Name));
            humanname.FamilyElement.Value = string.Empty;
            if (!string.IsNullOrEmpty(data.Arzt.Namenszusatz))
            {
                humanname.FamilyElement.AddExtension("http://fhir.de/StructureDefinition/humanname-namenszusatz", new FhirString(data.Arzt.Namenszusatz));
                // Plain assignment is used here because the family text was just set to empty.
                // Vorsatzwort and Name are then appended with +=, so the order matches the patient
                // name: Namenszusatz, Vorsatzwort, Name.
                humanname.FamilyElement.Value = data.Arzt.Namenszusatz + " ";
            }
            if (!string.IsNullOrEmpty(data.Arzt.Vorsatzwort))
            {
                humanname.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix", new FhirString(data.Arzt.Vorsatzwort));
                humanname.FamilyElement.Value += data.Arzt.Vorsatzwort + " ";
            }
            humanname.FamilyElement.Value += data.Arzt.Name;
            _arzt.Name.Add(humanname);

            // The prefix is added after the name has been put into _arzt.Name. This still takes
            // effect because HumanName is a reference type, so the list holds the same object.
            string pre = data.Arzt.Prefix;
            if (!string.IsNullOrEmpty(pre))
            {
                FhirString prepart = new FhirString();
                prepart.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                prepart.Value = pre;
                humanname.PrefixElement.Add(prepart);
            }

            // The two conditions are exact complements, so exactly one branch runs. Attester type
            // 2 gives qualification code "03", with the default text "Arzt in Weiterbildung". Any
            // other case gives "00" with the default "Arzt", and that includes no attester and
            // attester type 1. A non-empty Berufsbezeichnung replaces the default text in both
            // cases.
            if (data.Attester == null || data.Attester?.Typ != 2)
            {
                Practitioner.QualificationComponent role = new Practitioner.QualificationComponent
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", "00")
                };
                _arzt.Qualification.Add(role);
                Practitioner.QualificationComponent role2 = new Practitioner.QualificationComponent();
                role2.Code = new CodeableConcept { Text = (string.IsNullOrEmpty(data.Arzt.Berufsbezeichnung) ? "Arzt" : data.Arzt.Berufsbezeichnung) };
                _arzt.Qualification.Add(role2);
            }
            else if (data.Attester != null && data.Attester?.Typ == 2)
            {
                Practitioner.QualificationComponent role = new Practitioner.QualificationComponent
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", "03")
                };
                _arzt.Qualification.Add(role);
                Practitioner.QualificationComponent role2 = new Practitioner.QualificationComponent();
                role2.Code = new CodeableConcept { Text = (string.IsNullOrEmpty(data.Arzt.Berufsbezeichnung) ? "Arzt in Weiterbildung" : data.Arzt.Berufsbezeichnung) };
                _arzt.Qualification.Add(role2);
            }
        }

        /// <summary>
        /// Fills the attester's Practitioner from data.Attester in the same way as UpdateFhirArzt,
        /// but it always uses qualification code "00". The default job text is "Arzt als
        /// Vertreter". GetBundle calls it only when Attester is non-null and Typ is above 0.
        /// </summary>
        private void UpdateFhirAttester(Practitioner _arzt)
        {
            var identificator = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_ANR", data.Attester.LANR);
            identificator.Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", "LANR");
            _arzt.Identifier.Add(identificator);
            var humanname = new HumanName().WithGiven(data.Attester.Vorname).AndFamily(data.Attester.Name);
            // The name is added to the list before it is filled in. This works because the list
            // holds the same HumanName object that the following lines change.
            _arzt.Name.Add(humanname);
            humanname.Use = HumanName.NameUse.Official;
            humanname.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-name", new FhirString(data.Attester.Name));
            humanname.FamilyElement.Value = string.Empty;
            if (!string.IsNullOrEmpty(data.Attester.Namenszusatz))
            {
                humanname.FamilyElement.AddExtension("http://fhir.de/StructureDefinition/humanname-namenszusatz", new FhirString(data.Attester.Namenszusatz));
                humanname.FamilyElement.Value = data.Attester.Namenszusatz + " ";
            }
            if (!string.IsNullOrEmpty(data.Attester.Vorsatzwort))
            {
                humanname.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix", new FhirString(data.Attester.Vorsatzwort));
                humanname.FamilyElement.Value += data.Attester.Vorsatzwort + " ";
            }
            humanname.FamilyElement.Value += data.Attester.Name;
            string pre = data.Attester.Prefix;
            if (!string.IsNullOrEmpty(pre))
            {
                FhirString prepart = new FhirString();
                prepart.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                prepart.Value = pre;
                humanname.PrefixElement.Add(prepart);
            }
            Practitioner.QualificationComponent role = new Practitioner.QualificationComponent();
            role.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", "00");
            _arzt.Qualification.Add(role);
            Practitioner.QualificationComponent role2 = new Practitioner.QualificationComponent();
            role2.Code = new CodeableConcept { Text = (string.IsNullOrEmpty(data.Attester.Berufsbezeichnung) ? "Arzt als Vertreter" : data.Attester.Berufsbezeichnung) };
            _arzt.Qualification.Add(role2);
        }

        /// <summary>
        /// Fills the practice Organization with a BSNR identifier, a name, a single street address
        /// built the same way as the patient's first line, and contact points.
        /// </summary>
        private void UpdateFhirOrg(Organization _org)
        {
            var identificator = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_BSNR", data.KlinikPraxis.BSNr);
            identificator.Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", "BSNR");
            _org.Identifier.Add(identificator);
            _org.Name = data.KlinikPraxis.Name;
            var address = new Address();
            address.Type = Address.AddressType.Both;
            FhirString line = new FhirString(data.KlinikPraxis.Strasse + " " + data.KlinikPraxis.Hausnummer);
            line.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", new FhirString(data.KlinikPraxis.Hausnummer));
            line.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", new FhirString(data.KlinikPraxis.Strasse));
            address.LineElement.Add(line);

            address.City = data.KlinikPraxis.Ort;
            address.PostalCode = data.KlinikPraxis.Plz;
            address.Country = data.KlinikPraxis.Nat;

            _org.Address.Add(address);

            // Phone, fax and e-mail are each added only when non-empty, in that order. The one
            // local variable is reused for all three values.
            string phone = data.KlinikPraxis.Tel;
            if (!string.IsNullOrEmpty(phone))
                _org.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Phone, null, phone));
            phone = data.KlinikPraxis.Fax;
            if (!string.IsNullOrEmpty(phone))
                _org.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Fax, null, phone));
            phone = data.KlinikPraxis.eMail;
            if (!string.IsNullOrEmpty(phone))
                _org.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Email, null, phone));
        }

        /// <summary>
        /// Fills the statutory-insurance Coverage with four GKV extensions, an active status, type
        /// GKV, and a payor identified by the insurer's IK number. Beneficiary is not set here;
        /// GetBundle sets it afterwards.
        /// </summary>
        private void UpdateFhirCov(Coverage _cov)
        {
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/besondere-personengruppe", new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_PERSONENGRUPPE", data.Krankenkasse.BesonderePg)));
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/dmp-kennzeichen", new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_DMP", data.Krankenkasse.Dmp)));
            // An empty or null Wop value falls back to "00". The other three extension codes are
            // passed through exactly as given.
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/wop", new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ITA_WOP", string.IsNullOrEmpty(data.Krankenkasse.Wop) ? "00" : data.Krankenkasse.Wop)));
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/versichertenart", new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_VERSICHERTENSTATUS", data.Krankenkasse.Status)));

            _cov.Status = FinancialResourceStatusCodes.Active;
            _cov.Type = new CodeableConcept("http://fhir.de/CodeSystem/versicherungsart-de-basis", "GKV");
            _cov.Payor.Add(new ResourceReference { Identifier = new Identifier("http://fhir.de/NamingSystem/arge-ik/iknr", data.Krankenkasse.IK), Display = data.Krankenkasse.Kostentraeger });
            // A Period is created only when at least one insurance date parses. It is created once
            // and shared by start and end, so an unparsable date just leaves its side unset.
            if (DateTime.TryParse(data.Krankenkasse.Versicherungsbeginn, out DateTime startdatum))
            {
                if (_cov.Period == null) _cov.Period = new Period();
                _cov.Period.Start = startdatum.ToString("yyyy-MM-dd");
            }
            if (DateTime.TryParse(data.Krankenkasse.Versicherungsende, out DateTime enddatum))
            {
                if (_cov.Period == null) _cov.Period = new Period();
                _cov.Period.End = enddatum.ToString("yyyy-MM-dd");
            }
        }
        #endregion

        /// <summary>
        /// Shared state between GetBundle and the private Update methods. It stays null until the
        /// first GetBundle call.
        /// </summary>
        private eaudata data = null;

        /// <summary>
        /// Validates the record, then builds the complete eAU document bundle. When CheckData
        /// fails, it throws an Exception whose message lists every missing field. Date fields read
        /// with DateTime.Parse, such as FestgestelltAm, VorausArbeitsunfaeig and Datum, throw a
        /// FormatException when they cannot be parsed.
        /// </summary>
        public Hl7.Fhir.Model.Bundle GetBundle(eaudata data)
        {
            this.data = data;
            List<String> errormsg = new List<string>();

            if (CheckData(this.data, errormsg))
            {
                Hl7.Fhir.Model.Bundle doc = new Bundle();
                // The bundle Identifier uses this GUID, while doc.Id gets a second, separate GUID.
                // CreateStorno later refers to a bundle through its Identifier.
                string guid = System.Guid.NewGuid().ToString();
                doc.Id = System.Guid.NewGuid().ToString();
                doc.Meta = new Meta
                {
                    LastUpdated = DateTime.UtcNow.ToUniversalTime(),
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Bundle|1.0.2" }
                };
                doc.Identifier = new Identifier("urn:ietf:rfc:3986", "urn:uuid:" + guid);
                doc.Type = Bundle.BundleType.Document;
                // Timestamp is copied from Meta.LastUpdated, so both hold the same UTC instant.
                doc.Timestamp = doc.Meta.LastUpdated;
                var iknr = data.KlinikPraxis.IK;
                // Resource erzeugen

                // Patient
                var fhir_patient = new Hl7.Fhir.Model.Patient();
                // The Patient, doctor, attester and organization Ids come from IDtoGuid, using a
                // numeric key, a table id and the practice IK. Convert.ToInt32 throws on a
                // non-numeric Patientennummer or ArztNr, and returns 0 for null.
                fhir_patient.Id = IDtoGuid.GetGuidforID(Convert.ToInt32(data.Patient.Patientennummer), IDtoGuid.TableIDs.fhir_patient, IDtoGuid.TableIDFlag.AddIKNRHash, iknr).ToString();
                fhir_patient.Meta = new Meta
                {
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Patient|1.0.3" }
                };
                UpdateFhirPatient(fhir_patient);

                // Arzt
                var fhir_arzt = new Hl7.Fhir.Model.Practitioner();
                fhir_arzt.Id = IDtoGuid.GetGuidforID(Convert.ToInt32(data.Arzt.ArztNr), IDtoGuid.TableIDs.fhir_doctors, IDtoGuid.TableIDFlag.AddIKNRHash, iknr).ToString();
                fhir_arzt.Meta = new Meta
                {
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Practitioner|1.0.3" }
                };
                UpdateFhirArzt(fhir_arzt);
                // Arzt Vertreter
                Practitioner fhir_attester = null;
                // The attester is built only for a positive Typ. When fhir_attester stays null, no
                // attester resource, no Composition attester and no bundle entry are produced.
                if ((data.Attester != null) && (data.Attester.Typ > 0))
                {
                    fhir_attester = new Hl7.Fhir.Model.Practitioner();
                    fhir_attester.Id = IDtoGuid.GetGuidforID(Convert.ToInt32(data.Attester.ArztNr), IDtoGuid.TableIDs.fhir_doctors, IDtoGuid.TableIDFlag.AddIKNRHash, iknr).ToString();
                    fhir_attester.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Practitioner|1.0.3" }
                    };
                    UpdateFhirAttester(fhir_attester);
                }

                // Organisation

                var fhir_org = new Hl7.Fhir.Model.Organization();
                // The organization key is always 1, so the resulting Id varies only with the
                // practice IK passed in iknr.
                fhir_org.Id = IDtoGuid.GetGuidforID(1, IDtoGuid.TableIDs.fhir_practice, IDtoGuid.TableIDFlag.AddIKNRHash, iknr).ToString();
                fhir_org.Meta = new Meta
                {
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Organization|1.0.3" }
                };
                UpdateFhirOrg(fhir_org);


                // Coverage
                var fhir_cov = new Coverage();
                // Coverage, Condition, Composition and every optional resource get a fresh random
                // GUID on each call. Two bundles built from the same record therefore differ in
                // these Ids.
                fhir_cov.Id = System.Guid.NewGuid().ToString();
                fhir_cov.Meta = new Meta
                {
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Coverage|1.0.3" }
                };
                UpdateFhirCov(fhir_cov);
                fhir_cov.Beneficiary = GenReferenceFromResource(fhir_patient, false);

                // Condition
                var fhir_condition = new Condition();
                fhir_condition.Id = System.Guid.NewGuid().ToString();
                fhir_condition.Meta = new Meta
                {
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_AU|1.0.2" }
                };

                // FestgestelltAm must parse, otherwise DateTime.Parse throws. The assertedDate
                // extension keeps only the date part.
                fhir_condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-assertedDate", new FhirDateTime(DateTime.Parse(data.FestgestelltAm).ToString("yyyy-MM-dd")));

                // The null-conditional operator means a missing Krankengeld block simply leaves
                // out the seventh-week flag.
                if (data.Krankengeld?.SiebteWoche == "1")
                {
                    fhir_condition.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_7_weeks", new FhirBoolean(true));
                }


                fhir_condition.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
                fhir_condition.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
                // Each cause flag set to "1" adds its own dueTo extension, so several causes can
                // appear together. The codes are: SonstigerUnfall 1, Arbeitsunfall 2,
                // Versorgungsleiden 3, Berufskrankheit 4.
                if (data.SonstigerUnfall == "1")
                    fhir_condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo", new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "1"));
                if (data.Versorgungsleiden == "1")
                    fhir_condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo", new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "3"));
                if (data.Arbeitsunfall == "1")
                    fhir_condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo", new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "2"));
                if (data.Berufskrankheit == "1")
                    fhir_condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo", new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "4"));


                fhir_condition.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FHIR_DOKUMENTTYPE", "eAU");
                fhir_condition.Subject = GenReferenceFromResource(fhir_patient, false);
                // A first certificate records both the start of incapacity and the expected end. A
                // follow-up certificate records only the end, so ArbeitsunfaeigSeit is not read in
                // that case.
                if (data.Erstbescheinigung == "1")
                {
                    fhir_condition.Onset = new Period
                    {
                        Start = DateTime.Parse(data.ArbeitsunfaeigSeit).ToString("yyyy-MM-dd"),
                        End = DateTime.Parse(data.VorausArbeitsunfaeig).ToString("yyyy-MM-dd")
                    };
                }
                else
                {
                    fhir_condition.Onset = new Period
                    {
                        End = DateTime.Parse(data.VorausArbeitsunfaeig).ToString("yyyy-MM-dd")
                    };
                }
                fhir_condition.Asserter = GenReferenceFromResource(fhir_arzt, false);

                // Composition
                var fhir_composition = new Composition();
                fhir_composition.Id = System.Guid.NewGuid().ToString();
                fhir_composition.Meta = new Meta
                {
                    Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Composition|1.0.2" }
                };
                // The legal-basis extension takes its code from data.Patient.Status, not from any
                // insurance field.
                fhir_composition.Extension.Add(new Extension
                {
                    Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Legal_basis",
                    Value = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_STATUSKENNZEICHEN", data.Patient.Status)
                });
                fhir_composition.Status = CompositionStatus.Final;
                fhir_composition.Type = new CodeableConcept();
                // The certificate type comes from two flags. Erstbescheinigung "1" with
                // Endbescheinigung "1" gives ERST_END, and with any other value gives ERST. In all
                // other cases the result is FOLGE_END or FOLGE, chosen the same way. A missing
                // Krankengeld counts as no final certificate.
                if (data.Erstbescheinigung == "1")
                {
                    if (data.Krankengeld?.Endbescheinigung == "1")
                    {
                        fhir_composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "ERST_END"));
                    }
                    else
                        fhir_composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "ERST"));
                }
                else
                {
                    if (data.Krankengeld?.Endbescheinigung == "1")
                    {
                        fhir_composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "FOLGE_END"));
                    }
                    else
                        fhir_composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "FOLGE"));
                }

                // A second coding is added to the same Type, alongside the certificate type. It
                // holds the form kind e010.
                fhir_composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART", "e010"));

                fhir_composition.Subject = GenReferenceFromResource(fhir_patient, false);
                fhir_composition.Date = DateTime.Parse(data.Datum).ToString("yyyy-MM-dd");

                // The Composition has two authors: the main doctor, whose reference is made with
                // true unlike every other reference here, and a Device identified only by the KBV
                // test number.
                fhir_composition.Author.Add(GenReferenceFromResource(fhir_arzt, true));
                fhir_composition.Author.Add(new ResourceReference { Type = "Device", Identifier = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_FOR_Pruefnummer", data.KBV_Pruefnummer) });
                // The attester is added in legal mode, which happens only when an attester
                // resource was built above.
                if (fhir_attester != null)
                {
                    var atestator = new Composition.AttesterComponent
                    {
                        Mode = Composition.CompositionAttestationMode.Legal,
                        Party = GenReferenceFromResource(fhir_attester, false)
                    };
                    fhir_composition.Attester.Add(atestator);
                }
                fhir_composition.Title = "Arbeitsunfähigkeit";
                fhir_composition.Custodian = GenReferenceFromResource(fhir_org, false);

                // The Composition always has these two sections: the AU condition and the
                // coverage. ICD, text, next-step and role sections are appended later in code
                // order.
                var entry1 = new Composition.SectionComponent
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_Condition")
                };
                entry1.Entry.Add(GenReferenceFromResource(fhir_condition, false));
                fhir_composition.Section.Add(entry1);

                var entry2 = new Composition.SectionComponent
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "Coverage")
                };
                entry2.Entry.Add(GenReferenceFromResource(fhir_cov, false));
                fhir_composition.Section.Add(entry2);

                // The Composition is added first, as the FHIR document bundle type requires.
                // Patient, doctors, organization, coverage and the AU condition follow, and the
                // optional resources come after them in creation order.
                AddResourceToBundle(doc, fhir_composition);
                AddResourceToBundle(doc, fhir_patient);
                AddResourceToBundle(doc, fhir_arzt);
                if (fhir_attester != null)
                {
                    AddResourceToBundle(doc, fhir_attester);
                }
                AddResourceToBundle(doc, fhir_org);
                AddResourceToBundle(doc, fhir_cov);
                AddResourceToBundle(doc, fhir_condition);


                // ICDs
                foreach (var icd in data.Diagnosen)
                {
                    // Entries whose Value is empty are skipped. Each remaining diagnosis gets its
                    // own Condition, its own ICD section and its own bundle entry.
                    if (!string.IsNullOrEmpty(icd.Value))
                    {
                        var icd1 = new Condition();
                        icd1.Id = System.Guid.NewGuid().ToString();
                        icd1.Meta = new Meta
                        {
                            Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_ICD|1.0.2" }
                        };
                        icd1.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
                        string vs = "confirmed";
                        // Only a Sicherheit of exactly "V" makes the diagnosis provisional. Every
                        // other value, including none, leaves it confirmed.
                        if ((icd.Sicherheit != null) && (icd.Sicherheit == "V"))
                        {
                            vs = "provisional";
                        }
                        icd1.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", vs);
                        var cd1 = new CodeableConcept("http://fhir.de/CodeSystem/dimdi/icd-10-gm", icd.Value);
                        Coding cd1PrimCod = cd1.Coding.FirstOrDefault();
                        // Certainty and side are attached as extensions to the first ICD-10-GM
                        // coding, each only when non-empty. The ICD version is then written to
                        // that same coding.
                        if (!string.IsNullOrEmpty(icd.Sicherheit)) cd1PrimCod?.AddExtension("http://fhir.de/StructureDefinition/icd-10-gm-diagnosesicherheit", new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ICD_DIAGNOSESICHERHEIT", icd.Sicherheit));
                        if (!string.IsNullOrEmpty(icd.Lokalisation)) cd1PrimCod?.AddExtension("http://fhir.de/StructureDefinition/seitenlokalisation", new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ICD_SEITENLOKALISATION", icd.Lokalisation));
                        cd1PrimCod.Version = icd.Version;
                        icd1.Code = cd1;
                        icd1.Subject = GenReferenceFromResource(fhir_patient, false);
                        icd1.Asserter = GenReferenceFromResource(fhir_arzt, false);

                        var entry3 = new Composition.SectionComponent
                        {
                            Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "ICD")
                        };
                        entry3.Entry.Add(GenReferenceFromResource(icd1, false));
                        fhir_composition.Section.Add(entry3);
                        AddResourceToBundle(doc, icd1);
                    }

                }

                // Diagnosetext
                var diagnosetext = data.Diagnosetext;
                // Free diagnosis text is added only when non-empty. It becomes a text-only
                // Condition in an ICD_Text section, with no ClinicalStatus and no coding.
                if (!string.IsNullOrEmpty(diagnosetext))
                {
                    var fhir_diagnostext = new Condition();
                    fhir_diagnostext.Id = System.Guid.NewGuid().ToString();
                    fhir_diagnostext.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_Text|1.0.2" }
                    };
                    fhir_diagnostext.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
                    fhir_diagnostext.Code = new CodeableConcept();
                    fhir_diagnostext.Code.Text = diagnosetext;
                    fhir_diagnostext.Subject = GenReferenceFromResource(fhir_patient, false);
                    fhir_diagnostext.Asserter = GenReferenceFromResource(fhir_arzt, false);
                    var entry3 = new Composition.SectionComponent
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "ICD_Text")
                    };
                    entry3.Entry.Add(GenReferenceFromResource(fhir_diagnostext, false));
                    fhir_composition.Section.Add(entry3);
                    AddResourceToBundle(doc, fhir_diagnostext);
                }


                // Each follow-up step shares one pattern: an active proposal ServiceRequest, coded
                // by step type, that points to the patient, the doctor and the AU condition. Each
                // step is placed in its own AU_weiter section.
                if (data.Durchgangsarzt == "1")
                {
                    var fhir_durchgangsarzt = new ServiceRequest();
                    fhir_durchgangsarzt.Id = System.Guid.NewGuid().ToString();
                    fhir_durchgangsarzt.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.0.2" }
                    };
                    fhir_durchgangsarzt.Status = RequestStatus.Active;
                    fhir_durchgangsarzt.Intent = RequestIntent.Proposal;
                    fhir_durchgangsarzt.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "d_arzt");
                    fhir_durchgangsarzt.Subject = GenReferenceFromResource(fhir_patient, false);
                    fhir_durchgangsarzt.Requester = GenReferenceFromResource(fhir_arzt, false);
                    fhir_durchgangsarzt.ReasonReference.Add(GenReferenceFromResource(fhir_condition, false));

                    var entry4 = new Composition.SectionComponent
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter")
                    };
                    entry4.Entry.Add(GenReferenceFromResource(fhir_durchgangsarzt, false));
                    fhir_composition.Section.Add(entry4);
                    AddResourceToBundle(doc, fhir_durchgangsarzt);
                }

                // Leistungen zur med Reha
                if (data.LeistungenZurMedReh == "1")
                {
                    // The rehabilitation step is built only when LeistungenZurMedReh is exactly
                    // "1". Any other value leaves it out.
                    var fhir_reha = new ServiceRequest();
                    fhir_reha.Id = System.Guid.NewGuid().ToString();
                    fhir_reha.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.0.2" }
                    };
                    fhir_reha.Status = RequestStatus.Active;
                    fhir_reha.Intent = RequestIntent.Proposal;
                    fhir_reha.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "reha");
                    fhir_reha.Subject = GenReferenceFromResource(fhir_patient, false);
                    fhir_reha.Requester = GenReferenceFromResource(fhir_arzt, false);
                    fhir_reha.ReasonReference.Add(GenReferenceFromResource(fhir_condition, false));

                    var entry5 = new Composition.SectionComponent
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter")
                    };
                    entry5.Entry.Add(GenReferenceFromResource(fhir_reha, false));
                    fhir_composition.Section.Add(entry5);
                    AddResourceToBundle(doc, fhir_reha);
                }



                // stufenweise Wiedereingl.
                if (data.StufenweiseWiedereingl == "1")
                {
                    var fhir_wiederein = new ServiceRequest();
                    fhir_wiederein.Id = System.Guid.NewGuid().ToString();
                    fhir_wiederein.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.0.2" }
                    };
                    fhir_wiederein.Status = RequestStatus.Active;
                    fhir_wiederein.Intent = RequestIntent.Proposal;
                    fhir_wiederein.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "wiedereingliederung");
                    fhir_wiederein.Subject = GenReferenceFromResource(fhir_patient, false);
                    fhir_wiederein.Requester = GenReferenceFromResource(fhir_arzt, false);
                    fhir_wiederein.ReasonReference.Add(GenReferenceFromResource(fhir_condition, false));

                    var entry6 = new Composition.SectionComponent
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter")
                    };
                    entry6.Entry.Add(GenReferenceFromResource(fhir_wiederein, false));
                    fhir_composition.Section.Add(entry6);
                    AddResourceToBundle(doc, fhir_wiederein);
                }

                // Sonstig Step
                string sonstig = data.Sonstige;
                // The other step is triggered by a non-empty free text rather than a "1" flag. It
                // also carries that text on its code.
                if (!string.IsNullOrEmpty(sonstig))
                {
                    var fhir_sonstig = new ServiceRequest();
                    fhir_sonstig.Id = System.Guid.NewGuid().ToString();
                    fhir_sonstig.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.0.2" }
                    };
                    fhir_sonstig.Status = RequestStatus.Active;
                    fhir_sonstig.Intent = RequestIntent.Proposal;
                    fhir_sonstig.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "sonstige");
                    fhir_sonstig.Code.Text = sonstig;
                    fhir_sonstig.Subject = GenReferenceFromResource(fhir_patient, false);
                    fhir_sonstig.Requester = GenReferenceFromResource(fhir_arzt, false);
                    fhir_sonstig.ReasonReference.Add(GenReferenceFromResource(fhir_condition, false));

                    var entry6 = new Composition.SectionComponent
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter")
                    };
                    entry6.Entry.Add(GenReferenceFromResource(fhir_sonstig, false));
                    fhir_composition.Section.Add(entry6);
                    AddResourceToBundle(doc, fhir_sonstig);
                }

                // Prac Role
                if (!String.IsNullOrEmpty(data.Arzt.ASVTeamnummer))
                {
                    // The PractitionerRole is added only when the doctor has an ASV team number.
                    // Its organization is a reference by team-number identifier alone and does not
                    // point to the bundle's Organization resource.
                    var fhir_practrole = new PractitionerRole();
                    fhir_practrole.Id = System.Guid.NewGuid().ToString();
                    fhir_practrole.Meta = new Meta
                    {
                        Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_PractitionerRole|1.0.3" }
                    };
                    fhir_practrole.Practitioner = GenReferenceFromResource(fhir_arzt, false);
                    fhir_practrole.Organization = new ResourceReference();
                    fhir_practrole.Organization.Identifier = new Identifier("http://fhir.de/NamingSystem/asv/teamnummer", data.Arzt.ASVTeamnummer);
                    var entryPr = new Composition.SectionComponent
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "FOR_PractitionerRole")
                    };
                    entryPr.Entry.Add(GenReferenceFromResource(fhir_practrole, false));
                    fhir_composition.Section.Add(entryPr);
                    AddResourceToBundle(doc, fhir_practrole);
                }
                // Validation happened before any resource was built, so a failed check throws
                // without producing a partial bundle.
                return doc;
            }
            else
            {
                // The error text is a fixed header followed by one CRLF-terminated line per
                // message that CheckData collected.
                string msg = "Bundle konnte wegen fehlender Eingabedaten nicht erzeugt werden!\r\n\r\n";
                foreach (string s in errormsg)
                {
                    msg += s + "\r\n";
                }
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Returns false for a null record. Otherwise result starts true and is passed by reference
        /// to each field check, so every check runs and can add its message to errormsg. Only
        /// doctor and practice fields are checked here.
        /// </summary>
        private bool CheckData(eaudata data, List<String> errormsg)
        {
            bool result = false;
            if (data != null)
            {
                result = true;
                // Arzt
                CheckDataField(data.Arzt.Name, "Arzt.Name", ref result, errormsg);
                CheckDataField(data.Arzt.Vorname, "Arzt.Vorname", ref result, errormsg);
                CheckDataField(data.Arzt.ArztNr, "Arzt.ArztNr", ref result, errormsg);
                CheckDataField(data.Arzt.LANR, "Arzt.LANR", ref result, errormsg);

                // KlinikPraxis
                CheckDataField(data.KlinikPraxis.Name, "KlinikPraxis.Name", ref result, errormsg);
                CheckDataField(data.KlinikPraxis.Strasse, "KlinikPraxis.Strasse", ref result, errormsg);
                CheckDataField(data.KlinikPraxis.Hausnummer, "KlinikPraxis.Hausnummer", ref result, errormsg);
                CheckDataField(data.KlinikPraxis.BSNr, "KlinikPraxis.BSNr", ref result, errormsg);
                CheckDataField(data.KlinikPraxis.Plz, "KlinikPraxis.Plz", ref result, errormsg);
                CheckDataField(data.KlinikPraxis.Ort, "KlinikPraxis.Ort", ref result, errormsg);
            }
            return result;
        }
        /// <summary>
        /// Storno erstellen mit Übergabe des zu stornierenden eAU-Bundles
        /// </summary>
        public Hl7.Fhir.Model.Bundle CreateStorno(Hl7.Fhir.Model.Bundle bundleToStorno, string stornodatum = null)
        {
            // Builds a cancellation document for bundleToStorno using a Composition, the original
            // practitioner and organization, and a change List. Its bundle identifier and
            // Timestamp are set the same way as in GetBundle.
            Hl7.Fhir.Model.Bundle doc = new Hl7.Fhir.Model.Bundle();
            string guid = System.Guid.NewGuid().ToString();
            doc.Id = System.Guid.NewGuid().ToString();
            doc.Meta = new Meta
            {
                LastUpdated = DateTime.UtcNow,
                Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Bundle|1.0.2" }
            };
            doc.Identifier = new Identifier("urn:ietf:rfc:3986", "urn:uuid:" + guid);
            doc.Type = Bundle.BundleType.Document;
            doc.Timestamp = doc.Meta.LastUpdated;

            // Resource erzeugen

            // Composition
            var fhir_composition = new Composition();
            fhir_composition.Id = System.Guid.NewGuid().ToString();
            fhir_composition.Meta = new Meta
            {
                Profile = new[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Composition|1.0.2" }
            };
            fhir_composition.Status = CompositionStatus.Final;
            fhir_composition.Type = new CodeableConcept();
            // Praxis und Arzt ermitteln
            var fhir_Practitioner = bundleToStorno.Entry.ByResourceType<Practitioner>().FirstOrDefault();
            // Both lookups take the first match. GetBundle adds the main doctor before any
            // attester, so for its bundles the first Practitioner is the main doctor.
            var fhir_org = bundleToStorno.Entry.ByResourceType<Organization>().FirstOrDefault();
            fhir_composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART", "e013"));
            // An empty or null stornodatum falls back to the date of this bundle's UTC
            // LastUpdated. A given value must parse, otherwise DateTime.Parse throws.
            fhir_composition.Date = (String.IsNullOrEmpty(stornodatum)) ? doc.Meta.LastUpdated?.ToString("yyyy-MM-dd") : DateTime.Parse(stornodatum).ToString("yyyy-MM-dd");
            fhir_composition.Author.Add(GenReferenceFromResource(fhir_Practitioner, true));
            fhir_composition.Title = "Storno eAU";
            fhir_composition.Custodian = GenReferenceFromResource(fhir_org, false);

            // List
            var fhir_list = new List();
            fhir_list.Id = System.Guid.NewGuid().ToString();
            fhir_list.Meta = new Meta
            {
                Profile = new string[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno|1.0.2" }
            };
            fhir_list.Status = List.ListStatus.Current;
            // The List is in changes mode, and its single entry marks the original certificate as
            // deleted.
            fhir_list.Mode = ListMode.Changes;

            // Eintrag
            var entry = new List.EntryComponent();
            // The item is referenced by the original bundle's Identifier, the urn:uuid value, and
            // not by its Id.
            entry.Deleted = true;
            entry.Item = new ResourceReference
            {
                Identifier = bundleToStorno.Identifier,
            };
            fhir_list.Entry.Add(entry);

            // The one section has no code. It only holds the reference to the change List.
            var section = new Composition.SectionComponent();
            section.Entry.Add(GenReferenceFromResource(fhir_list, false));

            fhir_composition.Section.Add(section);

            // The Composition is added first, followed by the practitioner, organization and list
            // that were taken from or made for the cancellation.
            AddResourceToBundle(doc, fhir_composition);
            AddResourceToBundle(doc, fhir_Practitioner);
            AddResourceToBundle(doc, fhir_org);
            AddResourceToBundle(doc, fhir_list);

            return doc;
        }


    }
}
