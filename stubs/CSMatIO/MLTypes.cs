// Stand-in for the CSMatIO library (MAT-file types), which no package registry here serves.
// It holds only what DrasaVan's ValuesCollection.ToMatlab builds: a struct whose named fields
// hold numeric arrays. Nothing is written to a MAT file.
using System.Collections.Generic;

namespace CSMatIO.Types
{
    /// <summary>
    /// A named MATLAB array with its dimensions; the stand-in keeps neither, as nothing reads them.
    /// </summary>
    public abstract class MLArray
    {
        protected MLArray(string name, int[] dims)
        {
        }
    }

    /// <summary>
    /// A column of doubles.
    /// </summary>
    public class MLDouble : MLArray
    {
        public MLDouble(string name, double[] vals, int m)
            : base(name, new[] { m, m == 0 ? 0 : vals.Length / m })
        {
            Array = (double[])vals.Clone();
        }

        public double[] Array { get; private set; }
    }

    /// <summary>
    /// A column of bytes.
    /// </summary>
    public class MLUInt8 : MLArray
    {
        public MLUInt8(string name, byte[] vals, int m)
            : base(name, new[] { m, m == 0 ? 0 : vals.Length / m })
        {
            Array = (byte[])vals.Clone();
        }

        public byte[] Array { get; private set; }
    }

    /// <summary>
    /// A struct array: each element holds its fields by name.
    /// </summary>
    public class MLStructure : MLArray
    {
        private readonly Dictionary<string, MLArray>[] elements;

        public MLStructure(string name, int[] dims)
            : base(name, dims)
        {
            int size = 1;
            foreach (int d in dims)
            {
                size *= d;
            }
            elements = new Dictionary<string, MLArray>[size];
            for (int i = 0; i < size; i++)
            {
                elements[i] = new Dictionary<string, MLArray>();
            }
        }

        public MLArray this[string field, int index]
        {
            get
            {
                MLArray value;
                return elements[index].TryGetValue(field, out value) ? value : null;
            }
            set { elements[index][field] = value; }
        }
    }
}
