#region Using directives


#endregion // Using directives

namespace Synetors.Models.Data
{
	/// <summary>
	/// Open-addressing table of property values keyed by DataProperty.GlobalIndex with linear
	/// probing. Every operation locks on the owning DataObject, and a null entries array means
	/// every property still has its default value.
	/// </summary>
	internal static class DataPropertyDictionary
	{
		#region Static Methods

		#region Public Methods

		#region HasValue

		/// <summary>
		/// True only for a live slot: an empty slot (null) and a removed slot (the _EmptySlot
		/// tombstone) both count as no value.
		/// </summary>
		public static bool HasValue(DataProperty property)
		{
			return property != null && property != _EmptySlot;
		}

		#endregion // HasValue

		#region Contains

		/// <summary>
		/// A null array or a probe that reaches a null slot yields false. Tombstones are skipped,
		/// not treated as the end of the chain.
		/// </summary>
		public static bool Contains<T>(
			DataObject obj, 
			DataProperty property, 
			DataPropertyValue<T>[] entries)
		{
			lock (obj)
			{
				if (entries != null)
				{
					// Example: GlobalIndex 9 in a 4-slot array starts probing at slot 1.
					int index = property.GlobalIndex % entries.Length;

					// Check the slot the property hashes to first.
					if (entries[index].Property == property)
						return true;

					// When the probe wraps past the end a second time, every slot has been visited
					// and the search stops.
					bool circularSearch = false;
					while (true)
					{
						DataPropertyValue<T> entry = entries[index];
						if (entry.Property == null)
							return false;

						if (entry.Property == property)
							return true;

						index = (index + 1);
						if (index == entries.Length)
						{
							// If we've been here before, there's no point
							// continuing - just return false.
							if (circularSearch)
								break;

							index = 0;
							circularSearch = true;
						}
					}
				}
				return false;
			}
		}

		#endregion // Contains

		#region Remove

		/// <summary>
		/// Removal leaves a tombstone instead of null, so later entries in the same probe chain can
		/// still be found.
		/// </summary>
		public static bool Remove<T>(
			DataObject obj,
			DataProperty property,
			ref DataPropertyValue<T>[] entries, 
			out T oldValue)
		{
			lock (obj)
			{
				if (entries != null)
				{
					int index = property.GlobalIndex % entries.Length;

					// Check the slot the property hashes to first.
					if (entries[index].Property == property)
					{
						oldValue = entries[index].Value;
                        entries[index].Property = _EmptySlot;
                        // Clearing the value drops the array's reference to the removed object.
                        entries[index].Value = default(T); // explicitly clear this
						// The parent link is released only after the slot is cleared, so the
						// detached child is no longer in the table.
						InvokeUnsetParent(property, oldValue, obj);
						return true;
					}

					bool circularSearch = false;
					while (true)
					{
						var entry = entries[index];
						if (entry.Property == null)
						{
							oldValue = default(T);
							return false;
						}
						
						if (entry.Property == property)
						{
							oldValue = entry.Value;
                            entries[index].Property = _EmptySlot;
                            entries[index].Value = default(T); // explicitly clear this
							InvokeUnsetParent(property, oldValue, obj);
							return true;
						}

						index = (index + 1);
						if (index == entries.Length)
						{
							// If we've been here before, there's no point
							// continuing - just return false.
							if (circularSearch)
								break;

							index = 0;
							circularSearch = true;
						}
					}
				}
				oldValue = default(T);
				return false;
			}
		}

		#endregion // Remove

		#region SetValue

