/*
 * Parses a VERSION statement, keeping its second token as text so that ToString writes the same
 * value back.
 */
namespace TrnsysParser.Statements
{
    public class VersionStatement : Statement
    {
        public VersionStatement(StreamText text)
        {
            Version = SplitBySep(text.NextLine())[1];
        }

        private string Version { get; set; }

        public override string ToString()
        {
            return string.Format("VERSION {0}", Version);
        }
    }
}
