/*
 * Keeps adapter factories for one target type, keyed by the type being adapted, along with a cache
 * of adapters already built for each adapted object. Create checks the cache first. If it misses,
 * Get finds a factory by trying the exact type, then its interfaces, then the base types in turn.
 * A lock guards the map and the cache. A version counter, bumped on every change, lets Create see
 * that state changed while it built an adapter outside the lock. ClearCached empties the cache and
 * drops only inferred entries, so factories added explicitly survive.
 */
namespace Synetors.Models.Data.Adapters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a collection of adapters by target type.
    /// </summary>
    /// <remarks>
    /// This class is thread safe.
    /// </remarks>
    internal class TypeAdapters
    {
        private readonly AdapterCache _cache;
        private readonly Type _targetType;

        /// <summary>
        /// Entries flagged inferred came from an interface match or were copied from another
        /// instance, and ClearCached removes them.
        /// </summary>
        private readonly IDictionary<Type, FactoryEntry> _factories = new Dictionary<Type, FactoryEntry>();

        private readonly object _sync = new object();

        /// <summary>
        /// Volatile so that Create can take its snapshot without holding the lock.
        /// </summary>
        private volatile int _version;

        private TypeAdapters(Type targetType)
        {
            _targetType = targetType;
            _cache = new AdapterCache(targetType);
        }

        private TypeAdapters(TypeAdapters subtypeAdapters)
            : this(subtypeAdapters._targetType)
        {
            // Every copied factory is marked inferred, so a later ClearCached on this instance
            // removes all of them.
            foreach (var factory in subtypeAdapters._factories)
            {
                this.Add(factory.Key, factory.Value.Factory, true);
            }
        }

        public static TypeAdapters ForType(Type targetType)
        {
            return new TypeAdapters(targetType);
        }

        public static TypeAdapters InferredFromSubtype(TypeAdapters subtypeAdapters)
        {
            return new TypeAdapters(subtypeAdapters);
        }

        public void Add(Type adaptedType, IAdapterFactory adapter, bool inferred)
        {
            lock (_sync)
            {
                _factories[adaptedType] = new FactoryEntry(adapter, inferred);
                _version++;
            }
        }

        public void ClearCached()
        {
            lock (_sync)
            {
                _cache.Clear();

                foreach (var factory in _factories.ToArray())
                {
                    if (factory.Value.Inferred)
                    {
                        _factories.Remove(factory.Key);
                    }
                }

                _version++;
            }
        }

        public object Create(object adaptedObject)
        {
            // This snapshot is taken before the lock. If the version differs after building,
            // another thread may have cached an adapter for the same object in the meantime, and
            // that cached one is returned instead.
            int version = _version;

            object adapter;
            lock (_sync)
            {
                if (_cache.TryGetValue(adaptedObject, out adapter))
                {
                    return adapter;
                }
            }

            var factory = this.Get(adaptedObject.GetType());
            if (factory != null)
            {
                // Runs outside the lock, so no lock is held while the factory builds the adapter.
                adapter = factory.CreateAdapter(adaptedObject);
                lock (_sync)
                {
                    object cachedAdapter;

                    if (version != _version && _cache.TryGetValue(adaptedObject, out cachedAdapter))
                    {
                        return cachedAdapter;
                    }

                    _cache.Add(adaptedObject, adapter);
                    _version++;
                }

                return adapter;
            }

            // Returns null when neither the type, its interfaces nor its base types have a
            // factory, and nothing is cached then.
            return null;
        }

        public IAdapterFactory Get(Type adaptedType)
        {
            lock (_sync)
            {
                FactoryEntry entry;
                if (_factories.TryGetValue(adaptedType, out entry))
                {
                    return entry.Factory;
                }

                var interfaces = adaptedType.GetInterfaces();

                if (_factories.TryGetValue(adaptedType, out entry))
                {
                    return entry.Factory;
                }

                // Interfaces are tried in the order GetInterfaces returns. The first one that
                // resolves is stored for the adapted type as an inferred entry, so the next lookup
                // hits directly.
                foreach (var interfaceType in interfaces)
                {
                    var adapterFactory = this.Get(interfaceType);
                    if (adapterFactory != null)
                    {
                        _factories.Add(adaptedType, new FactoryEntry(adapterFactory, true));
                        _version++;

                        return adapterFactory;
                    }
                }
            }

            // Base types are walked recursively outside the lock, and a match there is not stored
            // for the derived type. For class B : A with a factory only on A, Get(B) misses on B
            // and its interfaces, then returns Get(A).
            var baseType = adaptedType.BaseType;
            if (baseType == null)
            {
                return null;
            }

            return this.Get(baseType);
        }

        private class FactoryEntry
        {
            private readonly IAdapterFactory _factory;
            private readonly bool _inferred;

            public FactoryEntry(IAdapterFactory factory, bool inferred)
            {
                _factory = factory;
                _inferred = inferred;
            }

            public IAdapterFactory Factory { get { return _factory; } }

            public bool Inferred { get { return _inferred; } }
        }
    }
}
