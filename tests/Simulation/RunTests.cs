/*
 * Writes weather and strategy CSVs to a temporary folder and loads them through ProjectReader. It
 * then sets the deck's input paths, initial tank values and time window, saves the deck, and runs
 * trncore.dll under dotnet in that folder. The outputs left in the folder are loaded through
 * ResultDocument and checked against the inputs. Two runs that differ only in DNI scale show that
 * the storage load follows the weather, and a run without the weather file shows the failure path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseModel.Document;
using BaseModel.Handler;
using BaseModel.IO;
using Tests.BaseModel;
using TrnsysParser;
using UserInterface.Structures;
using Xunit;

namespace Tests.Simulation
{
    /// <summary>
    /// The run as ProjectExplorerHandler.WorkerMethod does it, below the window: the shipped deck
    /// with the run's values, the inputs written by ProjectWriter, the engine stand-in run as a
    /// process, and its outputs loaded as a result.
    /// </summary>
    public class RunTests
    {
        private static readonly string ProgramFolder = AppContext.BaseDirectory;

        /// <summary>
        /// Builds a semicolon CSV with a name row, a unit row and 12 data rows every 0.25 h from
        /// 3120 h. DayOfYear is 1 + time/24 and DNI is 1000 * i * dniScale, so at i = 4 the time is
        /// 3121 and DNI is 4000 for scale 1.
        /// </summary>
        private static string[] Weather(double dniScale)
        {
            var lines = new List<string> { "Time;DayOfYear;JD;HourDay;StandardTime;DNI;Avail_SF", "[h];[-];[-];[h];[h];[kJ/hm2];[-]" };
            for (int i = 0; i < 12; i++)
            {
                double time = 3120 + i * 0.25;
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0};{1};131;{2};{2};{3};1", time, 1 + time / 24, i * 0.25, 1000 * i * dniScale));
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Twelve rows that line up with the weather rows. OpMode is 0 for the first four (3120 to
        /// 3120.75 h) and 1 after that, always with 280 desired.
        /// </summary>
        private static readonly string[] Strategy =
            new[] { "OpMode;Pnet_desired", "[-];[-]" }.Concat(Enumerable.Range(0, 12).Select(i => i < 4 ? "0;280" : "1;280")).ToArray();

        /// <summary>
        /// Runs the stand-in on the shipped deck from 3120 h to 3122 h in steps of 0.5 h, with the weather
        /// scaled (rows every 0.25 h from 3120 h); gives the exit code and the error output.
        /// </summary>
        private static Tuple<int, string> Run(TempFolder folder, double dniScale, bool writeWeather = true)
        {
            var weather = ProjectReader.LoadWeather(folder.File("weather.csv", Weather(dniScale)));
            // The strategy is loaded against the weather's dayofyear column.
            var strategy = ProjectReader.LoadOperationalStrategy(folder.File("strategy.csv", Strategy),
                TableHelper.GetColumn(weather.Data, "dayofyear"));

            var deck = new Deck(Path.Combine(ProgramFolder, "Plant", "model.dck"));
            deck.AssignStatement3145 = Path.Combine(folder.Path, "INPUT1_Weather&Avail_Solana_2010_May11-17.txt");
            deck.AssignStatement3146 = Path.Combine(folder.Path, "INPUT2_OpMode&Dispatch_Generic.txt");
            deck.T_hot_tank_0 = 390;
            deck.T_cold_tank_0 = 290;
            deck.TES_ChargeLoad_0 = 0.1;
            deck.Start = 3120;
            deck.Stop = 3122;
            deck.Step = 0.5;
            // Skipping this leaves the weather path set in the deck but no file at that path,
            // which the missing-input test relies on.
            if (writeWeather)
            {
                ProjectWriter.SaveWeather(deck.AssignStatement3145, weather);
            }
            ProjectWriter.SaveOperationalStrategy(deck.AssignStatement3146, strategy);
            var deckPath = Path.Combine(folder.Path, "model.dck");
            Assert.True(new TrnsysSaver(deck.Statements).Save(deckPath));

            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = folder.Path
            };
            start.ArgumentList.Add(Path.Combine(ProgramFolder, "trncore.dll"));
            start.ArgumentList.Add(deckPath);
            // Standard output is read and dropped. The error text is kept so the tests can check
            // the message the engine printed.
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, error);
            }
        }

        /// <summary>
        /// Loads every output file found in the folder; this throws FileNotFoundException when the
        /// run wrote none.
        /// </summary>
        private static OutputDocument MainOutputs(TempFolder folder)
        {
            var result = new ResultDocument();
            result.AddDocuments(ProjectReader.LoadOutputFiles(new DirectoryInfo(folder.Path), new List<double>()));
            return result.MainOutputs;
        }

        [Fact]
        public void TheEngineRunsTheDeckAndItsOutputsLoadAsTheResult()
        {
            using (var dim = new TempFolder())
            using (var bright = new TempFolder())
            {
                Assert.Equal(0, Run(dim, 1).Item1);
                Assert.Equal(0, Run(bright, 2).Item1);
                var dimOutputs = MainOutputs(dim);
                var brightOutputs = MainOutputs(bright);

                // Rows start at 3120.5, one step after Start. At 3120.5 (weather row i = 2) DNI is
                // 2000 and OpMode is still 0, so pnet is 0 there and becomes 280 once OpMode turns
                // 1 at 3121.
                Assert.Equal(new[] { 3120.5, 3121, 3121.5, 3122 }, TableHelper.GetColumn(dimOutputs.Data, "time"));
                Assert.Equal(new[] { 2000.0, 4000, 6000, 8000 }, TableHelper.GetColumn(dimOutputs.Data, "dni"));
                Assert.Equal(new[] { 0.0, 1, 1, 1 }, TableHelper.GetColumn(dimOutputs.Data, "opmode"));
                Assert.Equal(new[] { 0.0, 280, 280, 280 }, TableHelper.GetColumn(dimOutputs.Data, "pnet"));
                var dimLoad = TableHelper.GetColumn(dimOutputs.Data, "tes_thermal_load");
                Assert.True(dimLoad[1] > dimLoad[0], "The field gives more than the power block takes, so the storage charges.");
                // Doubling DNI must raise the storage load at every output row.
                Assert.True(dimLoad.Zip(TableHelper.GetColumn(brightOutputs.Data, "tes_thermal_load"), (d, b) => b > d).All(x => x));
                // xtime at row 1 (time 3121) is the spreadsheet date of day 1 + 3121/24, compared
                // to 9 decimals.
                Assert.Equal(TableHelper.ConvertToXLDate(1 + 3121.0 / 24), (double)dimOutputs.Data.Rows[1]["xtime"], 9);
            }
        }

        [Fact]
        public void AMissingInputFileStopsTheEngineAndLoadsNoOutput()
        {
            using (var folder = new TempFolder())
            {
                var run = Run(folder, 1, writeWeather: false);
                Assert.Equal(1, run.Item1);
                Assert.Contains("INPUT1_Weather&Avail_Solana_2010_May11-17.txt", run.Item2);
                Assert.Contains("does not exist", run.Item2);
                Assert.Throws<FileNotFoundException>(() => MainOutputs(folder));
            }
        }
    }
}
