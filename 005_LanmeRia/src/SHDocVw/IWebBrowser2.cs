/*
 * Declares embedded COM interop interfaces for the browser automation object. Calls are dispatched
 * late-bound through the DispId values, so each ID must match the COM type library.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace SHDocVw
{
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [TypeIdentifier]
    [DefaultMember("Name")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2 : IWebBrowserApp
    {
        /// <summary>
        /// Runs an OLE command in the browser. cmdexecopt controls user prompting. pvaIn and pvaOut
        /// are VARIANTs passed by reference; the browser may fill pvaOut.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(502)]
        void ExecWB([In] OLECMDID cmdID, [In] OLECMDEXECOPT cmdexecopt, [In][Optional][MarshalAs(UnmanagedType.Struct)] ref object pvaIn, [In][Out][Optional][MarshalAs(UnmanagedType.Struct)] ref object pvaOut);

        /// <summary>
        /// DispId 0 makes Name the default member, matching the DefaultMember attribute. It is
        /// redeclared from IWebBrowserApp with the same ID.
        /// </summary>
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    [TypeIdentifier]
    [DefaultMember("Name")]
    [ComImport]
    [Guid("0002DF05-0000-0000-C000-000000000046")]
    public interface IWebBrowserApp : IWebBrowser
    {
        [DispId(0)]
        string Name
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
