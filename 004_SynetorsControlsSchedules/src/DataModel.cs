using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Synetors.Collections;

namespace Synetors.Controls.Schedules
{
	#region Enums

	/// <summary>The kinds of activity.</summary>
	public enum ActivityType
	{
		Appointment,
	}

	/// <summary>The operations that may be allowed or refused on an activity.</summary>
	public enum ActivityOperation
	{
		Edit,
	}

	/// <summary>Whose working hours a view shows.</summary>
	public enum WorkingHoursSource
	{
		CurrentUser,
		AllResourcesInGroups,
	}

	/// <summary>How the calendars of a group are shown.</summary>
	public enum CalendarDisplayMode
	{
		Overlay,
		Separate,
		Merged,
	}

	/// <summary>Where a control's calendar groups come from.</summary>
	public enum CalendarGroupsProvider
	{
		/// <summary>No groups: there is neither a group of the control nor a current user.</summary>
		None,
		/// <summary>One group with the current user's primary calendar.</summary>
		CurrentUser,
		/// <summary>The control's own CalendarGroups.</summary>
		Control,
	}

	/// <summary>Whether an empty area offers to add an activity by clicking.</summary>
	public enum ClickToAddType
	{
		None,
		Event,
	}

	/// <summary>The commands of the schedule controls.</summary>
	public enum ScheduleControlCommand
	{
		CreateInPlaceActivity,
		DeleteSelectedActivities,
		NavigateEnd,
		NavigateHome,
		NavigatePageDown,
		NavigatePageUp,
		NextActivity,
		NextActivityFromGroup,
		PreviousActivity,
		PreviousActivityFromGroup,
		TimeslotAbove,
		TimeslotBelow,
		TimeslotFirstDayOfWeek,
		TimeslotLastDayOfWeek,
		TimeslotLeft,
		TimeslotRight,
		VisibleDatesShiftWeekNext,
		VisibleDatesShiftWeekPrevious,
	}

	/// <summary>A direction on the screen.</summary>
	public enum SpatialDirection
	{
		Left,
		Right,
		Up,
		Down,
	}

	/// <summary>The template elements whose measured sizes a control keeps.</summary>
	internal enum ScheduleControlTemplateValue
	{
		SingleLineApptHeight,
		MoreActivityIndicatorHeight,
	}

	/// <summary>The brushes of a calendar's colour scheme.</summary>
	public enum CalendarBrushId
	{
		AppointmentBackground,
		AppointmentBorder,
		AppointmentDateTimeForeground,
		AppointmentForeground,
		AppointmentForegroundOverlayed,
		JournalBackground,
		JournalBorder,
		JournalDateTimeForeground,
		JournalForeground,
		JournalForegroundOverlayed,
		TaskBackground,
		TaskBorder,
		TaskDateTimeForeground,
		TaskForeground,
		TaskForegroundOverlayed,
	}

	#endregion // Enums

	#region DataErrorInfo

	/// <summary>
	/// An error or diagnostic of the schedule data or controls.
	/// </summary>
	public class DataErrorInfo
	{
		public DataErrorInfo(string message)
		{
			this.Message = message;
		}

		public string Message { get; private set; }

		/// <summary>The object the error concerns.</summary>
		public object Context { get; set; }

		public override string ToString()
		{
			return this.Message;
		}
	}

	#endregion // DataErrorInfo

	#region ActivityBase

	/// <summary>
	/// An activity of a calendar. Start and End are kept in UTC, except for a time-zone-neutral activity
	/// whose times are the same in every zone.
	/// </summary>
	public abstract class ActivityBase : PropertyChangeNotifier
	{
		private string _id, _subject, _description;
		private DateTime _start, _end;
		private bool _isTimeZoneNeutral, _isAddNew, _isInEdit;
		private ResourceCalendar _owningCalendar;
		private object _pendingOperation;

		public string Id { get { return _id; } set { this.Set(ref _id, value, "Id"); } }

		public string Subject { get { return _subject; } set { this.Set(ref _subject, value, "Subject"); } }

		public string Description { get { return _description; } set { this.Set(ref _description, value, "Description"); } }

		public DateTime Start { get { return _start; } set { this.Set(ref _start, value, "Start"); } }

		public DateTime End { get { return _end; } set { this.Set(ref _end, value, "End"); } }

		public bool IsTimeZoneNeutral { get { return _isTimeZoneNeutral; } set { this.Set(ref _isTimeZoneNeutral, value, "IsTimeZoneNeutral"); } }

