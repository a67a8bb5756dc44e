/*
 * Turns one eaudata record into a FHIR document Bundle that follows the KBV EAU 1.1.0 profiles,
 * and builds a cancellation (Storno) bundle for such a bundle. GetBundle stores the input in the
 * data field and validates it with CheckData. It then creates the Patient, the certifying
 * Practitioner, an optional attesting Practitioner, the Organization, the Coverage and the main
 * Condition, and the private Update methods fill them from that shared field. A Composition gets
 * one section per Condition, Coverage, diagnosis, free-text diagnosis, follow-up step and team
 * number, and every resource is added to the bundle with the Composition first. CreateStorno works
 * only from a finished bundle: it reuses that bundle's first Practitioner and Organization and
 * lists its identifier as deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Model;
using LanmeRia.FHIRBundle;

namespace LanmeRia.EAUBundle
{
    /// <summary>
    /// Builds the 1.1.0 bundles. References between resources and insertion into a bundle go
    /// through GenReferenceFromResource and AddResourceToBundle, which are not declared here and so
    /// come from the base type.
    /// </summary>
    public class EAUBundle_110 : EAUBundleBase
    {
        /// <summary>
        /// Input record for the bundle being built. GetBundle assigns it before any Update method
        /// runs, and those methods read it here rather than taking it as a parameter. It keeps the
        /// last record after the call, and the next GetBundle replaces it.
        /// </summary>
        eaudata data = null;

        /// <summary>
        /// Adds one KVID identifier, one official name, a birth date and one address to the patient
        /// from data.Patient. If data is null, the resource is returned untouched.
        /// </summary>
        private void UpdateFhirPatient(Patient _fhirpatient)
        {
            if (data != null)
            {
                // The insurance number is stored under the GKV identifier type. No check is made
                // that Versichertennummer is present.
                Identifier kv = new Identifier("http://fhir.de/sid/gkv/kvid-10", data.Patient.Versichertennummer);

                kv.Type = new CodeableConcept("http://fhir.de/CodeSystem/identifier-type-de-basis", "GKV");
                _fhirpatient.Identifier.Add(kv);

                HumanName humanName1 = new HumanName().AndFamily(data.Patient.Name).WithGiven(data.Patient.Vorname);

                // An academic title becomes a name prefix marked with the AC qualifier. It is
                // added only when Titel is non-empty.
                if (!String.IsNullOrEmpty(data.Patient.Titel))
                {
                    FhirString title = new FhirString();
                    title.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                    title.Value = data.Patient.Titel;
                    humanName1.PrefixElement.Add(title);
                }

                humanName1.Use = HumanName.NameUse.Official;

                // The family element is rebuilt: an extension keeps the bare surname, and the
                // visible value becomes "Namenszusatz Vorsatzwort Name" with only the parts that
                // are present. For example, Namenszusatz "Graf", Vorsatzwort "von" and Name
                // "Stein" give "Graf von Stein" plus three extensions, while a bare Name "Stein"
                // gives "Stein" and one extension.
                if (humanName1.Family != null)
                {
                    humanName1.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-name",
                        new FhirString(data.Patient.Name));
                    // The value is emptied so that the += steps below build the display string
                    // from scratch and do not append to the surname that AndFamily set.
                    humanName1.FamilyElement.Value = String.Empty;

                    if (!String.IsNullOrEmpty(data.Patient.Namenszusatz))
                    {
                        humanName1.FamilyElement.AddExtension("http://fhir.de/StructureDefinition/humanname-namenszusatz",
                        new FhirString(data.Patient.Namenszusatz));
                        humanName1.FamilyElement.Value += data.Patient.Namenszusatz + " ";
                    }

                    if (!String.IsNullOrEmpty(data.Patient.Vorsatzwort))
                    {
                        humanName1.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix",
                        new FhirString(data.Patient.Vorsatzwort));
                        humanName1.FamilyElement.Value += data.Patient.Vorsatzwort + " ";
                    }

                    humanName1.FamilyElement.Value += data.Patient.Name;
                }

                

                _fhirpatient.Name.Add(humanName1);

                DateTime dtval;
                // DateTime.TryParse uses the current culture. An unparseable or empty GebDatum
                // leaves BirthDate unset instead of throwing, and a parsed date keeps only its
                // day, formatted as yyyy-MM-dd.
                if (DateTime.TryParse(data.Patient.GebDatum, out dtval))
                    _fhirpatient.BirthDate = dtval.ToString("yyyy-MM-dd");

                Address address = new Address();
                address.Type = Address.AddressType.Both;
                // The first address line joins street and house number with a space, for example
                // "Hauptstr." and "5" give "Hauptstr. 5". The two extensions also carry each part
                // on its own.
                FhirString strasse = new FhirString(data.Patient.Strasse + " " + data.Patient.Hausnummer);
                strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", new FhirString(data.Patient.Hausnummer));
                strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", new FhirString(data.Patient.Strasse));
                address.LineElement.Add(strasse);
                // An address supplement becomes a second line, tagged as an additional locator,
                // only when it is non-empty.
                if (!String.IsNullOrEmpty(data.Patient.Anschriftenzusatz))
                {
                    FhirString zusatz = new FhirString(data.Patient.Anschriftenzusatz);
                    zusatz.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-additionalLocator",
                        new FhirString(data.Patient.Anschriftenzusatz));
                    address.LineElement.Add(zusatz);
                }
                address.City = data.Patient.Ort;
                address.PostalCode = data.Patient.Plz;
                address.Country = data.Patient.Nat;
                _fhirpatient.Address.Add(address);
            }
        }

        /// <summary>
        /// Fills the certifying doctor from data.Arzt with a LANR identifier, an official name, an
        /// optional title prefix and exactly two qualifications. Unlike UpdateFhirPatient it does
        /// not test data for null, so it relies on GetBundle having stored a checked record.
        /// </summary>
        private void UpdateFhirArzt(Practitioner _arzt)
        {
            Identifier lansnr = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_ANR", data.Arzt.LANR)
            { Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", "LANR") };
            _arzt.Identifier.Add(lansnr);

            HumanName humanName1 = new HumanName().WithGiven(data.Arzt.Vorname).AndFamily(data.Arzt.Name);

            humanName1.Use = HumanName.NameUse.Official;
            humanName1.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-name",
                        new FhirString(data.Arzt.Name));
            // The value is cleared so that the surname is rebuilt in the same "Namenszusatz
            // Vorsatzwort Name" order as for the patient.
            humanName1.FamilyElement.Value = String.Empty;

            if (!String.IsNullOrEmpty(data.Arzt.Namenszusatz))
            {
                humanName1.FamilyElement.AddExtension("http://fhir.de/StructureDefinition/humanname-namenszusatz",
                    new FhirString(data.Arzt.Namenszusatz));
                // Value is empty at this point, so assigning here gives the same start as
                // appending.
                humanName1.FamilyElement.Value = data.Arzt.Namenszusatz + " ";
            }

            if (!String.IsNullOrEmpty(data.Arzt.Vorsatzwort))
            {
                humanName1.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix",
                new FhirString(data.Arzt.Vorsatzwort));
                humanName1.FamilyElement.Value += data.Arzt.Vorsatzwort + " ";
            }

            humanName1.FamilyElement.Value += data.Arzt.Name;

            _arzt.Name.Add(humanName1);

            // The title is added after the name was put into _arzt.Name. HumanName is a reference
            // type, so the prefix still shows up in the stored name.
            string title = data.Arzt.Prefix;
            if (!String.IsNullOrEmpty(title))
            {
                FhirString prefix = new FhirString();
                prefix.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                prefix.Value = title;
                humanName1.PrefixElement.Add(prefix);
            }

            // Qualifikationen
            if (data.Attester == null || data.Attester.Typ != 2)
            {
                // Used when there is no attester or its Typ is anything other than 2. The
                // qualification type is 00, and the occupation text defaults to "Arzt" when
                // Berufsbezeichnung is empty.
                _arzt.Qualification.Add(new Practitioner.QualificationComponent()
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", "00")
                });
                _arzt.Qualification.Add(new Practitioner.QualificationComponent()
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Berufsbezeichnung", "Berufsbezeichnung", "Berufsbezeichnung")
                    {
                        Text = String.IsNullOrEmpty(data.Arzt.Berufsbezeichnung) ? "Arzt" : data.Arzt.Berufsbezeichnung
                    }
                });
            }
            else if (data.Attester != null && data.Attester.Typ == 2)
            {
                // Typ 2 gives qualification type 03 for this doctor, with the default occupation
                // "Arzt in Weiterbildung". The attester built by UpdateFhirAttester then carries
                // type 00.
                _arzt.Qualification.Add(new Practitioner.QualificationComponent()
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", "03")
                });
                _arzt.Qualification.Add(new Practitioner.QualificationComponent()
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Berufsbezeichnung", "Berufsbezeichnung", "Berufsbezeichnung")
                    {
                        Text = String.IsNullOrEmpty(data.Arzt.Berufsbezeichnung) ? "Arzt in Weiterbildung" : data.Arzt.Berufsbezeichnung
                    }
                });
            }
        }

        /// <summary>
        /// Fills the attesting doctor from data.Attester in the same way as UpdateFhirArzt.
        /// GetBundle calls it only when Attester is non-null with Typ above 0, because Attester is
        /// read here without a null check. The qualification is always type 00, with "Arzt als
        /// Vertreter" as the default occupation.
        /// </summary>
        private void UpdateFhirAttester(Practitioner _arzt)
        {
            Identifier lansnr = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_ANR", data.Attester.LANR);
            lansnr.Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", "LANR");
            _arzt.Identifier.Add(lansnr);

            HumanName humanName1 = new HumanName().WithGiven(data.Attester.Vorname).AndFamily(data.Attester.Name);
            // The name is added to the list before it is filled. The later changes still reach it
            // because the list holds the same HumanName object.
            _arzt.Name.Add(humanName1);

            humanName1.Use = HumanName.NameUse.Official;
            humanName1.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-name",
                new FhirString(data.Attester.Name));
            humanName1.FamilyElement.Value = String.Empty;

            if (!String.IsNullOrEmpty(data.Attester.Namenszusatz))
            {
                humanName1.FamilyElement.AddExtension("http://fhir.de/StructureDefinition/humanname-namenszusatz",
                    new FhirString(data.Attester.Namenszusatz));
                // Value was just set to empty, so assigning here starts the display string with
                // the Namenszusatz followed by a space.
                humanName1.FamilyElement.Value = data.Attester.Namenszusatz + " ";
            }

            if (!String.IsNullOrEmpty(data.Attester.Vorsatzwort))
            {
                humanName1.FamilyElement.AddExtension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix",
                new FhirString(data.Attester.Vorsatzwort));
                humanName1.FamilyElement.Value += data.Attester.Vorsatzwort + " ";
            }

            humanName1.FamilyElement.Value += data.Attester.Name;

            string title = data.Attester.Prefix;
            if (!String.IsNullOrEmpty(title))
            {
                FhirString prefix = new FhirString();
                prefix.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                prefix.Value = title;
                humanName1.PrefixElement.Add(prefix);
            }

            // Qualifikationen
            _arzt.Qualification.Add(new Practitioner.QualificationComponent()
            {
                Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Qualification_Type", "00")
            });
            _arzt.Qualification.Add(new Practitioner.QualificationComponent()
            {
                Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Berufsbezeichnung", "Berufsbezeichnung", "Berufsbezeichnung")
                {
                    Text = String.IsNullOrEmpty(data.Attester.Berufsbezeichnung) ? "Arzt als Vertreter" : data.Attester.Berufsbezeichnung
                }
            });
        }

        /// <summary>
        /// Fills the practice or clinic from data.KlinikPraxis with a BSNR identifier, a name, one
        /// address line and up to three telecom entries. Unlike the patient address, no supplement
        /// line is written here.
        /// </summary>
        private void UpdateFhirOrg(Organization _org)
        { 
            Identifier bsnr = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_BSNR", data.KlinikPraxis.BSNr);
            bsnr.Type = new CodeableConcept("http://terminology.hl7.org/CodeSystem/v2-0203", "BSNR");

            _org.Identifier.Add(bsnr);
            _org.Name = data.KlinikPraxis.Name;

            Address address = new Address();
            address.Type = Address.AddressType.Both;
            // Same street and house-number layout as the patient address, with extensions holding
            // each part on its own.
            FhirString strasse = new FhirString(data.KlinikPraxis.Strasse + " " + data.KlinikPraxis.Hausnummer);
            strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", new FhirString(data.KlinikPraxis.Hausnummer));
            strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", new FhirString(data.KlinikPraxis.Strasse));
            address.LineElement.Add(strasse);
            address.City = data.KlinikPraxis.Ort;
            address.PostalCode = data.KlinikPraxis.Plz;
            address.Country = data.KlinikPraxis.Nat;
            _org.Address.Add(address);
            // The one variable is reused for phone, fax and e-mail in turn. Each entry is added
            // only when non-empty and has no use code, so zero to three ContactPoints result.
            string contact = data.KlinikPraxis.Tel;
            if (!String.IsNullOrEmpty(contact))
                _org.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Phone, null, contact));
            contact = data.KlinikPraxis.Fax;
            if (!String.IsNullOrEmpty(contact))
                _org.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Fax, null, contact));
            contact = data.KlinikPraxis.eMail;
            if (!String.IsNullOrEmpty(contact))
                _org.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Email, null, contact));

        }


        /// <summary>
        /// Adds four GKV extensions in fixed order: person group, DMP, WOP and insured status.
        /// BesonderePg, Dmp and Status are passed on as given even when empty, but an empty Wop
        /// falls back to "00".
        /// </summary>
        private void UpdateFhirCov(Coverage _cov)
        {
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/besondere-personengruppe",
                new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_PERSONENGRUPPE", data.Krankenkasse.BesonderePg)));
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/dmp-kennzeichen",
                new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_DMP", data.Krankenkasse.Dmp)));
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/wop",
                new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ITA_WOP", String.IsNullOrEmpty(data.Krankenkasse.Wop) ? "00" : data.Krankenkasse.Wop)));
            _cov.Extension.Add(new Extension("http://fhir.de/StructureDefinition/gkv/versichertenart",
                new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_VERSICHERTENSTATUS", data.Krankenkasse.Status)));

            _cov.Status = FinancialResourceStatusCodes.Active;
            _cov.Type = new CodeableConcept("http://fhir.de/CodeSystem/versicherungsart-de-basis", "GKV");
            // The payer is referenced only by its IK number and the Kostentraeger display text. No
            // payer resource is added to the bundle.
            _cov.Payor.Add(new ResourceReference()
            {
                Identifier = new Identifier("http://fhir.de/sid/arge-ik/iknr", data.Krankenkasse.IK),
                Display = data.Krankenkasse.Kostentraeger
            });

            // A Period is created only when at least one date parses, and start and end are
            // handled on their own. A valid Versicherungsbeginn with an empty Versicherungsende
            // gives a Period with only Start; if neither parses, Period stays null.
            DateTime dtval;
            if (DateTime.TryParse(data.Krankenkasse.Versicherungsbeginn, out dtval))
            {
                if (_cov.Period == null)
                    _cov.Period = new Period();
                _cov.Period.Start = dtval.ToString("yyyy-MM-dd");
            }

            if (DateTime.TryParse(data.Krankenkasse.Versicherungsende, out dtval))
            {
                if (_cov.Period == null)
                    _cov.Period = new Period();
                _cov.Period.End = dtval.ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// Returns the finished document bundle. If CheckData fails, it throws an Exception whose
        /// message lists every collected error.
        /// </summary>
        public Bundle GetBundle(eaudata data)
        {
            // Must be assigned before the Update methods run, because they read the field and not
            // the parameter.
            this.data = data;
            List<String> errormsg = new List<string>();
            if (CheckData(this.data, errormsg))
            {
                Bundle bundle = new Bundle();
                // The bundle identifier uses this GUID, while bundle.Id gets a second, independent
                // one, so the two values differ.
                string UUID = Guid.NewGuid().ToString();
                bundle.Id = Guid.NewGuid().ToString();
                // LastUpdated is taken once, and Timestamp below copies it, so both carry the same
                // instant.
                bundle.Meta = new Meta()
                {
                    LastUpdated = DateTime.UtcNow.ToUniversalTime(),
                    Profile = new string[]
                    {
                        "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Bundle|1.1.0"
                        }
                };
                bundle.Identifier = new Identifier("urn:ietf:rfc:3986", "urn:uuid:" + UUID);
                bundle.Type = Bundle.BundleType.Document;
                bundle.Timestamp = bundle.Meta.LastUpdated;

                // The IK of the practice is passed into every IDtoGuid call below along with the
                // numeric record key.
                string IKSender = data.KlinikPraxis.IK;

                // Convert.ToInt32 throws for a non-numeric Patientennummer or one that overflows
                // Int32, and it turns a null string into 0. The id comes from IDtoGuid, unlike the
                // random GUIDs used for Coverage and the Conditions.
                Patient patient = new Patient()
                {
                    Id = IDtoGuid.GetGuidforID(Convert.ToInt32(data.Patient.Patientennummer), IDtoGuid.TableIDs.Patient,
                        IDtoGuid.TableIDFlag.PADAT, IKSender).ToString(),
                    Meta = new Meta()
                    {
                        Profile = new string[]
                            {
                                "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Patient|1.1.0"
                                }
                    }
                };
                UpdateFhirPatient(patient);

                Practitioner arzt = new Practitioner()
                {
                    Id = IDtoGuid.GetGuidforID(Convert.ToInt32(data.Arzt.ArztNr), IDtoGuid.TableIDs.Practitioner,
                        IDtoGuid.TableIDFlag.PADAT, IKSender).ToString(),
                    Meta = new Meta()
                    {
                        Profile = new string[]
                        {
                                "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Practitioner|1.1.0"
                        }
                    }
                };
                UpdateFhirArzt(arzt);

                // The attester exists only for a non-null Attester with Typ above 0. Typ 0 or a
                // missing Attester gives no attester resource, no attester entry in the
                // Composition and no extra bundle entry.
                Practitioner attesterarzt = null;
                if (data.Attester != null && data.Attester.Typ > 0)
                {
                    attesterarzt = new Practitioner()
                    {
                        Id = IDtoGuid.GetGuidforID(Convert.ToInt32(data.Attester.ArztNr), IDtoGuid.TableIDs.Practitioner,
                            IDtoGuid.TableIDFlag.PADAT, IKSender).ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                            {
                                    "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Practitioner|1.1.0"
                            }
                        }
                    };
                    UpdateFhirAttester(attesterarzt);
                }

                // IDtoGuid is passed the fixed number 1 here instead of a value from the input.
                Organization orgKlinikPraxis = new Organization()
                {
                    Id = IDtoGuid.GetGuidforID(1, IDtoGuid.TableIDs.Organization, 
                        IDtoGuid.TableIDFlag.PADAT, IKSender).ToString(),
                    Meta = new Meta()
                    {
                        Profile = new string[]
                            {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Organization|1.1.0"
                            }
                    }
                };
                UpdateFhirOrg(orgKlinikPraxis);

                // Coverage gets a fresh random id on every call.
                Coverage coverage = new Coverage()
                {
                    Id = Guid.NewGuid().ToString(),
                    Meta = new Meta()
                    {
                        Profile = new string[]
                        {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Coverage|1.1.0"
                        }
                    }
                };
                UpdateFhirCov(coverage);

                // The beneficiary is set after UpdateFhirCov, which does not touch it, and points
                // to the patient built above.
                coverage.Beneficiary = GenReferenceFromResource(patient);



                // The main incapacity Condition. The cause, step and ICD resources below reference
                // it or sit beside it in the Composition.
                Condition condition = new Condition()
                {
                    Id = Guid.NewGuid().ToString(),
                    Meta = new Meta()
                    {
                        Profile = new string[]
                        {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_AU|1.1.0"
                        }
                    }
                };

                
                // DateTime.Parse throws when FestgestelltAm cannot be parsed, so unlike the birth
                // date this field must hold a valid date. Only the date part is kept.
                condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-assertedDate", new FhirDateTime(DateTime.Parse(data.FestgestelltAm).ToString("yyyy-MM-dd")));
                // Krankengeld may be null here because of "?."; absent counts the same as not set.
                if (data.Krankengeld?.SiebteWoche == "1")
                {
                    condition.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_7_weeks",
                        new FhirBoolean(true));
                }

                condition.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
                condition.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
                // Each cause flag is tested on its own, so several dueTo extensions can be
                // present. They are added in the order codes 1, 3, 2, 4.
                if (data.SonstigerUnfall == "1")
                    condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo",
                        new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "1"));
                if (data.Versorgungsleiden == "1")
                    condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo",
                        new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "3"));
                if (data.Arbeitsunfall == "1")
                    condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo",
                        new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "2"));
                if (data.Berufskrankheit == "1")
                    condition.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo",
                        new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", "4"));

                condition.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FHIR_DOKUMENTTYPE", "eAU");

                condition.Subject = GenReferenceFromResource(patient);
                // For a first certificate the onset runs from ArbeitsunfaeigSeit to
                // VorausArbeitsunfaeig; a follow-up certificate carries only the end. Both dates
                // go through DateTime.Parse and throw when unparseable, and ArbeitsunfaeigSeit is
                // read only in the first case.
                if (data.Erstbescheinigung == "1")
                {
                    condition.Onset = new Period()
                    {
                        Start = DateTime.Parse(data.ArbeitsunfaeigSeit).ToString("yyyy-MM-dd"),
                        End = DateTime.Parse(data.VorausArbeitsunfaeig).ToString("yyyy-MM-dd")
                    };
                }
                else
                {
                    condition.Onset = new Period()
                    {
                        End = DateTime.Parse(data.VorausArbeitsunfaeig).ToString("yyyy-MM-dd")
                    };
                }
                // The asserter is always the certifying doctor, never the attester.
                condition.Asserter = GenReferenceFromResource(arzt);

                Composition composition = new Composition
                {
                    Id = Guid.NewGuid().ToString(),
                    Meta = new Meta()
                    {
                        Profile = new string[]
                        {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Composition|1.1.0"
                        }
                    }
                };

                // The legal-basis code comes from Patient.Status, not from the insurance data.
                composition.Extension.Add(new Extension()
                {
                    Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Legal_basis",
                    Value = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_STATUSKENNZEICHEN", data.Patient.Status)
                });

                composition.Status = CompositionStatus.Final;
                composition.Type = new CodeableConcept();
                // The certificate type comes from two flags. Erstbescheinigung "1" with
                // Endbescheinigung "1" gives ERST_END, and "1" with "0" gives ERST. Any other
                // Erstbescheinigung gives FOLGE_END or FOLGE in the same way. A null Krankengeld
                // counts as no final certificate through the ?. operator.
                if (data.Erstbescheinigung == "1")
                {
                    if (data.Krankengeld?.Endbescheinigung == "1")
                    {
                        composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "ERST_END"));
                    }
                    else
                        composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "ERST"));
                }
                else
                {
                    if (data.Krankengeld?.Endbescheinigung == "1")
                    {
                        composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "FOLGE_END"));
                    }
                    else
                        composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", "FOLGE"));
                }
                // Every bundle gets the form type e010 as a second coding next to the certificate
                // type.
                composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART", "e010"));

                composition.Subject = GenReferenceFromResource(patient);
                // DateTime.Parse throws when Datum cannot be parsed.
                composition.Date = DateTime.Parse(data.Datum).ToString("yyyy-MM-dd");
                // There are two authors: the doctor, and a Device identified only by the KBV test
                // number.
                composition.Author.Add(GenReferenceFromResource(arzt, true));
                composition.Author.Add(new ResourceReference()
                {
                    Type = "Device",
                    Identifier = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_FOR_Pruefnummer", data.KBV_Pruefnummer)
                });
                // The attester is recorded with legal mode and only when the optional Practitioner
                // was built above.
                if (attesterarzt != null)
                {
                    Composition.AttesterComponent attesterComponent = new Composition.AttesterComponent();
                    attesterComponent.Mode = Composition.CompositionAttestationMode.Legal;

                    attesterComponent.Party = GenReferenceFromResource(attesterarzt);

                    composition.Attester.Add(attesterComponent);
                }
                composition.Title = "Arbeitsunfähigkeit";
                composition.Custodian = GenReferenceFromResource(orgKlinikPraxis);

                // The first two sections always hold the main Condition and the Coverage. The
                // diagnosis, free-text, step and team sections are appended after them in the
                // order the code reaches them.
                Composition.SectionComponent sectionCondition = new Composition.SectionComponent()
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_Condition"),
                };
                sectionCondition.Entry.Add(GenReferenceFromResource(condition));
                composition.Section.Add(sectionCondition);

                Composition.SectionComponent sectionCoverage = new Composition.SectionComponent()
                {
                    Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "Coverage"),
                };
                sectionCoverage.Entry.Add(GenReferenceFromResource(coverage));
                composition.Section.Add(sectionCoverage);

                // The Composition is added first, as a FHIR document bundle requires. The doctor
                // goes in before the optional attester, so the first Practitioner in the bundle is
                // always the certifying doctor, and CreateStorno depends on that.
                AddResourceToBundle(bundle, composition);
                AddResourceToBundle(bundle, patient);
                AddResourceToBundle(bundle, arzt);

                if (attesterarzt != null)
                {
                    AddResourceToBundle(bundle, attesterarzt);
                }
                AddResourceToBundle(bundle, orgKlinikPraxis);

                AddResourceToBundle(bundle, coverage);

                AddResourceToBundle(bundle, condition);

                // Diagnosen must not be null. Entries with an empty Value are skipped, so they
                // produce neither a Condition nor a section.
                foreach (eaudataIcd icd in data.Diagnosen)
                {
                    if (!String.IsNullOrEmpty(icd.Value))
                    {
                        var conditionDiagnose = new Condition()
                        {
                            Id = Guid.NewGuid().ToString(),
                            Meta = new Meta()
                            {
                                Profile = new string[]
                               {
                                   "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_ICD|1.1.0"
                               }
                            }
                        };

                        conditionDiagnose.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
                        // Certainty code mapping: V gives provisional, A refuted and Z
                        // differential. Null or any other value, including G, stays confirmed.
                        string verstat = "confirmed";
                        if (icd.Sicherheit != null)
                        {
                            if (icd.Sicherheit == "V")
                            {
                                verstat = "provisional";
                            }
                            else if (icd.Sicherheit == "A")
                            {
                                verstat = "refuted";
                            }
                            else if (icd.Sicherheit == "Z")
                            {
                                verstat = "differential";
                            }
                        }

                        conditionDiagnose.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", verstat);

                        CodeableConcept cont = new CodeableConcept("http://fhir.de/CodeSystem/bfarm/icd-10-gm", icd.Value);

                        // The certainty and side extensions are attached to the first coding of
                        // the ICD-10-GM concept. The raw Sicherheit and Lokalisation codes are
                        // copied into them when non-empty.
                        var COD = cont.Coding.FirstOrDefault();
                        var sich = icd.Sicherheit;
                        if (!String.IsNullOrEmpty(sich))
                        {
                            if (COD != null)
                                COD.AddExtension("http://fhir.de/StructureDefinition/icd-10-gm-diagnosesicherheit",
                                    new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ICD_DIAGNOSESICHERHEIT", sich));
                        }

                        var side = icd.Lokalisation;
                        if (!String.IsNullOrEmpty(side))
                        {
                            if (COD != null)
                                COD.AddExtension("http://fhir.de/StructureDefinition/seitenlokalisation",
                                    new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ICD_SEITENLOKALISATION", side));
                        }

                        var version = icd.Version;
                        // The ICD version is copied as given, including null.
                        COD.Version = version;

                        conditionDiagnose.Code = cont;

                        conditionDiagnose.Subject = GenReferenceFromResource(patient);
                        conditionDiagnose.Asserter = GenReferenceFromResource(arzt);

                        // Each diagnosis gets its own ICD section, so three non-empty codes give
                        // three sections and three Condition entries.
                        Composition.SectionComponent sectionDiagnose = new Composition.SectionComponent()
                        {
                            Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "ICD"),
                        };
                        sectionDiagnose.Entry.Add(GenReferenceFromResource(conditionDiagnose));
                        composition.Section.Add(sectionDiagnose);

                        AddResourceToBundle(bundle, conditionDiagnose);
                    }
                }

                // A non-empty free-text diagnosis becomes one more Condition with its own ICD_Text
                // section.
                var text = data.Diagnosetext;
                if (!String.IsNullOrEmpty(text))
                {
                    var conditionText = new Condition
                    {
                        Id = Guid.NewGuid().ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                                   {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_Text|1.1.0"
                        }
                        }
                    };
                    conditionText.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
                    // The code holds only text and no coding. Unlike the ICD Conditions, no
                    // ClinicalStatus is set.
                    conditionText.Code = new CodeableConcept();
                    conditionText.Code.Text = text;

                    conditionText.Subject = GenReferenceFromResource(patient);
                    conditionText.Asserter = GenReferenceFromResource(arzt);

                    Composition.SectionComponent sectionDiagtext = new Composition.SectionComponent()
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "ICD_Text"),
                    };
                    sectionDiagtext.Entry.Add(GenReferenceFromResource(conditionText));
                    composition.Section.Add(sectionDiagtext);
                    AddResourceToBundle(bundle, conditionText);
                }

                // weitere Schritte
                if (data.Durchgangsarzt == "1")
                {
                    // Each follow-up step flag set to "1" adds one ServiceRequest. It is proposed
                    // by the doctor, gives the main Condition as its reason and has its own
                    // AU_weiter section, so several steps give several sections with the same
                    // code.
                    ServiceRequest durchgangsarzt = new ServiceRequest()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                            {
                                "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.1.0"
                            }
                        }
                    };
                    durchgangsarzt.Status = RequestStatus.Active;
                    durchgangsarzt.Intent = RequestIntent.Proposal;
                    durchgangsarzt.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "d_arzt");
                    durchgangsarzt.Subject = GenReferenceFromResource(patient);
                    durchgangsarzt.Requester = GenReferenceFromResource(arzt); // LANR Arzt
                    durchgangsarzt.ReasonReference.Add(GenReferenceFromResource(condition));

                    Composition.SectionComponent sectionDurchgangsarzt = new Composition.SectionComponent()
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter"),
                    };
                    sectionDurchgangsarzt.Entry.Add(GenReferenceFromResource(durchgangsarzt));
                    composition.Section.Add(sectionDurchgangsarzt);
                    AddResourceToBundle(bundle, durchgangsarzt);
                }

                // Same pattern as above, with the code reha.
                if (data.LeistungenZurMedReh == "1")
                {
                    ServiceRequest reha = new ServiceRequest()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                            {
                                "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.1.0"
                            }
                        }
                    };
                    reha.Status = RequestStatus.Active;
                    reha.Intent = RequestIntent.Proposal;
                    reha.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "reha");
                    reha.Subject = GenReferenceFromResource(patient);
                    reha.Requester = GenReferenceFromResource(arzt); // LANR Arzt
                    reha.ReasonReference.Add(GenReferenceFromResource(condition));

                    Composition.SectionComponent sectionReha = new Composition.SectionComponent()
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter"),
                    };
                    sectionReha.Entry.Add(GenReferenceFromResource(reha));
                    composition.Section.Add(sectionReha);
                    AddResourceToBundle(bundle, reha);
                }

                // Same pattern as above, with the code wiedereingliederung.
                if (data.StufenweiseWiedereingl == "1")
                {
                    ServiceRequest wiedereingliederung = new ServiceRequest()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                        {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.1.0"
                        }
                        }
                    };
                    wiedereingliederung.Status = RequestStatus.Active;
                    wiedereingliederung.Intent = RequestIntent.Proposal;
                    wiedereingliederung.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "wiedereingliederung");
                    wiedereingliederung.Subject = GenReferenceFromResource(patient);
                    wiedereingliederung.Requester = GenReferenceFromResource(arzt); // LANR Arzt
                    wiedereingliederung.ReasonReference.Add(GenReferenceFromResource(condition));

                    Composition.SectionComponent sectionWiedereingliederung = new Composition.SectionComponent()
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter"),
                    };
                    sectionWiedereingliederung.Entry.Add(GenReferenceFromResource(wiedereingliederung));
                    composition.Section.Add(sectionWiedereingliederung);
                    AddResourceToBundle(bundle, wiedereingliederung);
                }

                // Other steps are driven by non-empty text rather than a "1" flag.
                var sonstiges = data.Sonstige;
                if (!String.IsNullOrEmpty(sonstiges))
                {
                    ServiceRequest sonstige = new ServiceRequest()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                        {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps|1.1.0"
                        }
                        }
                    };
                    sonstige.Status = RequestStatus.Active;
                    sonstige.Intent = RequestIntent.Proposal;
                    // The free text goes into Code.Text next to the fixed sonstige coding.
                    sonstige.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", "sonstige", "sonstige");
                    sonstige.Code.Text = sonstiges;
                    sonstige.Subject = GenReferenceFromResource(patient);
                    sonstige.Requester = GenReferenceFromResource(arzt); // LANR Arzt
                    sonstige.ReasonReference.Add(GenReferenceFromResource(condition));

                    Composition.SectionComponent sectionSonstiges = new Composition.SectionComponent()
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter"),
                    };
                    sectionSonstiges.Entry.Add(GenReferenceFromResource(sonstige));
                    composition.Section.Add(sectionSonstiges);
                    AddResourceToBundle(bundle, sonstige);
                }

                // An ASV team number adds a PractitionerRole linking the doctor to the team. It is
                // the last section of the Composition and the last bundle entry.
                if (!String.IsNullOrEmpty(data.Arzt.ASVTeamnummer))
                {
                    PractitionerRole practitionRole = new PractitionerRole()
                    {
                        Id = Guid.NewGuid().ToString(),
                        Meta = new Meta()
                        {
                            Profile = new string[]
                        {
                            "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_PractitionerRole|1.1.0"
                        }
                        }
                    };

                    practitionRole.Practitioner = GenReferenceFromResource(arzt);
                    // The team is referenced only by identifier, and no Organization resource is
                    // created for it.
                    practitionRole.Organization = new ResourceReference();
                    practitionRole.Organization.Identifier = new Identifier("http://fhir.de/NamingSystem/asv/teamnummer", data.Arzt.ASVTeamnummer);

                    Composition.SectionComponent sectionTeamnummer = new Composition.SectionComponent()
                    {
                        Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "FOR_PractitionerRole"),
                    };
                    sectionTeamnummer.Entry.Add(GenReferenceFromResource(practitionRole));
                    composition.Section.Add(sectionTeamnummer);
                    AddResourceToBundle(bundle, practitionRole);
                }


                return bundle;
            }
            else
            {
                // The message is this header followed by one CRLF-terminated line per collected
                // error. When data itself was null the list is empty, so only the header is
                // reported.
                string errstr = "Bundle konnte wegen fehlender Eingabedaten nicht erzeugt werden!\r\n\r\n";
                foreach (var str in errormsg)
                {
                    errstr += str + "\r\n";
                }
                throw new Exception(errstr);
            }
        }

        /// <summary>
        /// Returns false at once for null data. Otherwise it starts from true and checks only the
        /// doctor's name, first name, number and LANR and the practice's name, street, house
        /// number, BSNR, postcode and city. Each CheckDataField call gets res by reference and the
        /// error list, so one failing field can clear the result and add a message. No patient,
        /// insurance or date field is checked here.
        /// </summary>
        private bool CheckData(eaudata data, List<string> errormsg)
        {
            bool res = false;
            if (data != null)
            {
                res = true;
                CheckDataField(data.Arzt.Name, "Arzt.Name", ref res, errormsg);
                CheckDataField(data.Arzt.Vorname, "Arzt.Vorname", ref res, errormsg);
                CheckDataField(data.Arzt.ArztNr, "Arzt.ArztNr", ref res, errormsg);
                CheckDataField(data.Arzt.LANR, "Arzt.LANR", ref res, errormsg);

                CheckDataField(data.KlinikPraxis.Name, "KlinikPraxis.Name", ref res, errormsg);
                CheckDataField(data.KlinikPraxis.Strasse, "KlinikPraxis.Strasse", ref res, errormsg);
                CheckDataField(data.KlinikPraxis.Hausnummer, "KlinikPraxis.Hausnummer", ref res, errormsg);
                CheckDataField(data.KlinikPraxis.BSNr, "KlinikPraxis.BSNr", ref res, errormsg);
                CheckDataField(data.KlinikPraxis.Plz, "KlinikPraxis.Plz", ref res, errormsg);
                CheckDataField(data.KlinikPraxis.Ort, "KlinikPraxis.Ort", ref res, errormsg);
            }

            return res;
        }

        /// <summary>
        /// Builds a cancellation bundle for bundleToStorno. It reuses that bundle's first
        /// Practitioner and Organization as author and custodian and adds one List entry that marks
        /// the original bundle identifier as deleted. Only the given bundle is read; the data field
        /// is not used.
        /// </summary>
        public Bundle CreateStorno(Bundle bundleToStorno, string stornodatum = null)
        {
            Bundle bundle = new Bundle();
            // As in GetBundle, the identifier GUID and bundle.Id are generated separately.
            string UUID = Guid.NewGuid().ToString();
            bundle.Id = Guid.NewGuid().ToString();
            bundle.Meta = new Meta()
            {
                LastUpdated = DateTime.UtcNow,
                Profile = new string[]
                {
                    "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Bundle|1.1.0"
                }
            };
            bundle.Identifier = new Identifier("urn:ietf:rfc:3986", "urn:uuid:" + UUID);
            bundle.Type = Bundle.BundleType.Document;
            bundle.Timestamp = bundle.Meta.LastUpdated;

            Composition composition = new Composition
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta()
                {
                    Profile = new string[]
                        {
                        "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Composition|1.1.0"
                        }
                }
            };

            composition.Status = CompositionStatus.Final;
            composition.Type = new CodeableConcept();

            // For a bundle from GetBundle the first Practitioner is the certifying doctor, because
            // it is added before the attester.
            var arzt = bundleToStorno.Entry.ByResourceType<Practitioner>().FirstOrDefault();
           var org = bundleToStorno.Entry.ByResourceType<Organization>().FirstOrDefault();

            composition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART", "e013"));
            // An empty or null stornodatum falls back to the UTC date of LastUpdated; any other
            // value must be parseable by DateTime.Parse. Either way only yyyy-MM-dd is kept.
            composition.Date = String.IsNullOrEmpty(stornodatum) ? bundle.Meta.LastUpdated.Value.ToString("yyyy-MM-dd") : DateTime.Parse(stornodatum).ToString("yyyy-MM-dd");
            composition.Author.Add(GenReferenceFromResource(arzt, true));
            composition.Title = "Storno eAU";
            composition.Custodian = GenReferenceFromResource(org);

            // The List in changes mode carries the cancellation itself.
            List list = new List()
            {
                Id = Guid.NewGuid().ToString(),
                Meta = new Meta()
                {
                    Profile = new string[]
                    {
                        "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno|1.1.0"
                    }
                }
            };
            list.Status = List.ListStatus.Current;
            list.Mode = ListMode.Changes;
            // The cancelled bundle is referenced by its Identifier, not by a resource reference,
            // so its urn:uuid value must match the original bundle.
            var eintrag = new List.EntryComponent()
            {
                Deleted = true,
                Item = new ResourceReference()
                {
                    Identifier = bundleToStorno.Identifier
                }
            };
            list.Entry.Add(eintrag);

            // The single section carries no code and holds only the List.
            Composition.SectionComponent section = new Composition.SectionComponent();            
            section.Entry.Add(GenReferenceFromResource(list));
            composition.Section.Add(section);

            // The Composition goes first again, and the reused doctor and organization resources
            // are added unchanged.
            AddResourceToBundle(bundle, composition);
            AddResourceToBundle(bundle, arzt);
            AddResourceToBundle(bundle, org);
            AddResourceToBundle(bundle, list);

            return bundle;
        }
    }
}
