/*
 * A code with an optional code system, system name and display name, written as attributes.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class CodeSystem_
    {
        public string Code { get; set; }
        public string CodeSystem { get; set; }
        public string CodeSystemName { get; set; }
        public string DisplayName { get; set; }
    }
}
