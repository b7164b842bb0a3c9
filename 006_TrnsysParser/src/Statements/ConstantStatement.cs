/*
 * Parses a CONSTANTS block: the header gives the count, then that many "name = value" lines are
 * read, and each value is parsed as a double into Constants. ToString writes the number of entries
 * and one line per pair.
 */
using System.Collections.Generic;
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class ConstantStatement : Statement
    {
        public ConstantStatement(StreamText text)
        {
            Constants = new Dictionary<string, double>();

            var tokens = SplitBySep(text.NextLine());
            int size = ParseInt(tokens[1]);

            LoadConstants(text, size);
        }

        public Dictionary<string, double> Constants { get; set; }

        public override string ToString()
        {
            string item = string.Format("CONSTANTS {0}", Constants.Count);

            foreach (var pair in Constants)
            {
                item += string.Format("\r\n{0} = {1}", pair.Key,
                    pair.Value.ToString(Converter.NumberFormatDev));
            }

            return item;
        }

        private void LoadConstants(StreamText text, int size)
        {
            for (int index = 0; index < size; index++)
            {
                // Splits on '=', so "A = 5" gives "A " and " 5"; only the first two tokens are
                // used.
                var tokens = SplitByAssign(text.NextLine());

                double value = double.Parse(tokens[1], Converter.NumberFormatDev);

                // The key is the trimmed text before '='. A duplicate name throws.
                Constants.Add(tokens[0].Trim(), value);
            }
        }
    }
}
