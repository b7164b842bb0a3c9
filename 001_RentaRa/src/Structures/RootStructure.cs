/*
 * Root of a parameter tree. It keeps the top-level structures in an observable collection, and its
 * change handler sets each added structure's parent to this root, which is how nodes below reach
 * the root. Activation, validity, invalid-variable listing, cloning and updating are passed on to
 * each top-level structure. The string indexer splits a dotted path and resolves it one id at a
 * time: first among these structures, then inside the one found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using RentaRa.Variables;

namespace RentaRa.Structures
{
    /// <summary>
    /// The root of a parameter tree: it holds the top-level structures and resolves dotted paths
    /// such as "initialState.T_hot_tank_0".
    /// </summary>
    public class RootStructure : IStructure
    {
        private bool _isActive;

        public RootStructure()
        {
            Structures = new ObservableCollection<IStructure>();
            // Subscribed in the constructor, so every later addition, including those made by
            // Clone, gets its parent set.
            Structures.CollectionChanged += OnStructureCollectionChanged;
        }

        public string Id
        {
            // The empty id lets a variable's dotted path stop at the root without a prefix.
            get { return string.Empty; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                // Pushes the flag down to every top-level structure, iterating a copy of the
                // collection.
                Structures.ToList().ForEach(x => x.IsActive = value);
            }
        }

        public bool IsValid
        {
            // All on an empty collection is true, so a root without structures counts as valid.
            get { return Structures.All(x => x.IsValid); }
        }

        /// <summary>
        /// A root has no parent.
        /// </summary>
        public IStructure ParentStructure
        {
            get { return null; }
            set { }
        }

        public ObservableCollection<IStructure> Structures { get; private set; }

        public INodeStructure this[string path]
        {
            // Empty entries are dropped, so "a..b" gives ["a", "b"], and an empty or all-dot path
            // gives an empty list and null.
            get { return this[path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).ToList()]; }
        }

        /// <summary>
        /// The first id names a top-level structure; the rest of the path is resolved below it.
        /// </summary>
        public INodeStructure this[List<string> path]
        {
            get
            {
                if (path == null || path.Count == 0)
                {
                    return null;
                }
                // The first structure with the id wins; a later one with the same id cannot be
                // reached.
                var structure = Structures.FirstOrDefault(s => s.Id == path[0]);
                if (structure == null || path.Count == 1)
                {
                    return structure;
                }
                // The rest of the path is resolved in the child: "initialState.T_hot_tank_0" finds
                // "initialState", then looks up ["T_hot_tank_0"].
                return structure[path.GetRange(1, path.Count - 1)];
            }
        }

        public object Clone()
        {
            var clone = new RootStructure();
            // The clones are added to the new root's collection, so the handler makes the new root
            // their parent. The activation flag is not copied.
            Structures.ToList().ForEach(s => clone.Structures.Add((IStructure)s.Clone()));
            return clone;
        }

        public List<IVariable> GetInvalidVariables()
        {
            return Structures.SelectMany(s => s.GetInvalidVariables()).ToList();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the structures are stored; the activation flag is not.
            info.AddValue("structures", Structures.ToList());
        }

        public RootStructure GetRoot()
        {
            return this;
        }

        public bool Update()
        {
            bool hasUpdated = false;
            foreach (var structure in Structures.Where(x => x.IsActive))
            {
                // Update is called before the "||", so every active structure is updated even
                // after one has reported a change.
                hasUpdated = structure.Update() || hasUpdated;
            }
            return hasUpdated;
        }

        private void OnStructureCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; a removed structure keeps this root as its parent.
            if (e.NewItems != null)
            {
                foreach (IStructure s in e.NewItems)
                {
                    s.ParentStructure = this;
                }
            }
        }
    }
}
