/*
 * Parses a NOCHECK statement: the header gives the number of pairs, and the next line lists them
 * as integer pairs separated by commas or spaces. ToString writes the number of pairs actually
 * loaded, followed by the pairs as "a,b".
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace TrnsysParser.Statements
{
    public class NoCheckStatement : Statement
    {
        public NoCheckStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            int noInputs = ParseInt(tokens[1].Trim());

            LoadInputs(text, noInputs);
        }

        public List<Tuple<int, int>> Inputs { get; set; }

        public override string ToString()
        {
            string inputs = string.Empty;
            for (int index = 0; index < Inputs.Count; index++)
            {
                inputs += string.Format(" {0},{1}", Inputs[index].Item1, Inputs[index].Item2);
            }
            inputs = inputs.Trim();

            return string.Format("NOCHECK {0}\r\n{1}", Inputs.Count, inputs);
        }

        private void LoadInputs(StreamText text, int noInputs)
        {
            string line = text.NextLine();
            // Commas become spaces so that each pair splits into two tokens: "3,1 5,2" gives 3, 1,
            // 5 and 2, which load as (3,1) and (5,2).
            string fixedLine = line.Replace(",", " ");
            fixedLine = fixedLine.Replace("  ", " ").Trim();
            var tokens = SplitBySep(fixedLine);

            Inputs = new List<Tuple<int, int>>();
            int index = 0;
            int end = 2 * noInputs;
            // Takes two tokens per pair and stops early at a token starting with '!'; otherwise
            // the line must hold at least 2n tokens.
            while (index < end)
            {
                if (tokens[index].StartsWith("!"))
                {
                    return;
                }

                string noInput = tokens[index];
                string noInputToCheck = tokens[index + 1];
                index += 2; //skip two steps
                Inputs.Add(new Tuple<int, int>(ParseInt(noInput), ParseInt(noInputToCheck)));
            }
        }
    }
}
