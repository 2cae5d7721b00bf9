using System.Collections.Generic;

namespace Synetors.Models.Data
{
    /// <summary>
    /// The property values of one object collected for writing, in the order they were added
    /// until sorted. Reset empties an entry without moving the others, so indexes stay valid while
    /// a writer consumes the list; an emptied entry has a null property.
    /// </summary>
    public class DataPropertyValueCollection
    {
        private readonly List<DataPropertyValue> _values = new List<DataPropertyValue>();

        public int Count
        {
            get { return _values.Count; }
        }

        public DataPropertyValue this[int index]
        {
            get { return _values[index]; }
        }

        public void Add(DataProperty property, object value)
        {
            _values.Add(new DataPropertyValue(property, value));
        }

        public void Clear()
        {
            _values.Clear();
        }

        public void RemoveAt(int index)
        {
            _values.RemoveAt(index);
        }

        public void Reset(int index)
        {
            _values[index] = default(DataPropertyValue);
        }

        public void Sort(IComparer<DataPropertyValue> comparer)
        {
            _values.Sort(comparer);
        }
    }
}
