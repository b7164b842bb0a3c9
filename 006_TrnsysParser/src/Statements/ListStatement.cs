/*
 * Consumes the LIST line, keeping no data, and writes back "LIST".
 */
namespace TrnsysParser.Statements
{
    public class ListStatement : Statement
    {
        public ListStatement(StreamText text)
        {
            text.NextLine();
        }

        public override string ToString()
        {
            return "LIST";
        }
    }
}
