using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Synetors.Collections
{
	/// <summary>
	/// An observable collection that can be filled in one step (<see cref="ReInitialize"/>, <see cref="AddRange"/>,
	/// <see cref="BeginUpdate"/>/<see cref="EndUpdate"/> raise one Reset), and that passes its changes to the
	/// listeners in <see cref="PropChangeListeners"/>: its own changes with the collection as the sender (when
	/// <see cref="NotifyItemsChanged"/>), and its items' property changes with the item as the sender.
	/// </summary>
	public class ObservableCollectionExtended<T> : ObservableCollection<T>, ITypedSupportPropertyChangeNotifications<object, string>
	{
		private readonly bool _isReadOnly;
		private readonly bool _listenToItems;
		private PropertyChangeListenerList _propChangeListeners;
		private ItemListener _itemListener;
		private int _updateCount;
		private bool _changedDuringUpdate;
		private bool _reinitializing;

		/// <param name="isReadOnly">True if the collection may only be changed through <see cref="ReInitialize"/>.</param>
		/// <param name="listenToItems">True if the property changes of the items are passed to the listeners.</param>
		public ObservableCollectionExtended(bool isReadOnly, bool listenToItems)
		{
			_isReadOnly = isReadOnly;
			_listenToItems = listenToItems;
		}

		/// <summary>
		/// True if the collection's own changes are passed to <see cref="PropChangeListeners"/>.
		/// </summary>
		protected virtual bool NotifyItemsChanged
		{
			get { return false; }
		}

		/// <summary>
		/// The listeners told about the collection's changes and its items' property changes.
		/// </summary>
		public PropertyChangeListenerList PropChangeListeners
		{
			get
			{
				if (_propChangeListeners == null)
					_propChangeListeners = new PropertyChangeListenerList();

				return _propChangeListeners;
			}
		}

		/// <summary>
		/// Called before an item is put into the collection; throw to refuse it.
		/// </summary>
		protected virtual void OnItemAdding(T itemAdded)
		{
		}

		/// <summary>
		/// Replaces the contents with the given items, raising a single Reset.
		/// </summary>
		public void ReInitialize(IList<T> items)
		{
			bool wasReinitializing = _reinitializing;
			_reinitializing = true;
			this.BeginUpdate();

			try
			{
				this.Clear();
				this.AddRange(items);
			}
			finally
			{
				this.EndUpdate();
				_reinitializing = wasReinitializing;
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			this.BeginUpdate();

			try
			{
				foreach (T item in items)
					this.Add(item);
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Holds back change notifications until the matching <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			_updateCount++;
		}

		/// <summary>
		/// Ends an update; the last one raises a Reset if anything changed meanwhile.
		/// </summary>
		public void EndUpdate()
		{
			if (_updateCount > 0 && --_updateCount == 0 && _changedDuringUpdate)
			{
				_changedDuringUpdate = false;
				this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
				this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
				this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		protected override void InsertItem(int index, T item)
		{
			this.VerifyCanChange();
			this.OnItemAdding(item);
			base.InsertItem(index, item);
			this.Hook(item, true);
		}

		protected override void SetItem(int index, T item)
		{
			this.VerifyCanChange();
			this.OnItemAdding(item);
			this.Hook(this[index], false);
			base.SetItem(index, item);
			this.Hook(item, true);
		}

		protected override void RemoveItem(int index)
		{
			this.VerifyCanChange();
			this.Hook(this[index], false);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			this.VerifyCanChange();

			foreach (T item in this)
				this.Hook(item, false);

			base.ClearItems();
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_updateCount > 0)
			{
				_changedDuringUpdate = true;
				return;
			}

			base.OnCollectionChanged(e);

			if (this.NotifyItemsChanged && _propChangeListeners != null)
				_propChangeListeners.OnPropertyValueChanged(this, "Items", e);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (_updateCount == 0)
				base.OnPropertyChanged(e);
		}

		private void VerifyCanChange()
		{
			if (_isReadOnly && !_reinitializing)
				throw new NotSupportedException();
		}

		private void Hook(T item, bool add)
		{
			if (!_listenToItems)
				return;

			ITypedSupportPropertyChangeNotifications<object, string> notifier = item as ITypedSupportPropertyChangeNotifications<object, string>;

			if (notifier == null)
				return;

			if (_itemListener == null)
				_itemListener = new ItemListener(this);

			if (add)
				notifier.AddListener(_itemListener, true);
			else
				notifier.RemoveListener(_itemListener);
		}

		/// <summary>
		/// Called when an item reports a property change; passes it to <see cref="PropChangeListeners"/>.
		/// </summary>
		protected virtual void OnItemPropertyChanged(object sender, string property, object extraInfo)
		{
			if (_propChangeListeners != null)
				_propChangeListeners.OnPropertyValueChanged(sender, property, extraInfo);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			this.PropChangeListeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			this.PropChangeListeners.Remove(listener);
		}

		// passes the items' changes on; the items hold it weakly, the collection strongly
		private class ItemListener : ITypedPropertyChangeListener<object, string>
		{
			private readonly ObservableCollectionExtended<T> _owner;

			internal ItemListener(ObservableCollectionExtended<T> owner)
			{
				_owner = owner;
			}

			public void OnPropertyValueChanged(object dataItem, string property, object extraInfo)
			{
				_owner.OnItemPropertyChanged(dataItem, property, extraInfo);
			}
		}
	}

	/// <summary>
	/// A read-only view of a list that passes on the list's change notifications.
	/// </summary>
	public class ReadOnlyNotifyCollection<T> : ReadOnlyCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		public ReadOnlyNotifyCollection(IList<T> list)
			: base(list)
		{
			INotifyCollectionChanged ncc = list as INotifyCollectionChanged;

			if (ncc != null)
				ncc.CollectionChanged += (s, e) => { if (this.CollectionChanged != null) this.CollectionChanged(this, e); };

			INotifyPropertyChanged npc = list as INotifyPropertyChanged;

			if (npc != null)
				npc.PropertyChanged += (s, e) => { if (this.PropertyChanged != null) this.PropertyChanged(this, e); };
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event PropertyChangedEventHandler PropertyChanged;
	}

	/// <summary>
	/// A dictionary that can hold its keys and/or values weakly: an entry whose key or value has been
	/// collected is dropped.
	/// </summary>
	public class WeakDictionary<TKey, TValue>
		where TKey : class
		where TValue : class
	{
		private readonly bool _weakKeys;
		private readonly bool _weakValues;
		private readonly Dictionary<object, object> _table = new Dictionary<object, object>(new KeyComparer());

		public WeakDictionary(bool weakKeys, bool weakValues)
		{
			_weakKeys = weakKeys;
			_weakValues = weakValues;
		}

		public TValue this[TKey key]
		{
			get
			{
				TValue value;

				if (!this.TryGetValue(key, out value))
					throw new KeyNotFoundException();

				return value;
			}
			set
			{
				CoreUtilities.ValidateNotNull(key);
				this.Purge();
				_table.Remove(key);
				_table[_weakKeys ? (object)new WeakKey(key) : key] = _weakValues ? (object)new WeakReference(value) : value;
			}
		}

		public bool ContainsKey(TKey key)
		{
			TValue value;
			return this.TryGetValue(key, out value);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			object stored;

			if (key != null && _table.TryGetValue(key, out stored))
			{
				WeakReference wr = stored as WeakReference;
				value = (TValue)(_weakValues && wr != null ? wr.Target : stored);
				return value != null || !_weakValues;
			}

			value = null;
			return false;
		}

		public bool Remove(TKey key)
		{
			return key != null && _table.Remove(key);
		}

		private void Purge()
		{
			List<object> dead = null;

			foreach (KeyValuePair<object, object> pair in _table)
			{
				WeakKey wk = pair.Key as WeakKey;
				WeakReference wv = _weakValues ? pair.Value as WeakReference : null;

				if ((wk != null && !wk.IsAlive) || (wv != null && !wv.IsAlive))
					(dead ?? (dead = new List<object>())).Add(pair.Key);
			}

			if (dead != null)
			{
				foreach (object key in dead)
					_table.Remove(key);
			}
		}

		// a weakly held key that keeps the hash code of its target
		private class WeakKey : WeakReference
		{
			internal readonly int HashCode;

			internal WeakKey(object target)
				: base(target)
			{
				this.HashCode = target.GetHashCode();
			}
		}

		// compares weak keys by their targets, so a plain key finds its weak entry
		private class KeyComparer : IEqualityComparer<object>
		{
			public new bool Equals(object x, object y)
			{
				WeakKey wx = x as WeakKey, wy = y as WeakKey;

				if (wx != null && wy != null && ReferenceEquals(wx, wy))
					return true;

				object tx = wx != null ? wx.Target : x;
				object ty = wy != null ? wy.Target : y;

				return tx != null && object.Equals(tx, ty);
			}

			public int GetHashCode(object obj)
			{
				WeakKey wk = obj as WeakKey;

				return wk != null ? wk.HashCode : obj.GetHashCode();
			}
		}
	}
}
