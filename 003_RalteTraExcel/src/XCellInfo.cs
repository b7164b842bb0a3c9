using System;

namespace RalteTra.Excel
{
    /// <summary>
    /// A named cell of a sheet at a 1-based row and column. Entries are equal by name, so an
    /// entry keeps its place in a set while its row or column moves.
    /// </summary>
    public class XCellInfo
    {
        public XCellInfo(string name, int row, int column)
        {
            Name = name;
            Row = row;
            Column = column;
        }

        public int Column { get; set; }

        public string Name { get; private set; }

        public int Row { get; set; }

        /// <summary>
        /// The address of a cell, such as "B3" for row 3, column 2.
        /// </summary>
        public static string Address(int row, int column)
        {
            var letters = string.Empty;
            for (int c = column; c > 0; c = (c - 1) / 26)
            {
                letters = (char)('A' + (c - 1) % 26) + letters;
            }
            return letters + row;
        }

        public override bool Equals(object obj)
        {
            var other = obj as XCellInfo;
            return other != null && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }

        /// <summary>
        /// The address of the first cell.
        /// </summary>
        public string Range()
        {
            return Address(Row, Column);
        }
    }

    /// <summary>
    /// A named list of cells that runs down a column (vertical) or along a row (horizontal)
    /// from its first cell.
    /// </summary>
    public class XArrayInfo : XCellInfo, ICloneable
    {
        public XArrayInfo(string name, int row, int column, XOrientation orientation)
            : base(name, row, column)
        {
            Orientation = orientation;
        }

        /// <summary>
        /// A plain cell taken as the first cell of a vertical list.
        /// </summary>
        public XArrayInfo(XCellInfo cell)
            : this(cell.Name, cell.Row, cell.Column, XOrientation.Vertical)
        {
        }

        public XOrientation Orientation { get; private set; }

        public object Clone()
        {
            return new XArrayInfo(Name, Row, Column, Orientation);
        }

        /// <summary>
        /// The address of the last cell of a list of size cells.
        /// </summary>
        public string ToRange(int size)
        {
            return Orientation == XOrientation.Vertical
                ? Address(Row + size - 1, Column)
                : Address(Row, Column + size - 1);
        }
    }

    /// <summary>
    /// A named block of cells from its first (top left) cell.
    /// </summary>
    public class XMatrixInfo : XCellInfo, ICloneable
    {
        public XMatrixInfo(string name, int row, int column)
            : base(name, row, column)
        {
        }

        public XMatrixInfo(XCellInfo cell)
            : this(cell.Name, cell.Row, cell.Column)
        {
        }

        public object Clone()
        {
            return new XMatrixInfo(Name, Row, Column);
        }

        /// <summary>
        /// The address of the last (bottom right) cell of a numRows x numColumns block.
        /// </summary>
        public string ToRange(int numRows, int numColumns)
        {
            return Address(Row + numRows - 1, Column + numColumns - 1);
        }
    }
}