		public ResourceCalendar OwningCalendar { get { return _owningCalendar; } set { this.Set(ref _owningCalendar, value, "OwningCalendar"); } }

		/// <summary>True while the activity is being added and not yet committed.</summary>
		public bool IsAddNew { get { return _isAddNew; } set { this.Set(ref _isAddNew, value, "IsAddNew"); } }

		/// <summary>True between the data manager's BeginEdit and its EndEdit or CancelEdit.</summary>
		public bool IsInEdit { get { return _isInEdit; } set { this.Set(ref _isInEdit, value, "IsInEdit"); } }

		/// <summary>An operation of the data source still running on the activity, or null.</summary>
		public object PendingOperation { get { return _pendingOperation; } set { this.Set(ref _pendingOperation, value, "PendingOperation"); } }

		public DateTime GetStartLocal(TimeZoneToken token)
		{
			return this.ToLocal(_start, token);
		}

		public DateTime GetEndLocal(TimeZoneToken token)
		{
			return this.ToLocal(_end, token);
		}

		/// <summary>
		/// Sets Start and End from times of the token's zone.
		/// </summary>
		internal void SetLocalTimes(DateTime start, DateTime end, TimeZoneToken token)
		{
			this.Start = _isTimeZoneNeutral || token == null ? start : token.ConvertToUtc(start);
			this.End = _isTimeZoneNeutral || token == null ? end : token.ConvertToUtc(end);
		}

		// copies the editable values, for restoring a cancelled edit
		internal virtual object[] GetValues()
		{
			return new object[] { _subject, _description, _start, _end, _isTimeZoneNeutral, _owningCalendar };
		}

		internal virtual void SetValues(object[] values)
		{
			this.Subject = (string)values[0];
			this.Description = (string)values[1];
			this.Start = (DateTime)values[2];
			this.End = (DateTime)values[3];
			this.IsTimeZoneNeutral = (bool)values[4];
			this.OwningCalendar = (ResourceCalendar)values[5];
		}

		private DateTime ToLocal(DateTime utc, TimeZoneToken token)
		{
			return _isTimeZoneNeutral || token == null ? utc : token.ConvertFromUtc(utc);
		}

		/// <summary>
		/// Stores the value and raises the change when it differs.
		/// </summary>
		internal void Set<T>(ref T field, T value, string propertyName)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;

