/*
 * Collects the options into a dictionary in one pass over the arguments.
 */
using System.Collections.Generic;

namespace Lanmeria.Libs.Utils
{
    /// <summary>
    /// options given as "-Name" or "/Name", each optionally followed by one value ("-WPID 123")
    /// </summary>
    public class SimpleCommandlineParser
    {
        /// <summary>
        /// Option names match regardless of case, so -wpid and /WPID are the same option.
        /// </summary>
        private readonly Dictionary<string, string> options = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public SimpleCommandlineParser(string[] args)
        {
            string option = null;
            foreach (string arg in args)
            {
                // A lone - or / is too short to be an option and is read as a value.
                if (arg.Length > 1 && (arg[0] == '-' || arg[0] == '/'))
                {
                    option = arg.Substring(1);
                    options[option] = null;
                }
                else if (option != null)
                {
                    // For -WPID 123 extra -v, WPID is 123, extra is dropped and v is set with
                    // value null; a repeated option keeps its last value.
                    options[option] = arg;
                    option = null;
                }
            }
        }

        public bool IsOptionSet(string option)
        {
            return options.ContainsKey(option);
        }

        public string GetOptionValue(string option)
        {
            return options.TryGetValue(option, out string value) ? value : null;
        }
    }
}
