using System.Runtime.InteropServices;

namespace SHDocVw
{
    /// <summary>
    /// COM interop declaration of the browser coclass, carrying the Guid of its default interface
    /// IWebBrowser2; the WebBrowser control's ActiveXInstance is cast to it.
    /// </summary>
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [CoClass(typeof(object))]
    [TypeIdentifier]
    [ComImport]
    public interface InternetExplorer : IWebBrowser2
    {
    }
}
