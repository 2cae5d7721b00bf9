using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// Holds the schedule data the controls show: the resources of its data connector, the current user,
	/// the settings, and the edits of activities.
	/// </summary>
	public class XamScheduleDataManager : PropertyChangeNotifier
	{
		private ListScheduleDataConnector _dataConnector;
		private Resource _currentUser;
		private ScheduleSettings _settings;
		private DataErrorInfo _blockingError;
		private CalendarColorScheme _colorScheme;
		private TimeSpan _logicalDayOffset;
		private TimeSpan _logicalDayDuration = TimeSpan.FromDays(1);
		private readonly List<ActivityBase> _extraActivities = new List<ActivityBase>();
		// the values of each activity in edit, to restore on cancel
		private readonly Dictionary<ActivityBase, object[]> _editValues = new Dictionary<ActivityBase, object[]>();

		public XamScheduleDataManager()
		{
			this.Settings = new ScheduleSettings();
		}

		/// <summary>
		/// Raised before an error message is shown; the handler may change the message, or set it to null
		/// so that none is shown.
		/// </summary>
		public event EventHandler<ErrorMessageDisplayingEventArgs> ErrorMessageDisplaying;

		/// <summary>Raised before an activity is resized; may be cancelled.</summary>
		public event EventHandler<ActivityResizingEventArgs> ActivityResizing;

		/// <summary>Raised after an activity was resized.</summary>
		public event EventHandler<ActivityResizedEventArgs> ActivityResized;

		#region Properties

		public ListScheduleDataConnector DataConnector
		{
			get { return _dataConnector; }
			set
			{
				if (value != _dataConnector)
				{
					_dataConnector = value;
					this.RaisePropertyChangedEvent("DataConnector");
					this.RaisePropertyChangedEvent("ResourceItems");
				}
			}
		}

		/// <summary>The resources of the data connector, or null without one.</summary>
		public ResourceCollection ResourceItems
		{
			get { return _dataConnector != null ? _dataConnector.ResourceItems : null; }
		}

		public Resource CurrentUser
		{
			get { return _currentUser; }
			set { if (value != _currentUser) { _currentUser = value; this.RaisePropertyChangedEvent("CurrentUser"); } }
		}

		public ScheduleSettings Settings
		{
			get { return _settings; }
			set { if (value != _settings) { _settings = value; this.RaisePropertyChangedEvent("Settings"); } }
		}

		/// <summary>An error that keeps the controls from working, or null.</summary>
		public DataErrorInfo BlockingError
		{
			get { return _blockingError; }
			set { if (value != _blockingError) { _blockingError = value; this.RaisePropertyChangedEvent("BlockingError"); } }
		}

		/// <summary>Today's date.</summary>
		public DateTime CurrentDate
		{
			get { return DateTime.Today; }
		}

		public CalendarColorScheme ColorScheme
		{
			get { return _colorScheme; }
			set { if (value != _colorScheme) { _colorScheme = value; this.RaisePropertyChangedEvent("ColorScheme"); this.RaisePropertyChangedEvent("ColorSchemeResolved"); } }
		}

		/// <summary>The colour scheme in use.</summary>
		public object ColorSchemeResolved
		{
			get { return _colorScheme; }
		}

		/// <summary>When a logical day starts, from midnight.</summary>
		public TimeSpan LogicalDayOffset
		{
			get { return _logicalDayOffset; }
			set { if (value != _logicalDayOffset) { _logicalDayOffset = value; this.RaisePropertyChangedEvent("LogicalDayOffset"); } }
		}

		/// <summary>How long a logical day lasts.</summary>
		public TimeSpan LogicalDayDuration
		{
			get { return _logicalDayDuration; }
			set { if (value != _logicalDayDuration) { _logicalDayDuration = value; this.RaisePropertyChangedEvent("LogicalDayDuration"); } }
		}

		/// <summary>Activities shown though not (yet) in the data, such as one being added.</summary>
		internal IList<ActivityBase> ExtraActivities
		{
			get { return _extraActivities; }
		}

		#endregion // Properties

		#region Working hours

		/// <summary>
		/// The working hours of resources that set none: those of the settings, else 9:00 - 17:00.
		/// </summary>
		public IList<TimeRange> GetResolvedDefaultWorkingHours()
		{
			if (_settings != null && _settings.WorkingHours.Count > 0)
				return _settings.WorkingHours;

			return WorkingHoursCollection.DefaultWorkingHours;
		}

		/// <summary>
		/// The working hours of the resource on the date (in the resource's time zone); empty on a day off.
		/// The first settings that decide it win: the resource's for the date, the resource's for the day of
		/// the week, the data manager's for the day of the week, then the default working hours.
		/// </summary>
		/// <param name="isOpenFromStartOfPeriod">True when work starts at the start of the day.</param>
		public IList<TimeRange> GetWorkingHours(Resource resource, DateTime date, out bool isOpenFromStartOfPeriod)
		{
			IList<TimeRange> hours = null;
			bool? isWorkday = null;
			List<DaySettings> settings = new List<DaySettings>();

			if (resource != null)
			{
				DaySettingsOverride dateOverride = resource.DaySettingsOverride.LastOrDefault(o => o.Date.Date == date.Date);

				if (dateOverride != null)
					settings.Add(dateOverride.DaySettings);

				settings.Add(resource.DaysOfWeek[date.DayOfWeek].DaySettings);
			}

			if (_settings != null)
				settings.Add(_settings.DaysOfWeek[date.DayOfWeek].DaySettings);

			foreach (DaySettings day in settings)
			{
				if (day == null)
					continue;

				// the first settings that say whether it is a workday decide it; the hours may come from later ones
				isWorkday = isWorkday ?? day.IsWorkday;

				if (isWorkday == false)
				{
					hours = new TimeRange[0];
					break;
				}

				if (day.WorkingHours.Count > 0)
				{
					hours = day.WorkingHours.ToArray();
					break;
				}
			}

			if (hours == null)
				hours = this.GetResolvedDefaultWorkingHours();

			isOpenFromStartOfPeriod = hours.Any(h => h.Start == TimeSpan.Zero);

			return hours;
		}

		#endregion // Working hours

		#region Activities

		/// <summary>
		/// Whether an all-day activity, the same in every time zone, may be made.
		/// </summary>
		public bool IsTimeZoneNeutralActivityAllowed(ActivityType activityType, ResourceCalendar calendar)
		{
			return _settings == null || _settings.AllowTimeZoneNeutralActivities;
		}

		/// <summary>
		/// Whether the operation is allowed on the activity: it must belong to a calendar of one of the
		/// resources. When not, and <paramref name="displayError"/>, an error message is shown.
		/// </summary>
		public bool IsActivityOperationAllowedHelper(ActivityBase activity, ActivityOperation operation, bool displayError)
		{
			ResourceCollection resources = this.ResourceItems;
			ResourceCalendar calendar = activity != null ? activity.OwningCalendar : null;
			bool allowed = calendar != null && calendar.OwningResource != null && resources != null && resources.Contains(calendar.OwningResource);

			if (!allowed && displayError)
				this.DisplayErrorMessageBox(new DataErrorInfo(SR.GetString("LE_ActivityOperationNotAllowed")) { Context = activity }, null);

			return allowed;
		}

		/// <summary>
		/// Starts an edit of the activity, remembering its values for <see cref="CancelEdit"/>.
		/// </summary>
		public bool BeginEdit(ActivityBase activity, out DataErrorInfo error)
		{
			error = null;

			if (activity.IsInEdit)
			{
				error = new DataErrorInfo(SR.GetString("LE_ActivityInEdit")) { Context = activity };
				return false;
			}

			_editValues[activity] = activity.GetValues();
			activity.IsInEdit = true;

			return true;
		}

		/// <summary>
		/// Ends the edit, restoring the values the activity had when it began. A cancelled new activity
		/// is dropped.
		/// </summary>
		public void CancelEdit(ActivityBase activity, out DataErrorInfo error)
		{
			error = null;

			object[] values;

			if (_editValues.TryGetValue(activity, out values))
			{
				_editValues.Remove(activity);
				activity.SetValues(values);
			}

			if (activity.IsAddNew)
			{
				_extraActivities.Remove(activity);
				activity.IsAddNew = false;
			}

			activity.IsInEdit = false;
		}

		/// <summary>
		/// Commits the edit. A new activity is added to the data connector's activities. Without
		/// <paramref name="force"/>, an activity whose end is before its start is refused.
		/// </summary>
		public bool EndEdit(ActivityBase activity, bool force, out DataErrorInfo error)
		{
			error = null;

			if (!activity.IsInEdit)
				return true;

			if (!force && activity.End < activity.Start)
			{
				error = new DataErrorInfo(SR.GetString("LE_ActivityEndBeforeStart")) { Context = activity };
				return false;
			}

			_editValues.Remove(activity);

			if (activity.IsAddNew)
			{
				_extraActivities.Remove(activity);

				if (_dataConnector != null)
					_dataConnector.ActivityItems.Add(activity);

				activity.IsAddNew = false;
			}

			activity.IsInEdit = false;

			return true;
		}

		/// <summary>
		/// Shows the activity while it is not in the data (a new one being added).
		/// </summary>
		public void AddExtraActivity(ActivityBase activity)
		{
			if (!_extraActivities.Contains(activity))
				_extraActivities.Add(activity);
		}

		public void OnActivityResizing(ActivityResizingEventArgs e)
		{
			EventHandler<ActivityResizingEventArgs> handler = this.ActivityResizing;

			if (handler != null)
				handler(this, e);
		}

		public void OnActivityResized(ActivityResizedEventArgs e)
		{
			EventHandler<ActivityResizedEventArgs> handler = this.ActivityResized;

			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Shows the error in a message box with the title, after <see cref="ErrorMessageDisplaying"/>.
		/// </summary>
		public void DisplayErrorMessageBox(DataErrorInfo error, string title)
		{
			if (error == null)
				return;

			ErrorMessageDisplayingEventArgs args = new ErrorMessageDisplayingEventArgs(error.Message);
			EventHandler<ErrorMessageDisplayingEventArgs> handler = this.ErrorMessageDisplaying;

			if (handler != null)
				handler(this, args);

			if (!string.IsNullOrEmpty(args.ErrorMessage))
				ShowMessageBox(args.ErrorMessage, title);
		}

		private static void ShowMessageBox(string message, string title)
		{
			MessageBox.Show(message, title ?? string.Empty, MessageBoxButton.OK);
		}

		#endregion // Activities
	}
}
