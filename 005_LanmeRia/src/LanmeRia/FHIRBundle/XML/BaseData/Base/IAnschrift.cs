/*
 * Describes a postal address as street, house number, nationality, postal code, place and an
 * address addition.
 */
namespace LanmeRia.FHIRBundle.XML.BaseData.Base
{
    public interface IAnschrift
    {
        string Strasse { get; set; }

        string Hausnummer { get; set; }

        string Nat { get; set; }

        string Plz { get; set; }

        string Ort { get; set; }

        string Anschriftenzusatz { get; set; }
    }
}
