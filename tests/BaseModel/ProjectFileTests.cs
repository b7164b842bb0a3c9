/*
 * Tests the project files. Weather and operational strategy tables load and save back to the same
 * text, and malformed tables are refused with messages that name the fault. Engine output folders
 * load into a ResultDocument, main outputs export in file units from a clone, and a whole project
 * saves to a zip and loads back equal. Each test writes its inputs into a TempFolder. The strategy
 * is loaded against the weather's dayofyear column, and output files are loaded against a day list
 * that they use when they carry no day column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BaseModel.Document;
using BaseModel.Handler;
using BaseModel.IO;
using Xunit;

namespace Tests.BaseModel
{
    public class ProjectFileTests
    {
        /// <summary>
        /// Two header lines come first, names and then units, and the data rows follow; these exact
        /// lines are also the expected text after saving.
        /// </summary>
        private static readonly string[] Weather =
        {
            "Time;DayOfYear;JD;HourDay;StandardTime;DNI;Avail_SF",
            "[h];[-];[-];[h];[h];[kJ/hm2];[-]",
            "0.25;131.0104;131;0.25;0.25;0;1",
            "12;131.5;131;12;12;3200.5;0.95",
            "24;132;132;0;0;0;1"
        };

        /// <summary>
        /// Two rows against the weather's three, so the strategy takes only the first two days of
        /// the weather.
        /// </summary>
        private static readonly string[] Strategy =
        {
            "OpMode;Pnet_desired",
            "[-];[-]",
            "0;280",
            "1;250.5"
        };

        [Fact]
        public void WeatherAndStrategyLoadAndSaveBackToTheSameText()
        {
            using (var folder = new TempFolder())
            {
                var weather = ProjectReader.LoadWeather(folder.File("weather.csv", Weather));
                var dayofyear = TableHelper.GetColumn(weather.Data, "dayofyear");
                // Column names are matched in lower case, and dayofyear is read as the weather
                // file's second column.
                Assert.Equal(new[] { 131.0104, 131.5, 132 }, dayofyear);
                Assert.Equal(3200.5, (double)weather.Data.Rows[1]["dni"]);

                // The strategy file has no dayofyear column; it is given one from the weather's
                // days, one per strategy row.
                var strategy = ProjectReader.LoadOperationalStrategy(folder.File("strategy.csv", Strategy), dayofyear);
                Assert.Equal("strategy.csv", strategy.FileName);
                Assert.Equal(new[] { 131.0104, 131.5 }, TableHelper.GetColumn(strategy.Data, "dayofyear"));
                // The borrowed day column is read-only, so edits to the strategy can't move its
                // rows off the weather's days.
                Assert.True(strategy.Data.Columns["dayofyear"].ReadOnly);
                Assert.Equal(250.5, (double)strategy.Data.Rows[1]["pnet_desired"]);

                var weatherCopy = Path.Combine(folder.Path, "weather-copy.csv");
                var strategyCopy = Path.Combine(folder.Path, "strategy-copy.csv");
                ProjectWriter.SaveWeather(weatherCopy, weather);
                ProjectWriter.SaveOperationalStrategy(strategyCopy, strategy);
                // Saving writes the header and unit lines back with their original case and the
                // numbers in their original form.
                Assert.Equal(Weather, File.ReadAllLines(weatherCopy));
                Assert.Equal(Strategy, File.ReadAllLines(strategyCopy));
            }
        }

        [Fact]
        public void FilesThatAreNoTableOrLackAColumnAreRefused()
        {
            using (var folder = new TempFolder())
            {
                var noTable = Assert.Throws<FormatException>(() => ProjectReader.LoadWeather(folder.File("a.csv", "hello", "world")));
                Assert.Contains("no table", noTable.Message);
                var noDay = Assert.Throws<FormatException>(() => ProjectReader.LoadWeather(folder.File("b.csv", "time;dni", "[h];[-]", "1;2")));
                Assert.Contains("dayofyear", noDay.Message);
                var badNumber = Assert.Throws<FormatException>(() => ProjectReader.LoadWeather(folder.File("c.csv", "dayofyear", "[-]", "x")));
                Assert.Contains("line 3", badNumber.Message);
                var noMode = Assert.Throws<FormatException>(() => ProjectReader.LoadOperationalStrategy(folder.File("d.csv", "pnet_desired", "[-]", "1"), new List<double> { 1 }));
                Assert.Contains("opmode", noMode.Message);
                // A strategy with more rows than the weather has days is refused; here the two
                // rows of Strategy meet a one-day list.
                var tooLong = Assert.Throws<FormatException>(() => ProjectReader.LoadOperationalStrategy(folder.File("e.csv", Strategy), new List<double> { 1 }));
                Assert.Contains("more than the 1 rows of the weather", tooLong.Message);
            }
        }

        /// <summary>
        /// Main outputs in file units: sf_dumped 7200000 kJ/h and tes_thermal_load 0.25 are what
        /// ExportWrites... compares back after a screen-and-file conversion.
        /// </summary>
        internal static string[] MainOut =
        {
            "Time;DayOfYear;DNI;OpMode;Pnet_desired;Pnet;Sf_dumped;TES_thermal_load",
            "[h];[-];[kJ/hm2];[-];[MW];[MW];[kJ/h];[-]",
            "0.25;131.0104;0;0;280;0;0;0.5",
            "0.5;131.0208;1800;1;280;120;7200000;0.25"
        };

        [Fact]
        public void EngineOutputsLoadIntoAResultWithItsMainOutputs()
        {
            using (var folder = new TempFolder())
            {
                folder.File("main.out", MainOut);
                folder.File("tank.out", "T_hot;T_cold", "[C];[C]", "390;290", "389;291");
                folder.File("model.lst", "not an output");
                var result = new ResultDocument();
                result.AddDocuments(ProjectReader.LoadOutputFiles(new DirectoryInfo(folder.Path), new List<double> { 140, 141 }));

                var main = result.MainOutputs;
                Assert.Equal("main.out", main.NodeText);
                Assert.Same(result, main.GetParentItem());
                Assert.Equal(2, result.GetChildItems().Count);
                // The main outputs take xtime from their own dayofyear column (131.0208 in row 1),
                // and rownum counts rows from 1.
                Assert.Equal(TableHelper.ConvertToXLDate(131.0208), (double)main.Data.Rows[1]["xtime"]);
                Assert.Equal(2, (int)main.Data.Rows[1]["rownum"]);
                // tank.out has no day column, so its xtime comes from the supplied list: row 1
                // gets day 141; model.lst is not loaded as an output.
                var tank = result.GetChildItems().OfType<OutputDocument>().Single(x => !x.IsMainOutputs);
                Assert.Equal(TableHelper.ConvertToXLDate(141), (double)tank.Data.Rows[1]["xtime"]);

                // Dispose is called twice to show that a second call does not throw, and it
                // releases the child tables.
                result.Dispose();
                result.Dispose();
                Assert.Null(main.Data);
            }
        }

        [Fact]
        public void AFolderWithoutMainOutputsLoadsNothing()
        {
            using (var folder = new TempFolder())
            {
                folder.File("tank.out", "T_hot", "[C]", "390");
                // Without main outputs the folder is refused even when other .out files are in it.
                Assert.Throws<FileNotFoundException>(() => ProjectReader.LoadOutputFiles(new DirectoryInfo(folder.Path), new List<double>()));
            }
        }

        [Fact]
        public void ExportWritesTheMainOutputsInFileUnitsFromAClone()
        {
            using (var folder = new TempFolder())
            {
                folder.File("main.out", MainOut);
                var main = (OutputDocument)ProjectReader.LoadOutputFiles(new DirectoryInfo(folder.Path), new List<double>()).Single();
                // Screen units divide sf_dumped by 3.6e6 (7200000 → 2) and turn tes_thermal_load
                // into percent (0.25 → 25).
                main.Data.ConvertMainOutputsToScreen();

                // The export converts a clone back to file units, so the shown table keeps its
                // screen values, as the last two asserts check.
                var clone = (OutputDocument)main.Clone();
                clone.Data.ConvertMainOutputsToFile();
                var path = Path.Combine(folder.Path, "export.csv");
                ProjectWriter.SaveOutputDocument(path, clone);

                Assert.Equal(MainOut, File.ReadAllLines(path));
                Assert.Equal(2.0, (double)main.Data.Rows[1]["sf_dumped"]);
                Assert.Equal(25.0, (double)main.Data.Rows[1]["tes_thermal_load"]);
            }
        }

        [Fact]
        public void ProjectSavedAsZipLoadsBackEqual()
        {
            using (var folder = new TempFolder())
            {
                var weather = ProjectReader.LoadWeather(folder.File("w.csv", Weather));
                var dayofyear = TableHelper.GetColumn(weather.Data, "dayofyear");
                folder.File("main.out", MainOut);
                var result = new ResultDocument();
                result.AddDocuments(ProjectReader.LoadOutputFiles(new DirectoryInfo(folder.Path), dayofyear));
                var project = new ProjectDocument
                {
                    Path = Path.Combine(folder.Path, "plant.zip"),
                    Weather = weather,
                    WeatherFileName = "w.csv",
                    OperationalStrategy = ProjectReader.LoadOperationalStrategy(folder.File("s.csv", Strategy), dayofyear),
                    OperationalStrategyFileName = "s.csv",
                    Result = result
                };
                project.Info.First(x => x.Name == "Author").Value = "engineer";
                // A value containing " = " checks that the info list survives the zip with such
                // text intact.
                project.Info.Add(new InfoItem("Site", "Solana = Arizona"));
                new ProjectWriter().Save(project);

                using (var reader = new ProjectReader())
                {
                    Assert.True(reader.Load(project.Path));
                    var loaded = reader.Item;
                    // Info items must come back in the same order with the same names and values.
                    Assert.Equal(project.Info.Select(x => x.Name + "=" + x.Value), loaded.Info.Select(x => x.Name + "=" + x.Value));
                    Assert.Equal("w.csv", loaded.WeatherFileName);
                    Assert.Equal(Rows(project.Weather.Data), Rows(loaded.Weather.Data));
                    Assert.Equal(Rows(project.OperationalStrategy.Data), Rows(loaded.OperationalStrategy.Data));
                    Assert.Equal(Rows(project.Result.MainOutputs.Data), Rows(loaded.Result.MainOutputs.Data));
                    Assert.Same(loaded, loaded.Result.GetParentItem());
                    // A loaded project gets a ProjectId of its own, different from the saved one.
                    Assert.NotEqual(project.ProjectId, loaded.ProjectId);
                }
                // A file that is not a zip makes Load return false rather than throw.
                Assert.False(new ProjectReader().Load(folder.File("broken.zip", "no zip")));
            }
        }

        /// <summary>
        /// Flattens each row to its values joined by ';', so tables can be compared row by row as
        /// text.
        /// </summary>
        private static IEnumerable<string> Rows(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => string.Join(";", r.ItemArray));
        }
    }
}
