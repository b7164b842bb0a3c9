/*
 * Keeps one line as read, with its '!' comment removed, and writes it back as it is.
 */
namespace TrnsysParser.Statements
{
    public class UnknowStatement : Statement
    {
        public UnknowStatement(StreamText text)
        {
            Text = text.NextLine();
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
