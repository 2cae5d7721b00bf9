using System;
using System.Collections.Generic;

namespace Synetors.Controls.Charts.Util
{
    /// <summary>
    /// A pool of visual elements reused from render to render. Reading an index past the active
    /// ones takes (or creates) and activates elements up to it; lowering Count deactivates the
    /// surplus, and spare elements beyond the number in use are destroyed.
    /// </summary>
    public class Pool<T>
    {
        private readonly List<T> _active = new List<T>();
        private readonly List<T> _inactive = new List<T>();

        public Func<T> Create;
        public Action<T> Activate;
        public Action<T> Disactivate;
        public Action<T> Destroy;

        public T this[int index]
        {
            get
            {
                while (index >= _active.Count)
                {
                    T item;
                    if (_inactive.Count > 0)
                    {
                        item = _inactive[_inactive.Count - 1];
                        _inactive.RemoveAt(_inactive.Count - 1);
                    }
                    else
                    {
                        item = Create();
                    }

                    Activate(item);
                    _active.Add(item);
                }

                return _active[index];
            }
        }

        public int Count
        {
            get { return _active.Count; }
            set
            {
                while (_active.Count > value)
                {
                    var item = _active[_active.Count - 1];
                    _active.RemoveAt(_active.Count - 1);
                    Disactivate(item);
                    _inactive.Add(item);
                }

                while (_inactive.Count > _active.Count)
                {
                    var item = _inactive[_inactive.Count - 1];
                    _inactive.RemoveAt(_inactive.Count - 1);
                    Destroy(item);
                }

                if (value > 0 && _active.Count < value)
                {
                    var last = this[value - 1];
                }
            }
        }
    }

    /// <summary>
    /// A pool of visual elements kept by key: reading a key takes (or creates) and activates its
    /// element; Remove deactivates it and keeps it for reuse, destroying spare elements beyond the
    /// number in use.
    /// </summary>
    public class HashPool<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _active = new Dictionary<TKey, TValue>();
        private readonly List<TValue> _inactive = new List<TValue>();

        public Func<TValue> Create;
        public Action<TValue> Activate;
        public Action<TValue> Disactivate;
        public Action<TValue> Destroy;

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!_active.TryGetValue(key, out value))
                {
                    if (_inactive.Count > 0)
                    {
                        value = _inactive[_inactive.Count - 1];
                        _inactive.RemoveAt(_inactive.Count - 1);
                    }
                    else
                    {
                        value = Create();
                    }

                    Activate(value);
                    _active.Add(key, value);
                }

                return value;
            }
        }

        public IEnumerable<TKey> ActiveKeys
        {
            get { return _active.Keys; }
        }

        public int ActiveCount
        {
            get { return _active.Count; }
        }

        public void Remove(TKey key)
        {
            TValue value;
            if (_active.TryGetValue(key, out value))
            {
                _active.Remove(key);
                Disactivate(value);
                _inactive.Add(value);

                // Spare elements beyond the number in use are destroyed.
                while (_inactive.Count > _active.Count)
                {
                    var spare = _inactive[_inactive.Count - 1];
                    _inactive.RemoveAt(_inactive.Count - 1);
                    Destroy(spare);
                }
            }
        }

        public void DoToAll(Action<TValue> action)
        {
            foreach (var value in _active.Values)
                action(value);
            foreach (var value in _inactive)
                action(value);
        }
    }
}
