using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RentaRa.IO;
using RentaRa.Structures;
using UserInterface.Structures;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// The simulated plant: its simulation options (Plant/plant.xml) and its TRNSYS deck
    /// (Plant/model.dck), both shipped in the program's folder.
    /// </summary>
    public class Plant
    {
        public Plant()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Plant");
            using (var stream = File.OpenRead(Path.Combine(folder, "plant.xml")))
            {
                Root = (RootStructure)new StructureFormatter().Deserialize(stream);
            }
            Deck = new Deck(Path.Combine(folder, "model.dck"));
        }

        /// <summary>
        /// The deck that every run changes and saves.
        /// </summary>
        public Deck Deck { get; private set; }

        public RootStructure Root { get; private set; }

        /// <summary>
        /// Each option's value under its dotted path, such as "initialState.T_hot_tank_0".
        /// </summary>
        public IDictionary<string, object> GetProperties()
        {
            var properties = new Dictionary<string, object>();
            var structures = new Stack<IStructure>(Root.Structures);
            while (structures.Count > 0)
            {
                var structure = (Structure)structures.Pop();
                structure.Variables.ToList().ForEach(v => properties[v.ToString()] = v.Value);
                structure.Structures.ToList().ForEach(structures.Push);
            }
            return properties;
        }
    }
}
