using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// COM interop declaration of the base browser interface; none of its members is called here.
    /// </summary>
    [Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B")]
    [TypeIdentifier]
    [ComImport]
    public interface IWebBrowser
    {
    }
}
