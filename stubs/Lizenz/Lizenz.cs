// Stand-in for the licence check (Lanmeria.Libs.Utils.Lizenz), which cannot be had here.
// It always refuses: no key, setting or date lets a licence pass.
using System;
using System.Collections.Generic;

namespace Lanmeria.Libs.Utils
{
    public static class Lizenz
    {
        public static string IK => "";

        public static string Inhaber => "";

        public static DateTime Datum => DateTime.MinValue;

        public static IEnumerable<string> SubFlags => new string[0];

        public static bool IsValidLizenz(string product)
        {
            return false;
        }

        public static bool IsSubFlagSet(string flag)
        {
            return false;
        }
    }
}
