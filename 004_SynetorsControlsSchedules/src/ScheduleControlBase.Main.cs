/*
 * Keeps the schedule control's state in fields and marks stale parts as InternalFlags bits through
 * QueueInvalidation, and VerifyState works through those bits in a fixed order. That order is the
 * data manager, the resolved calendar groups, VerifyStateOverride, a one-time restore of the
 * selected time range, UI state and then the visual state. Property setters drop writes of the
 * current value, store the new one and queue the bits they affect, so many changes can be handled
 * in one pass. Logical-date helpers shift times by the offset from GetLogicalDayInfo so that a
 * logical day can start after midnight. ExecuteCommand and the key, wheel and template overrides
 * turn input into navigation, selection and edit-helper calls, while BeginInit/EndInit keep
 * VerifyState idle until initialization has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Synetors.Collections;
using Synetors.Controls.Schedules.Primitives;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// The main part of the base class of the schedule controls: its state, properties and the
	/// verification that brings them together.
	/// </summary>
	public abstract partial class ScheduleControlBase : Control, IScheduleControl, ICommandTarget, ISupportInitialize
	{
		#region InternalFlags

		/// <summary>
		/// The parts of the control's state that are invalid and wait for <see cref="VerifyState"/>.
		/// </summary>
		[Flags]
		internal enum InternalFlags : long
		{
			/// <summary>
			/// Each member is a distinct power of two, so several can be held in the one long field
			/// and tested together, as ShouldReinitializeGroups does with three bits in a single
			/// GetFlag call.
			/// </summary>
			ActiveCalendarOrGroup = 1,
			ActivitySelectionChanged = 2,
			CalendarGroupsChanged = 4,
			CalendarGroupsResolvedChanged = 8,
			CurrentDateChanged = 16,
			DataManagerChanged = 32,
			/// <summary>
			/// Unlike the other bits this one holds a value instead of pending work: the public
			/// IsAllDaySelection property returns it.
			/// </summary>
			IsAllDaySelection = 64,
			MergedScrollInfosChanged = 128,
			NotifyCurrentUserChange = 256,
			NotifyPanelVisibleDateChange = 512,
			/// <summary>
			/// Set only in the constructor's initial flags and cleared the first time VerifyState
			/// reaches its restore step, so the default selection is chosen at most once per
			/// control.
			/// </summary>
			RestoreSelectedTimeRange = 1024,
			SelectedTimeRangeChanged = 2048,
			SupportedActivityTypes = 4096,
			TimeslotPanelExtents = 8192,
			VisibleDatesChanged = 16384,
		}

		#endregion // InternalFlags

		#region Member Vars

		/// <summary>
		/// The Tag of template elements that are only measured.
		/// </summary>
		internal static readonly object MeasureOnlyItemId = new object();

		/// <summary>
		/// Combination of InternalFlags bits, read and written through GetFlag, SetFlag and
		/// QueueInvalidation.
		/// </summary>
		private InternalFlags _flags;
		private ResourceCalendar _activeCalendar;
		private CalendarGroupBase _activeGroup;
		private double _activityColumnHeight;
		private double _activityGutterHeight;
		/// <summary>
		/// Reset to null whenever SelectedActivities changes, together with queuing
		/// ActivitySelectionChanged.
		/// </summary>
		private DateRange? _activitySelectedTimeRange;
		/// <summary>
		/// Normalized copy of _selectedTimeRange, refreshed by the SelectedTimeRange setter before
		/// the all-day check runs.
		/// </summary>
		private DateRange? _cachedSelectedTimeRange;
		/// <summary>
		/// When set, VerifyState's restore step uses it in preference to the default first
		/// timeslot.
		/// </summary>
		private DateRange? _pendingSelectedTimeRange;
		private DateRange? _processedSelectedRange;
		private DateRange? _selectedTimeRange;
		private MergedScrollInfo _calendarGroupScrollInfo;
		private DateTime? _currentDate;
		private XamScheduleDataManager _dataManagerResolved;
		/// <summary>
		/// Bound to this control's Dispatcher with VerifyState as its work.
		/// </summary>
		private DeferredOperation _deferredValidationOperation;
		private ActivityDeletionHelper _deletionHelper;
		private List<CalendarHeaderArea> _groupHeaders;
		private List<CalendarGroupTimeslotArea> _groupTimeslots;
		private List<CalendarGroupWrapper> _groupWrappers;
		private ObservableCollectionExtended<ActivityBase> _selectedActivities;
		private Dictionary<Enum, double> _templateItemExtent;
		private List<TemplateItemSizeChangeHelper> _templateItems;
		private ScheduleTimeslotInfo _timeslotInfo;
		private List<TimeslotPanelBase> _timeslotPanels;
		private DateCollection _visibleDates;
		private WeekModeHelper _weekHelper;
		private CalendarGroupsController _calendarGroupsController;
		private object _supportedActivityTypes;
		/// <summary>
		/// VerifyState calls ProcessVerifyDataManager only while both this token and the resolved
		/// data manager are null.
		/// </summary>
		private object _verifyToken;
		/// <summary>
		/// Filled from the template's "RootPanel" part, and left null when the template lacks it,
		/// in which case the edit helper refuses time-selection drags and resizes.
		/// </summary>
		internal Panel _rootPanel;

		private readonly CalendarGroupCollection _calendarGroups;
		private readonly ObservableCollectionExtended<CalendarGroupBase> _calendarGroupsResolvedSource;
		private readonly ReadOnlyNotifyCollection<CalendarGroupBase> _calendarGroupsResolved;
		private readonly PropertyChangeListener<ScheduleControlBase> _listener;
		private readonly PropertyChangeListener<ScheduleControlBase> _dataManagerListener;
		/// <summary>
		/// Holds the control's in-place edit, drag and resize state; OnKeyDown and OnKeyUp feed it
		/// keys before the control handles them.
		/// </summary>
		private readonly ScheduleEditHelper _editHelper;
		/// <summary>
		/// Activities shown even though the data does not supply them; the edit helper removes an
		/// add-new activity here when its edit moves into a dialog.
		/// </summary>
		private readonly HashSet<ActivityBase> _extraActivities = new HashSet<ActivityBase>();
		private DateInfoProvider _dateInfoProvider;
		private TimeZoneInfoProvider _timeZoneInfoProvider;
		private CalendarDisplayMode _calendarDisplayMode;
		private Visibility _calendarHeaderAreaVisibilityResolved;
		private int _visibleCalendarCount;
		private object _defaultBrushProvider;
		/// <summary>
		/// Re-entrancy guard: a VerifyState call made while one is running returns at once.
		/// </summary>
		private bool _isVerifyingState;
		/// <summary>
		/// Nesting depth of BeginInit calls; VerifyState does nothing while it is above zero.
		/// </summary>
		private int _initializeCount;

		#endregion // Member Vars

		#region Constructor

		/// <param name="usesSingleTimeslotGroup">True if all visible dates share one set of timeslots.</param>
		/// <param name="timeslotInterval">The length of a timeslot.</param>
		protected ScheduleControlBase(bool usesSingleTimeslotGroup, TimeSpan timeslotInterval)
		{
			_listener = new PropertyChangeListener<ScheduleControlBase>(this, OnSubObjectChanged, true);
			// The lambda gets the control as its first argument and forwards only the property
			// name, so this listener reacts to named data-manager properties alone.
			_dataManagerListener = new PropertyChangeListener<ScheduleControlBase>(this, (c, sender, property, extraInfo) => c.OnDataManagerPropertyChanged(property), true);
			_timeslotInfo = new ScheduleTimeslotInfo(this, usesSingleTimeslotGroup, timeslotInterval);
			_visibleDates = new DateCollection();
			_visibleDates.CollectionChanged += this.OnVisibleDatesCollectionChanged;
			_selectedActivities = new ObservableCollectionExtended<ActivityBase>(false, false);
			_selectedActivities.CollectionChanged += this.OnSelectedActivitiesChanged;
			// Gives a way to run VerifyState later on the UI thread instead of within each change.
			_deferredValidationOperation = new DeferredOperation(this.Dispatcher, this.VerifyState);
			_calendarGroupScrollInfo = new MergedScrollInfo();
			_groupHeaders = new List<CalendarHeaderArea>();
			_groupTimeslots = new List<CalendarGroupTimeslotArea>();
			_groupWrappers = new List<CalendarGroupWrapper>();
			_templateItemExtent = new Dictionary<Enum, double>();
			_timeslotPanels = new List<TimeslotPanelBase>();
			_editHelper = new ScheduleEditHelper(this);
			_calendarGroups = new CalendarGroupCollection();
			// Changes in the control's own groups reach _listener through this collection, which
			// is why VerifyCalendarGroupsResolved skips adding the listener to each of them.
			_calendarGroups.PropChangeListeners.Add(_listener, false);
			_calendarGroupsController = new CalendarGroupsController(this);
			_calendarGroupsResolvedSource = new ObservableCollectionExtended<CalendarGroupBase>(false, false);
			_calendarGroupsResolved = new ReadOnlyNotifyCollection<CalendarGroupBase>(_calendarGroupsResolvedSource);
			// Appointments are the only supported activity type until something changes this
			// value.
			_supportedActivityTypes = ActivityType.Appointment;

			// Marks all the main parts stale at construction, so the first VerifyState resolves
			// the data manager, groups, dates, the active calendar and the initial selection from
			// scratch.
			_flags = InternalFlags.DataManagerChanged | InternalFlags.VisibleDatesChanged | InternalFlags.CurrentDateChanged
				| InternalFlags.CalendarGroupsChanged | InternalFlags.CalendarGroupsResolvedChanged | InternalFlags.ActiveCalendarOrGroup
				| InternalFlags.RestoreSelectedTimeRange;

			this.Loaded += this.OnLoaded;
		}

		#endregion // Constructor

		#region Dependency properties

		public static readonly DependencyProperty DataManagerProperty = DependencyProperty.Register("DataManager",
			typeof(XamScheduleDataManager), typeof(ScheduleControlBase), new PropertyMetadata(null, OnDataManagerChanged));

		/// <summary>
		/// The data manager that supplies the control's data.
		/// </summary>
		public XamScheduleDataManager DataManager
		{
			get { return (XamScheduleDataManager)this.GetValue(DataManagerProperty); }
			set { this.SetValue(DataManagerProperty, value); }
		}

		/// <summary>
		/// The public DataManager value becomes DataManagerResolved, whose setter does the hooking
		/// and invalidation.
		/// </summary>
		private static void OnDataManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ScheduleControlBase)d).DataManagerResolved = (XamScheduleDataManager)e.NewValue;
		}

		/// <summary>
		/// The key is internal, so only this assembly can set BlockingError; the public property
		/// exposes it read-only.
		/// </summary>
		internal static readonly DependencyPropertyKey BlockingErrorPropertyKey = DependencyProperty.RegisterReadOnly("BlockingError",
			typeof(DataErrorInfo), typeof(ScheduleControlBase), new PropertyMetadata(null, OnBlockingErrorChanged));

		public static readonly DependencyProperty BlockingErrorProperty = BlockingErrorPropertyKey.DependencyProperty;

		/// <summary>
		/// An error that keeps the control from working, or null.
		/// </summary>
		public DataErrorInfo BlockingError
		{
			get { return (DataErrorInfo)this.GetValue(BlockingErrorProperty); }
			internal set { this.SetValue(BlockingErrorPropertyKey, value); }
		}

		/// <summary>
		/// Each change of the error refreshes the visual state, which ChangeVisualState maps to
		/// "Blocked" or "Normal".
		/// </summary>
		private static void OnBlockingErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ScheduleControlBase)d).UpdateVisualState();
		}

		/// <summary>
		/// Raised up by one whenever the brushes of the control's colour scheme change, so that elements
		/// bound to it (see CreateBrushVersionBinding) fetch their brushes again.
		/// </summary>
		public static readonly DependencyProperty BrushVersionProperty = DependencyProperty.Register("BrushVersion",
			typeof(int), typeof(ScheduleControlBase), new PropertyMetadata(0));

		#endregion // Dependency properties

		#region Properties

		/// <summary>
		/// The control's own calendar groups; without any, the current user's calendar is shown.
		/// </summary>
		public CalendarGroupCollection CalendarGroups
		{
			get { return _calendarGroups; }
		}

		/// <summary>
		/// The calendar groups the control shows.
		/// </summary>
		public ReadOnlyNotifyCollection<CalendarGroupBase> CalendarGroupsResolved
		{
			get { return _calendarGroupsResolved; }
		}

		public XamScheduleDataManager DataManagerResolved
		{
			get { return _dataManagerResolved; }
			// The old manager is unhooked before the field changes, so listeners never stay on a
			// manager that is no longer used.
			private set
			{
				if (value == _dataManagerResolved)
					return;

				if (_dataManagerResolved != null)
					this.Unhook(_dataManagerResolved);

				_dataManagerResolved = value;

				if (value != null)
					this.Hook(value);

				// Null resources are passed when there is no manager, so the groups controller has
				// nothing left to build groups from.
				_calendarGroupsController.SetResources(value != null ? value.ResourceItems : null);

				// Copied once at assignment; later changes of the manager's error do not reach
				// this property through this setter.
				this.BlockingError = value != null ? value.BlockingError : null;

				// When the colour scheme is not a CalendarColorScheme the brush provider and
				// scroll bar style are cleared to null.
				CalendarColorScheme colorScheme = value != null ? value.ColorSchemeResolved as CalendarColorScheme : null;
				this.DefaultBrushProvider = colorScheme != null ? colorScheme.DefaultBrushProvider : null;
				this.ScrollBarStyle = colorScheme != null ? colorScheme.ScrollBarStyle : null;

				// Resolved groups and the current date depend on the manager, so they are queued
				// together with the manager itself.
				this.QueueInvalidation(InternalFlags.DataManagerChanged | InternalFlags.CalendarGroupsResolvedChanged | InternalFlags.CurrentDateChanged);
			}
		}

		public ResourceCalendar ActiveCalendar
		{
			get { return _activeCalendar; }
			set
			{
				if (value == _activeCalendar)
					return;

				ResourceCalendar oldValue = _activeCalendar;
				_activeCalendar = value;

				// the active group is the one holding the active calendar, which becomes its selection
				if (value != null && (_activeGroup == null || !_activeGroup.Contains(value)))
					this.ActiveGroup = _calendarGroupsResolved.FirstOrDefault(g => g.Contains(value));

				// When no resolved group contains the calendar, ActiveGroup becomes null and no
				// group selection is updated. Otherwise, if the calendar lies in group B while
				// group A is active, ActiveGroup switches to B first, B.SelectedCalendar is set,
				// and only then is OnActiveCalendarChanged called.
				if (value != null && _activeGroup != null && _activeGroup.SelectedCalendar != value)
					_activeGroup.SelectedCalendar = value;

				this.QueueInvalidation(InternalFlags.ActiveCalendarOrGroup);
				this.OnActiveCalendarChanged(oldValue, value);
			}
		}

		/// <summary>
		/// Raised when <see cref="ActiveCalendar"/> changes.
		/// </summary>
		public event RoutedPropertyChangedEventHandler<ResourceCalendar> ActiveCalendarChanged;

		public CalendarGroupBase ActiveGroup
		{
			get { return _activeGroup; }
			set
			{
				// Setting the group alone leaves ActiveCalendar as it is, even when the calendar
				// is not in the new group.
				if (value == _activeGroup)
					return;

				CalendarGroupBase oldValue = _activeGroup;
				_activeGroup = value;

				this.QueueInvalidation(InternalFlags.ActiveCalendarOrGroup);
				this.OnActiveGroupChanged(oldValue, value);
			}
		}

		internal double ActivityColumnHeight
		{
			get { return _activityColumnHeight; }
			set
			{
				// Compared exactly, so any change of the double, however small, queues
				// TimeslotPanelExtents.
				if (value != _activityColumnHeight)
				{
					_activityColumnHeight = value;
					this.QueueInvalidation(InternalFlags.TimeslotPanelExtents);
				}
			}
		}

		internal double ActivityGutterHeight
		{
			get { return _activityGutterHeight; }
			set
			{
				if (value != _activityGutterHeight)
				{
					_activityGutterHeight = value;
					this.QueueInvalidation(InternalFlags.TimeslotPanelExtents);
				}
			}
		}

		/// <summary>How the calendars of a group are shown.</summary>
		public CalendarDisplayMode CalendarDisplayMode
		{
			get { return _calendarDisplayMode; }
			set
			{
				if (value != _calendarDisplayMode)
				{
					_calendarDisplayMode = value;
					// Invalidates the groups instead of queuing a flag, since the display mode
					// changes how groups are laid out.
					this.InvalidateCalendarGroups();
				}
			}
		}

		internal CalendarDisplayMode CalendarDisplayModeResolved
		{
			// Returns the stored mode unchanged.
			get { return _calendarDisplayMode; }
		}

		public Visibility CalendarHeaderAreaVisibilityResolved
		{
			get { return _calendarHeaderAreaVisibilityResolved; }
			internal set { _calendarHeaderAreaVisibilityResolved = value; }
		}

		/// <summary>The logical date of today while it is visible, else null.</summary>
		internal DateTime? CurrentLogicalDate
		{
			get { return _currentDate; }
			set
			{
				if (value == _currentDate)
					return;

				_currentDate = value;

				// Every group wrapper is told of the new date before the control's own
				// OnCurrentDateChanged runs.
				foreach (CalendarGroupWrapper wrapper in _groupWrappers)
					wrapper.OnTodayChanged(value);

				this.OnCurrentDateChanged();
			}
		}

		internal DateInfoProvider DateInfoProviderResolved
		{
			// Created on first use from the culture current at that moment; later culture changes
			// do not replace it.
			get { return _dateInfoProvider ?? (_dateInfoProvider = new DateInfoProvider(CultureInfo.CurrentCulture)); }
		}

		internal TimeZoneInfoProvider TimeZoneInfoProviderResolved
		{
			// Created lazily on first read and kept for the control's lifetime.
			get { return _timeZoneInfoProvider ?? (_timeZoneInfoProvider = new TimeZoneInfoProvider()); }
		}

		internal object DefaultBrushProvider
		{
			get { return _defaultBrushProvider; }
			set
			{
				// Reference comparison: assigning a different provider raises BrushVersion by one,
				// say from 3 to 4, even if it holds the same brushes.
				if (value != _defaultBrushProvider)
				{
					_defaultBrushProvider = value;
					this.SetValue(BrushVersionProperty, (int)this.GetValue(BrushVersionProperty) + 1);
				}
			}
		}

		public Style ScrollBarStyle { get; set; }

		internal ScheduleEditHelper EditHelper
		{
			get { return _editHelper; }
		}

		/// <summary>The activities shown though not in the data, such as one being added.</summary>
		internal ICollection<ActivityBase> ExtraActivities
		{
			get { return _extraActivities; }
		}

		public bool IsAllDaySelection
		{
			get { return this.GetFlag(InternalFlags.IsAllDaySelection); }
		}

		internal bool IsVerifyGroupsPending
		{
			get { return this.GetFlag(InternalFlags.CalendarGroupsChanged); }
		}

		internal bool IsVerifyingState
		{
			get { return _isVerifyingState; }
		}

		internal bool ShouldReinitializeGroups
		{
			get { return this.GetFlag(InternalFlags.ActiveCalendarOrGroup | InternalFlags.SupportedActivityTypes | InternalFlags.CurrentDateChanged); }
		}

		public IList<ActivityBase> SelectedActivities
		{
			get { return _selectedActivities; }
		}

		/// <summary>
		/// The selected range of time; it may be reversed when it was selected backwards.
		/// </summary>
		public DateRange? SelectedTimeRange
		{
			get { return _selectedTimeRange; }
			set
			{
				// A write of the current value neither refreshes the cache nor queues
				// SelectedTimeRangeChanged.
				if (value == _selectedTimeRange)
					return;

				_selectedTimeRange = value;
				// A reversed value such as 10:00 to 09:00 is cached as 09:00 to 10:00, and the
				// all-day check then runs on the new value.
				_cachedSelectedTimeRange = this.SelectedTimeRangeNormalized;
				this.VerifyIsAllDaySelection();
				this.QueueInvalidation(InternalFlags.SelectedTimeRangeChanged);
			}
		}

		internal DateRange? SelectedTimeRangeNormalized
		{
			// Null stays null; otherwise DateRange.Normalize orders the ends without changing
			// _selectedTimeRange.
			get { return _selectedTimeRange.HasValue ? DateRange.Normalize(_selectedTimeRange.Value) : (DateRange?)null; }
		}

		internal ScheduleTimeslotInfo TimeslotInfo
		{
			get { return _timeslotInfo; }
		}

		internal int VisibleCalendarCount
		{
			get { return _visibleCalendarCount; }
			set { _visibleCalendarCount = value; }
		}

		/// <summary>The logical dates the control shows.</summary>
		public DateCollection VisibleDates
		{
			get { return _visibleDates; }
		}

		internal WeekModeHelper WeekHelper
		{
			get { return _weekHelper; }
		}

		#endregion // Properties

		#region Logical dates

		internal DateTime ConvertToLogicalDate(DateTime date)
		{
			TimeSpan offset, duration;
			this.GetLogicalDayInfo(out offset, out duration);

			// The offset is taken away before the time is truncated: with a 6-hour offset, 03:00
			// becomes 21:00 of the previous day, so the logical date is the day before.
			return date.Subtract(offset).Date;
		}

		/// <summary>The range moved back by the logical day's offset, so that its dates are logical dates.</summary>
		internal DateRange ConvertToLogicalDate(DateRange range)
		{
			TimeSpan offset, duration;
			this.GetLogicalDayInfo(out offset, out duration);

			// Unlike the DateTime overload, the times are kept instead of being truncated to
			// dates.
			return new DateRange(range.Start.Subtract(offset), range.End.Subtract(offset));
		}

		internal DateTime ConvertFromLogicalDate(DateTime date)
		{
			TimeSpan offset, duration;
			this.GetLogicalDayInfo(out offset, out duration);

			// Adds the offset without truncating, reversing the shift done by
			// ConvertToLogicalDate.
			return date.Add(offset);
		}

		internal DateRange ConvertFromLogicalDate(DateRange range)
		{
			TimeSpan offset, duration;
			this.GetLogicalDayInfo(out offset, out duration);

			return new DateRange(range.Start.Add(offset), range.End.Add(offset));
		}

		/// <summary>
		/// True when the range covers whole logical days.
		/// </summary>
		internal bool CalculateIsAllDaySelection(DateRange? range)
		{
			if (range == null)
				return false;

			// The range is normalized first, so a backwards selection gives the same answer as a
			// forward one.
			DateRange logical = this.ConvertToLogicalDate(DateRange.Normalize(range.Value));

			// With a 6-hour offset, 06:00 to 06:00 the next day becomes 00:00 to 00:00 in logical
			// time and counts as all-day, while an empty range never does.
			return !logical.IsEmpty && logical.Start.TimeOfDay == TimeSpan.Zero && logical.End.TimeOfDay == TimeSpan.Zero;
		}

		/// <summary>
		/// The selection made when a logical date becomes selected: its first timeslot.
		/// </summary>
		internal DateRange GetDefaultSelectedRange(DateTime logicalDate)
		{
			// The logical day is turned into real times first, so its first timeslot starts at the
			// day's offset; the whole day is returned when no timeslot covers that start.
			DateRange day = this.ConvertFromLogicalDate(new DateRange(logicalDate.Date, logicalDate.Date.AddDays(1)));

			return _timeslotInfo.GetTimeslotRange(day.Start) ?? day;
		}

		/// <summary>
		/// The timeslot next to the range in the direction: before it for left and up, after it for right
		/// and down; null when there is none.
		/// </summary>
		internal virtual DateRange? GetTimeslotRangeInDirection(SpatialDirection direction, bool extendSelection, DateRange range)
		{
			// DateRange is a struct parameter, so this normalizes only the local copy and the
			// caller's range is left as it was.
			range.Normalize();

			// Uses the instant just before Start to find the preceding timeslot; nothing lies
			// before DateTime.MinValue, so null is returned there.
			if (direction == SpatialDirection.Left || direction == SpatialDirection.Up)
				return range.Start > DateTime.MinValue ? _timeslotInfo.GetTimeslotRange(ScheduleUtilities.GetNonInclusiveEnd(range.Start)) : null;

			// End is the first instant after the range, so its timeslot is the one following the
			// range.
			return _timeslotInfo.GetTimeslotRange(range.End);
		}

		/// <summary>
		/// True when the timeslots of the two sorted logical dates belong to different groups: they are not
		/// consecutive days.
		/// </summary>
		internal bool IsTimeslotRangeGroupBreak(DateTime previous, DateTime next)
		{
			// Adds one day through the date provider and compares dates: consecutive days give
			// false, while a gap of one or more days gives true.
			return this.DateInfoProviderResolved.AddDays(previous.Date, 1) != next.Date;
		}

		/// <summary>
		/// Brings the visible dates to the selection: when its first logical date is not visible, the
		/// selection's logical dates are shown instead.
		/// </summary>
		internal virtual void UpdateVisibleDatesForSelectedRangeOverride(DateRange? oldRange, DateRange newRange)
		{
			DateRange logical = this.ConvertToLogicalDate(DateRange.Normalize(newRange));

			// Nothing changes while the selection's first logical date is already visible.
			if (_visibleDates.ContainsDate(logical.Start))
				return;

			List<DateTime> dates = new List<DateTime>();
			// The last date is the day holding the final instant before End, so a selection ending
			// at midnight does not pull in the following day; an empty range shows only its start
			// day.
			DateTime last = logical.IsEmpty ? logical.Start.Date : ScheduleUtilities.GetNonInclusiveEnd(logical.End).Date;

			for (DateTime date = logical.Start.Date; date <= last; date = date.AddDays(1))
				dates.Add(date);

			// Replaces all visible dates at once instead of adding them one by one.
			_visibleDates.ReInitialize(dates);
		}

		/// <summary>
		/// Makes sure some date is visible: the selection's, else today's.
		/// </summary>
		internal virtual void VerifyVisibleDatesOverride()
		{
			// Existing visible dates are kept; a date is added only when the collection is empty.
			if (_visibleDates.Count > 0)
				return;

			DateRange? selection = this.SelectedTimeRangeNormalized;
			// The selection's start wins over the current time, and GetActivatableDate may then
			// adjust the chosen date before it is added.
			DateTime date = selection.HasValue ? this.ConvertToLogicalDate(selection.Value.Start) : this.ConvertToLogicalDate(DateTime.Now);

			_visibleDates.Add(this.GetActivatableDate(date));
		}

		#endregion // Logical dates

		#region Verification

		/// <summary>
		/// Brings the control's state up to date with everything that changed since the last call.
		/// </summary>
		public void VerifyState()
		{
			// Calls made during initialization or during another verification return without doing
			// anything; EndInit queues an asynchronous verification for the first of these cases.
			if (_isVerifyingState || _initializeCount > 0)
				return;

			_isVerifyingState = true;

			try
			{
				this.VerifyDataManagerResolved();

				if (_dataManagerResolved == null && _verifyToken == null)
					this.ProcessVerifyDataManager();

				this.VerifyCalendarGroupsResolved();
				this.VerifyStateOverride();

				if (this.GetFlag(InternalFlags.RestoreSelectedTimeRange))
				{
					// The flag is cleared before the restore, so the restore step is never
					// attempted again, even if the later steps throw.
					this.SetFlag(InternalFlags.RestoreSelectedTimeRange, false);

					// the selection of the deleted activities, else the first timeslot of today or of the first visible date
					DateTime today = this.ConvertToLogicalDate(DateTime.Now);

					// With no selection and visible dates of a week that includes today, the first
					// timeslot of today is selected; if today is not shown, the first visible date
					// is used.
					if (!this.SelectedTimeRange.HasValue && _visibleDates.Count > 0)
						this.SetInitialSelectedTimeRange(_pendingSelectedTimeRange ?? this.GetDefaultSelectedRange(_visibleDates.ContainsDate(today) ? today : _visibleDates[0]));
				}

				this.VerifyUIState();
				this.ChangeVisualState(false);
			}
			finally
			{
				// Cleared in finally, so an exception does not leave the control refusing all
				// later verification.
				_isVerifyingState = false;
			}
		}

		// takes the calendar groups from their provider
		private void VerifyCalendarGroupsResolved()
		{
			if (!this.GetFlag(InternalFlags.CalendarGroupsResolvedChanged))
				return;

			this.SetFlag(InternalFlags.CalendarGroupsResolvedChanged, false);

			IList<CalendarGroupBase> groups = _calendarGroupsController.GetCalendarGroups();

			// Nothing is rebuilt when the provider returns the same groups, and
			// CalendarGroupsChanged is then left as it was.
			if (!ScheduleUtilities.AreEqual(groups, _calendarGroupsResolvedSource, null))
			{
				// Listeners come off the old set before the collection is reinitialized, and only
				// then are they added to the new groups.
				foreach (CalendarGroupBase group in _calendarGroupsResolvedSource)
					ScheduleUtilities.RemoveListener(group, _listener);

				_calendarGroupsResolvedSource.ReInitialize(groups);

				// the control's own groups already reach the listener through their collection
				if (groups != _calendarGroups)
				{
					foreach (CalendarGroupBase group in groups)
						ScheduleUtilities.AddListener(group, _listener, false);
				}

				this.SetFlag(InternalFlags.CalendarGroupsChanged, true);
			}
		}

		internal void ChangeVisualState(bool useTransitions)
		{
			// "Blocked" is shown whenever BlockingError is non-null, otherwise "Normal".
			VisualStateManager.GoToState(this, this.BlockingError != null ? "Blocked" : "Normal", useTransitions);
		}

		internal CalendarGroupWrapper CreateCalendarGroupWrapper(CalendarGroupBase group)
		{
			return new CalendarGroupWrapper(this, group);
		}

		internal void OnDeletionEnded(ActivityDeletionHelper helper)
		{
			this.OnRecurrenceDeletionEnded(helper);
		}

		private void Hook(XamScheduleDataManager dataManager)
		{
			// _listener receives general sub-object changes, while _dataManagerListener handles
			// only the named manager properties in OnDataManagerPropertyChanged.
			ScheduleUtilities.AddListener(dataManager, _listener, false);
			ScheduleUtilities.AddListener(dataManager, _dataManagerListener, false);

			// Settings and the colour scheme can be null, so each is hooked only when present.
			if (dataManager.Settings != null)
				ScheduleUtilities.AddListener(dataManager.Settings, _listener, false);

			if (dataManager.ColorSchemeResolved != null)
				ScheduleUtilities.AddListener(dataManager.ColorSchemeResolved, _listener, false);
		}

		/// <summary>
		/// Mirrors Hook step by step, so a Hook followed by an Unhook on the same objects leaves no
		/// listener behind.
		/// </summary>
		private void Unhook(XamScheduleDataManager dataManager)
		{
			ScheduleUtilities.RemoveListener(dataManager, _listener);
			ScheduleUtilities.RemoveListener(dataManager, _dataManagerListener);

			if (dataManager.Settings != null)
				ScheduleUtilities.RemoveListener(dataManager.Settings, _listener);

			if (dataManager.ColorSchemeResolved != null)
				ScheduleUtilities.RemoveListener(dataManager.ColorSchemeResolved, _listener);
		}

		// the data manager's sub-objects are listened to while they belong to it
		private void OnDataManagerPropertyChanged(string property)
		{
			if (property == "Settings" || property == "ColorSchemeResolved")
			{
				// the listeners are added again, to the new settings or colour scheme
				this.Unhook(_dataManagerResolved);
				this.Hook(_dataManagerResolved);
			}
			else if (property == "ResourceItems")
			{
				// New resources lead to new resolved groups, so that rebuild is queued.
				_calendarGroupsController.SetResources(_dataManagerResolved.ResourceItems);
				this.QueueInvalidation(InternalFlags.CalendarGroupsResolvedChanged);
			}
		}

		private void OnSelectedActivitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any change to the selected activities, whatever kind it is, drops the cached time
			// range.
			_activitySelectedTimeRange = null;
			this.QueueInvalidation(InternalFlags.ActivitySelectionChanged);
		}

		private void OnVisibleDatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Null item lists become empty lists, so OnVisibleDatesChanged never receives null; a
			// reset therefore arrives with both lists empty.
			IList<DateTime> added = e.NewItems != null ? e.NewItems.Cast<DateTime>().ToList() : new List<DateTime>();
			IList<DateTime> removed = e.OldItems != null ? e.OldItems.Cast<DateTime>().ToList() : new List<DateTime>();

			// The timeslot groups follow the visible dates, so they are invalidated before the
			// change is passed on.
			_timeslotInfo.InvalidateGroupRanges();
			this.OnVisibleDatesChanged(added, removed);
		}

		#endregion // Verification

		#region Commands

		/// <summary>
		/// Runs the command; returns false when it could not.
		/// </summary>
		internal bool ExecuteCommand(ScheduleControlCommand command)
		{
			ActivityPresenter presenter;

			switch (command)
			{
				case ScheduleControlCommand.CreateInPlaceActivity:
					return this.BeginInPlaceCreate(ActivityType.Appointment, out presenter);

				case ScheduleControlCommand.DeleteSelectedActivities:
					// An empty selection fails instead of calling DeleteSelectedActivities.
					if (this.SelectedActivities.Count == 0)
						return false;

					this.DeleteSelectedActivities();
					return true;

				case ScheduleControlCommand.NavigateHome:
				case ScheduleControlCommand.NavigateEnd:
					return this.NavigateHomeEnd(command == ScheduleControlCommand.NavigateHome);

				case ScheduleControlCommand.NavigatePageUp:
				case ScheduleControlCommand.NavigatePageDown:
					// A page is as long as the visible dates: with 7 dates shown, page down moves
					// them 7 days forward and page up 7 days back.
					return this.ShiftVisibleDates(command == ScheduleControlCommand.NavigatePageDown ? _visibleDates.Count : -_visibleDates.Count);

				case ScheduleControlCommand.NextActivity:
				case ScheduleControlCommand.PreviousActivity:
					return this.NavigateActivities(command == ScheduleControlCommand.NextActivity);

				case ScheduleControlCommand.NextActivityFromGroup:
				case ScheduleControlCommand.PreviousActivityFromGroup:
					{
						bool next = command == ScheduleControlCommand.NextActivityFromGroup;
						CalendarGroupBase group = this.GetNextPreviousGroup(_activeGroup, next);

						// Fails when there is no other group or the calendar cannot be selected;
						// the activity selection is then left as it was.
						if (group == null || group == _activeGroup || !this.SelectCalendar(group.SelectedCalendar, true, group))
							return false;

						// the group changed; its first (or last) activity is selected when it has one
						this.SelectActivity(null, false);
						this.NavigateActivities(next);
						return true;
					}

				case ScheduleControlCommand.TimeslotAbove:
					return this.NavigateTimeslot(SpatialDirection.Up);

				case ScheduleControlCommand.TimeslotBelow:
					return this.NavigateTimeslot(SpatialDirection.Down);

				case ScheduleControlCommand.TimeslotLeft:
					return this.NavigateTimeslot(SpatialDirection.Left);

				case ScheduleControlCommand.TimeslotRight:
					return this.NavigateTimeslot(SpatialDirection.Right);

				case ScheduleControlCommand.TimeslotFirstDayOfWeek:
				case ScheduleControlCommand.TimeslotLastDayOfWeek:
					return this.GoFirstLastDayOfWeek(command == ScheduleControlCommand.TimeslotFirstDayOfWeek, true);

				case ScheduleControlCommand.VisibleDatesShiftWeekNext:
				case ScheduleControlCommand.VisibleDatesShiftWeekPrevious:
					return this.ShiftVisibleDates(command == ScheduleControlCommand.VisibleDatesShiftWeekNext ? 7 : -7);
			}

			// Commands that are not listed fail.
			return false;
		}

		// selects the first (or last) timeslot of the selection's logical day
		private bool NavigateHomeEnd(bool home)
		{
			DateRange? anchor = this.GetSelectionAnchor();

			if (anchor == null)
				return false;

			DateTime date = this.ConvertToLogicalDate(anchor.Value.Start);
			DateRange day = this.ConvertFromLogicalDate(new DateRange(date, date.AddDays(1)));

			// With Shift held the selection is extended instead of being replaced.
			return this.SetSelectedTimeRange(this.GetTimeslotFromSelection(day, home), PresentationUtilities.IsModifierPressed(ModifierKeys.Shift));
		}

		// moves the visible dates and the selection by the days
		private bool ShiftVisibleDates(int days)
		{
			if (_visibleDates.Count == 0 || days == 0)
				return false;

			List<DateTime> dates = _visibleDates.Select(d => d.AddDays(days)).ToList();
			DateRange allowed = this.GetMinMaxRange();

			// Dates must lie inside the allowed range, with its End also accepted; if any shifted
			// date fails, none of the dates or the selection is changed.
			if (dates.Any(d => !allowed.Contains(d) && d != allowed.End))
				return false;

			_visibleDates.ReInitialize(dates);

			DateRange? selection = this.SelectedTimeRange;

			// Both ends move by the same days, so a reversed selection stays reversed.
			if (selection.HasValue)
				this.SelectedTimeRange = new DateRange(selection.Value.Start.AddDays(days), selection.Value.End.AddDays(days));

			return true;
		}

		#endregion // Commands

		#region Base class overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_rootPanel = this.GetTemplateChild("RootPanel") as Panel;

			Canvas templatePanel = this.GetTemplateChild("TemplatePanel") as Canvas;

			if (templatePanel != null)
				this.InitializeTemplatePanel(templatePanel);

			this.ChangeVisualState(false);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// The edit helper sees keys first; an Escape it handles during an edit or drag never
			// reaches ProcessKeyDown.
			if (!e.Handled)
				_editHelper.OnKeyDown(e);

			if (!e.Handled)
				this.ProcessKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			if (!e.Handled)
				_editHelper.OnKeyUp(e);
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);

			// Walks up from the event source to the control, so the innermost time range area gets
			// the wheel first, and the walk stops as soon as one handles it.
			for (DependencyObject d = e.OriginalSource as DependencyObject; d != null && d != this && !e.Handled; d = VisualTreeHelper.GetParent(d))
			{
				ITimeRangeArea area = d as ITimeRangeArea;

				if (area != null)
					this.ProcessMouseWheel(area, e);
			}
		}

		#endregion // Base class overrides

		#region ISupportInitialize, ICommandTarget

		void ISupportInitialize.BeginInit()
		{
			_initializeCount++;
		}

		void ISupportInitialize.EndInit()
		{
			// Only the outermost EndInit queues verification, so nested BeginInit/EndInit pairs
			// lead to one verification pass.
			if (--_initializeCount == 0)
				this.QueueAsyncVerification();
		}

		bool ICommandTarget.SupportsCommand(ICommand command)
		{
			return this.SupportsCommand(command);
		}

		object ICommandTarget.GetParameter(CommandSource source)
		{
			return this.GetParameter(source);
		}

		#endregion // ISupportInitialize, ICommandTarget
	}
}
