using System;
namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>
	/// Event arguments of the event fired before Popup is closed.
	/// </summary>
	public sealed class ClosingEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the ClosingEventArgs class
		/// </summary>
		/// <param name="closeCausedByFocusLost">True if the event was fired by popups LostFocus event</param>
		public ClosingEventArgs(bool closeCausedByFocusLost) :
			base()
		{
				// The flag is settable, so a handler can change it after construction and the
				// raiser sees the new value.
				CloseCausedByFocusLost = closeCausedByFocusLost;
		}
		/// <summary>
		/// Gets/sets the flag specifing if the LostFocus event of Popup has been the cause of closing.
		/// </summary>
		public bool CloseCausedByFocusLost
		{
			get;
			set;
		}
	}
}
