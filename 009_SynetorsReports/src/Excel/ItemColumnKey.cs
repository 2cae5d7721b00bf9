/*
 * Value key that records an item's runtime type, left and width in twips, and compares keys by all
 * three fields.
 */
using System;

namespace Synetors.Reports.Excel
{
    /// <summary>
    /// Represents some meta-information about a <see cref="ReportItem"/>.
    /// </summary>
    internal class ItemColumnKey
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ItemColumnKey"/> class.
        /// </summary>
        /// <param name="item">The <see cref="ReportItem"/> which metadata will be stored.</param>
        public ItemColumnKey(ReportItem item)
        {
            ItemType = item.GetType();
            // Measures are truncated toward zero to whole twips; Left and Width stay settable so
            // that ColumnsManager can overwrite them for cells and snapped edges.
            Left = (Int64) item.Left.InTwips;
            Width = (Int64) item.Width.InTwips;
        }

        internal Type ItemType { get; set; }
        internal Int64 Left { get; set; }
        internal Int64 Width { get; set; }

        public override bool Equals(Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a subclass never equals a key.
            if (obj.GetType() != typeof(ItemColumnKey)) return false;
            return Equals((ItemColumnKey)obj);
        }

        public Boolean Equals(ItemColumnKey other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.ItemType, ItemType) && other.Left == Left && other.Width == Width;
        }

        public override Int32 GetHashCode()
        {
            unchecked
            {
                // Combines the three fields with a multiply-by-397 and XOR pattern; unchecked lets
                // the multiplication wrap instead of throwing, even in a checked build.
                var result = (ItemType != null ? ItemType.GetHashCode() : 0);
                result = (result * 397) ^ Left.GetHashCode();
                result = (result * 397) ^ Width.GetHashCode();
                return result;
            }
        }
    }
}
