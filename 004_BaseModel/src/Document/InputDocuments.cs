namespace BaseModel.Document
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// A table of a project: its data, column titles and units, and the file it came from.
    /// </summary>
    public abstract class TableDocument : TreeNodeBase, IDisposable
    {
        protected TableDocument()
        {
            Data = new DataTable();
            Header = new List<string>();
            Units = new List<string>();
        }

        /// <summary>
        /// The rows; the first Header.Count columns are the file's, in Header's order.
        /// </summary>
        public DataTable Data { get; set; }

        public string FullPath { get; set; }

        /// <summary>
        /// Column titles as the file writes them.
        /// </summary>
        public List<string> Header { get; set; }

        public List<string> Units { get; set; }

        public void Dispose()
        {
            if (Data != null)
            {
                Data.Dispose();
                Data = null;
            }
        }
    }

    /// <summary>
    /// The weather and availability factors: one row a time step, with "dayofyear" and "dni".
    /// </summary>
    public class WeatherDocument : TableDocument
    {
        public override string NodeText
        {
            get { return "Weather"; }
        }
    }

    /// <summary>
    /// The operational strategy: one row a weather row, with "opmode" and "pnet_desired" and the
    /// weather's "dayofyear" beside them.
    /// </summary>
    public class OperationalStrategyDocument : TableDocument
    {
        public string FileName { get; set; }

        public DateTime LastAccessTime { get; set; }

        public override string NodeText
        {
            get { return "Operational strategy"; }
        }
    }

    /// <summary>
    /// A row of an operational strategy.
    /// </summary>
    public class OperationalStrategyRow
    {
        public int OperationMode { get; set; }

        public double PNet { get; set; }

        public int RowNum { get; set; }
    }

    /// <summary>
    /// The operation mode of an output table.
    /// </summary>
    public enum OperationMode
    {
        None = 0
    }
}
