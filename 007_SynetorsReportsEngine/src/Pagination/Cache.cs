using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Synetors.Reports.Engine.Pagination
{
    /// <summary>
    /// A dictionary which is not static and it has a limited cache time that items reside in it between access operations.
    /// <para>In between the access itens <see cref="Cache{TK,T}"/> cleans out the items that are outside the expiration time.</para>    
    /// </summary>
    /// <typeparam name="TK">The type of the key</typeparam>
    /// <typeparam name="T">The type of the item</typeparam>
    class Cache<TK, T> : IDisposable
    {
        /// <summary>
        /// The key is kept alongside the item so that eviction and cleanup can remove an entry
        /// found by scanning the values.
        /// </summary>
        private struct CacheItem<TIk, TI>
        {
            public TIk Key { get; set; }

            public TI Item { get; set; }

            public DateTime TimeStamp { get; set; }

            public void Renew()
            {
                TimeStamp = DateTime.Now;
            }
        }
        private const int DefaultCacheSize = 50;

        public Cache(TimeSpan timeout)
            : this(timeout, DefaultCacheSize)
        { }

        readonly IDictionary<TK, CacheItem<TK, T>> _cache = new Dictionary<TK, CacheItem<TK, T>>();
        private readonly Func<TK, T> _getter;
        private readonly Timer _timmer;
        private readonly TimeSpan _timeout;
        private readonly Int32 _cacheSize;

        /// <summary>
        /// Creates <see cref="Cache{TK,T}"/> with specified timeout value and cache size
        /// </summary>
        /// <param name="timeout">The timeout within witch each item resides in the cache.</param>
        /// <param name="cacheSize">The default size of the cache</param>
        public Cache(TimeSpan timeout, int cacheSize)
            : this(DummyGetter, timeout, cacheSize)
        {}


        /// <summary>
        /// Creates <see cref="Cache{TK,T}"/> with specified timeout value and default cache for 50 items.
        /// </summary>
        /// <param name="getter">A delegate used to set a cache for a particular value if its not CacheItem</param>
        /// <param name="timeout">The timeout within witch each item resides in the cache.</param>
        public Cache(Func<TK, T> getter, TimeSpan timeout)
            :this(getter, timeout, DefaultCacheSize)
        {}
        
        /// <summary>
        /// Creates <see cref="Cache{TK,T}"/> with specified timeout value and cache size
        /// </summary>
        /// <param name="getter">A delegate used to set a cache for a particular value if its not CacheItem</param>
        /// <param name="timeout">The timeout within witch each item resides in the cache.</param>
        /// <param name="cacheSize">The default size of the cache</param>
        public Cache(Func<TK, T> getter, TimeSpan timeout, Int32 cacheSize)
        {
            _getter = getter;
            _timeout = timeout;
            // A negative size is treated as zero, and zero means no eviction in Set, so the cache
            // grows without bound; IsFull is then always true.
            _cacheSize = Math.Max(0, cacheSize);
            // The timer is created stopped; Set starts it.
            _timmer = new Timer(CleanUp, null, Timeout.Infinite, Timeout.Infinite);            
        }

        public Boolean IsFull
        {
            get
            {
                return _cache.Count >= _cacheSize;
            }
        }

        public void Dispose()
        {
            // Clear runs without the lock, so a timer callback that is already running may still
            // touch the dictionary.
            _cache.Clear();
            _timmer.Dispose();
        }

        /// <summary>
        /// Removes all items from the cache. 
        /// </summary>
        public void Reset()
        {
            lock (_cache)
            {
                _cache.Clear();
            }
        }

        public IEnumerable<T> Where(Func<T, Boolean> predicate)
        {
            // This reads the dictionary under the same lock that the other members use, and
            // ToArray copies the matches.
            lock (_cache)
            {
                var catched = _cache.Select(pair => pair.Value.Item);
                return catched.Where(predicate).ToArray();
            }
        }

        public void Remove(TK key)
        {
            lock (_cache)
            {
                _cache.Remove(key);
            }
        }

        public Boolean TryGet(TK key, out T item)
        {
            lock (_cache)
            {
                CacheItem<TK, T> value;
                if (_cache.TryGetValue(key, out value))
                {
                    // accessing the key should increase its persistence. 
                    value.Renew();
                    // CacheItem is a struct, so Renew changed only the local copy; writing it back
                    // stores the new time stamp.
                    _cache[key] = value;

                    item = value.Item;
                    return true;
                }
            }

            // otherwise nope
            item = default(T);
            return false;
        }

        public void Set(TK key, T item)
        {
            lock (_cache)
            {
                if (_cacheSize > 0
                    && _cache.Count >= _cacheSize)
                {
                    // The entry with the oldest last-use time is evicted; with ties, whichever the
                    // dictionary yields first goes. The key being set may itself be the one
                    // evicted when it already exists.
                    var outdatedCacheItem = _cache.Values.OrderBy(ci => ci.TimeStamp).FirstOrDefault();
                    _cache.Remove(outdatedCacheItem.Key);  
                }

                _cache[key] = new CacheItem<TK, T>
                    {
                        Key = key, 
                        Item = item, 
                        TimeStamp = DateTime.Now
                    };

                // lets setup the timmer as well if needed
                // because the timeout constructor always provide some non-infinity it should pretty much start the timer as soon as the first call to set
                if (_timeout != new TimeSpan(-1L))
                {
                    // Each Set restarts the timer, so a cleanup pass runs one timeout after the
                    // latest write and then every timeout after that.
                    _timmer.Change(_timeout, _timeout);
                }
            }
        }
        
        public T Get(TK key)
        {
            T item;
            if (!TryGet(key, out item))
            {
                // On a miss the getter's result is stored even when it is the default value, so
                // with DummyGetter a missing key becomes a cached default.
                item = _getter(key);
                Set(key, item);
            }
            return item;
        }

        private static T DummyGetter(TK key)
        {
            return default(T);
        }

        private void CleanUp(Object source)
        {
            lock (_cache)
            {
                // we cant enumerate data in the dictionary and at the same time modify it
                var candidates = _cache.Values;

                // ToList copies the expired entries so removing them afterwards does not modify
                // the dictionary while it is being enumerated.
                var outdatedEntries = candidates.Where(ci =>
                    ((DateTime.Now - ci.TimeStamp).TotalSeconds > _timeout.TotalSeconds))
                    .ToList();

                // the outdated items are copied first and then removed one by one
                foreach (var outdatedEntry in outdatedEntries)
                {
                    _cache.Remove(outdatedEntry.Key);
                } 
                
                
                // if the dictionary is clean then why keep the timer on with no purpose?
                if (!_cache.Values.Any())
                {
                    // With no entries left the timer stops until the next Set starts it again.
                    _timmer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
        }
    }


}
