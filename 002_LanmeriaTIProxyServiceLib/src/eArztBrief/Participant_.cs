/*
 * Participant data: eGKNummer, Versicherungsnummer, role code, associated person and scoping
 * organization. The writer emits eGKNummer only when it is non-empty.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Participant_
    {
        public string eGKNummer { get; set; }
        public string Versicherungsnummer { get; set; }
        public string RoleCode { get; set; }
        public Person_ AssociatedPerson { get; set; }
        public Organization_ ScopingOrganization { get; set; }
    }
}
