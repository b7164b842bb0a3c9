/*
 * Checks TrnsysLoader and TrnsysSaver on deck text. Loading must give one statement object per
 * keyword in file order and parse the fields of constants, units and assignments. A
 * save-and-reload must keep every statement's text, and bad input must set Error. Decks are fed as
 * ASCII byte streams, so the only file needed is the saved copy.
 */
using System.IO;
using System.Linq;
using System.Text;
using TrnsysParser;
using TrnsysParser.Statements;
using Xunit;

namespace Tests.TrnsysParser
{
    public class DeckTests
    {
        /// <summary>
        /// Holds one statement of each kind. The leading * line yields no statement, and SOMETHING
        /// UNKNOWN is kept as UnknowStatement rather than failing the load.
        /// </summary>
        private const string Deck =
@"* a comment line
VERSION 17
SIMULATION 0 168 0.25
TOLERANCES 0.001 0.001
LIMITS 30 500 50
NAN_CHECK 0
OVERWRITE_CHECK 1
TIME_REPORT 0
CONSTANTS 2
T_hot_tank_0 = 390
T_cold_tank_0 = 290.5
EQUATIONS 1
pnet = pgross-paux ! net power
ACCELERATE 1
1,2
LOOP 2 REPEAT 5
3 4
DFQ 1
NOCHECK 2
1,1 2,2
UNIT 2 TYPE 9 Data reader
PARAMETERS 2
1   ! mode
2   ! header lines
INPUTS 2
0,0   ! a
0,0   ! b
0 0
LABELS 1
""weather""
ASSIGN ""input file.txt"" 3145
WIDTH 72
LIST
MAP
SOLVER 0 1 1
EQSOLVER 0
SOMETHING UNKNOWN
END
";

        /// <summary>
        /// Load's return value is dropped here; the tests check Error instead.
        /// </summary>
        private static TrnsysLoader Load(string text)
        {
            var loader = new TrnsysLoader();
            loader.Load(new MemoryStream(Encoding.ASCII.GetBytes(text)));
            return loader;
        }

        [Fact]
        public void LoadSaveAndLoadAgainGivesTheSameStatements()
        {
            var loader = Load(Deck);
            Assert.Null(loader.Error);
            var kinds = loader.Statements.Select(s => s.GetType()).ToList();
            Assert.Equal(new[]
            {
                typeof(VersionStatement), typeof(SimulationStatement), typeof(TolerancesStatement),
                typeof(LimitsStatement), typeof(NanCheckStatement), typeof(OverwriteCheckStatement),
                typeof(TimeReportStatement), typeof(ConstantStatement), typeof(EquationsStatement),
                typeof(AccelerateStatement), typeof(LoopStatement), typeof(DfqStatement),
                typeof(NoCheckStatement), typeof(UnitStatement), typeof(AssignStatement),
                typeof(WidthStatement), typeof(ListStatement), typeof(MapStatement),
                typeof(SolverStatement), typeof(EqSolverStatement), typeof(UnknowStatement),
                typeof(EndStatement)
            }, kinds);

            var constants = loader.Statements.OfType<ConstantStatement>().Single().Constants;
            Assert.Equal(290.5, constants["T_cold_tank_0"]);
            var unit = loader.Statements.OfType<UnitStatement>().Single();
            // Text after ! on each parameter line is kept as that parameter's comment. Labels and
            // the ASSIGN path lose their quotes, and the path keeps its space.
            Assert.Equal(new[] { "mode", "header lines" }, unit.Parameters.Select(p => p.Comment));
            Assert.Equal("weather", unit.Labels.Single());
            var assign = loader.Statements.OfType<AssignStatement>().Single();
            Assert.Equal("input file.txt", assign.Path);
            Assert.Equal(3145, assign.LogicalUnit);
            // DFQ 1 maps to ModifiedEuler.
            Assert.Equal(DfqStatement.NumericalIntegrationAlgorithm.ModifiedEuler,
                loader.Statements.OfType<DfqStatement>().Single().Method);

            string path = Path.GetTempFileName();
            try
            {
                Assert.True(new TrnsysSaver(loader.Statements).Save(path));
                var again = new TrnsysLoader();
                using (var stream = File.OpenRead(path))
                {
                    Assert.True(again.Load(stream));
                }
                // Statements are compared by ToString, so the round trip must keep every field
                // that printing shows.
                Assert.Equal(loader.Statements.Select(s => s.ToString()),
                    again.Statements.Select(s => s.ToString()));
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void BrokenStatementMakesLoadFail()
        {
            var loader = new TrnsysLoader();
            // x is not a number, so the CONSTANTS statement fails, Load returns false and the
            // error names the statement.
            bool loaded = loader.Load(new MemoryStream(Encoding.ASCII.GetBytes("CONSTANTS 1\r\na = x\r\nEND\r\n")));
            Assert.False(loaded);
            Assert.Contains("CONSTANTS", loader.Error.Message);
        }

        [Fact]
        public void InitialValuesThatDoNotMatchTheInputsFail()
        {
            // One input is declared but two initial values (1 2) are given, which must set Error.
            var loader = Load("UNIT 1 TYPE 2\r\nINPUTS 1\r\n0,0\r\n1 2\r\nEND\r\n");
            Assert.NotNull(loader.Error);
        }
    }
}
