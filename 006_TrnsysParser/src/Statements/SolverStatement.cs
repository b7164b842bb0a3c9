/*
 * Parses a SOLVER statement: the second token sets K, and the next two tokens are read as RfMin
 * and RfMax only when K is 0.
 */
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class SolverStatement : Statement
    {
        public SolverStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            K = ParseInt(tokens[1]);
            if (K == 0)
            {
                RfMin = ParseInt(tokens[2]);
                RfMax = ParseInt(tokens[3]);
            }
        }

        public int K { get; set; }

        public int RfMax { get; set; }

        public int RfMin { get; set; }

        public override string ToString()
        {
            // Any nonzero K is written as "SOLVER 1", and the two limits are written only when K
            // equals 0.
            if (K == 0)
                return string.Format("SOLVER 0 {0} {1}", RfMin.ToString(Converter.NumberFormatDev),
                    RfMax.ToString(Converter.NumberFormatDev));
            else
                return "SOLVER 1";
        }
    }
}
