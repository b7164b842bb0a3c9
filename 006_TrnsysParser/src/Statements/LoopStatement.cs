/*
 * Parses a LOOP statement: the header line gives the unit count and the repeat count, and the next
 * line lists the unit numbers. ToString rebuilds both lines, putting the REPEAT keyword between
 * the two counts.
 */
using System.Collections.Generic;
using DrasaVan.Converters;

namespace TrnsysParser.Statements
{
    public class LoopStatement : Statement
    {
        public LoopStatement(StreamText text)
        {
            UnitNumber = new List<int>();

            var tokens = SplitBySep(text.NextLine());
            NumberOfUnits = ParseInt(tokens[1]);
            // Token 2 is the REPEAT keyword, so "LOOP 2 REPEAT 10" gives 2 units and 10 times.
            NumberOfTimes = ParseInt(tokens[3]);

            var tokensUnit = SplitBySep(text.NextLine());
            LoadUnitNumber(tokensUnit);
        }

        private int NumberOfTimes { get; set; }

        private int NumberOfUnits { get; set; }

        private List<int> UnitNumber { get; set; }

        public override string ToString()
        {
            string unitNumber = string.Empty;
            // Puts a space before each number and then trims the result, so units 3 and 5 become
            // "3 5".
            UnitNumber.ForEach(x => unitNumber = string.Format("{0} {1}", unitNumber, x.ToString(Converter.NumberFormatDev)));
            unitNumber = unitNumber.Trim();

            return string.Format("LOOP {0} REPEAT {1} \r\n {2}",
                NumberOfUnits.ToString(Converter.NumberFormatDev),
                NumberOfTimes.ToString(Converter.NumberFormatDev),
                unitNumber);
        }

        private void LoadUnitNumber(List<string> unitNumber)
        {
            UnitNumber = new List<int>();

            bool isExclamation = false;
            // Reading stops at the first token that starts with '!'; the count from the header is
            // not compared with the length of the list.
            for (int index = 0; !isExclamation && index < unitNumber.Count; index++)
            {
                if (unitNumber[index].StartsWith("!"))
                {
                    isExclamation = true;
                }
                else
                {
                    UnitNumber.Add(ParseInt(unitNumber[index].Trim()));
                }
            }
        }
    }
}
