/*
 * Base for on/off statements: the second token reads as false only when it is "0", and ToString
 * writes the subclass Tag with 1 or 0.
 */
namespace TrnsysParser.Statements
{
    public abstract class CheckStatement : Statement
    {
        public abstract string Tag { get; }

        public CheckStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            FeatureEnabled = tokens[1].Trim() != "0";
        }

        public bool FeatureEnabled { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1}", Tag, FeatureEnabled ? "1" : "0");
        }
    }
}