			field = value;
			this.RaisePropertyChangedEvent(propertyName);
		}
	}

	/// <summary>
	/// An appointment: an activity at a location.
	/// </summary>
	public class Appointment : ActivityBase
	{
		private string _location;

		public string Location { get { return _location; } set { this.Set(ref _location, value, "Location"); } }

		internal override object[] GetValues()
		{
			return base.GetValues().Concat(new object[] { _location }).ToArray();
		}

		internal override void SetValues(object[] values)
		{
			base.SetValues(values);
			this.Location = (string)values[values.Length - 1];
		}
	}

	#endregion // ActivityBase

	#region Resource, ResourceCalendar, ResourceCollection

	/// <summary>
	/// A person or thing whose time is scheduled. It has a primary calendar and may have more.
	/// </summary>
	public class Resource : PropertyChangeNotifier
	{
		private string _id, _name, _primaryTimeZoneId;
		private bool _isVisible = true;
		private ResourceCalendar _primaryCalendar;
		private readonly ObservableCollectionExtended<ResourceCalendar> _calendars = new ObservableCollectionExtended<ResourceCalendar>(false, false);
		private readonly ScheduleDaysOfWeek _daysOfWeek = new ScheduleDaysOfWeek();
		private readonly DaySettingsOverrideCollection _daySettingsOverrides = new DaySettingsOverrideCollection();

		public Resource()
		{
			_calendars.CollectionChanged += (s, e) => this.OnCalendarsChanged(e);
		}

		public string Id { get { return _id; } set { if (value != _id) { _id = value; this.RaisePropertyChangedEvent("Id"); } } }

		public string Name { get { return _name; } set { if (value != _name) { _name = value; this.RaisePropertyChangedEvent("Name"); } } }

		/// <summary>The id of the resource's time zone; null for the local zone.</summary>
		public string PrimaryTimeZoneId { get { return _primaryTimeZoneId; } set { if (value != _primaryTimeZoneId) { _primaryTimeZoneId = value; this.RaisePropertyChangedEvent("PrimaryTimeZoneId"); } } }

		/// <summary>
		/// Whether the resource's calendars are shown (see <see cref="ResourceCalendar.IsVisibleResolved"/>).
		/// </summary>
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (value == _isVisible)
					return;

				_isVisible = value;
				this.RaisePropertyChangedEvent("IsVisible");

				foreach (ResourceCalendar calendar in this.GetAllCalendars())
					calendar.OnIsVisibleResolvedChanged();
			}
		}

		/// <summary>
		/// The resource's main calendar; made on first use, with the resource's id, when none was set.
		/// </summary>
		public ResourceCalendar PrimaryCalendar
		{
			get
			{
				if (_primaryCalendar == null)
					this.PrimaryCalendar = new ResourceCalendar { Id = _id, Name = _name };

				return _primaryCalendar;
			}
			set
			{
				if (value == _primaryCalendar)
					return;

				_primaryCalendar = value;

				if (value != null)
					value.OwningResource = this;

				this.RaisePropertyChangedEvent("PrimaryCalendar");
			}
		}

		/// <summary>The resource's calendars other than the primary one.</summary>
		public IList<ResourceCalendar> Calendars
		{
			get { return _calendars; }
		}

		/// <summary>The resource's settings for each day of the week.</summary>
		public ScheduleDaysOfWeek DaysOfWeek
		{
			get { return _daysOfWeek; }
		}

		/// <summary>The resource's settings for particular dates.</summary>
		public DaySettingsOverrideCollection DaySettingsOverride
		{
			get { return _daySettingsOverrides; }
		}

		/// <summary>
		/// The calendar with the id: the primary one or one of <see cref="Calendars"/>; null if none.
		/// </summary>
		public ResourceCalendar GetCalendar(string id)
		{
			return this.GetAllCalendars().FirstOrDefault(c => c.Id == id);
		}

		private IEnumerable<ResourceCalendar> GetAllCalendars()
		{
			return new ResourceCalendar[] { this.PrimaryCalendar }.Concat(_calendars);
		}

		private void OnCalendarsChanged(NotifyCollectionChangedEventArgs e)
		{
			foreach (ResourceCalendar calendar in _calendars)
				calendar.OwningResource = this;

			this.RaisePropertyChangedEvent("Calendars");
		}
	}

	/// <summary>
	/// A calendar of a resource.
	/// </summary>
	public class ResourceCalendar : PropertyChangeNotifier
	{
		private string _id, _name;
		private bool? _isVisible;
		private Resource _owningResource;

		public string Id { get { return _id; } set { if (value != _id) { _id = value; this.RaisePropertyChangedEvent("Id"); } } }

		public string Name { get { return _name; } set { if (value != _name) { _name = value; this.RaisePropertyChangedEvent("Name"); } } }

		/// <summary>Whether the calendar is shown; null leaves it to the owning resource.</summary>
		public bool? IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (value == _isVisible)
					return;

				bool wasVisible = this.IsVisibleResolved;
				_isVisible = value;
				this.RaisePropertyChangedEvent("IsVisible");

				if (wasVisible != this.IsVisibleResolved)
					this.RaisePropertyChangedEvent("IsVisibleResolved");
			}
		}

		/// <summary>
		/// True when the calendar is shown: its own <see cref="IsVisible"/> if set, else its resource's.
		/// </summary>
		public bool IsVisibleResolved
		{
			get { return _isVisible ?? (_owningResource == null || _owningResource.IsVisible); }
		}

		public Resource OwningResource
		{
			get { return _owningResource; }
			internal set
			{
				if (value == _owningResource)
					return;

				bool wasVisible = this.IsVisibleResolved;
				_owningResource = value;
				this.RaisePropertyChangedEvent("OwningResource");

				if (wasVisible != this.IsVisibleResolved)
					this.RaisePropertyChangedEvent("IsVisibleResolved");
			}
		}

		public string OwningResourceId
		{
			get { return _owningResource != null ? _owningResource.Id : null; }
		}

		internal void OnIsVisibleResolvedChanged()
		{
			if (_isVisible == null)
				this.RaisePropertyChangedEvent("IsVisibleResolved");
		}
	}

	/// <summary>
	/// The resources of a data manager. The resources' property changes reach its listeners.
	/// </summary>
	public class ResourceCollection : ObservableCollectionExtended<Resource>
	{
		public ResourceCollection()
			: base(true, true)
		{
		}

		protected override bool NotifyItemsChanged
		{
			get { return true; }
		}

		/// <summary>
		/// The resource with the id, or null.
		/// </summary>
		public Resource GetResourceFromId(string id)
		{
			return this.FirstOrDefault(r => r.Id == id);
		}
	}

	#endregion // Resource, ResourceCalendar, ResourceCollection

	#region Day settings

	/// <summary>
	/// The settings of a day: whether it is a working day, and its working hours.
	/// </summary>
	public class DaySettings : PropertyChangeNotifier
	{
		private bool? _isWorkday;
		private readonly WorkingHoursCollection _workingHours = new WorkingHoursCollection();

		public DaySettings()
		{
			_workingHours.CollectionChanged += (s, e) => this.RaisePropertyChangedEvent("WorkingHours");
		}

		/// <summary>False for a day off; null leaves it to the next settings in line.</summary>
		public bool? IsWorkday { get { return _isWorkday; } set { if (value != _isWorkday) { _isWorkday = value; this.RaisePropertyChangedEvent("IsWorkday"); } } }

		/// <summary>The working hours; empty leaves them to the next settings in line.</summary>
		public WorkingHoursCollection WorkingHours
		{
			get { return _workingHours; }
		}
	}

	/// <summary>
	/// The settings of one day of the week.
	/// </summary>
	public class ScheduleDayOfWeek : PropertyChangeNotifier
	{
		private DaySettings _daySettings;

		public DaySettings DaySettings { get { return _daySettings; } set { if (value != _daySettings) { _daySettings = value; this.RaisePropertyChangedEvent("DaySettings"); } } }
	}

	/// <summary>
	/// The settings of the seven days of the week.
	/// </summary>
	public class ScheduleDaysOfWeek : PropertyChangeNotifier
	{
		private readonly ScheduleDayOfWeek[] _days = new ScheduleDayOfWeek[7];

		public ScheduleDayOfWeek this[DayOfWeek day]
		{
			get
			{
				if (_days[(int)day] == null)
					_days[(int)day] = new ScheduleDayOfWeek();

				return _days[(int)day];
			}
		}
	}

	/// <summary>
	/// The settings of one date, taking the place of its day of the week's.
	/// </summary>
	public class DaySettingsOverride : PropertyChangeNotifier
	{
		private DateTime _date;
		private DaySettings _daySettings;

		public DateTime Date { get { return _date; } set { if (value != _date) { _date = value; this.RaisePropertyChangedEvent("Date"); } } }

		public DaySettings DaySettings { get { return _daySettings; } set { if (value != _daySettings) { _daySettings = value; this.RaisePropertyChangedEvent("DaySettings"); } } }
	}

	public class DaySettingsOverrideCollection : ObservableCollectionExtended<DaySettingsOverride>
	{
		public DaySettingsOverrideCollection()
			: base(false, true)
		{
		}
	}

	#endregion // Day settings

	#region ScheduleSettings

	/// <summary>
	/// The settings of a data manager.
	/// </summary>
	public class ScheduleSettings : PropertyChangeNotifier
	{
		private DateTime? _minDate, _maxDate;
		private DayOfWeek? _firstDayOfWeek;
		private bool _allowTimeZoneNeutralActivities = true;
		private readonly WorkingHoursCollection _workingHours = new WorkingHoursCollection();
		private readonly ScheduleDaysOfWeek _daysOfWeek = new ScheduleDaysOfWeek();

		public ScheduleSettings()
		{
			_workingHours.CollectionChanged += (s, e) => this.RaisePropertyChangedEvent("WorkingHours");
		}

		/// <summary>The first date the controls allow, or null for the calendar's first.</summary>
		public DateTime? MinDate { get { return _minDate; } set { if (value != _minDate) { _minDate = value; this.RaisePropertyChangedEvent("MinDate"); } } }

		/// <summary>The last date the controls allow, or null for the calendar's last.</summary>
		public DateTime? MaxDate { get { return _maxDate; } set { if (value != _maxDate) { _maxDate = value; this.RaisePropertyChangedEvent("MaxDate"); } } }

		/// <summary>The first day of the week, or null for the culture's.</summary>
		public DayOfWeek? FirstDayOfWeek { get { return _firstDayOfWeek; } set { if (value != _firstDayOfWeek) { _firstDayOfWeek = value; this.RaisePropertyChangedEvent("FirstDayOfWeek"); } } }

		/// <summary>Whether all-day activities, the same in every time zone, may be made.</summary>
		public bool AllowTimeZoneNeutralActivities { get { return _allowTimeZoneNeutralActivities; } set { if (value != _allowTimeZoneNeutralActivities) { _allowTimeZoneNeutralActivities = value; this.RaisePropertyChangedEvent("AllowTimeZoneNeutralActivities"); } } }

		/// <summary>The working hours of every resource that sets none; empty for the default 9:00 - 17:00.</summary>
		public WorkingHoursCollection WorkingHours
		{
			get { return _workingHours; }
		}

		/// <summary>The settings of each day of the week, for every resource that sets none.</summary>
		public ScheduleDaysOfWeek DaysOfWeek
		{
			get { return _daysOfWeek; }
		}
	}

	#endregion // ScheduleSettings

	#region CalendarColorScheme

	/// <summary>
	/// The brushes and styles the controls use for calendars.
	/// </summary>
	public class CalendarColorScheme : PropertyChangeNotifier
	{
		private object _defaultBrushProvider;
		private Style _scrollBarStyle;

		public object DefaultBrushProvider { get { return _defaultBrushProvider; } set { if (value != _defaultBrushProvider) { _defaultBrushProvider = value; this.RaisePropertyChangedEvent("DefaultBrushProvider"); } } }

		public Style ScrollBarStyle { get { return _scrollBarStyle; } set { if (value != _scrollBarStyle) { _scrollBarStyle = value; this.RaisePropertyChangedEvent("ScrollBarStyle"); } } }
	}

	#endregion // CalendarColorScheme

	#region ListScheduleDataConnector

	/// <summary>
	/// Supplies a data manager's resources from a list.
	/// </summary>
	public class ListScheduleDataConnector : PropertyChangeNotifier
	{
		private IEnumerable _resourceItemsSource;
		private readonly ResourceCollection _resourceItems = new ResourceCollection();
		private readonly ObservableCollection<ActivityBase> _activityItems = new ObservableCollection<ActivityBase>();

		/// <summary>
		/// The list of the resources; when it reports changes, <see cref="ResourceItems"/> follows them.
		/// </summary>
		public IEnumerable ResourceItemsSource
		{
			get { return _resourceItemsSource; }
			set
			{
				if (value == _resourceItemsSource)
					return;

				INotifyCollectionChanged ncc = _resourceItemsSource as INotifyCollectionChanged;

				if (ncc != null)
					ncc.CollectionChanged -= this.OnResourceItemsSourceChanged;

				_resourceItemsSource = value;

				ncc = value as INotifyCollectionChanged;

				if (ncc != null)
					ncc.CollectionChanged += this.OnResourceItemsSourceChanged;

				this.OnResourceItemsSourceChanged(null, null);
				this.RaisePropertyChangedEvent("ResourceItemsSource");
			}
		}

		/// <summary>The resources of <see cref="ResourceItemsSource"/>.</summary>
		public ResourceCollection ResourceItems
		{
			get { return _resourceItems; }
		}

		/// <summary>The activities committed through the data manager.</summary>
		public IList<ActivityBase> ActivityItems
		{
			get { return _activityItems; }
		}

		private void OnResourceItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			List<Resource> resources = _resourceItemsSource == null ? new List<Resource>() : _resourceItemsSource.OfType<Resource>().ToList();

			if (!resources.SequenceEqual(_resourceItems))
				_resourceItems.ReInitialize(resources);
		}
	}

	#endregion // ListScheduleDataConnector

	#region Event args

	/// <summary>Data of the cancellable event raised before an activity is resized.</summary>
	public class ActivityResizingEventArgs : EventArgs
	{
		public ActivityResizingEventArgs(ActivityBase activity, bool isLeadingEdge)
		{
			this.Activity = activity;
			this.IsLeadingEdge = isLeadingEdge;
		}

		public ActivityBase Activity { get; private set; }

		/// <summary>True when the start, not the end, is being moved.</summary>
		public bool IsLeadingEdge { get; private set; }

		public bool Cancel { get; set; }
	}

	/// <summary>Data of the event raised after an activity was resized.</summary>
	public class ActivityResizedEventArgs : EventArgs
	{
		public ActivityResizedEventArgs(ActivityBase activity)
		{
			this.Activity = activity;
		}

		public ActivityBase Activity { get; private set; }
	}

	#endregion // Event args
}
