using System.Windows;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Represents a point that belongs to an item.
    /// </summary>
    internal class OwnedPoint
    {
        /// <summary>
        /// The aspected point
        /// </summary>
        public Point Point { get; set; }

        /// <summary>
        /// The item that owns this point.
        /// </summary>
        public object OwnerItem { get; set; }

        /// <summary>
        /// The column values for this point.
        /// </summary>
        public Point ColumnValues { get; set; }
    }
}
