/*
 * Carries a property and the collection created for it to event handlers; both are set once in the
 * constructor.
 */
using System;

namespace Synetors.Models.Data
{
    public class DataCollectionCreatedEventArgs : EventArgs
    {
        public DataCollectionCreatedEventArgs(DataProperty property, IDataCollection collection)
        {
            this.Property = property;
            this.Collection = collection;
        }

        public IDataCollection Collection { get; private set; }
        public DataProperty Property { get; private set; }
    }
}
