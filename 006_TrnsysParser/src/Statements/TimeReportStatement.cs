/*
 * An on/off check statement whose Tag is TIME_REPORT; parsing and output come from CheckStatement.
 */
namespace TrnsysParser.Statements
{
    public class TimeReportStatement : CheckStatement
    {
        public TimeReportStatement(StreamText text)
            : base(text)
        {
        }

        public override string Tag
        {
            get { return "TIME_REPORT"; }
        }
    }
}
