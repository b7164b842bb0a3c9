// Stand-in for TRNSYS's engine (trncore.exe), a host program that can't be had here. Run as
// "trncore <deck>", it reads the deck with TrnsysParser: the SIMULATION start, stop and step
// (hours of the year), the constants T_hot_tank_0, T_cold_tank_0 [C] and TES_ChargeLoad_0 [-],
// the weather (logical unit 3145) and the operational strategy (3146) that its ASSIGN statements
// name, and writes the main outputs to every other file its ASSIGN statements name, in
// BaseModel's table form, one row a time step (the step's end time). Relative paths are taken
// from the deck's folder.
//
// The plant is a plain energy balance, stated here:
// - solar field: Q_sf [MW] = DNI [kJ/hm2] / 3600 * FieldArea / 1000, with FieldArea = 1e6 m2;
// - storage: capacity E_max [MWh] = SaltMass * Cp * (T_hot_tank_0 - T_cold_tank_0) / 3.6e6, with
//   SaltMass = 1.25e8 kg and Cp = 1.5 kJ/kgK; it starts at TES_ChargeLoad_0 * E_max;
// - power block: while opmode is not 0 it takes pnet_desired / Efficiency (Efficiency = 0.38) of
//   heat, as far as field and storage give it, and pnet [MW] = heat taken * Efficiency;
// - what the field gives beyond the power block goes into storage; what storage can't take is
//   dumped: sf_dumped [kJ/h] = dumped MW * 3.6e6; tes_thermal_load [-] = stored / E_max.
// A weather or strategy file that is missing, or a step that the weather doesn't cover, stops
// the run with a message on the error output and exit code 1, and no output is written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BaseModel.Document;
using BaseModel.Handler;
using BaseModel.IO;
using TrnsysParser;
using TrnsysParser.Statements;

namespace Trncore
{
    public static class Program
    {
        private const double FieldArea = 1e6;
        private const double SaltMass = 1.25e8;
        private const double Cp = 1.5;
        private const double Efficiency = 0.38;
        private const int WeatherUnit = 3145;
        private const int StrategyUnit = 3146;

        public static int Main(string[] args)
        {
            try
            {
                if (args.Length != 1)
                {
                    throw new ArgumentException("Usage: trncore <deck>");
                }
                Run(Path.GetFullPath(args[0]));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("trncore: " + e.Message);
                return 1;
            }
        }

        private static void Run(string deckPath)
        {
            var folder = Path.GetDirectoryName(deckPath);
            var loader = new TrnsysLoader();
            using (var stream = File.OpenRead(deckPath))
            {
                if (!loader.Load(stream))
                {
                    throw new InvalidDataException("The deck can't be read: " + loader.Error.Message);
                }
            }
            var statements = loader.Statements;
            var simulation = statements.OfType<SimulationStatement>().Single();
            double start = Number(simulation.Start), stop = Number(simulation.Stop), step = Number(simulation.Step);
            var constants = statements.OfType<ConstantStatement>().SelectMany(c => c.Constants).ToDictionary(c => c.Key, c => c.Value);
            var assigns = statements.OfType<AssignStatement>().ToList();

            var weather = ProjectReader.LoadWeather(Input(assigns, WeatherUnit, folder));
            var weatherTime = TableHelper.GetColumn(weather.Data, TableHelper.ResultTimeColumnName);
            var strategy = ProjectReader.LoadOperationalStrategy(Input(assigns, StrategyUnit, folder),
                TableHelper.GetColumn(weather.Data, TableHelper.DayOfYearColumnName));

            double capacity = SaltMass * Cp * (constants["T_hot_tank_0"] - constants["T_cold_tank_0"]) / 3.6e6;
            double stored = constants["TES_ChargeLoad_0"] * capacity;

            var output = new OutputDocument((int)OperationMode.None)
            {
                Header = new List<string> { "Time", "DayOfYear", "DNI", "OpMode", "Pnet_desired", "Pnet", "Sf_dumped", "TES_thermal_load" },
                Units = new List<string> { "[h]", "[-]", "[kJ/hm2]", "[-]", "[MW]", "[MW]", "[kJ/h]", "[-]" }
            };
            output.Header.ForEach(h => output.Data.Columns.Add(h.ToLowerInvariant(), typeof(double)));

            int steps = (int)Math.Round((stop - start) / step);
            for (int i = 1; i <= steps; i++)
            {
                double time = start + i * step;
                int row = weatherTime.FindIndex(t => Math.Abs(t - time) < step / 2);
                if (row < 0 || row >= strategy.Data.Rows.Count)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture,
                        "The weather and the operational strategy have no row for the time {0} h.", time));
                }
                var weatherRow = weather.Data.Rows[row];
                var strategyRow = strategy.Data.Rows[row];
                double dni = (double)weatherRow[TableHelper.DniColumnName];
                double opmode = (double)strategyRow[TableHelper.OpModeColumnName];
                double desired = (double)strategyRow[TableHelper.DesiredPNetColumnName];

                double available = dni / 3600 * FieldArea / 1000 * step + stored;
                double demand = opmode != 0 ? desired / Efficiency * step : 0;
                double taken = Math.Min(demand, available);
                double left = available - taken;
                double dumped = Math.Max(0, left - capacity);
                stored = left - dumped;

                output.Data.Rows.Add(time, weatherRow[TableHelper.DayOfYearColumnName], dni, opmode, desired,
                    taken / step * Efficiency, dumped / step * 3.6e6, capacity > 0 ? stored / capacity : 0);
            }

            var outputs = assigns.Where(a => a.LogicalUnit != WeatherUnit && a.LogicalUnit != StrategyUnit).ToList();
            foreach (var assign in outputs)
            {
                ProjectWriter.SaveOutputDocument(Path.Combine(folder, assign.Path), output);
            }
            Console.WriteLine("trncore: simulated {0} steps of {1} h from {2} h to {3} h; wrote {4}.",
                steps, step, start, stop, string.Join(", ", outputs.Select(a => a.Path)));
        }

        private static string Input(List<AssignStatement> assigns, int unit, string folder)
        {
            var assign = assigns.FirstOrDefault(a => a.LogicalUnit == unit);
            if (assign == null)
            {
                throw new InvalidDataException(string.Format("The deck assigns no file to logical unit {0}.", unit));
            }
            var path = Path.Combine(folder, assign.Path);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(string.Format("The input file \"{0}\" (logical unit {1}) does not exist.", assign.Path, unit));
            }
            return path;
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
