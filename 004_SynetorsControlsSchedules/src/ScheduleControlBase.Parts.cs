using System;
using System.Collections.Generic;
using System.Linq;
using Synetors.Collections;
using Synetors.Controls.Schedules.Primitives;

namespace Synetors.Controls.Schedules
{
	public abstract partial class ScheduleControlBase
	{
		#region ScheduleEditHelper

		/// <summary>
		/// Runs the in-place edits, resizes and time selection drags of a control.
		/// </summary>
		internal partial class ScheduleEditHelper
		{
			/// <summary>The helper hosting the edit of each activity, over all controls.</summary>
			private static WeakDictionary<ActivityBase, ScheduleEditHelper> _editHosts;

			private ScheduleControlBase _control;
			private DragControllerBase _dragController;
			private ActivityBase _activity;
			private ActivityPresenter _editPresenter;

			internal ScheduleEditHelper(ScheduleControlBase control)
			{
				_control = control;
			}

			/// <summary>
			/// Adds a new activity of the type on the calendar, from start to end, and starts editing it in
			/// place in a new presenter.
			/// </summary>
			internal bool AddNew(DateTime start, DateTime end, bool isAllDay, ResourceCalendar calendar, out ActivityPresenter presenter, ActivityType activityType)
			{
				presenter = null;

				XamScheduleDataManager dm = _control.DataManagerResolved;

				if (dm == null || calendar == null)
					return false;

				// any running edit is committed first
				if (!this.EndEdit(false, false))
					return false;

				ActivityBase activity = new Appointment { Id = Guid.NewGuid().ToString(), OwningCalendar = calendar, IsTimeZoneNeutral = isAllDay };
				activity.SetLocalTimes(start, end, _control.TimeZoneInfoProviderResolved.LocalToken);

				DataErrorInfo error;

				if (!dm.BeginEdit(activity, out error))
				{
					dm.DisplayErrorMessageBox(error, ScheduleUtilities.GetString("MSG_TITLE_EditActivity"));
					return false;
				}

				activity.IsAddNew = true;
				_control.ExtraActivities.Add(activity);
				dm.AddExtraActivity(activity);

				ISupportRecycling adapter = new ActivityBaseAdapter(activity);
				ActivityPresenter newPresenter = (ActivityPresenter)adapter.CreateInstanceOfRecyclingElement();
				adapter.OnElementAttached(newPresenter);

				if (!this.BeginEdit(newPresenter, true))
				{
					dm.CancelEdit(activity, out error);
					_control.ExtraActivities.Remove(activity);
					return false;
				}

				presenter = newPresenter;
				return true;
			}
		}

		#endregion // ScheduleEditHelper

		#region ScheduleTimeslotInfo

		internal partial class ScheduleTimeslotInfo
		{
			/// <summary>
			/// Drops the timeslot groups, to be made again on next use.
			/// </summary>
			internal void InvalidateGroupRanges()
			{
				if (_calendarGroupRanges == null)
					return;

				_calendarGroupRanges = null;
				_control.OnTimeslotGroupRangesInvalidated();
			}

			/// <summary>
			/// Drops the working hours and the groups made from them.
			/// </summary>
			internal void InvalidateWorkingHours()
			{
				_areWorkingHoursValid = false;
				_currentWorkingHours = null;
				this.InvalidateGroupRanges();
			}

			/// <summary>
			/// Takes the logical day's offset and duration from the control.
			/// </summary>
			internal void VerifyLogicalDaySettings()
			{
				TimeSpan offset, duration;
				_control.GetLogicalDayInfo(out offset, out duration);

				this.DayOffset = offset;
				this.DayDuration = duration;
			}

			/// <summary>
			/// Makes the timeslot groups of the visible dates when they are not there.
			/// </summary>
			internal void VerifyGroupRanges()
			{
				if (_calendarGroupRanges != null)
					return;

				List<DateTime> dates = _control.VisibleDates.OrderBy(d => d).ToList();

				if (!_areWorkingHoursValid)
				{
					_currentWorkingHours = this.GetWorkingHours(dates);
					_areWorkingHoursValid = true;
				}

				// a single group shows all dates in one run of timeslots
				if (_useSingleGroup && dates.Count > 1)
					dates = dates.Take(1).ToList();

				_calendarGroupRanges = CreateTimeslotCalendarGroupRanges(_control, dates, _timeslotInterval, _dayOffset, _dayDuration, _currentWorkingHours);
				_control.OnTimeslotGroupRangesCreated();
			}

			/// <summary>
			/// The timeslot holding the time, or null when no timeslot does.
			/// </summary>
			internal DateRange? GetTimeslotRange(DateTime date)
			{
				this.VerifyGroupRanges();

				foreach (TimeslotRangeGroup group in _calendarGroupRanges)
				{
					foreach (DateRange range in group.Ranges)
					{
						DateRange? slot = GetTimeslot(range, date, _timeslotInterval);

						if (slot != null)
							return slot;

						// a single group's timeslots repeat on every visible date
						if (_useSingleGroup)
						{
							foreach (DateTime visible in _control.VisibleDates)
							{
								TimeSpan shift = visible.Date - group.Start.Date;
								slot = GetTimeslot(new DateRange(range.Start + shift, range.End + shift), date, _timeslotInterval);

								if (slot != null)
									return slot;
							}
						}
					}
				}

				return null;
			}

			private static DateRange? GetTimeslot(DateRange range, DateTime date, TimeSpan interval)
			{
				if (!range.Contains(date))
					return null;

				long index = (date - range.Start).Ticks / interval.Ticks;
				DateTime start = range.Start.AddTicks(index * interval.Ticks);

				return new DateRange(start, ScheduleUtilities.Min(start.Add(interval), range.End));
			}

			// the working hours of the dates, by date; null when the timeslots cover whole days
			private Dictionary<DateTime, AggregateTimeRange> GetWorkingHours(IList<DateTime> dates)
			{
				if (_workHourSource == null)
					return null;

				XamScheduleDataManager dm = _control.DataManagerResolved;
				ICollection<Resource> resources;

				if (_workHourSource == WorkingHoursSource.CurrentUser)
					resources = dm != null && dm.CurrentUser != null ? new Resource[] { dm.CurrentUser } : new Resource[0];
				else
					resources = _control.CalendarGroupsResolved.SelectMany(g => g.VisibleCalendars)
						.Select(c => c.OwningResource).Where(r => r != null).Distinct().ToList();

				return _useSingleGroup
					? this.GetUnionedWorkingHours(dates, dm, resources)
					: this.GetSeparatedWorkingHours(dates, dm, resources);
			}
		}

		#endregion // ScheduleTimeslotInfo
	}
}
