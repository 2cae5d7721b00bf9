using System;
using System.Collections.Generic;

namespace Synetors.Models.Data.Adapters
{
	/// <summary>
	/// Caches adapters for one target type. Data objects keep a per-object dictionary keyed by
	/// target type; other objects go into a weak table.
	/// </summary>
	internal class AdapterCache
	{
		private readonly Type _targetType;

		private readonly WeakHashtable<object, object> _createdAdapters = new WeakHashtable<object, object>(true);

		/// <summary>
		/// Every dictionary this cache attached to a data object, so Clear can empty them.
		/// </summary>
		private readonly IList<IDictionary<Type, object>> _createdCaches = new List<IDictionary<Type, object>>();

		public AdapterCache(Type targetType)
		{
			_targetType = targetType;
		}

		public void Add(object adaptedObject, object adapter)
		{
			var obj = adaptedObject as DataObject;
			if (obj != null)
			{
				// The dictionary on a data object may be shared with caches for other target
				// types.
				var cache = (IDictionary<Type, object>)AdaptersInternals.GetAdapter(obj);
				if (cache != null)
				{
					// Throws if this target type already has an entry in the shared dictionary.
					cache.Add(_targetType, adapter);
					return;
				}
				else
				{
					cache = new Dictionary<Type, object>();
					cache.Add(_targetType, adapter);
					this._createdCaches.Add(cache);
					// Attach only after the first entry is in, so the object never holds an empty
					// dictionary this cache does not track.
					AdaptersInternals.SetAdapter(obj, cache);
					return;
				}
			}

			// Objects that are not data objects fall back to the weak table.
			_createdAdapters.Add(adaptedObject, adapter);
		}

		/// <summary>
		/// Empties the attached dictionaries but leaves them on their objects, so later adds reuse
		/// them.
		/// </summary>
		public void Clear()
		{
			this._createdAdapters.Clear();
			for (int i = 0; i < this._createdCaches.Count; i++)
			{
				this._createdCaches[i].Clear();
			}
		}

		/// <summary>
		/// Attempts to retrieve a cached adapter for an object.
		/// </summary>
		/// <param name="adaptedObject">The object adapter is adapting.</param>
		/// <param name="adapter">Varible where retrieved adapter will be saved if any. <c>null</c> by default.</param>
		/// <returns><c>true</c> if given object has an adapter, <c>false</c> otherwise.</returns>
		public bool TryGetValue(object adaptedObject, out object adapter)
		{
			var obj = adaptedObject as DataObject;
			if (obj != null)
			{
				var cache = (IDictionary<Type, object>)AdaptersInternals.GetAdapter(obj);
				if (cache != null)
				{
					object value;
					cache.TryGetValue(_targetType, out value);
					// A null adapter is treated as absent.
					if (value != null)
					{
						adapter = value;
						return true;
					}
				}

				// Data objects never fall through to the weak table.
				adapter = null;
				return false;
			}
			return _createdAdapters.TryGetValue(adaptedObject, out adapter);
		}
	}
}
