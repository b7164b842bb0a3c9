/*
 * Consumes the END line, keeping no data, and writes back "END".
 */
namespace TrnsysParser.Statements
{
    public class EndStatement : Statement
    {
        public EndStatement(StreamText text)
        {
            text.NextLine();
        }

        public override string ToString()
        {
            return "END";
        }
    }
}
