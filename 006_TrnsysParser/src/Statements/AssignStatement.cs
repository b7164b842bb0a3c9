using System.Linq;
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class AssignStatement : Statement
    {
        public AssignStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());
            // Strips the quotes around the path, if it has them. A quoted path with spaces stays one
            // token because Split rejoins it.
            Path = tokens[1].Trim('"');
            LogicalUnit = ParseInt(tokens[2]);
        }

        public int LogicalUnit { get; set; }

        public string Path { get; set; }

        public override string ToString()
        {
            return string.Format("ASSIGN \"{0}\" {1}", Path, LogicalUnit.ToString(Converter.NumberFormatDev));
        }
    }
}
