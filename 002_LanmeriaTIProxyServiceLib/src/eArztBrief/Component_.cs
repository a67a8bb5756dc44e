/*
 * Describes a document component: type, context-control, mood and class codes, a section, and
 * nested sub-components that form a tree.
 */
using System;

namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class Component_
    {
        public string TypeCode { get; set; }
        public string ContextControlCode { get; set; }
        public string MoodCode { get; set; }
        public string ClassCode { get; set; }
        public Section_ Section { get; set; }
        public Component_[] SubComponents { get; set; }
    }
}
