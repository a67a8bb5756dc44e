/*
 * Holds the data for one clinical document: header codes and title, patient, author, custodian,
 * legal authenticator, participant and components. The sender organization is fixed at
 * construction. The XML writer reuses it as the patient's provider, the author's represented
 * organization and the custodian organization.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class ClinicalDocument
    {
        private readonly Organization_ senderOrganisation;
        public ClinicalDocument(Organization_ senderOrganisation)
        {
            this.senderOrganisation = senderOrganisation;
        }
        public Organization_ SenderOrganisation
        {
            get { return senderOrganisation; }
        }
        public RootExtension_ TypeId { get; set; }
        public RootExtension_ Id { get; set; }
        public CodeSystem_ Code { get; set; }
        public string Title { get; set; }
        public CodeSystem_ ConfidentialityCode { get; set; }
        public CodeSystem_ LanguageCode { get; set; }
        public Patient_ Patient { get; set; }
        public Author_ Author { get; set; }
        public Organization_ Custodian { get; set; }
        public LegalAuthenticator_ LegalAuthenticator { get; set; }
        public Participant_ Participant { get; set; }
        public Component_[] Components { get; set; }

    }

    
}
