using System;

namespace Synetors.Reports.Excel
{
    /// <summary>
    /// Holds column number and colspan count.
    /// </summary>
    internal class ColumnData
    {
        /// <summary>
        /// Column is the zero-based start column and colspan the number of columns covered.
        /// </summary>
        internal ColumnData(Int32 column, Int16 colspan)
        {
            Column = column;
            ColumnSpan = colspan;
        }

        internal Int32 Column { get; set; }
        internal Int16 ColumnSpan { get; set; }
    }
}
