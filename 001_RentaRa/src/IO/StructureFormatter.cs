/*
 * Converts a tree of IStructure objects to XML and back. Serialize walks the root's child
 * structures recursively, writing each structure's variables, nested structures and groups as
 * child elements and its other members as attributes, then saves to the stream and closes it.
 * Deserialize reads the first rentara element and rebuilds each structure from a SerializationInfo
 * filled from attributes. Where an attribute is absent, it uses the value from a freshly
 * constructed instance. Those default values come from GetSerializationInfo, which caches one per
 * type; the cache is cleared at the end of Serialize but not after Deserialize. Each variable
 * element carries a type attribute that picks the IVariable class built on load.
 */
using RentaRa.Structures;
using RentaRa.Variables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Reflection;

namespace RentaRa.IO
{
    /// <summary>
    /// Writes an IStructure tree as XML under a root "rentara" element and reads it back as a
    /// RootStructure. Scalar members are written as attributes only when they differ from a fresh
    /// instance of the same type, so a missing attribute on load means "use the default".
    /// </summary>
    public class StructureFormatter : IFormatter
    {
        /// <summary>
        /// Used for every value-to-string and string-to-value conversion here, and passed to each
        /// SerializationInfo this class creates.
        /// </summary>
        private readonly IFormatterConverter Converter;

        /// <summary>
        /// Entity and symbol pairs filled by InitializeCodes in the constructor. The conversion
        /// methods apply the pairs in the set's enumeration order.
        /// </summary>
        private HashSet<SpecialCharacter> codes;
        /// <summary>
        /// Default member values per type, taken from a new instance. They let Serialize skip
        /// attributes equal to the default and let Deserialize fill attributes that are missing.
        /// </summary>
        private Dictionary<Type, SerializationInfo> sInfoCache = new Dictionary<Type, SerializationInfo>();

        public SerializationBinder Binder { get; set; }

        /// <summary>
        /// Passed to every GetObjectData call and to every deserialization constructor invoked
        /// here.
        /// </summary>
        public StreamingContext Context { get; set; }

        public ISurrogateSelector SurrogateSelector { get; set; }

        public StructureFormatter()
        {
            this.Context = new StreamingContext(StreamingContextStates.All);
            this.Converter = new UsFormatterConverter();
            // Must run before any Serialize or Deserialize call, because the conversion methods
            // enumerate codes.
            InitializeCodes();
        }

        /// <summary>
        /// Runs one StringBuilder.Replace per pair, so every occurrence of each entity becomes its
        /// symbol. For example, "&amp;euro;10" becomes "€10". Text with no known entity comes back
        /// unchanged.
        /// </summary>
        private string ConvertHtmlToSymbol(string source)
        {
            var result = new StringBuilder(source);
            foreach (var code in codes)
            {
                result.Replace(code.HtmlEntity, code.Symbol);
            }
            return result.ToString();
        }

