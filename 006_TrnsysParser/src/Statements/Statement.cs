/*
 * Base for all statement parsers: it holds the tokenizing and integer parsing that subclass
 * constructors apply to lines read from StreamText, plus a fallback ToString. Split breaks a line
 * on one separator character and rejoins the tokens that a pair of double quotes spans.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TrnsysParser.Statements
{
    public class Statement
    {
        private static char[] AssignSeparator = {'='};
        private static char[] WhiteSeparator = {' '};

        public override string ToString()
        {
            return "Undefined ToString function in this Statement class.";
        }

        protected static int ParseInt(string text)
        {
            // Parses with Converter.NumberFormatDev; int.Parse throws on text that is not an
            // integer.
            return int.Parse(text, DrasaVan.Converters.Converter.NumberFormatDev);
        }

        protected static List<string> Split(string line, char[] separator)
        {
            // Empty entries are dropped, so a run of separators counts as one, and quoted text is
            // rejoined with single separators.
            List<string> tempSections = line.Split(separator, System.StringSplitOptions.RemoveEmptyEntries).ToList();

            var sections = new List<string>();
            bool insideQuotation = false;
            var quoted = new StringBuilder();
            foreach (string section in tempSections)
            {
                if (section.StartsWith("\"")
                    && section.EndsWith("\""))
                {
                    sections.Add(section);
                }
                else if (section.StartsWith("\""))
                {
                    // An opening quote starts collecting tokens until one ends with a quote, so
                    // the tokens "my and file.dat" rejoin as "my file.dat" with the quotes kept.
                    insideQuotation = true;
                    quoted.Append(section);
                }
                else if (section.EndsWith("\""))
                {
                    insideQuotation = false;
                    quoted.Append(separator);
                    quoted.Append(section);
                    sections.Add(quoted.ToString());
                    quoted.Clear();
                }
                else if (insideQuotation)
                {
                    quoted.Append(separator);
                    quoted.Append(section);
                }
                else
                {
                    sections.Add(section);
                }
            }

            // A quote left open to the end of the line still yields one token holding the
            // collected text.
            if (quoted.Length > 0)
            {
                sections.Add(quoted.ToString());
            }

            return sections;
        }

        protected static List<string> SplitByAssign(string line)

        {
            return Split(line, AssignSeparator);
        }

        protected static List<string> SplitBySep(string line)
        {
            return Split(line, WhiteSeparator);
        }

        private static string RemoveExclamation(string result)
        {
            string trimmed = result.Trim();

            if (trimmed.StartsWith("!"))
            {
                return RemoveExclamation(trimmed.Substring(1));
            }

            return trimmed;
        }
    }
}
