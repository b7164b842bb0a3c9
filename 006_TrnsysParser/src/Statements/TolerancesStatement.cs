/*
 * Parses a TOLERANCES statement, keeping the integration and convergence tolerances as the text of
 * the second and third tokens, so ToString writes them back exactly as read.
 */
namespace TrnsysParser.Statements
{
    public class TolerancesStatement : Statement
    {
        public TolerancesStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            ErrorToleranceIntegration = tokens[1];
            ErrorToleranceConvergence = tokens[2];
        }

        public string ErrorToleranceConvergence { get; set; }

        public string ErrorToleranceIntegration { get; set; }

        public override string ToString()
        {
            return string.Format("TOLERANCES {0} {1}", ErrorToleranceIntegration, ErrorToleranceConvergence);
        }
    }
}
