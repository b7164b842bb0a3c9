/*
 * Parses an ACCELERATE statement from its header line and, when the count is positive, from one
 * more line holding the outputs. ToString writes both lines back, or the header alone.
 */
using System;
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class AccelerateStatement : Statement
    {
        public AccelerateStatement(StreamText text)
        {
            var sections = SplitBySep(text.NextLine());
            NumberOfOutputs = ParseInt(sections[1]);

            if (0 < NumberOfOutputs)
            {
                Outputs = text.NextLine();
            }
            else
            {
                Outputs = string.Empty;
            }
        }

        public int NumberOfOutputs { get; set; }

        public string Outputs { get; set; }

        public override string ToString()
        {
            // Tests the stored text, not the count, so an empty outputs line prints only the
            // header.
            if (0 < Outputs.Length)
            {
                return string.Format("ACCELERATE {0}\r\n{1}", NumberOfOutputs.ToString(Converter.NumberFormatDev),
                    Outputs);
            }
            else
            {
                return string.Format("ACCELERATE {0}", NumberOfOutputs.ToString(Converter.NumberFormatDev));
            }
        }
    }
}
