using System;

namespace Synetors.Models.Data
{
    /// <summary>
    /// Describes a change of a data collection: the kind of change, the items removed with the
    /// index they were removed from, and the items inserted with the index they were inserted at.
    /// </summary>
    public class DataCollectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Shared empty item list, used for the side of a change that has no items. Zero length, so
        /// it can be shared.
        /// </summary>
        internal static readonly object[] __EmptyArray = new object[0];

        public DataCollectionChangedEventArgs(DataCollectionChangedAction action, object[] oldItems, int oldStartingIndex, object[] newItems, int newStartingIndex)
        {
            this.Action = action;
            this.OldItems = oldItems;
            this.OldStartingIndex = oldStartingIndex;
            this.NewItems = newItems;
            this.NewStartingIndex = newStartingIndex;
        }

        public DataCollectionChangedAction Action { get; private set; }
        public object[] OldItems { get; private set; }
        public int OldStartingIndex { get; private set; }
        public object[] NewItems { get; private set; }
        public int NewStartingIndex { get; private set; }
    }
}
