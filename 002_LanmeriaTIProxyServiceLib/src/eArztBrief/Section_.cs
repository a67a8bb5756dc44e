/*
 * A component's section; this type declares no members.
 */
namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Section_
    {
    }
}