        /// <summary>
        /// Reverse of ConvertHtmlToSymbol: each symbol is replaced by its entity text, one pair at
        /// a time.
        /// </summary>
        private string ConvertSymbolToHtml(string source)
        {
            var result = new StringBuilder(source);
            foreach (var code in codes)
            {
                result.Replace(code.Symbol, code.HtmlEntity);
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns the member values of a newly constructed instance of the type, building them
        /// once and then serving them from the cache. The type needs a public parameterless
        /// constructor and must implement ISerializable. Otherwise the constructor lookup or the
        /// cast yields null and the call throws.
        /// </summary>
        private SerializationInfo GetSerializationInfo(Type type)
        {
            SerializationInfo info;
            if (!sInfoCache.TryGetValue(type, out info))
            {
                info = new SerializationInfo(type, this.Converter);
                var serializable = type.GetConstructor(Type.EmptyTypes).Invoke(null) as ISerializable;
                serializable.GetObjectData(info, this.Context);
                // The cached info is shared by later calls, which only enumerate it.
                sInfoCache.Add(type, info);
            }
            return info;
        }

        /// <summary>
        /// Each pair maps an HTML named entity to the character it stands for.
        /// </summary>
        private void InitializeCodes()
        {
            codes = new HashSet<SpecialCharacter>();
            codes.Add(new SpecialCharacter("&ndash;", "–"));
            codes.Add(new SpecialCharacter("&mdash;", "—"));
            codes.Add(new SpecialCharacter("&iexcl;", "¡"));
            codes.Add(new SpecialCharacter("&iquest;", "¿"));
            codes.Add(new SpecialCharacter("&quot;", "\""));
            codes.Add(new SpecialCharacter("&ldquo;", "“"));
            codes.Add(new SpecialCharacter("&rdquo;", "”"));
            codes.Add(new SpecialCharacter("&lsquo;", "‘"));
            codes.Add(new SpecialCharacter("&rsquo;", "’"));
            codes.Add(new SpecialCharacter("&laquo;", "«"));
            codes.Add(new SpecialCharacter("&raquo;", "»"));
            codes.Add(new SpecialCharacter("&amp;",   "&"));
            codes.Add(new SpecialCharacter("&cent;",  "¢"));
            codes.Add(new SpecialCharacter("&copy;",  "©"));
            codes.Add(new SpecialCharacter("&divide;", "÷"));
            codes.Add(new SpecialCharacter("&gt;",    ">"));
            codes.Add(new SpecialCharacter("&lt;",    "<"));
            codes.Add(new SpecialCharacter("&micro;", "µ"));
            codes.Add(new SpecialCharacter("&middot;", "·"));
            codes.Add(new SpecialCharacter("&para;",  "¶"));
            codes.Add(new SpecialCharacter("&plusmn;", "±"));
            codes.Add(new SpecialCharacter("&euro;",  "€"));
            codes.Add(new SpecialCharacter("&pound;", "£"));
            codes.Add(new SpecialCharacter("&reg;",   "®"));
            codes.Add(new SpecialCharacter("&sect;",  "§"));
            codes.Add(new SpecialCharacter("&trade;", "™"));
            codes.Add(new SpecialCharacter("&yen;",   "¥"));
        }

        /// <summary>
        /// Expects graph to be an IStructure. Only its Structures are written, each as a structure
        /// element under rentara, so the root's own members are not stored. Clearing the cache at
        /// the end means the next call rebuilds the defaults from fresh instances.
        /// </summary>
        public void Serialize(Stream serializationStream, object graph)
        {
            var root = graph as IStructure;
            var doc = new XmlDocument();
            var node = doc.AppendChild(doc.CreateElement("rentara")) as XmlElement;
            foreach (var structure in root.Structures)
            {
                Serialize(node, structure);
            }
            doc.Save(serializationStream);
            serializationStream.Close();
            sInfoCache.Clear();
        }

        /// <summary>
        /// Writes one structure element. Entries are sorted with SerializationEntryComparer, so the
        /// order of attributes and children follows that comparer rather than the order used by
        /// GetObjectData. A list entry becomes a child element and is left out when the list is
        /// empty; Deserialize then reads the absent element as an empty list.
        /// </summary>
        private void Serialize(XmlElement parent, IStructure structure)
        {
            var element = parent.AppendChild(
                parent.OwnerDocument.CreateElement("structure")) as XmlElement;

            var info = new SerializationInfo(structure.GetType(), this.Converter);
            structure.GetObjectData(info, this.Context);

            var sorted = info.ToList();
            sorted.Sort(new SerializationEntryComparer());

            var defaultInfo = GetSerializationInfo(structure.GetType());

            foreach (var entry in sorted)
            {
                // List entries are recognized by exact ObjectType, so a list declared with any
                // other element type falls through to the attribute branch.
                if (entry.ObjectType == typeof(List<IVariable>))
                {
                    if ((entry.Value as List<IVariable>).Count > 0)
                    {
                        var variables = element.AppendChild(
                            parent.OwnerDocument.CreateElement("variables")) as XmlElement;
                        foreach (IVariable variable in (entry.Value as List<IVariable>))
                        {
                            Serialize(variables, variable);
                        }
                    }
                }
                else if (entry.ObjectType == typeof(List<IStructure>))
                {
                    if ((entry.Value as List<IStructure>).Count > 0)
                    {
                        var structures = element.AppendChild(
                            parent.OwnerDocument.CreateElement("structures")) as XmlElement;
                        foreach (IStructure child in (entry.Value as List<IStructure>))
                        {
                            Serialize(structures, child);
                        }
                    }
                }
                else if (entry.ObjectType == typeof(List<VariablesGroup>))
                {
                    if ((entry.Value as List<VariablesGroup>).Count > 0)
                    {
                        var groups = element.AppendChild(
                            parent.OwnerDocument.CreateElement("groups")) as XmlElement;
                        foreach (VariablesGroup group in (entry.Value as List<VariablesGroup>))
                        {
                            Serialize(groups, group);
                        }
                    }
                }
                else
                {
                    // Each scalar entry is compared with the default entry of the same name. First
                    // throws if the default instance has no entry with that name. For example, a
                    // member that is 0 on both the structure and the default instance produces no
                    // attribute.
                    var defaultEntry = defaultInfo.ToList().First(x => (x.Name == entry.Name));
                    if (!entry.Value.Equals(defaultEntry.Value))
                    {
                        var value = this.Converter.ToString(entry.Value);
                        element.SetAttribute(entry.Name, value);
                    }
                }
            }
        }

        /// <summary>
        /// Only Id and Label are written, as the attributes id and label.
        /// </summary>
        private void Serialize(XmlElement parent, VariablesGroup s)
        {
            var element = parent.AppendChild(
                parent.OwnerDocument.CreateElement("group")) as XmlElement;

            element.SetAttribute("id", this.Converter.ToString(s.Id));
            element.SetAttribute("label", s.Label);
        }

        /// <summary>
        /// Writes one variable element, with members that differ from a fresh instance written as
        /// attributes and the type attribute added last.
        /// </summary>
        private void Serialize(XmlElement parent, IVariable variable)
        {
            var element = parent.AppendChild(
                parent.OwnerDocument.CreateElement("variable")) as XmlElement;


            var varInfo = new SerializationInfo(variable.GetType(), this.Converter);
            variable.GetObjectData(varInfo, this.Context);

            // Copies the entries into a list so they can be sorted. MemberCount only sets the
            // starting capacity.
            var varProps = new List<SerializationEntry>(varInfo.MemberCount);
            foreach (var entry in varInfo)
                varProps.Add(entry);
            varProps.Sort(new SerializationEntryComparer());

            var defaultInfo = GetSerializationInfo(variable.GetType());

            foreach (var entry in varProps)
            {
                var defaultEntry = defaultInfo.ToList().First(x => x.Name == entry.Name);
                // The static Equals compares the boxed values and also handles null on either
                // side.
                if (!Equals(entry.Value, defaultEntry.Value))
                {
                    var value = Converter.ToString(entry.Value);
                    // Entity text in the value is replaced by its symbol before writing. For
                    // example, "&lt;5&gt;" is stored as "<5>", and XmlDocument escapes the
                    // characters it needs on save.
                    value = ConvertHtmlToSymbol(value);
                    element.SetAttribute(entry.Name, value);
                }
            }

            // Only the short type name is written. On load it is resolved inside the
            // RentaRa.Variables namespace.
            element.SetAttribute("type", variable.GetType().Name);
        }

        /// <summary>
        /// Returns a RootStructure and leaves the stream open. If the document has no rentara
        /// element, the indexer returns null and reading its children then throws.
        /// </summary>
        public object Deserialize(Stream serializationStream)
        {
            var doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources that the document refers
            // to.
            doc.XmlResolver = null;
            doc.Load(serializationStream);
            // Takes the first "rentara" element in the document. Only its direct "structure"
            // children are read, and other elements are ignored.
            var node = doc.GetElementsByTagName("rentara")[0] as XmlElement;

            var root = new RootStructure();
            foreach (XmlElement structure in node.ChildNodes.OfType<XmlElement>()
                .Where(x => (x.Name == "structure")))
            {
                var deserialized = DeserializeStructure(structure);
                root.Structures.Add(deserialized);
            }

            return root;
        }

        /// <summary>
        /// Builds a VariablesGroup from attributes named after the default entries. Each attribute
        /// string is converted to the entry's type through the converter, and the default value is
        /// used when the attribute is absent.
        /// </summary>
        private VariablesGroup DeserializeGroup(XmlElement group)
        {
            var info = new SerializationInfo(typeof(VariablesGroup), this.Converter);

            foreach (var entry in GetSerializationInfo(typeof(Structure)))
            {
                if (group.HasAttribute(entry.Name))
                {
                    var value = group.GetAttribute(entry.Name);
                    info.AddValue(entry.Name, value, entry.ObjectType, this.Converter);
                }
                else
                {
                    info.AddValue(entry.Name, entry.Value, entry.ObjectType);
                }
            }

            return new VariablesGroup(info, this.Context);
        }

        /// <summary>
        /// Walks the default entries in sorted order, so each entry name receives exactly one
        /// value. List entries are read from child elements. Other entries come from attributes
        /// converted to the entry's type, or from the default value when the attribute is absent.
        /// Nested structure elements recurse back into this method through ReadStructuresEntry.
        /// </summary>
        private IStructure DeserializeStructure(XmlElement structure)
        {
            var list = GetSerializationInfo(typeof(Structure)).ToList();
            list.Sort(new SerializationEntryComparer());

            var info = new SerializationInfo(typeof(Structure), this.Converter);

            foreach (var entry in list)
            {
                if (entry.ObjectType == typeof(List<IVariable>))
                {
                    // The list readers add their values under the fixed names variables,
                    // structures and groups, not under entry.Name.
                    ReadVariablesEntry(structure, info);
                }
                else if (entry.ObjectType == typeof(List<IStructure>))
                {
                    ReadStructuresEntry(structure, info);
                }
                else if (entry.ObjectType == typeof(List<VariablesGroup>))
                {
                    ReadGroupsEntry(structure, info);
                }
                else if (structure.HasAttribute(entry.Name))
                {
                    var value = structure.GetAttribute(entry.Name);
                    info.AddValue(entry.Name, value, entry.ObjectType, this.Converter);
                }
                else
                {
                    info.AddValue(entry.Name, entry.Value, entry.ObjectType);
                }
            }

            return new Structure(info, this.Context);
        }

        /// <summary>
        /// Resolves the class from the type attribute, fills a SerializationInfo for it, then calls
        /// that class's (SerializationInfo, StreamingContext) constructor.
        /// </summary>
        private IVariable DeserializeVariable(XmlElement variable)
        {
            var typename = variable.GetAttribute("type");

            Type type;
            // A leading "|" marks a full type name that is resolved as written. Without it, the
            // name is taken as a class in RentaRa.Variables. For example, "Text" resolves to
            // RentaRa.Variables.Text.
            if (typename.StartsWith("|"))
                type = Type.GetType(typename.Substring(1));        // full type name
            else
                type = Type.GetType("RentaRa.Variables."+typename);    // in assembly namespace

            // Rejects names that do not resolve, abstract classes and types that do not implement
            // IVariable, before any instance is built.
            if (type == null || type.IsAbstract || !typeof(IVariable).IsAssignableFrom(type))
            {
                throw new TargetException(String.Format("The type \"{0}\" must implement IVariable", typename));
            }

            var info = new SerializationInfo(type, this.Converter);
            var props = GetSerializationInfo(type).ToList();
            props.Sort(new SerializationEntryComparer());

            // If an attribute is present for a member whose type is not double, int, string, bool
            // or DateTime, NotSupportedException is thrown. An absent attribute takes the default
            // value whatever its type.
            foreach (var prop in props)
            {
                if (variable.HasAttribute(prop.Name))
                {
                    var value = variable.GetAttribute(prop.Name);
                    if (prop.ObjectType == typeof(double))
                    {
                        info.AddValue(prop.Name, Converter.ToDouble(value)); 
                    }
                    else if (prop.ObjectType == typeof(int))
                    {
                        info.AddValue(prop.Name, Converter.ToInt32(value));
                    }
                    else if (prop.ObjectType == typeof(string))
                    {
                        // Entity text is converted to symbols on load as well. For example, an
                        // attribute that reads "&euro;" after XML unescaping is stored as "€".
                        info.AddValue(prop.Name, ConvertHtmlToSymbol(Converter.ToString(value)));
                    }
                    else if (prop.ObjectType == typeof(bool))
                    {
                        info.AddValue(prop.Name, Converter.ToBoolean(value));
                    }
                    else if (prop.ObjectType == typeof(DateTime))
                    {
                        info.AddValue(prop.Name, Converter.ToDateTime(value));
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
                else
                {
                    info.AddValue(prop.Name, prop.Value, prop.ObjectType);
                }
            }

            // The resolved class must declare this constructor, or GetConstructor returns null.
            var ctor = type.GetConstructor(new Type[] { typeof(SerializationInfo), typeof(StreamingContext) });
            return ctor.Invoke(new object[] { info, this.Context }) as IVariable;
        }

        /// <summary>
        /// Reads only the first groups child and only its group children. If there is no groups
        /// element, an empty list is added.
        /// </summary>
        private void ReadGroupsEntry(XmlElement structure, SerializationInfo info)
        {
            var groups = new List<VariablesGroup>();
            var xgroups = structure.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == "groups");
            if (xgroups != null)
            {
                foreach (var group in xgroups.ChildNodes.OfType<XmlElement>().Where(x => (x.Name == "group")))
                {
                    var deserialized = DeserializeGroup(group);
                    groups.Add(deserialized);
                }
            }
            info.AddValue("groups", groups);
        }

        /// <summary>
        /// Reads only the first structures child. If it is missing, an empty list is added, which
        /// matches the serializer leaving out empty lists.
        /// </summary>
        private void ReadStructuresEntry(XmlElement parent, SerializationInfo info)
        {
            var structures = new List<IStructure>();
            var xstructures = parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == "structures");
            if (xstructures != null)
            {
                foreach (var structure in xstructures.ChildNodes.OfType<XmlElement>().Where(x => (x.Name == "structure")))
                {
                    var deserialized = DeserializeStructure(structure);
                    structures.Add(deserialized);
                }
            }
            info.AddValue("structures", structures);
        }

        /// <summary>
        /// Reads only the first variables child and only its variable children. Each child is
        /// resolved by its own type attribute.
        /// </summary>
        private void ReadVariablesEntry(XmlElement parent, SerializationInfo info)
        {
            var variables = new List<IVariable>();
            var xvars = parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == "variables");
            if (xvars != null)
            {
                foreach (var variable in xvars.ChildNodes.OfType<XmlElement>().Where(x => (x.Name == "variable")))
                {
                    var deserialized = DeserializeVariable(variable);
                    variables.Add(deserialized);
                }
            }
            info.AddValue("variables", variables);
        }

        /// <summary>
        /// Pairs entity text with its symbol. It declares no Equals or GetHashCode, so the HashSet
        /// keeps every pair added to it.
        /// </summary>
        private class SpecialCharacter
        {
            public string HtmlEntity { get; private set; }

            public string Symbol { get; private set; }

            public SpecialCharacter(string htmlEntity, string symbol)
            {
                HtmlEntity = htmlEntity;
                Symbol = symbol;
            }
        }
    }
}
