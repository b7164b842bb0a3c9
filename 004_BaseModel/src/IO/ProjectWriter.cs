namespace BaseModel.IO
{
    using System.IO;
    using System.IO.Compression;
    using BaseModel.Document;

    /// <summary>
    /// Writes projects and the table files of their documents. A project is a .zip holding
    /// "project.txt" (its information, one "name=value" a line), "weather/" and "strategy/"
    /// with its input tables under their file names, and "result/" with its output tables, all
    /// in the table form of TableFile.
    /// </summary>
    public class ProjectWriter
    {
        internal const string InfoEntry = "project.txt";

        internal const string WeatherFolder = "weather/";

        internal const string StrategyFolder = "strategy/";

        internal const string ResultFolder = "result/";

        public static void SaveOperationalStrategy(string path, OperationalStrategyDocument document)
        {
            SaveTable(path, document);
        }

        public static void SaveOutputDocument(string path, OutputDocument document)
        {
            SaveTable(path, document);
        }

        public static void SaveWeather(string path, WeatherDocument document)
        {
            SaveTable(path, document);
        }

        /// <summary>
        /// Writes the project to its Path, replacing the file there.
        /// </summary>
        public void Save(ProjectDocument project)
        {
            using (var stream = new FileStream(project.Path, FileMode.Create))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry(InfoEntry).Open()))
                {
                    foreach (var item in project.Info)
                    {
                        writer.WriteLine("{0}={1}", item.Name, item.Value);
                    }
                }

                if (project.Weather != null)
                {
                    SaveEntry(archive, WeatherFolder + (project.WeatherFileName ?? "weather.csv"), project.Weather);
                }
                if (project.OperationalStrategy != null)
                {
                    SaveEntry(archive, StrategyFolder + (project.OperationalStrategyFileName ?? "operational_strategy.csv"), project.OperationalStrategy);
                }
                if (project.Result != null)
                {
                    foreach (TableDocument output in project.Result.GetChildItems())
                    {
                        SaveEntry(archive, ResultFolder + output.NodeText, output);
                    }
                }
            }
        }

        private static void SaveEntry(ZipArchive archive, string name, TableDocument document)
        {
            using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
            {
                TableFile.Write(writer, document);
            }
        }

        private static void SaveTable(string path, TableDocument document)
        {
            using (var writer = new StreamWriter(path))
            {
                TableFile.Write(writer, document);
            }
        }
    }
}
