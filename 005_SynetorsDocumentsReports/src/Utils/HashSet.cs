/*
 * A set of non-null items kept in a fixed number of buckets, each bucket a singly linked chain of
 * entries. Add, Contains and Remove all pick the bucket the same way, from the comparer's hash
 * code reduced modulo the capacity, and then walk that chain using the comparer's Equals. The
 * bucket array is never resized, so chains get longer once there are more items than buckets.
 */
using System;
using System.Collections.Generic;

namespace Synetors.Documents.Reports.Utils
{
	public class HashSet<T>
	{
		#region Private Members

		/// <summary>
		/// Number of buckets, fixed after construction.
		/// </summary>
		private int _capacity;
		private HashSetEntry[] _buffer;
		private int _count;

		/// <summary>
		/// Used for both hashing and equality; EqualityComparer&lt;T&gt;.Default is used when none
		/// is given.
		/// </summary>
		private IEqualityComparer<T> _comparer;

		#endregion // Private Members

		#region Constructor

		public HashSet() : this(10, null)
		{
		}

		public HashSet(IEqualityComparer<T> comparer) : this(10, comparer)
		{
		}

		public HashSet(int capacity) : this(capacity, /* default comparer */ null)
		{
		}

		public HashSet(int capacity, IEqualityComparer<T> comparer)
		{
			if (capacity < 1)
				throw new ArgumentOutOfRangeException("capacity", "[1, ...]");

			_capacity = capacity;
			_buffer   = new HashSetEntry[_capacity];

			if (comparer != null)
				_comparer = comparer;
			else
				_comparer = EqualityComparer<T>.Default;
		}

		#endregion // Constructor

		#region Public Properties

		public IEqualityComparer<T> Comparer
		{
			get { return _comparer; }
		}

		public int Count
		{
			get { return _count; }
		}

		/// <summary>
		/// Builds a new list on each call, in bucket order and then chain order within a bucket, so
		/// the result does not follow insertion order.
		/// </summary>
		public List<T> Items
		{
			get
			{
				List<T> items = new List<T>(_count);

				for (int i = 0; i < _capacity; i++)
				{
					HashSetEntry entry = _buffer[i];

					if (entry != null)
					{
						items.Add(entry.Item);
										
						entry = entry.Next;						

						while (entry != null)
						{
							items.Add(entry.Item);
							
							entry = entry.Next;
						}
					}
				}

				return items;
			}
		}

		#endregion // Public Properties

		#region Public Methods

		public void Add(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// The uint cast keeps the remainder non-negative: a hash of -7 becomes 4294967289 and,
			// with 10 buckets, lands in bucket 9.
			int hash = (int)((uint)_comparer.GetHashCode(item) % _capacity);
			HashSetEntry entry = _buffer[hash];

			if (entry == null)
			{
				_buffer[hash] = new HashSetEntry(item);
				_count++;
				return;
			}

			HashSetEntry last = null;

			// Walks to the end of the chain and returns early if an equal item is already present,
			// so duplicates are ignored and Count stays unchanged.
			while (entry != null)
			{
				if (_comparer.Equals(item, entry.Item))
					return;

				last = entry;

				entry = entry.Next;
			}

			last.Next = new HashSetEntry(item);
			_count++;
		}

		public void Clear()
		{
			if (_count > 0)
			{
				for (int i = 0; i < _capacity; i++)
					_buffer[i] = null;

				_count = 0;
			}
		}

		public bool Contains(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			int hash = (int)((uint)_comparer.GetHashCode(item) % _capacity);
			HashSetEntry entry = _buffer[hash];

			while (entry != null)
			{
				if (_comparer.Equals(item, entry.Item))
					return true;

				entry = entry.Next;
			}

			return false;
		}

		public void Remove(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			int hash = (int)((uint)_comparer.GetHashCode(item) % _capacity);
			HashSetEntry first = _buffer[hash];

			if (first == null)
				return;

			HashSetEntry previous = null;
			HashSetEntry current = first;

			while (current != null)
			{
				if (_comparer.Equals(item, current.Item))
				{
					// Removing the head replaces the bucket slot; otherwise the previous entry is
					// linked past the match. Add rejects duplicates, so the first match is the
					// only one.
					if (current != first)
						previous.Next = current.Next;
					else
						_buffer[hash] = first.Next;

					_count--;

					return;
				}

				previous = current;
				current = current.Next;
			}
		}

		#endregion // Public Methods

		/// <summary>
		/// One link in a bucket chain; Next is null at the chain's end.
		/// </summary>
		public class HashSetEntry
		{
			#region Private Members
			
			private T _item;
			private HashSetEntry _next;

			#endregion // Private Members

			public HashSetEntry() : this(default(T))
			{
			}

			public HashSetEntry(T item)
			{
				_item = item;
			}

			public T Item
			{
				get { return _item; }
				set { _item = value; }
			}

			public HashSetEntry Next
			{
				get { return _next; }
				set { _next = value; }
			}
		} // HashSetEntry
	} // HashSet
}
