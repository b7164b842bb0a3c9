using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CSMatIO.Types;
using DrasaVan.Values;

namespace DrasaVan.Collections
{
    /// <summary>
    /// This class implements a disconnected list of samples from a sensor. 
    /// We add the value into a list and then we can move it or play with.
    /// ValuesCollection and the class PiValuesQuaberenCollection are lists to store In memory samples, but they are
    /// different because PiValuesQuaberenCollection can read of Pi. On the other hand ValuesCollection has to work with disconnected
    /// list and mathematical operations.
    /// </summary>
    public class ValuesCollection : List<IValue>, ICloneable
    {
        #region Constants
        
        /// <summary>
        /// False value
        /// </summary>
        private const byte FALSE = 0;
        /// <summary>
        /// True value
        /// </summary>
        private const byte TRUE = 1;
        /// <summary>
        /// Name of DataTable column
        /// </summary>
        public const string DataTableColumnName = "data";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor with nothing parameters
        /// </summary>
        public ValuesCollection()
            : base()
        {
        }

        /// <summary>
        /// Constructor with a specific capacity
        /// </summary>
        public ValuesCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Constructor with a collection
        /// </summary>
        public ValuesCollection(IEnumerable<IValue> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Create a collection of size with IValue
        /// </summary>
        public ValuesCollection(int size, IValue defaultValue)
            : base(size)
        {
            // Each slot gets its own clone so later edits to one element never reach the others;
            // defaultValue must not be null when size is positive.
            for (int i = 0; i < size; i++)
            {
                Add((IValue)defaultValue.Clone());
            }
        }

        #endregion Constructors

        #region METHODS

        /// <summary>
        /// We calculate the average between two collections
        /// </summary>
        public static ValuesCollection Average(ValuesCollection collection1, ValuesCollection collection2)
        {
            // The result takes the unit of the first good sample in collection1; if none is good
            // the unit is empty.
            string unit = collection1.FindUnit();
            // As with the sum, the result has the length of the shorter collection.
            int count = Math.Min(collection1.Count, collection2.Count);
            ValuesCollection result = new ValuesCollection(count);
            for (int i = 0; i < count; i++)
            {
                try
                {
                    // Example: 3.0 and 5.0 give 4.0. A non-double Value makes the cast throw
                    // InvalidCastException, which is not caught here.
                    double valor = ((double)collection1[i].Value + (double)collection2[i].Value) / 2;
                    result.Add(new DecimalManualValue(valor, unit));
                }
                catch (SensorValueException e)
                {
                    //We add a no valid value
                    result.Add(e.CreateBadValue());
                }
            }
            return result;
        }

        /// <summary>
        /// This operator makes a sum value by value. It means 
        /// vc = [2.2 5 6], vc2 = [3 4 8] => s = vc + vc2 = [5.2 9 14]
        /// </summary>
        public static ValuesCollection operator +(ValuesCollection v1, ValuesCollection v2)
        {
            ValuesCollection result = new ValuesCollection(v1.Count);
            string unit = v1.FindUnit();
            IEnumerator<IValue> e1 = v1.GetEnumerator();
            IEnumerator<IValue> e2 = v2.GetEnumerator();
            // Iteration stops at the shorter list, so the sum has the length of the shorter
            // operand. Example: [1 2 3] + [4 5] gives [5 7].
            while (e1.MoveNext() && e2.MoveNext())
            {
                try
                {
                    // Only SensorValueException is turned into a bad value; any other failure
                    // propagates and the partial result is lost.
                    double suma = (double)e1.Current.Value + (double)e2.Current.Value;
                    result.Add(new DecimalManualValue(suma, unit));
                }
                catch (SensorValueException e)
                {
                    //We add a no valid value
                    result.Add(e.CreateBadValue());
                }
            }
            return result;
        }



        /// <summary>
        /// Method for clonning the collection
        /// </summary>
        public object Clone()
        {
            // Deep copy: each element is cloned, so editing the clone never touches the original
            // samples.
            return new ValuesCollection(this.Select(x => (IValue)x.Clone()));
        }

        /// <summary>
        /// This method create a copy of an existent copy and set with zero values outside the specified interval
        /// </summary>
        /// <param name="indexLeft">Left index</param>
        /// <param name="indexRight">Right index</param>
        public ValuesCollection CopyAndSetZeroOutsideInterval(int indexLeft, int indexRight)
        {
            // Indexes act as a half-open range [indexLeft, indexRight). Example: size 5, left 1,
            // right 3 keeps items 1 and 2 and zeroes 0, 3 and 4.
            int size = Count;
            ValuesCollection res = new ValuesCollection(size);

            // One zero template is cloned per slot so no two positions share an instance.
            IValue zero = new DecimalManualValue(0, FindUnit());

            // Set in the left by 0
            for (int i = 0; i < indexLeft; i++)
            {
                res.Add((IValue)zero.Clone());
            }
            // Copy the original values
            for (int i = indexLeft; i < indexRight; i++)
            {
                res.Add((IValue)this[i].Clone());
            }
            // Set in the right by 0
            for (int i = indexRight; i < size; i++)
            {
                res.Add((IValue)zero.Clone());
            }

            return res;
        }

        /// <summary>
        /// Method for comparing every element
        /// </summary>
        /// <param name="obj">Object to compare</param>
        public override bool Equals(object obj)
        {
            if (!(obj is ValuesCollection))
            {
                return false;
            }

            ValuesCollection s = (ValuesCollection)obj;
            //first: both has the same size?
            if (Count != s.Count)
            {
                return false;
            }
            else
            {
                //Now compare every element
                int size = Count;
                for (int i = 0; i < size; i++)
                {
                    // Element comparison relies on each IValue's own Equals, and order matters.
                    if (!this[i].Equals(s[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method searchs a no empty unit
        /// </summary>
        public string FindUnit()
        {
            foreach (IValue item in this)
            {
                // Bad samples are skipped because their unit is not relied on; an empty or all-bad
                // list yields string.Empty.
                if (item.IsGood())
                {
                    return item.Unit;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Method for obtaining hash code
        /// </summary>
        public override int GetHashCode()
        {
            // Built from the samples in order, as Equals compares them, so equal collections hash
            // alike.
            int hash = Count;
            foreach (IValue item in this)
            {
                hash = hash * 31 + item.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// This method gets the structure to save into matlab.
        /// This is a struct: size_values(1X1) x size_collections(1X1)
        /// with a first field value, (size_values(1X1) x size_collections(1X1)),
        /// a second field good (size_values(1X1) x size_collections(1X1)) and
        /// a third field modified (size_values(1X1) x size_collections(1X1))
        /// size_values = Number of values in the Pi
        /// size_collections = Number of collections of values in this list.
        /// </summary>
        public MLStructure ToMatlab()
        {
            // MATLAB side gets one 1x1 struct whose three fields are parallel arrays of length
            // Count.
            int size = Count;

            //struct
            MLStructure structure = new MLStructure("ValuesCollection", new int[] { 1, 1, 1 });
            //Every fields
            double[] values = new double[size];
            byte[] good = new byte[size];
            byte[] modified = new byte[size];


            for (int i = 0; i < size; i++)
            {
                IValue p = this[i];
                if (p.IsGood())
                {
                    // Only good samples are cast to double; a good non-numeric Value throws
                    // InvalidCastException here.
                    values[i] = (double)p.Value;
                    good[i] = TRUE;
                    // modified stays FALSE (the array's default 0) unless Tag is ExtraInformation
                    // with Modified set.
                    if (p.Tag != null)
                    {
                        if (p.Tag is ExtraInformation)
                        {
                            modified[i] = ((ExtraInformation)p.Tag).Modified ? TRUE : FALSE;
                        }
                    }
                }
                else
                {
                    // Bad samples export as 0 with good = 0, so the good field must be checked to
                    // tell them apart from real zeros.
                    values[i] = 0;
                    good[i] = FALSE;
                }
            }

            structure["value", 0] = CreateDouble(values);
            structure["good", 0] = CreateByte(good);
            structure["modified", 0] = CreateByte(modified);
            return structure;
        }

        /// <summary>
        /// Method for creating a byte array
        /// </summary>
        private MLUInt8 CreateByte(byte value)
        {
            return new MLUInt8("", new byte[] { value }, 1);
        }

        /// <summary>
        /// Method for creating a byte array
        /// </summary>
        private MLUInt8 CreateByte(byte[] value)
        {
            return new MLUInt8("", value, value.Length);
        }

        /// <summary>
        /// Method for creating a double 
        /// </summary>
        private MLDouble CreateDouble(double value)
        {
            return new MLDouble("Double", new double[] { value }, 1);
        }

        /// <summary>
        /// Method for creating a double array
        /// </summary>
        private MLDouble CreateDouble(double[] value)
        {
            return new MLDouble("Double", value, value.Length);
        }

        /// <summary>
        /// This method makes a datatable with the info for this list
        /// </summary>
        public DataTable ToDataTable()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(ValuesCollection.DataTableColumnName, typeof(double));

            foreach (IValue value in this)
            {
                DataRow row = dataTable.NewRow();
                // Non-decimal or bad samples are written as 0, keeping one row per sample.
                double data = 0;
                if ((value is IDecimalValue) && (value as IDecimalValue).IsGood())
                {
                    data = (value as IDecimalValue).Value;
                }
                row[0] = data;
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }

        /// <summary>
        /// Method for knowing if this list has good information
        /// </summary>
        public bool IsValid()
        {
            // True for an empty list, since no element fails.
            return this.TrueForAll(x => x.IsGood());
        }

        /// <summary>
        /// This method makes a list with the values
        /// </summary>
        public List<double> ToDoubleList()
        {
            // Unlike the other exports, bad or non-numeric values are not replaced, and any cast
            // failure throws; AsOrdered keeps the doubles in the order of the samples.
            return this.AsParallel().AsOrdered().Select(x => (double)x.Value).ToList();
        }

        #endregion METHODS
    }
}
