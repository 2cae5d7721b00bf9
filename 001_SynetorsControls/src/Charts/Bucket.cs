using System.Collections.Generic;
using System.Linq;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Holds all the items for one bucket.
    /// </summary>
    internal class Bucket
    {
        /// <summary>
        /// The normal items in the bucket.
        /// </summary>
        private List<int> _items;
        /// <summary>
        /// Created on first read, so a bucket that never receives normal items never allocates this
        /// list.
        /// </summary>
        public List<int> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new List<int>();
                }
                return _items;
            }

        }
        /// <summary>
        /// The priority items that should come first when candidates are removed.
        /// </summary>
        private List<int> _priorityItems;
        public List<int> PriorityItems
        {
            get
            {
                if (_priorityItems == null)
                {
                    _priorityItems = new List<int>();
                }
                return _priorityItems;
            }
            
        }
        /// <summary>
        /// Removes an item from the bucket (priority item first)
        /// </summary>
        /// <param name="wasPriority">indicates whether the return value is a priority item.</param>
        public int GetItem(out bool wasPriority)
        {
            // Priority items are always drained before normal items. Within each list the last
            // item added comes out first. The caller must check IsEmpty first, because indexing an
            // empty list at -1 throws ArgumentOutOfRangeException.
            int index;
            if (PriorityItems.Count > 0)
            {
                index = PriorityItems[PriorityItems.Count - 1];
                PriorityItems.RemoveAt(PriorityItems.Count - 1);
                wasPriority = true;
                return index;
            }
            else
            {
                index = Items[Items.Count - 1];
                Items.RemoveAt(Items.Count - 1);
                wasPriority = false;
                return index;
            }
        }

        /// <summary>
        /// Returns true if the bucket is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Reading through the properties creates both lists if they do not exist yet.
                return this.Items.Count == 0 && this.PriorityItems.Count == 0;
            }
        }
    }
}
