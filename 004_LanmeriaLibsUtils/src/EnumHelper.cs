/*
 * Maps enum members to names and to serialized strings. Serialize prefers the Value of an
 * EnumMember attribute over the member name. Deserialize first tries the text as a member name or
 * number, then falls back to matching an EnumMember Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmeria.Libs.Utils
{
    public static class EnumHelper
    {
        public static Dictionary<int, string> EnumNamedValues<T>() where T : Enum
        {
            var pairs = new Dictionary<int, string>();
            foreach (var value in Enum.GetValues(typeof(T)))
            {
                // Requires an int-backed enum with distinct numeric values; the cast and Add throw
                // otherwise, because repeated values produce a duplicate key.
                pairs.Add((int)value, Enum.GetName(typeof(T), value));
            }
            return pairs;
        }
        public static string Serialize<TEnum>(TEnum value)
        {
            string result = Enum.GetName(typeof(TEnum), value);
            // A value that matches no named member, such as a combined flag, finds no member here
            // and so returns the GetName result, which is null.
            var member = typeof(TEnum).GetMember(value.ToString()).FirstOrDefault();
            if (member == null)
                return result;
            var attribute = member.GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false).Cast<System.Runtime.Serialization.EnumMemberAttribute>().FirstOrDefault();
            if (attribute == null)
                return result;
            return attribute.Value;
        }
        public static TEnum Deserialize<TEnum>(string value) where TEnum : struct
        {
            // Enum.TryParse accepts member names and numeric strings, case-sensitively, so "2"
            // succeeds even if no member has that value.
            if (Enum.TryParse(value, out TEnum result))
                return result;
            var info = typeof(TEnum).GetMembers().Select(x => new { Member = x, Attribute = x.GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false).OfType<System.Runtime.Serialization.EnumMemberAttribute>().FirstOrDefault() }).FirstOrDefault(x => x.Attribute?.Value == value);
            if (info != null)
                return (TEnum)Enum.Parse(typeof(TEnum), info.Member.Name);
            // Text that matches neither a name nor an attribute yields the enum's zero value.
            return default(TEnum);
        }
    }
}
