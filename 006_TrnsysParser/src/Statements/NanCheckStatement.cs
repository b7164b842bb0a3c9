/*
 * An on/off check statement whose Tag is NAN_CHECK; parsing and output come from CheckStatement.
 */
namespace TrnsysParser.Statements
{
    public class NanCheckStatement : CheckStatement
    {
        public NanCheckStatement(StreamText text)
            : base(text)
        {
        }

        public override string Tag
        {
            get { return "NAN_CHECK"; }
        }
    }
}
