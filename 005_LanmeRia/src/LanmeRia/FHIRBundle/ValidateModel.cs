/*
 * Runs DataAnnotations validation over an object graph, recursing into reference-typed properties
 * and into the elements of collections. Each failure is appended as a line "TypeName:
 * member|member: message". Validate clears the per-thread buffer first, so an empty result means
 * every visited object passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace LanmeRia.FHIRBundle
{
    public class ValidateModel
    {
        /// <summary>
        /// One buffer per thread, so concurrent calls to Validate keep their messages apart.
        /// </summary>
        [ThreadStatic]
        static string result = string.Empty;
        public static string Validate(object obj)
        {
            result = string.Empty;
            ValidateObject(obj);
            return result;
        }

        /// <summary>
        /// validateAllProperties is true, so every attribute is checked, such as RegularExpression
        /// and StringLength, not only Required. Failures in nested objects are reported under the
        /// nested type's name, for example "AnschriftBase: Plz: ...".
        /// </summary>
        private static void ValidateObject(object obj)
        {
            var context = new ValidationContext(obj, null, null);
            var results = new List<ValidationResult>();

            var isValid = Validator.TryValidateObject(obj, context, results, true);
            if (!isValid)
            {
                foreach (var validationResult in results)
                    result += obj.GetType().Name + ": " + string.Join("|", validationResult.MemberNames) + ": " + validationResult.ErrorMessage + Environment.NewLine;
            }

            foreach (var property in obj.GetType().GetProperties())
            {
                // string is itself IEnumerable of char, so without this check every string
                // property would be walked character by character.
                if (property.PropertyType == typeof(string) || property.PropertyType.IsValueType)
                    continue;

                var value = property.GetValue(obj);
                if (value == null)
                    continue;

                var asEnumerable = value as IEnumerable;
                // A null element inside a collection is skipped, as a null property is.
                if (asEnumerable == null) ValidateObject(value);
                else
                    foreach (object enumObj in asEnumerable)
                        if (enumObj != null)
                            ValidateObject(enumObj);
            }
        }
    }
}
