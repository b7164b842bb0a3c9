/*
 * Parses an EQUATIONS block: the header gives the count, then that many lines are split at their
 * first '=' into a variable name and expression text, both kept as strings. ToString writes the
 * entry count and one line per equation.
 */
using System.Collections.Generic;

namespace TrnsysParser.Statements
{
    public class EquationsStatement : Statement
    {
        public EquationsStatement(StreamText text)
        {
            Equations = new Dictionary<string, string>();

            var tokens = SplitBySep(text.NextLine());
            int size = ParseInt(tokens[1]);

            LoadEquations(text, size);
        }

        public Dictionary<string, string> Equations { get; set; }

        public override string ToString()
        {
            string item = string.Format("EQUATIONS {0}", Equations.Count);

            foreach (var pair in Equations)
            {
                item += string.Format("\r\n{0} = {1}", pair.Key, pair.Value);
            }

            return item;
        }

        private void LoadEquations(StreamText text, int size)
        {
            for (int index = 0; index < size; index++)
            {
                var line = text.NextLine();
                // Splits at the first '=' only, so "Tout = Tin + 2" gives "Tout" and "Tin + 2"; a
                // line with no '=' makes Substring throw.
                int i = line.IndexOf('=');

                string variable = line.Substring(0, i).Trim();

                string value = line.Substring(i + 1).Trim();

                int j = value.IndexOf('!');
                if (j != -1)
                    value = value.Substring(0, j).Trim();

                Equations.Add(variable.Trim(), value.Trim());
            }
        }
    }
}
