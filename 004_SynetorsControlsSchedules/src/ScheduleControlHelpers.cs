using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Synetors.Controls.Schedules.Primitives;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// A schedule control.
	/// </summary>
	internal interface IScheduleControl
	{
	}

	#region ScheduleControlCommandBase

	/// <summary>
	/// A command of the schedule controls; it runs on the control given as its parameter.
	/// </summary>
	public class ScheduleControlCommandBase : ICommand
	{
		public ScheduleControlCommandBase(ScheduleControlCommand command)
		{
			this.Command = command;
		}

		public ScheduleControlCommand Command { get; private set; }

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return parameter is ScheduleControlBase;
		}

		public void Execute(object parameter)
		{
			ScheduleControlBase control = parameter as ScheduleControlBase;

			if (control != null)
				control.ExecuteCommand(this.Command);
		}
	}

	#endregion // ScheduleControlCommandBase

	#region Calendar group elements

	/// <summary>
	/// The elements that show a calendar group: its header and its timeslot area.
	/// </summary>
	internal class CalendarGroupWrapper
	{
		private readonly ScheduleControlBase _control;

		internal CalendarGroupWrapper(ScheduleControlBase control, CalendarGroupBase group)
		{
			_control = control;
			this.CalendarGroup = group;
			this.GroupHeader = new CalendarHeaderArea(group);
			this.GroupTimeslotArea = new CalendarGroupTimeslotArea(control, group);
		}

		public CalendarGroupBase CalendarGroup { get; private set; }

		public CalendarGroupTimeslotArea GroupTimeslotArea { get; private set; }

		public CalendarHeaderArea GroupHeader { get; private set; }

		/// <summary>The logical date of today when it is shown, else null.</summary>
		internal DateTime? Today { get; private set; }

		public void OnTodayChanged(DateTime? today)
		{
			this.Today = today;
		}

		/// <summary>
		/// Brings the timeslots and the activities of the group up to date.
		/// </summary>
		public void VerifyState()
		{
			_control.ReinitializeTimeslots(this);
			this.GroupTimeslotArea.VerifyActivities();
		}
	}

	/// <summary>
	/// The timeslot area of a calendar group.
	/// </summary>
	internal class CalendarGroupTimeslotArea
	{
		private readonly ScheduleControlBase _control;
		private readonly CalendarGroupBase _group;
		private readonly List<TimeslotAreaAdapter> _timeslotAreas = new List<TimeslotAreaAdapter>();

		internal CalendarGroupTimeslotArea(ScheduleControlBase control, CalendarGroupBase group)
		{
			_control = control;
			_group = group;
			_timeslotAreas.Add(new TimeslotAreaAdapter(new TimeslotCollectionBase(this.GetTimeslots), new AdapterActivitiesProvider(group)));
		}

		public IList<TimeslotAreaAdapter> TimeslotAreas
		{
			get { return _timeslotAreas; }
		}

		// the timeslots of the visible dates
		private IList<DateRange> GetTimeslots()
		{
			List<DateRange> timeslots = new List<DateRange>();

			foreach (DateTime date in _control.VisibleDates)
			{
				DateRange day = _control.ConvertFromLogicalDate(new DateRange(date, date.AddDays(1)));

				for (DateRange? slot = _control.TimeslotInfo.GetTimeslotRange(day.Start); slot != null && slot.Value.Start < day.End; slot = _control.TimeslotInfo.GetTimeslotRange(slot.Value.End))
				{
					timeslots.Add(slot.Value);

					if (slot.Value.End <= slot.Value.Start)
						break;
				}
			}

			return timeslots;
		}

		// the activities of the group's visible calendars on the visible dates
		internal void VerifyActivities()
		{
			XamScheduleDataManager dm = _control.DataManagerResolved;
			TimeZoneToken token = _control.TimeZoneInfoProviderResolved.LocalToken;
			IEnumerable<ActivityBase> activities = dm != null && dm.DataConnector != null ? dm.DataConnector.ActivityItems.Concat(dm.ExtraActivities) : Enumerable.Empty<ActivityBase>();

			foreach (TimeslotAreaAdapter area in _timeslotAreas)
			{
				area.ActivityProvider.Activities.Clear();

				foreach (ActivityBase activity in activities.Distinct())
				{
					if (!_group.VisibleCalendars.Contains(activity.OwningCalendar))
						continue;

					DateRange range = ScheduleUtilities.ConvertFromUtc(token, activity);

					if (_control.VisibleDates.Any(d => _control.ConvertFromLogicalDate(new DateRange(d, d.AddDays(1))).IntersectsWith(range)))
						area.ActivityProvider.Activities.Add(activity);
				}
			}
		}
	}

	/// <summary>
	/// The header of a calendar group: the tabs of its calendars, one of them active.
	/// </summary>
	internal class CalendarHeaderArea
	{
		internal CalendarHeaderArea(CalendarGroupBase group)
		{
			this.CalendarGroup = group;
		}

		internal CalendarGroupBase CalendarGroup { get; private set; }

		/// <summary>The control's active calendar when this group is active, else null.</summary>
		public ResourceCalendar ActiveCalendar { get; set; }
	}

	/// <summary>
	/// Decides where the control's calendar groups come from and provides them.
	/// </summary>
	internal class CalendarGroupsController
	{
		private readonly ScheduleControlBase _control;
		private readonly CalendarGroupCollection _currentUserGroups = new CalendarGroupCollection();
		private Resource _currentUser;

		internal CalendarGroupsController(ScheduleControlBase control)
		{
			_control = control;
		}

		/// <summary>
		/// The control's own groups when it has any, else the current user's, else none.
		/// </summary>
		public CalendarGroupsProvider CurrentProvider
		{
			get
			{
				if (_control.CalendarGroups.Count > 0)
					return CalendarGroupsProvider.Control;

				XamScheduleDataManager dm = _control.DataManagerResolved;

				return dm != null && dm.CurrentUser != null ? CalendarGroupsProvider.CurrentUser : CalendarGroupsProvider.None;
			}
		}

		/// <summary>
		/// The resources the groups take their calendars from.
		/// </summary>
		internal void SetResources(ResourceCollection resources)
		{
			_control.CalendarGroups.Resources = resources;
			_currentUserGroups.Resources = resources;
		}

		internal IList<CalendarGroupBase> GetCalendarGroups()
		{
			switch (this.CurrentProvider)
			{
				case CalendarGroupsProvider.Control:
					return _control.CalendarGroups;

				case CalendarGroupsProvider.CurrentUser:
					Resource user = _control.DataManagerResolved.CurrentUser;

					if (user != _currentUser || _currentUserGroups.Count == 0)
					{
						_currentUser = user;

						CalendarGroup group = new CalendarGroup(true);
						group.Calendars.Add(user.PrimaryCalendar);
						group.SelectedCalendar = user.PrimaryCalendar;

						_currentUserGroups.Clear();
						_currentUserGroups.Add(group);
					}

					return _currentUserGroups;

				default:
					return new CalendarGroupBase[0];
			}
		}
	}

	#endregion // Calendar group elements

	#region WeekModeHelper

	/// <summary>
	/// Keeps the weeks a week-based view shows, starting on the first day of the week.
	/// </summary>
	internal class WeekModeHelper
	{
		private readonly ScheduleControlBase _control;
		private DayOfWeek? _firstDayOfWeek;

		internal WeekModeHelper(ScheduleControlBase control, WorkingHoursSource? workDaySource)
		{
			_control = control;
			this.WorkDaySource = workDaySource;
		}

		/// <summary>Whose working days the view shows, or null when it shows all days.</summary>
		public WorkingHoursSource? WorkDaySource { get; private set; }

		/// <summary>False when the working days must be worked out again.</summary>
		internal bool AreWorkingHoursValid { get; private set; }

		/// <summary>
		/// The first (or last) day of the week holding the date; with a null date, of the first (or last)
		/// visible week.
		/// </summary>
		public DateTime? GetFirstLastDayInWeek(bool first, DateTime? date)
		{
			if (date == null)
			{
				if (_control.VisibleDates.Count == 0)
					return null;

				_control.VisibleDates.Sort();
				date = first ? _control.VisibleDates[0] : _control.VisibleDates[_control.VisibleDates.Count - 1];
			}

			if (_firstDayOfWeek == null)
				_firstDayOfWeek = ScheduleUtilities.GetFirstDayOfWeek(_control.DataManagerResolved) ?? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

			CalendarHelper helper = _control.DateInfoProviderResolved.CalendarHelper;
			int index;
			DateTime weekStart = helper.GetFirstDayOfWeekForDate(_control.ConvertToLogicalDate(date.Value), _firstDayOfWeek, out index);

			return _control.ConvertFromLogicalDate(first ? weekStart : helper.AddDays(weekStart, 6));
		}

		public void InvalidateFirstDayOfWeek()
		{
			_firstDayOfWeek = null;
			_control.OnWeekFirstDateChanged();
		}

		public void InvalidateWorkingHours()
		{
			this.AreWorkingHoursValid = false;
		}
	}

	#endregion // WeekModeHelper

	#region DeferredOperation

	/// <summary>
	/// Runs an action once, later, on the dispatcher; requests made before it runs are merged.
	/// </summary>
	internal class DeferredOperation
	{
		private readonly Dispatcher _dispatcher;
		private readonly Action _action;
		private bool _isPending;

		internal DeferredOperation(Dispatcher dispatcher, Action action)
		{
			_dispatcher = dispatcher;
			_action = action;
		}

		public void StartAsyncOperation()
		{
			if (_isPending)
				return;

			_isPending = true;
			_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(this.Run));
		}

		private void Run()
		{
			if (!_isPending)
				return;

			_isPending = false;
			_action();
		}
	}

	#endregion // DeferredOperation

	#region MergedScrollInfo

	/// <summary>
	/// One scroll position shared by the timeslot areas of all calendar groups.
	/// </summary>
	internal class MergedScrollInfo
	{
		private readonly List<ScrollInfo> _scrollInfos = new List<ScrollInfo>();

		internal ScrollInfo ScrollInfo { get; private set; }

		internal MergedScrollInfo()
		{
			this.ScrollInfo = new ScrollInfo();
		}

		internal IList<ScrollInfo> ScrollInfos
		{
			get { return _scrollInfos; }
		}

		/// <summary>
		/// Takes the largest extent and viewport of the areas, and gives all of them the shared offset.
		/// </summary>
		public void VerifyState()
		{
			if (_scrollInfos.Count == 0)
				return;

			this.ScrollInfo.Extent = _scrollInfos.Max(s => s.Extent);
			this.ScrollInfo.Viewport = _scrollInfos.Max(s => s.Viewport);
			this.ScrollInfo.Scroll(0);

			foreach (ScrollInfo info in _scrollInfos)
				info.Offset = this.ScrollInfo.Offset;
		}
	}

	#endregion // MergedScrollInfo

	#region TemplateItemSizeChangeHelper

	/// <summary>
	/// Reports the size of a template element to the control as it changes.
	/// </summary>
	internal class TemplateItemSizeChangeHelper
	{
		private readonly Enum _widthId;
		private readonly Enum _heightId;
		private readonly ScheduleControlBase _control;

		public TemplateItemSizeChangeHelper(FrameworkElement element, Enum widthId, Enum heightId, ScheduleControlBase control)
		{
			_widthId = widthId;
			_heightId = heightId;
			_control = control;
			element.SizeChanged += this.OnSizeChanged;
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (_widthId != null)
				_control.SetTemplateItemExtent(_widthId, e.NewSize.Width);

			if (_heightId != null)
				_control.SetTemplateItemExtent(_heightId, e.NewSize.Height);
		}
	}

	#endregion // TemplateItemSizeChangeHelper

	#region ActivityDeletionHelper

	/// <summary>
	/// Deletes the control's selected activities from the data.
	/// </summary>
	internal class ActivityDeletionHelper
	{
		private readonly ScheduleControlBase _control;

		public ActivityDeletionHelper(ScheduleControlBase control)
		{
			_control = control;
		}

		/// <summary>
		/// Removes the selected activities the data manager allows to be changed, then tells the control
		/// that the deletion has ended.
		/// </summary>
		public void ProcessDeletions()
		{
			XamScheduleDataManager dm = _control.DataManagerResolved;

			foreach (ActivityBase activity in _control.SelectedActivities.ToArray())
			{
				if (dm == null || !dm.IsActivityOperationAllowedHelper(activity, ActivityOperation.Edit, true))
					continue;

				_control.SelectedActivities.Remove(activity);
				dm.ExtraActivities.Remove(activity);

				if (dm.DataConnector != null)
					dm.DataConnector.ActivityItems.Remove(activity);
			}

			_control.OnDeletionEnded(this);
		}
	}

	#endregion // ActivityDeletionHelper
}

// ScheduleControlBase.Methods.cs and six 006 files import this namespace and use nothing from it.
namespace Synetors.Shared
{
}
