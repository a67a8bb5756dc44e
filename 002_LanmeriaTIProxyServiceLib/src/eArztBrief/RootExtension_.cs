/*
 * Identifier pair written as root and extension attributes; the extension is optional.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class RootExtension_
    {
        public string Root { get; set; }
        public string Extension { get; set; }
    }
}
