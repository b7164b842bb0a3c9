/*
 * Parses an EQSOLVER statement: the second token is read as an integer solver method and written
 * back in the same number format.
 */
namespace TrnsysParser.Statements
{
    public class EqSolverStatement : Statement
    {
        public EqSolverStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            MethodSolver = ParseInt(tokens[1]);
        }

        public int MethodSolver { get; set; }

        public override string ToString()
        {
            return string.Format("EQSOLVER {0}", MethodSolver.ToString(DrasaVan.Converters.Converter.NumberFormatDev));
        }
    }
}
