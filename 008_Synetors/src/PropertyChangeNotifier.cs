using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Synetors
{
	/// <summary>
	/// Marks an object that receives property change notifications through a typed listener interface.
	/// </summary>
	public interface IPropertyChangeListener
	{
	}

	/// <summary>
	/// Receives the property changes of the objects it listens to.
	/// </summary>
	public interface ITypedPropertyChangeListener<TItem, TProperty> : IPropertyChangeListener
	{
		/// <summary>
		/// Called when a property of <paramref name="dataItem"/> (or of an object it forwards) has changed.
		/// </summary>
		void OnPropertyValueChanged(TItem dataItem, TProperty property, object extraInfo);
	}

	/// <summary>
	/// Marks an object that reports its property changes to listeners.
	/// </summary>
	public interface ISupportPropertyChangeNotifications
	{
	}

	/// <summary>
	/// An object that reports its property changes to typed listeners.
	/// </summary>
	public interface ITypedSupportPropertyChangeNotifications<TItem, TProperty> : ISupportPropertyChangeNotifications
	{
		void AddListener(ITypedPropertyChangeListener<TItem, TProperty> listener, bool useWeakReference);

		void RemoveListener(ITypedPropertyChangeListener<TItem, TProperty> listener);
	}

	/// <summary>
	/// Base class of objects that raise <see cref="INotifyPropertyChanged.PropertyChanged"/> and also pass
	/// each change on to the typed listeners added to them.
	/// </summary>
	public abstract class PropertyChangeNotifier : INotifyPropertyChanged, ITypedSupportPropertyChangeNotifications<object, string>
	{
		private PropertyChangeListenerList _listeners;

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Invoked when a property's value has changed: tells the listeners, then raises PropertyChanged.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (_listeners != null)
				_listeners.OnPropertyValueChanged(this, propertyName, null);

			PropertyChangedEventHandler handler = this.PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the change notification for the named property.
		/// </summary>
		protected internal void RaisePropertyChangedEvent(string propertyName)
		{
			this.OnPropertyChanged(propertyName);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.AddListener(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			if (_listeners == null)
				_listeners = new PropertyChangeListenerList();

			_listeners.Add(listener, useWeakReference);
		}

		void ITypedSupportPropertyChangeNotifications<object, string>.RemoveListener(ITypedPropertyChangeListener<object, string> listener)
		{
			if (_listeners != null)
				_listeners.Remove(listener);
		}
	}

	/// <summary>
	/// A list of listeners that is itself a listener: each notification it receives goes to all of them.
	/// Listeners added with a weak reference are dropped once collected.
	/// </summary>
	public class PropertyChangeListenerList : ITypedPropertyChangeListener<object, string>
	{
		// each entry is the listener itself or a WeakReference to it
		private readonly List<object> _items = new List<object>();

		public void Add(ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			CoreUtilities.ValidateNotNull(listener);

			_items.Add(useWeakReference ? (object)new WeakReference(listener) : listener);
		}

		public void Remove(ITypedPropertyChangeListener<object, string> listener)
		{
			for (int i = _items.Count - 1; i >= 0; i--)
			{
				if (this.GetListener(i) == listener)
				{
					_items.RemoveAt(i);
					break;
				}
			}
		}

		public void OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			// a listener may add or remove listeners while being notified, so a snapshot is walked
			List<ITypedPropertyChangeListener<object, string>> listeners = new List<ITypedPropertyChangeListener<object, string>>(_items.Count);

			for (int i = _items.Count - 1; i >= 0; i--)
			{
				ITypedPropertyChangeListener<object, string> listener = this.GetListener(i);

				if (listener == null)
					_items.RemoveAt(i);
				else
					listeners.Insert(0, listener);
			}

			foreach (ITypedPropertyChangeListener<object, string> listener in listeners)
				listener.OnPropertyValueChanged(dataItem, property, extraInfo);
		}

		private ITypedPropertyChangeListener<object, string> GetListener(int index)
		{
			object item = _items[index];
			WeakReference wr = item as WeakReference;

			return (ITypedPropertyChangeListener<object, string>)(wr != null ? wr.Target : item);
		}
	}

	/// <summary>
	/// A listener that calls back its owner. With a weak reference the owner can be collected while the
	/// listener is still registered; the callback then stops.
	/// </summary>
	public class PropertyChangeListener<TOwner> : ITypedPropertyChangeListener<object, string>
		where TOwner : class
	{
		private readonly object _owner;
		private readonly Action<TOwner, object, string, object> _callback;

		public PropertyChangeListener(TOwner owner, Action<TOwner, object, string, object> callback, bool useWeakReference)
		{
			CoreUtilities.ValidateNotNull(owner);
			CoreUtilities.ValidateNotNull(callback);

			_owner = useWeakReference ? (object)new WeakReference(owner) : owner;
			_callback = callback;
		}

		public void OnPropertyValueChanged(object dataItem, string property, object extraInfo)
		{
			WeakReference wr = _owner as WeakReference;
			TOwner owner = (TOwner)(wr != null ? wr.Target : _owner);

			if (owner != null)
				_callback(owner, dataItem, property, extraInfo);
		}
	}

	/// <summary>
	/// General helpers.
	/// </summary>
	public static class CoreUtilities
	{
		/// <summary>
		/// Throws <see cref="ArgumentNullException"/> when the value is null.
		/// </summary>
		public static void ValidateNotNull(object value)
		{
			if (value == null)
				throw new ArgumentNullException();
		}
	}
}
