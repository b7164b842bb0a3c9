/*
 * Parses a LIMITS statement, keeping its values as text; the third value is optional, and ToString
 * leaves it out when it is empty.
 */
namespace TrnsysParser.Statements
{
    public class LimitsStatement : Statement
    {
        public LimitsStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            MaxIterations = tokens[1].Trim();
            MaxWarnings = tokens[2].Trim();
            // With only "LIMITS a b" there is no fourth token, and a fourth token starting with
            // '!' counts as absent; both cases leave Limit empty.
            if (tokens.Count < 4)
            {
                Limit = string.Empty;
            }
            else if (!tokens[3].StartsWith("!"))
            {
                Limit = tokens[3].Trim();
            }
            else
            {
                Limit = string.Empty;
            }
        }

        public string Limit { get; set; }

        public string MaxIterations { get; set; }

        public string MaxWarnings { get; set; }

        public override string ToString()
        {
            if (Limit != string.Empty)
            {
                return string.Format("LIMITS {0} {1} {2}", MaxIterations, MaxWarnings, Limit);
            }
            else
            {
                return string.Format("LIMITS {0} {1}", MaxIterations, MaxWarnings);
            }
        }
    }
}