		/// <summary>
		/// Returns true and calls SetParent on the new value only when the stored value actually
		/// changes. Setting a value equal to the default on an unset property allocates nothing.
		/// </summary>
		public static bool SetValue<T>(
			DataObject obj,
			DataProperty property,
			T value, 
			ref DataPropertyValue<T>[] entries, 
			out T oldValue)
		{
			lock (obj)
			{
				if (entries == null)
				{
					// No array yet means the property holds its default. If the value equals it,
					// nothing is stored.
					oldValue = (T)property.DefaultValue;
					if (DataObject.EqualValues(value, oldValue))
						return false;

					InvokeSetParent(property, value, obj);
					// The first stored value creates a 4-slot array.
					entries = new DataPropertyValue<T>[TinyArraySize];
					
					int index = property.GlobalIndex % TinyArraySize;
					entries[index] = new DataPropertyValue<T>(property, value);
					return true;
				}
				else
				{
					// If the entries dictionary is large enough, just
					// perform a lookup in it to see if the value has
					// changed. Because the dictionary will at least be 
					// double the size of the number of elements (since
					// it is an open addressing strategy), at least one
					// slot will be free.
					int index = property.GlobalIndex % entries.Length;
					// The probe is capped at TinyArraySize slots whatever the array length, so a
					// crowded neighbourhood causes the array to grow rather than be searched
					// further.
					int count = 0;
					var entryProperty = entries[index].Property;
					// NOTE: if we find a null, we can't search any further.
					// We're using a simple open-addressing strategy, so
					// once we hit a null, we know that the key isn't found.
					while (true)
					{
						// If we found a null in the entry array, we know that
						// the property we're looking for isn't in the dictionary,
						// and therefore no value has been set - which means that
						// we should see if we need to simply return the default
						// value.
						if (entryProperty == null || (entryProperty == _EmptySlot && Contains(obj, property, entries) == false))
						{
							// A null or tombstone slot is reused for the new entry. A tombstone is
							// reused only when the property has no entry further along the chain.
							oldValue = (T)property.DefaultValue;
							if (DataObject.EqualValues(value, oldValue))
								return false;

							InvokeSetParent(property, value, obj);
							entries[index].Set(property, value);
							return true;
						}
						
						// At this point we know that the key was found in the dictionary
						// If the new value is different from the old value, we need
						// to call SetParent on the new value, and UnsetParent on the
						// old value; then actually update the value in the dictionary.
						if (entryProperty == property)
						{
							if (DataObject.EqualValues(entries[index].Value, value) == false)
							{
								oldValue = entries[index].Value;
								// The new child is attached before the old one is detached.
								InvokeSetParent(property, value, obj);
								InvokeUnsetParent(property, oldValue, obj);
								entries[index].Set(property, value);
								return true;
							}
							
							// If the values are the same, we actualy don't need to do anything; just return false.
							oldValue = default(T);
							return false;
						}
						
						// At this point we know that we have a candidate that
						// has the same hash code, but it isn't our property.
						// We're using open-addressing, so we scan successive
						// slots in the hash table, assuming that at least one
						// of the slots is null (unused). If we reach the null,
						// we know that the dictionary doesn't contain our key.
						count++;
						if (count >= TinyArraySize)
							break;

						index++;
						if (index == entries.Length)
							index = 0;
						entryProperty = entries[index].Property;
					}

					// If we get here, we know that the default value is
					// being overridden; and since we couldn't find room
					// in the dictionary, we know that we now have to expand
					// the dictionary to be larger.
					T existingValue;
					bool hadEntry = TryGetValue(obj, property, entries, out existingValue);
					if (hadEntry && DataObject.EqualValues(existingValue, value))
					{
						oldValue = default(T);
						return false;
					}
					InvokeSetParent(property, value, obj);
					// Four probes found no free or matching slot, so the array doubles and is
					// rehashed. oldValue comes from the old array or from the default.
					ExpandPropertyValuesArray<T>(property, value, ref entries, out oldValue);
					if (hadEntry)
						InvokeUnsetParent(property, oldValue, obj);
					return true;
				}
			}
		}

		#endregion // SetValue

		#region TryGetValue

