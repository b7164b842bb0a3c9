/*
 * Parses a SIMULATION statement into start, stop and step, kept as trimmed text, so ToString
 * writes them back unchanged and in the same order.
 */
namespace TrnsysParser.Statements
{
    public class SimulationStatement : Statement
    {
        public SimulationStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            Start = tokens[1].Trim();
            Stop = tokens[2].Trim();
            Step = tokens[3].Trim();
        }

        public string Start { get; set; }

        public string Step { get; set; }

        public string Stop { get; set; }

        public override string ToString()
        {
            return string.Format("SIMULATION {0} {1} {2}", Start, Stop, Step);
        }
    }
}
