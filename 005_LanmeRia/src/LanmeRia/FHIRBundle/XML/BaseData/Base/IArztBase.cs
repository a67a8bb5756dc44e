/*
 * Lists the physician identifiers and job title that ArztBase implements and serialises.
 */
namespace LanmeRia.FHIRBundle.XML.BaseData.Base
{
    public interface IArztBase
    {
        string ArztNr { get; set; }
        string ASVTeamnummer { get; set; }
        string Berufsbezeichnung { get; set; }
        string LANR { get; set; }
    }
}
