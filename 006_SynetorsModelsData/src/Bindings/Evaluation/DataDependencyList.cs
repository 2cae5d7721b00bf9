using System;

namespace Synetors.Models.Data.Bindings.Evaluation
{
    /// <summary>
    /// The dependencies registered on one observed object: member dependencies (a member name and
    /// the <see cref="IEvaluationSource"/> to update when it changes), collection dependencies (a
    /// <see cref="DataCollectionDependencyHandler"/> with a null member name) and, apart, the
    /// properties whose value was written by a binding.
    /// </summary>
    /// <remarks>
    /// Entries fill <see cref="Array"/> from the front; <see cref="Count"/> is the number in use.
    /// An array handed out by <see cref="DataDependencyManager.BeginUpdateDependencies"/> is never
    /// changed: the manager calls <see cref="CreateNewArray"/> before any add or remove while it is
    /// being read.
    /// </remarks>
    internal class DataDependencyList
    {
        private DataDependency[] _array;
        private int _count;
        private DataBoundPropertyList _boundProperties;

        public DataDependencyList(int capacity)
        {
            _array = new DataDependency[capacity];
        }

        public DataDependency[] Array
        {
            get { return _array; }
        }

        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Adds a member dependency; a pair already present is not added twice. An evaluation
        /// made without a source (one-time) registers a null source, which nothing would update.
        /// </summary>
        public void Add(string memberName, IEvaluationSource source)
        {
            if (source == null)
                return;

            for (int i = 0; i < _count; i++)
            {
                if (_array[i].Source == source && _array[i].MemberName == memberName)
                    return;
            }

            Append(new DataDependency(memberName, source));
        }

        public void AddCollectionDependency(DataCollectionDependencyHandler handler)
        {
            Append(new DataDependency(null, handler));
        }

        /// <summary>
        /// Removes one registration of the handler; returns false if it was not registered.
        /// </summary>
        public bool RemoveCollectionDependency(DataCollectionDependencyHandler handler)
        {
            for (int i = 0; i < _count; i++)
            {
                var registered = _array[i].Source as DataCollectionDependencyHandler;

                if (registered != null && registered.Equals(handler))
                {
                    RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        public bool HasCollectionDependencies()
        {
            for (int i = 0; i < _count; i++)
            {
                if (_array[i].Source is DataCollectionDependencyHandler)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether some evaluation source still depends on the member.
        /// </summary>
        public bool HasDependency(string memberName)
        {
            for (int i = 0; i < _count; i++)
            {
                if (_array[i].MemberName == memberName && _array[i].Source is IEvaluationSource)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces the array with a new one of the given size (at least the entry count) holding
        /// the same entries, leaving the old array as it is for the code reading it.
        /// </summary>
        public void CreateNewArray(int size)
        {
            var array = new DataDependency[Math.Max(size, _count)];
            System.Array.Copy(_array, 0, array, 0, _count);
            _array = array;
        }

        public DataBoundPropertyList GetBoundPropertyList(bool create)
        {
            if (_boundProperties == null && create)
                _boundProperties = new DataBoundPropertyList();

            return _boundProperties;
        }

        /// <summary>
        /// Removes every entry, collection dependencies and bound properties included.
        /// </summary>
        public void RemoveDependencies()
        {
            System.Array.Clear(_array, 0, _count);
            _count = 0;
            _boundProperties = null;
        }

        /// <summary>
        /// Removes the entries and bound properties registered by either source.
        /// </summary>
        public void RemoveDependenciesWithSource(IEvaluationSource source1, IEvaluationSource source2)
        {
            int kept = 0;

            for (int i = 0; i < _count; i++)
            {
                object source = _array[i].Source;

                if (source != source1 && (source2 == null || source != source2))
                    _array[kept++] = _array[i];
            }

            System.Array.Clear(_array, kept, _count - kept);
            _count = kept;

            if (_boundProperties != null)
                _boundProperties.RemoveWithSource(source1, source2);
        }

        /// <summary>
        /// Updates the evaluation sources that depend on the member, reading the first
        /// <paramref name="count"/> entries of an array taken by BeginUpdateDependencies.
        /// </summary>
        public static void UpdateEvaluationSources(DataDependency[] array, int count, string memberName)
        {
            for (int i = 0; i < count; i++)
            {
                if (array[i].MemberName == memberName)
                {
                    var source = array[i].Source as IEvaluationSource;

                    if (source != null)
                        source.Update();
                }
            }
        }

        /// <summary>
        /// Calls the collection dependency handlers among the first <paramref name="count"/>
        /// entries of an array taken by BeginUpdateDependencies.
        /// </summary>
        public static void UpdateCollectionDependencies(DataDependency[] array, int count, IDataCollection collection, DataCollectionChangedAction action, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray)
        {
            for (int i = 0; i < count; i++)
            {
                var handler = array[i].Source as DataCollectionDependencyHandler;

                if (handler != null)
                    handler(collection, action, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray);
            }
        }

        private void Append(DataDependency dependency)
        {
            if (_count == _array.Length)
                CreateNewArray(Math.Max(4, _array.Length * 2));

            _array[_count++] = dependency;
        }

        private void RemoveAt(int index)
        {
            _count--;
            System.Array.Copy(_array, index + 1, _array, index, _count - index);
            _array[_count] = DataDependency.Empty;
        }
    }
}
