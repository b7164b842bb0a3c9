using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TrnsysParser;
using TrnsysParser.Statements;

namespace UserInterface.Structures
{
    /// <summary>
    /// The plant's TRNSYS deck: its statements, with the values that a run sets on them.
    /// </summary>
    public class Deck
    {
        private const int WeatherUnit = 3145;

        private const int StrategyUnit = 3146;

        /// <summary>
        /// Loads the deck at path; ApplicationException when it can't be read.
        /// </summary>
        public Deck(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var loader = new TrnsysLoader())
            {
                if (!loader.Load(stream))
                {
                    throw new ApplicationException(string.Format("The plant deck \"{0}\" can't be read.", path), loader.Error);
                }
                Statements = loader.Statements;
            }
        }

        /// <summary>
        /// The path of the weather file (logical unit 3145).
        /// </summary>
        public string AssignStatement3145
        {
            get { return Assign(WeatherUnit).Path; }
            set { Assign(WeatherUnit).Path = value; }
        }

        /// <summary>
        /// The path of the operational strategy file (logical unit 3146).
        /// </summary>
        public string AssignStatement3146
        {
            get { return Assign(StrategyUnit).Path; }
            set { Assign(StrategyUnit).Path = value; }
        }

        /// <summary>
        /// Start of the simulation [h of the year].
        /// </summary>
        public int Start
        {
            get { return (int)Number(Simulation.Start); }
            set { Simulation.Start = value.ToString(CultureInfo.InvariantCulture); }
        }

        public List<Statement> Statements { get; private set; }

        /// <summary>
        /// Time step of the simulation [h].
        /// </summary>
        public double Step
        {
            get { return Number(Simulation.Step); }
            set { Simulation.Step = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// End of the simulation [h of the year].
        /// </summary>
        public int Stop
        {
            get { return (int)Number(Simulation.Stop); }
            set { Simulation.Stop = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double TES_ChargeLoad_0
        {
            get { return ConstantsOf("TES_ChargeLoad_0")["TES_ChargeLoad_0"]; }
            set { ConstantsOf("TES_ChargeLoad_0")["TES_ChargeLoad_0"] = value; }
        }

        public double T_cold_tank_0
        {
            get { return ConstantsOf("T_cold_tank_0")["T_cold_tank_0"]; }
            set { ConstantsOf("T_cold_tank_0")["T_cold_tank_0"] = value; }
        }

        public double T_hot_tank_0
        {
            get { return ConstantsOf("T_hot_tank_0")["T_hot_tank_0"]; }
            set { ConstantsOf("T_hot_tank_0")["T_hot_tank_0"] = value; }
        }

        private SimulationStatement Simulation
        {
            get { return Statements.OfType<SimulationStatement>().Single(); }
        }

        /// <summary>
        /// The constants of the CONSTANTS statement that holds the named one.
        /// </summary>
        private Dictionary<string, double> ConstantsOf(string name)
        {
            return Statements.OfType<ConstantStatement>().First(c => c.Constants.ContainsKey(name)).Constants;
        }

        private AssignStatement Assign(int logicalUnit)
        {
            return Statements.OfType<AssignStatement>().Single(a => a.LogicalUnit == logicalUnit);
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
