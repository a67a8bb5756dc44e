using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// Browser command for ExecWB; the number must match the native enum.
    /// </summary>
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.OLECMDID")]
    public enum OLECMDID
    {
        OLECMDID_OPTICAL_ZOOM = 63
    }
}
