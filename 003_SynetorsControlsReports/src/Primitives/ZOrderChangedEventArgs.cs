using System;

namespace Synetors.Controls.Reports.Primitives
{
	/// <summary>		
    /// <para>
    /// ZOrderChangedEventArgs used with ZOrderChanged event.
    /// </para>
	/// </summary>	
	public class ZOrderChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets a value indicating whether element is topmost element.
		/// </summary>
		/// <value><c>true</c> if this instance is topmost; otherwise, <c>false</c>.</value>		
		public bool IsTopmost
		{
			// Settable so that whoever raises the event can fill it after constructing the
			// arguments with the empty constructor.
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ZOrderChangedEventArgs"/> class.		
		/// </summary>		
		public ZOrderChangedEventArgs()
		{
		}
	}
}
