using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// Special type of <see cref="CalendarGroupBase"/> that always contains a single calendar so it is 
	/// only used for single item views.
	/// </summary>
	internal class SingleItemCalendarGroup : CalendarGroupBase
	{
		private ReadOnlyCollection<ResourceCalendar> _calendars;

		/// <summary>
		/// The group holds exactly this one calendar for its whole life. SelectedCalendar and
		/// VisibleCalendars both return it, and Contains matches only it.
		/// </summary>
		internal SingleItemCalendarGroup(ResourceCalendar calendar)
		{
			_calendars = new ReadOnlyCollection<ResourceCalendar>(new ResourceCalendar[] { calendar });
		}

		/// <summary>
		/// Determines whether the specified calendar is visible in the calendar group.
		/// </summary>
		/// <param name="calendar">The calendar for which to lookup into the calendar group's calendar collection.</param>
		public override bool Contains(ResourceCalendar calendar)
		{
			return _calendars.Contains(calendar);
		}

		/// <summary>
		/// Overridden. Determines if the object is considered equal to another object.
		/// </summary>
		/// <param name="obj">Object to test.</param>
		/// <returns>True if the object's are equal.</returns>
		public override bool Equals(object obj)
		{
			SingleItemCalendarGroup other = obj as SingleItemCalendarGroup;
			// Equality rests on the single calendar, matching GetHashCode, so two groups wrapping
			// the same calendar count as equal.
			return other != null && other.SelectedCalendar == this.SelectedCalendar;
		}

		/// <summary>
		/// Gets a hash code that can be used for sorting comparisons.
		/// </summary>
		/// <returns>A hash code based on the instance of the calendar.</returns>
		public override int GetHashCode()
		{
			return _calendars[0].GetHashCode();
		}

		/// <summary>
		/// Gets the <see cref="ResourceCalendar"/> of the group.
		/// </summary>
		/// <remarks>
		/// <para class="body">
		/// The selected calendar cannot be changed to a different calendar.
		/// </para>
		/// </remarks>
		public override ResourceCalendar SelectedCalendar
		{
			get { return _calendars[0]; }
			set
			{
				// Assigning the current calendar is allowed. Any other value, including null,
				// throws.
				if ( _calendars[0] != value )
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Gets the group of <see cref="ResourceCalendar"/> instances that will be displayed in the UI.
		/// </summary>
		public override IList<ResourceCalendar> VisibleCalendars
		{
			get { return _calendars; }
		}
	}
}
