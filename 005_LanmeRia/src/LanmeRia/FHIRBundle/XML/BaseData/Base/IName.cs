/*
 * Describes the parts of a person's name that NameBase stores and ArztBase forwards.
 */
namespace LanmeRia.FHIRBundle.XML.BaseData.Base
{
    public interface IName
    {
        string Nachname { get; set; }
        string Vorname { get; set; }
        string Namenszusatz { get; set; }
        string Prefix { get; set; }
        string Vorsatzwort { get; set; }
    }
}
