/*
 * Extension methods that read and write a FHIR Bundle's identifier. One extracts the GUID from an
 * identifier value of the form "urn:uuid:<guid>". The other two read or overwrite the identifier
 * value, but only when the identifier's System is one of two prescription-ID naming-system URIs,
 * compared ignoring case. No method lets an exception escape: each falls back to the empty GUID's
 * string, to false, or to an empty string.
 */
using System;
using System.Text.RegularExpressions;
using Hl7.Fhir.Model;

// ReSharper disable once CheckNamespace
namespace LanmeRia.FHIRBundle
{
    public static class BundleExtensions
    {
        /// <summary>
        /// Returns the GUID text when the whole value matches the anchored urn:uuid pattern. A null
        /// bundle, a missing identifier, an empty value or any other format yields
        /// Guid.Empty.ToString() instead.
        /// </summary>
        public static string BundleIdentifierUuid(this Bundle value)
        {
            try
            {
                if (value?.Identifier == null) return Guid.Empty.ToString();
                if (string.IsNullOrEmpty(value.Identifier.Value))
                {
                    return Guid.Empty.ToString();
                }
                if (
                    Regex.IsMatch(value.Identifier.Value,
                        @"^urn:uuid:[a-fA-F0-9]{8}-(?:[a-fA-F0-9]{4}-){3}[a-fA-F0-9]{12}$",
                        RegexOptions.Singleline))
                {
                    // The pattern allows exactly two colons before the GUID, so Split(':') gives
                    // ["urn", "uuid", "<guid>"], and index 2 is the GUID with its original letter
                    // case.
                    return value.Identifier.Value.Split(':')[2];
                }
            }
            catch (Exception)
            {
            }
            return Guid.Empty.ToString();
        }

        /// <summary>
        /// Writes the identifier value only for a matching System and reports whether it wrote. A
        /// null System makes Equals throw NullReferenceException, which the catch turns into false.
        /// </summary>
        public static bool SetBundleIdentifier_PrescriptionId(this Bundle value, string identifier)
        {
            try
            {
                if (value?.Identifier == null) return false;
                if (value.Identifier.System.Equals("https://gematik.de/fhir/NamingSystem/PrescriptionID",
                        StringComparison.OrdinalIgnoreCase) ||
                    value.Identifier.System.Equals("https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId",
                        StringComparison.OrdinalIgnoreCase))
                {
                    value.Identifier.Value = identifier;
                    return true;
                }
            }
            catch (Exception)
            { /*ignore*/
            }

            return false;
        }

        /// <summary>
        /// Read counterpart of SetBundleIdentifier_PrescriptionId with the same System check. It
        /// returns an empty string for a missing identifier, for another System, or for a null
        /// System.
        /// </summary>
        public static string BundleIdentifier_PrescriptionId(this Bundle value)
        {
            try
            {
                if (value?.Identifier == null) return string.Empty;
                if (value.Identifier.System.Equals("https://gematik.de/fhir/NamingSystem/PrescriptionID",
                        StringComparison.OrdinalIgnoreCase) ||
                    value.Identifier.System.Equals("https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId",
                        StringComparison.OrdinalIgnoreCase))
                {
                    return value.Identifier.Value;
                }
            }
            catch (Exception)
            {
                /*ignore*/
            }
            return string.Empty;
        }
    }
}
