/*
 * Parses a DFQ statement, converting its second token with Converter.ToEnum into the integration
 * algorithm, and writes it back as the enum's integer code.
 */
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class DfqStatement : Statement
    {
        /// <summary>
        /// These values match the integer codes that ToString writes.
        /// </summary>
        public enum NumericalIntegrationAlgorithm : int
        {
            ModifiedEuler = 1,
            NonSelfStartingHeun = 2,
            FourthOrderAdams = 3
        }

        public DfqStatement(StreamText text)
        {
            var tokens = SplitBySep(text.NextLine());

            Method = Converter.ToEnum<NumericalIntegrationAlgorithm>(tokens[1]);
        }

        public NumericalIntegrationAlgorithm Method { get; set; }

        public override string ToString()
        {
            return string.Format("DFQ {0}", ((int) Method).ToString(Converter.NumberFormatDev));
        }
    }
}
