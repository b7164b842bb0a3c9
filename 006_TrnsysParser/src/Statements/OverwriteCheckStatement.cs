/*
 * An on/off check statement whose Tag is OVERWRITE_CHECK; parsing and output come from
 * CheckStatement.
 */
namespace TrnsysParser.Statements
{
    public class OverwriteCheckStatement : CheckStatement
    {
        public OverwriteCheckStatement(StreamText text)
            : base(text)
        {
        }

        public override string Tag
        {
            get { return "OVERWRITE_CHECK"; }
        }
    }
}
