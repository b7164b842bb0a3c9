/*
 * Parses a WIDTH statement: the second token is read as an integer and written back in the same
 * number format.
 */
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class WidthStatement : Statement
    {
        public WidthStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            Width = ParseInt(tokens[1]);
        }

        public int Width { get; set; }

        public override string ToString()
        {
            return string.Format("WIDTH {0}", Width.ToString(Converter.NumberFormatDev));
        }
    }
}