		/// <summary>
		/// Looks up a stored value, probing the same way as Contains. The default value is not
		/// applied here, and a miss returns default(T).
		/// </summary>
		public static bool TryGetValue<T>(
			DataObject obj, 
			DataProperty property,
			DataPropertyValue<T>[] entries, 
			out T value)
		{
			lock (obj)
			{
				if (entries != null)
				{
					int index = property.GlobalIndex % entries.Length;

					// Check the slot the property hashes to first.
					if (entries[index].Property == property)
					{
						value = entries[index].Value;
						return true;
					}

					bool circularSearch = false;
					while (true)
					{
						var entry = entries[index];
						if (entry.Property == null)
						{
							value = default(T);
							return false;
						}
						
						if (entry.Property == property)
						{
							value = entry.Value;
							return true;
						}

						index = (index + 1);
						if (index == entries.Length)
						{
							// If we've been here before, there's no point
							// continuing - just return false.
							if (circularSearch)
								break;

							index = 0;
							circularSearch = true;
						}
					}
				}
				value = default(T);
				return false;
			}
		}
		#endregion // TryGetValue

		#endregion // Public Methods

		#region Private Methods

		#region ExpandPropertyValuesArray

		private static void ExpandPropertyValuesArray<T>(
			DataProperty newProperty,
			T newValue,
			ref DataPropertyValue<T>[] entries,
			out T oldValue)
		{
			// Stays true unless the property already had an entry, in which case its stored value
			// becomes the old value.
			bool useDefaultOldValue = true;
			oldValue = default(T);

			// Doubling keeps the length a multiple of 4, for example 4 to 8 to 16.
			var newEntries = new DataPropertyValue<T>[entries.Length * 2];

			int index = newProperty.GlobalIndex % newEntries.Length;
			// The new value is placed first at its home slot, so it takes precedence over any
			// existing entry for the same property.
			newEntries[index].Set(newProperty, newValue);
			for (int i = 0; i < entries.Length; i++)
			{
				var entry = entries[i];
				// Tombstones are non-null and are copied as ordinary entries, so they continue to
				// take up slots.
				if (entry.Property != null)
				{
					if (entry.Property == newProperty)
					{
						useDefaultOldValue = false;
						oldValue = entry.Value;
					}
					else
					{
						index = entry.Property.GlobalIndex % newEntries.Length;
						while (true)
						{
							// The new array is twice the size of the old one, so a free slot
							// always exists and this loop ends.
							var entryProperty = newEntries[index].Property;
							if (entryProperty == null)
							{
								newEntries[index].Set(entry.Property, entry.Value);
								break;
							}

							index = (index + 1);
							if (index == newEntries.Length)
								index = 0;
						}
					}
				}
			}
			entries = newEntries;
			if (useDefaultOldValue)
				oldValue = (T)newProperty.DefaultValue;
		}
		#endregion // ExpandPropertyValuesArray

		#region InvokeSetParent

		private static void InvokeSetParent<T>(DataProperty property, T value, DataObject parent)
		{
			// Only DataObject values on properties marked IsSetParent, and not IsParent, are
			// linked. IsParent excludes the back-reference property itself.
			var dataObj = value as DataObject;
			if (dataObj != null &&
				property.IsParent == false &&
				property.IsSetParent)
			{
				dataObj.InvokeSetParent(parent, property);
			}
		}
		#endregion // InvokeSetParent

		#region InvokeUnsetParent

		private static void InvokeUnsetParent<T>(DataProperty property, T value, DataObject parent)
		{
			var dataObj = value as DataObject;
			if (dataObj != null &&
				property.IsParent == false &&
				property.IsSetParent)
			{
				dataObj.InvokeUnsetParent(parent);
			}
		}
		#endregion // InvokeUnsetParent

		#endregion // Private Methods

		#endregion // Static Methods

		#region Member variables

		private const int TinyArraySize = 4;

		/// <summary>
		/// A tombstone instance compared by reference. It never equals a real property.
		/// </summary>
		private static readonly DataProperty _EmptySlot = new DataProperty();

		#endregion // Member variables
	}
}
