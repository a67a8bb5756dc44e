/*
 * Declares a contract for bundle base data as five settable records: patient, health insurer,
 * physician, attester and clinic or practice.
 */
using LanmeRia.FHIRBundle.XML.BaseData;

namespace LanmeRia.FHIRBundle
{
    public interface IBundleDataBase
    {
        Patient Patient { get; set; }
        Krankenkasse Krankenkasse { get; set; }
        Arzt Arzt { get; set; }
        Attester Attester { get; set; }
        KlinikPraxis KlinikPraxis { get; set; }
    }
}
