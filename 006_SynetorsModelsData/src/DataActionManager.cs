using System.Collections.Generic;

namespace Synetors.Models.Data
{
	/// <summary>
	/// A static class that exposes global actions.
	/// </summary>
	public static class DataActionManager
	{
		#region Fields

		/// <summary>
		/// Not locked; register, unregister and notify must run on the same thread.
		/// </summary>
		private static readonly List<IDataActionListener> _Listeners = new List<IDataActionListener>();
		#endregion // Fields

		#region Properties

		/// <summary>
		/// Gets a value indicating whether the manager currently has any listeners.
		/// </summary>
		public static bool HasListeners
		{
			get { return _Listeners.Count > 0;}
		}

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Adds the specified listener.
		/// </summary>
		/// <param name="listener">The listener to be added.</param>
		public static void RegisterListener(IDataActionListener listener)
		{
			// Duplicates are not checked, so a listener added twice is notified twice.
			_Listeners.Add(listener);
		}

		/// <summary>
		/// Removes the specified listener.
		/// </summary>
		/// <param name="listener">The listener to be removed.</param>
		public static void UnregisterListener(IDataActionListener listener)
		{
			// Removes only one occurrence of a listener that was added more than once.
			_Listeners.Remove(listener);
		}


		#endregion // Methods


		#region Internal Methods

		internal static void NotifyBeginInvoke(DataObject obj, DataAction action, object[] args)
		{
			// The count is read on every pass, so a listener added during a notification is also
			// called.
			for (int i = 0; i < _Listeners.Count; i++)
			{
				_Listeners[i].BeginInvoke(obj, action, args);
			}
		}

		internal static void NotifyEndInvoke(DataObject obj, DataAction action, object[] args)
		{
			for (int i = 0; i < _Listeners.Count; i++)
			{
				_Listeners[i].EndInvoke(obj, action, args);
			}
		}

		#endregion //Internal Methods
	}
}
