/*
 * Consumes the MAP line, keeping no data, and writes back "MAP".
 */
namespace TrnsysParser.Statements
{
    public class MapStatement : Statement
    {
        public MapStatement(StreamText text)
        {
            text.NextLine();
        }

        public override string ToString()
        {
            return "MAP";
        }
    }
}
