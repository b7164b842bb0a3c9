/*
 * Turns a saved project archive, or loose table files, into document objects. Load opens the .zip
 * and reads the name=value information, then the one weather table, the one strategy table and
 * every result table, in that order. The weather comes first because its day-of-year column is
 * what the strategy and the outputs are aligned to. The static Load methods do the same for files
 * on disk. All table text goes through TableFile, and strategy and output tables get extra columns
 * after the file's own. Item holds the last project that Load read successfully.
 */
namespace BaseModel.IO
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using BaseModel.Document;
    using BaseModel.Handler;

    /// <summary>
    /// Reads projects (.zip, see ProjectWriter) and the table files of their documents.
    /// </summary>
    public class ProjectReader : IDisposable
    {
        /// <summary>
        /// The file name of the engine's main outputs.
        /// </summary>
        public const string MainOutputsFileName = "main.out";

        /// <summary>
        /// The project read by Load.
        /// </summary>
        public ProjectDocument Item { get; private set; }

        /// <summary>
        /// Only clears Item and does not call the project's own Dispose.
        /// </summary>
        public void Dispose()
        {
            Item = null;
        }

        /// <summary>
        /// Reads the project file; false when it can't be read, with the reason traced.
        /// </summary>
        public bool Load(string path)
        {
            // Any failure inside becomes a traced message and a false result. Examples are a
            // missing info entry, a malformed table, or two files in one folder, where
            // SingleOrDefault throws. Item then keeps its earlier value, because it is set only at
            // the end.
            try
            {
                using (var archive = ZipFile.OpenRead(path))
                {
                    var project = new ProjectDocument { Path = path };
                    using (var reader = new StreamReader(Entry(archive, ProjectWriter.InfoEntry).Open()))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            int separator = line.IndexOf('=');
                            // A line with no "=", or one that starts with it, names nothing and is
                            // skipped. Only the first "=" splits the line, so "Name=a=b" gives the
                            // value "a=b".
                            if (separator <= 0)
                            {
                                continue;
                            }
                            var name = line.Substring(0, separator);
                            var value = line.Substring(separator + 1);
                            // Known names such as "Name" and "Author" update the defaults that the
                            // constructor made, and other names are added. A name repeated in the
                            // file keeps its last value.
                            var item = project.Info.FirstOrDefault(x => x.Name == name);
                            if (item == null)
                                project.Info.Add(new InfoItem(name, value));
                            else
                                item.Value = value;
                        }
                    }

                    // Stays empty when the project has no weather. ReadStrategy then rejects any
                    // strategy that has rows, and outputs get no xtime column unless they are
                    // empty or carry their own day of year.
                    var dayofyear = new List<double>();
                    var weather = Entries(archive, ProjectWriter.WeatherFolder).SingleOrDefault();
                    if (weather != null)
                    {
                        project.WeatherFileName = weather.Name;
                        project.Weather = ReadTable(weather, new WeatherDocument(), path);
                        TableFile.RequireColumns(project.Weather, weather.FullName, TableHelper.DayOfYearColumnName);
                        dayofyear = TableHelper.GetColumn(project.Weather.Data, TableHelper.DayOfYearColumnName);
                    }

                    var strategy = Entries(archive, ProjectWriter.StrategyFolder).SingleOrDefault();
                    if (strategy != null)
                    {
                        project.OperationalStrategyFileName = strategy.Name;
                        project.OperationalStrategy = ReadStrategy(ReadTable(strategy, new OperationalStrategyDocument { FileName = strategy.Name }, path), dayofyear, strategy.FullName);
                    }

                    // Each result entry becomes an output, and only "main.out", in any letter
                    // case, is marked as main outputs. Unlike LoadOutputFiles, a result without
                    // main outputs is accepted here. No result document is made when the folder
                    // holds no files.
                    var outputs = Entries(archive, ProjectWriter.ResultFolder)
                        .Select(e => (ResultChildDocument)ReadOutput(ReadTable(e, NewOutput(e.Name), path), dayofyear))
                        .ToList();
                    if (outputs.Count > 0)
                    {
                        project.Result = new ResultDocument();
                        project.Result.AddDocuments(outputs);
                    }

                    Item = project;
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("The project \"{0}\" was not loaded: {1}", path, e.Message), "Error");
                return false;
            }
        }

        /// <summary>
        /// Reads the engine's output files (*.out) of the folder into memory, "main.out" as the
        /// main outputs. FileNotFoundException when the engine left no main outputs.
        /// </summary>
        public static List<ResultChildDocument> LoadOutputFiles(DirectoryInfo folder, List<double> dayofyear)
        {
            var outputs = new List<ResultChildDocument>();
            // Files are read in name order, so the list order does not depend on the file system.
            foreach (var file in folder.GetFiles("*.out").OrderBy(f => f.Name))
            {
                using (var reader = file.OpenText())
                {
                    var output = NewOutput(file.Name);
                    output.FullPath = file.FullName;
                    TableFile.Read(reader, output, file.FullName);
                    outputs.Add(ReadOutput(output, dayofyear));
                }
            }
            // Checked after every file has been read, so a folder with other outputs but no
            // "main.out" still fails.
            if (!outputs.OfType<OutputDocument>().Any(x => x.IsMainOutputs))
            {
                throw new FileNotFoundException(string.Format("The engine left no main outputs ({0}) in \"{1}\".",
                    MainOutputsFileName, folder.FullName));
            }
            return outputs;
        }

        /// <summary>
        /// Reads an operational strategy file ("opmode" and "pnet_desired" columns, one row a
        /// weather row) and puts the weather's day of year, read-only, beside its rows.
        /// </summary>
        public static OperationalStrategyDocument LoadOperationalStrategy(string path, List<double> dayofyear)
        {
            var document = new OperationalStrategyDocument
            {
                FileName = new FileInfo(path).Name,
                FullPath = path,
                LastAccessTime = File.GetLastAccessTime(path)
            };
            using (var reader = new StreamReader(path))
            {
                TableFile.Read(reader, document, path);
            }
            return ReadStrategy(document, dayofyear, path);
        }

        /// <summary>
        /// Reads a weather file, which has a "dayofyear" column.
        /// </summary>
        public static WeatherDocument LoadWeather(string path)
        {
            var document = new WeatherDocument { FullPath = path };
            using (var reader = new StreamReader(path))
            {
                TableFile.Read(reader, document, path);
            }
            // The day of year is what later strategies and outputs are matched against row by row.
            TableFile.RequireColumns(document, path, TableHelper.DayOfYearColumnName);
            return document;
        }

        private static ZipArchiveEntry Entry(ZipArchive archive, string name)
        {
            // GetEntry gives null for a missing name, and this turns that into an exception that
            // Load reports.
            var entry = archive.GetEntry(name);
            if (entry == null)
            {
                throw new FileNotFoundException(string.Format("The project has no \"{0}\".", name));
            }
            return entry;
        }

        private static IEnumerable<ZipArchiveEntry> Entries(ZipArchive archive, string folder)
        {
            // Zip entries that stand for folders end in "/" and so have an empty Name, which the
            // length test drops. Sorting by Name gives a fixed order.
            return archive.Entries.Where(e => e.FullName.StartsWith(folder) && e.Name.Length > 0).OrderBy(e => e.Name);
        }

        private static OutputDocument NewOutput(string fileName)
        {
            return new OutputDocument((int)OperationMode.None)
            {
                FileName = fileName,
                IsMainOutputs = string.Equals(fileName, MainOutputsFileName, StringComparison.OrdinalIgnoreCase)
            };
        }

        private static OutputDocument ReadOutput(OutputDocument output, List<double> dayofyear)
        {
            TableFile.AddTimeColumns(output, dayofyear);
            return output;
        }

        private static OperationalStrategyDocument ReadStrategy(OperationalStrategyDocument document, List<double> dayofyear, string source)
        {
            TableFile.RequireColumns(document, source, TableHelper.OpModeColumnName, TableHelper.DesiredPNetColumnName);
            var data = document.Data;
            // Strategy row i takes weather row i's day. For example, 8760 weather rows allow up to
            // 8760 strategy rows, while 8761 throws. Fewer rows are accepted.
            if (data.Rows.Count > dayofyear.Count)
            {
                throw new FormatException(string.Format("\"{0}\" has {1} rows, more than the {2} rows of the weather.",
                    source, data.Rows.Count, dayofyear.Count));
            }
            // Added after the file's columns, so TableFile.Write, which writes only the first
            // Header.Count columns, leaves it out of saved files.
            data.Columns.Add(TableHelper.DayOfYearColumnName, typeof(double));
            for (int i = 0; i < data.Rows.Count; i++)
            {
                data.Rows[i][TableHelper.DayOfYearColumnName] = dayofyear[i];
            }
            // The day of year is the weather's; edits and pastes leave it as it is.
            data.Columns[TableHelper.DayOfYearColumnName].ReadOnly = true;
            return document;
        }

        private static T ReadTable<T>(ZipArchiveEntry entry, T document, string path) where T : TableDocument
        {
            using (var reader = new StreamReader(entry.Open()))
            {
                // The source text "path:entry", such as "a.zip:weather/w.csv", names the place in
                // error messages and also becomes the document's FullPath.
                TableFile.Read(reader, document, path + ":" + entry.FullName);
            }
            document.FullPath = path + ":" + entry.FullName;
            return document;
        }
    }
}
