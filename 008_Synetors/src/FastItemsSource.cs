using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace Synetors
{
    /// <summary>
    /// A column of values read from the items of a <see cref="FastItemsSource"/>, one per item,
    /// in item order.
    /// </summary>
    public interface IFastItemColumn<T>
    {
        int Count { get; }

        T this[int index] { get; }

        /// <summary>The least value of the column (NaN values left out).</summary>
        T Minimum { get; }

        /// <summary>The greatest value of the column (NaN values left out).</summary>
        T Maximum { get; }
    }

    /// <summary>
    /// What happened to the items of a <see cref="FastItemsSource"/>.
    /// </summary>
    public enum FastItemsSourceEventAction
    {
        Remove,
        Insert,
        Replace,
        Change,
        Reset
    }

    /// <summary>
    /// Describes a change of the items of a <see cref="FastItemsSource"/>.
    /// </summary>
    public class FastItemsSourceEventArgs : EventArgs
    {
        public FastItemsSourceEventArgs(FastItemsSourceEventAction action, int position, int count, string propertyName)
        {
            Action = action;
            Position = position;
            Count = count;
            PropertyName = propertyName;
        }

        public FastItemsSourceEventAction Action { get; private set; }

        public int Position { get; private set; }

        public int Count { get; private set; }

        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// Wraps an items source for fast indexed access: the columns registered on it hold the values
    /// of one member path for every item, and are kept up to date as the source collection and its
    /// items change.
    /// </summary>
    public class FastItemsSource
    {
        private IEnumerable _itemsSource;
        private readonly List<object> _items = new List<object>();
        private readonly List<IFastItemColumnInternal> _columns = new List<IFastItemColumnInternal>();

        /// <summary>Raised after the items (and the columns) have changed.</summary>
        public event EventHandler<FastItemsSourceEventArgs> Event;

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (ReferenceEquals(_itemsSource, value))
                    return;

                var oldCollection = _itemsSource as INotifyCollectionChanged;
                if (oldCollection != null)
                    oldCollection.CollectionChanged -= OnCollectionChanged;

                _itemsSource = value;

                var newCollection = _itemsSource as INotifyCollectionChanged;
                if (newCollection != null)
                    newCollection.CollectionChanged += OnCollectionChanged;

                Reload();
                Raise(FastItemsSourceEventAction.Reset, 0, _items.Count, null);
            }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public object this[int index]
        {
            get { return _items[index]; }
        }

        public int IndexOf(object item)
        {
            return _items.IndexOf(item);
        }

        public IFastItemColumn<double> RegisterColumn(string memberPath)
        {
            return Register(new FastItemColumn<double>(this, memberPath, ToDouble));
        }

        public IFastItemColumn<int> RegisterColumnInt(string memberPath)
        {
            return Register(new FastItemColumn<int>(this, memberPath, ToInt));
        }

        public IFastItemColumn<object> RegisterColumnObject(string memberPath)
        {
            return Register(new FastItemColumn<object>(this, memberPath, value => value));
        }

        public void DeregisterColumn<T>(IFastItemColumn<T> column)
        {
            var internalColumn = column as IFastItemColumnInternal;
            if (internalColumn != null)
                _columns.Remove(internalColumn);
        }

        private IFastItemColumn<T> Register<T>(FastItemColumn<T> column)
        {
            column.Reset();
            _columns.Add(column);
            return column;
        }

        private void Reload()
        {
            foreach (var item in _items)
                Unhook(item);

            _items.Clear();
            if (_itemsSource != null)
            {
                foreach (var item in _itemsSource)
                {
                    _items.Add(item);
                    Hook(item);
                }
            }

            foreach (var column in _columns)
                column.Reset();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every column is read again in full: the columns stay in step with the items whatever
            // the change was.
            Reload();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    Raise(FastItemsSourceEventAction.Insert, e.NewStartingIndex, e.NewItems.Count, null);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    Raise(FastItemsSourceEventAction.Remove, e.OldStartingIndex, e.OldItems.Count, null);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    Raise(FastItemsSourceEventAction.Replace, e.NewStartingIndex, e.NewItems.Count, null);
                    break;
                default:
                    Raise(FastItemsSourceEventAction.Reset, 0, _items.Count, null);
                    break;
            }
        }

        private void Hook(object item)
        {
            var notifier = item as INotifyPropertyChanged;
            if (notifier != null)
                notifier.PropertyChanged += OnItemPropertyChanged;
        }

        private void Unhook(object item)
        {
            var notifier = item as INotifyPropertyChanged;
            if (notifier != null)
                notifier.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = _items.IndexOf(sender);
            if (index < 0)
                return;

            foreach (var column in _columns)
                column.Update(index);

            Raise(FastItemsSourceEventAction.Change, index, 1, e.PropertyName);
        }

        private void Raise(FastItemsSourceEventAction action, int position, int count, string propertyName)
        {
            var handler = Event;
            if (handler != null)
                handler(this, new FastItemsSourceEventArgs(action, position, count, propertyName));
        }

        private static double ToDouble(object value)
        {
            if (value == null)
                return double.NaN;
            if (value is DateTime)
                return ((DateTime)value).Ticks;
            try
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return double.NaN;
            }
        }

        private static int ToInt(object value)
        {
            // A value that is no number (as before the member path is set) reads as 0.
            try
            {
                return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return 0;
            }
        }

        private interface IFastItemColumnInternal
        {
            void Reset();

            void Update(int index);
        }

        /// <summary>
        /// The values of one member path over the items; a null or empty path takes the item itself.
        /// </summary>
        private class FastItemColumn<T> : IFastItemColumn<T>, IFastItemColumnInternal
        {
            private readonly FastItemsSource _owner;
            private readonly FastReflectionHelper _accessor;
            private readonly Func<object, T> _convert;
            private readonly List<T> _values = new List<T>();
            private bool _rangeValid;
            private T _minimum;
            private T _maximum;

            public FastItemColumn(FastItemsSource owner, string memberPath, Func<object, T> convert)
            {
                _owner = owner;
                _accessor = new FastReflectionHelper { PropertyName = memberPath };
                _convert = convert;
            }

            public int Count
            {
                get { return _values.Count; }
            }

            public T this[int index]
            {
                get { return _values[index]; }
            }

            public T Minimum
            {
                get
                {
                    CalculateRange();
                    return _minimum;
                }
            }

            public T Maximum
            {
                get
                {
                    CalculateRange();
                    return _maximum;
                }
            }

            public void Reset()
            {
                _values.Clear();
                foreach (var item in _owner._items)
                    _values.Add(Read(item));
                _rangeValid = false;
            }

            public void Update(int index)
            {
                _values[index] = Read(_owner._items[index]);
                _rangeValid = false;
            }

            private T Read(object item)
            {
                return _convert(_accessor.GetPropertyValue(item));
            }

            private void CalculateRange()
            {
                if (_rangeValid)
                    return;

                _minimum = default(T);
                _maximum = default(T);
                if (typeof(T) == typeof(double))
                {
                    // An empty column, or one of NaNs only, has a NaN range.
                    double min = double.NaN, max = double.NaN;
                    foreach (var value in _values)
                    {
                        var d = (double)(object)value;
                        if (double.IsNaN(d))
                            continue;
                        if (double.IsNaN(min) || d < min)
                            min = d;
                        if (double.IsNaN(max) || d > max)
                            max = d;
                    }
                    _minimum = (T)(object)min;
                    _maximum = (T)(object)max;
                }
                else if (typeof(T) == typeof(int) && _values.Count > 0)
                {
                    var comparer = Comparer<T>.Default;
                    _minimum = _maximum = _values[0];
                    foreach (var value in _values)
                    {
                        if (comparer.Compare(value, _minimum) < 0)
                            _minimum = value;
                        if (comparer.Compare(value, _maximum) > 0)
                            _maximum = value;
                    }
                }
                _rangeValid = true;
            }
        }
    }
}
