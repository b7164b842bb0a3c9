/*
 * Checks PExpressionParser end to end. Each test parses a formula string and then reads the
 * expression's Value, IsValid or ToString, reads the parser's Identifiers, or expects a
 * ParserException. Each parse uses a new parser, so Identifiers in the identifier test holds only
 * that formula's names.
 */
using System.Linq;
using RentaRa.Characteristics.Expressions.Operation;
using RentaRa.Expressions;
using Xunit;

namespace Tests.RentaRa
{
    public class FormulaTests
    {
        private static double Evaluate(string formula)
        {
            return new PExpressionParser().Parse(formula).Value;
        }

        /// <summary>
        /// 10-4-3 and 8/2/2 pin left associativity, giving 6-3 and 4/2. 4/0 still yields 0 as a
        /// value; whether it is valid is checked separately below.
        /// </summary>
        [Theory]
        [InlineData("1+2*3", 7)]
        [InlineData("(1+2)*3", 9)]
        [InlineData("10-4-3", 3)]
        [InlineData("8/2/2", 2)]
        [InlineData("2*-3", -6)]
        [InlineData("-1.5+0.5e1", 3.5)]
        [InlineData("4/0", 0)]
        public void ArithmeticFollowsPrecedence(string formula, double expected)
        {
            Assert.Equal(expected, Evaluate(formula));
        }

        [Fact]
        public void DivisionByZeroIsInvalid()
        {
            Assert.False(new PExpressionParser().Parse("4/0").IsValid);
            Assert.True(new PExpressionParser().Parse("4/2").IsValid);
        }

        [Fact]
        public void NotOfANonBooleanIsInvalid()
        {
            Assert.False(new PExpressionParser().Parse("!(5)").IsValid);
            Assert.True(new PExpressionParser().Parse("!(0)").IsValid);
        }

        /// <summary>
        /// Only exactly 1 counts as true, so 2 and 1 gives 0. 0 and 1 or 1 gives 1 under the
        /// grouping (0 and 1) or 1; grouping it the other way would give 0.
        /// </summary>
        [Theory]
        [InlineData("3 gt 2", 1)]
        [InlineData("2 gteq 3", 0)]
        [InlineData("2 lt 3", 1)]
        [InlineData("3 lteq 3", 1)]
        [InlineData("2==2", 1)]
        [InlineData("1 and 0", 0)]
        [InlineData("2 and 1", 0)]
        [InlineData("1 or 0", 1)]
        [InlineData("!(1)", 0)]
        [InlineData("!0", 1)]
        [InlineData("1+1==2 and 3 gt 2", 1)]
        [InlineData("0 and 1 or 1", 1)]
        public void ComparisonsAndLogicGiveExactlyOneForTruth(string formula, double expected)
        {
            Assert.Equal(expected, Evaluate(formula));
        }

        /// <summary>
        /// if takes its second argument only when the condition is 1, so a condition of 2 picks 6.
        /// switch3 matches the selector against value/result pairs and falls back to the last
        /// argument, so selector 5 gives 30.
        /// </summary>
        [Theory]
        [InlineData("if(1,5,6)", 5)]
        [InlineData("if(2,5,6)", 6)]
        [InlineData("pow(2,10)", 1024)]
        [InlineData("round3(1.23456)", 1.235)]
        [InlineData("switch3(2,1,10,2,20,30)", 20)]
        [InlineData("switch3(5,1,10,2,20,30)", 30)]
        public void FunctionsEvaluate(string formula, double expected)
        {
            Assert.Equal(expected, Evaluate(formula));
        }

        /// <summary>
        /// An identifier with no bound value evaluates as 0, so the sum is 1. The parser records
        /// the identifier once in Identifiers, with its full dotted name.
        /// </summary>
        [Fact]
        public void UnboundIdentifierReadsZero()
        {
            var parser = new PExpressionParser();
            var expression = parser.Parse("initialState.T_hot_tank_0 + 1");
            Assert.Equal(1, expression.Value);
            Assert.Equal("initialState.T_hot_tank_0", parser.Identifiers.Single().Id);
        }

        /// <summary>
        /// Worked: !(1 lt 2) is 0 and 3==3 is 1, so if takes pow(2,-1)*-4 = -2. round3(0.0004) is
        /// 0, so the total is -2. The printed text must also print again unchanged.
        /// </summary>
        [Fact]
        public void PrintedFormulaParsesBackToAnEqualValue()
        {
            var first = new PExpressionParser().Parse("if(!(1 lt 2) or 3==3, pow(2, -1) * -4, switch3(1,1,2,3,4,5)) - round3(0.0004) / 2");
            var printed = first.ToString();
            var second = new PExpressionParser().Parse(printed);
            Assert.Equal(first.Value, second.Value);
            Assert.Equal(-2, second.Value);
            Assert.Equal(printed, second.ToString());
        }

        [Theory]
        [InlineData("1 +\n (2 * )", "Position: 2 , 7")]
        [InlineData("(1+2", "Position: 1 , 5")]
        [InlineData("1 $ 2", "Position: 1 , 3")]
        [InlineData("foo(1)", "Position: 1 , 1")]
        [InlineData("switch3(1,2)", "Position: 1 , 1")]
        [InlineData("pow(2)", "Position: 1 , 1")]
        [InlineData("1 + if(a, 2)", "Position: 1 , 5")]
        public void SyntaxErrorRaisesParserExceptionWithItsPosition(string formula, string position)
        {
            var error = Assert.Throws<ParserException>(() => new PExpressionParser().Parse(formula));
            Assert.Contains(position, error.Message);
        }
    }
}
