/*
 * Holds the calendars of one calendar group as an observable collection that remembers its owning
 * group and whether it lists that group's visible calendars. Null calendars are rejected when
 * added.
 */
using System;
using System.Windows;
using Synetors.Collections;

namespace Synetors.Controls.Schedules
{
	#region CalendarGroupCalendarCollection Class

	internal class CalendarGroupCalendarCollection : ObservableCollectionExtended<ResourceCalendar>
	{
		#region Member Vars

		private bool _isVisibleCalendars;
		private CalendarGroupBase _group;

		#endregion // Member Vars

		#region Constructor

		/// <summary>
		/// The group and the flag are stored unchanged; the base class gets false and the inverse
		/// of the flag.
		/// </summary>
		internal CalendarGroupCalendarCollection( CalendarGroupBase group, bool isVisibleCalendars )
			: base(false, !isVisibleCalendars)
		{
			_group = group;
			_isVisibleCalendars = isVisibleCalendars;
		} 

		#endregion // Constructor

		#region Base class overidrides

		protected override bool NotifyItemsChanged
		{
			get { return true; }
		}

		protected override void OnItemAdding( ResourceCalendar itemAdded )
		{
			// The check runs before the base step, so a null item is never added.
			if ( itemAdded == null )
				throw new ArgumentNullException();

			base.OnItemAdding( itemAdded );
		}

		#endregion // Base class overidrides

		#region Public Properties

		public CalendarGroupBase Group
		{
			get { return _group; }
		}

		#endregion // Public Properties

		#region Internal Properties

		internal bool IsVisibleCalendars 
		{ 
			get { return _isVisibleCalendars; }
		} 
		#endregion // Internal Properties
	} 
	#endregion // CalendarGroupCalendarCollection Class
}
