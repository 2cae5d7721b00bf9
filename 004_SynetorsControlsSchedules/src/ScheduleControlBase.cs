using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Synetors.Collections;
using Synetors.Controls.Primitives;
using Synetors.Controls.Schedules;
using Synetors.Controls.Schedules.Primitives;

namespace Synetors.Controls.Schedules
{		
	#region ScheduleControlBase
	/// <summary>
	/// The base class for schedule controls.
	/// </summary>
    public abstract partial class ScheduleControlBase : Control, IScheduleControl, ICommandTarget, ISupportInitialize
    {
		#region IScheduleControl Interface

		#region GetActivatableDate

		internal DateTime GetActivatableDate(DateTime date)
		{
			DateRange range;
			DateTime correctedDate;

			range = this.GetMinMaxRange();
			correctedDate = date;

			// Clamps a date into the allowed min/max range; a date outside it moves to the nearer
			// limit.
			if (range.Contains(date) == false)
			{
				if (date < range.Start)
					correctedDate = range.Start;
				else
					correctedDate = range.End;
			}

			return correctedDate;
		}

		#endregion // GetActivatableDate

		#region GetActivatableRange

		internal DateRange GetActivatableRange(DateRange range)
		{
			DateTime startDate = this.GetActivatableDate(range.Start);

			// An empty range stays empty: only its start is clamped.
			if (range.IsEmpty == true)
				return new DateRange(startDate);

			DateTime endDate = this.GetActivatableDate(range.End);

			return new DateRange(startDate, endDate);
		}

		#endregion // GetActivatableRange

		#region GetActivityNavigationList

		internal virtual List<Tuple<ScheduleActivityPanel, DateRange?>> GetActivityNavigationList(CalendarGroupBase group)
		{
			List<ScheduleActivityPanel> panels = this.GetActivityPanels(group, true);
			var list = new List<Tuple<ScheduleActivityPanel, DateRange?>>();

			foreach (ScheduleActivityPanel panel in panels)
				list.Add(Tuple.Create(panel, default(DateRange?)));

			return list;
		} 

		#endregion // GetActivityNavigationList

		#region GetActivityPanels

		internal List<ScheduleActivityPanel> GetActivityPanels(CalendarGroupBase group, bool sort)
		{
			List<ScheduleActivityPanel> activityPanels = new List<ScheduleActivityPanel>();

			if (group != null)
			{
				foreach (TimeslotPanelBase timeslotPanel in _timeslotPanels)
				{
					ScheduleActivityPanel activityPanel = timeslotPanel as ScheduleActivityPanel;
					// Panels with no timeslots are left out, so sorting never reaches a
					// TimeslotRange that has no value.
					if (activityPanel != null && activityPanel.TimeslotCount > 0)
					{
						AdapterActivitiesProvider adapterProvider = activityPanel.ActivityProvider;
						if (adapterProvider != null && adapterProvider.ActivityOwner == group)
						{
							activityPanels.Add(activityPanel);
						}
					}
				}

				if (sort)
				{
					activityPanels.Sort((ScheduleActivityPanel ap1, ScheduleActivityPanel ap2) =>
					{
						// Sort order: earlier start first; for equal starts the later end first,
						// so the panel covering more comes ahead of one nested inside it.
						DateRange ar1 = ap1.TimeslotRange.Value, ar2 = ap2.TimeslotRange.Value;

						int rangeCompare = ar1.Start.CompareTo(ar2.Start);
						if (rangeCompare == 0)
							rangeCompare = ar2.End.CompareTo(ar1.End);

						// same range; try going by the timeslot interval
						if (rangeCompare == 0)
							rangeCompare = ap2.TimeslotInterval.CompareTo(ap1.TimeslotInterval);

						return rangeCompare;
					});
				}
			}

			return activityPanels;
		} 

		#endregion // GetActivityPanels

		#region GetActivityPresenter

		internal ActivityPresenter GetActivityPresenter(ActivityBase activity)
		{
			foreach (TimeslotPanelBase timeslotPanel in _timeslotPanels)
			{
				ScheduleActivityPanel activityPanel = timeslotPanel as ScheduleActivityPanel;
				if (activityPanel != null)
				{
					ActivityPresenter presenter = activityPanel.GetActivityPresenter(activity);
					if (presenter != null)
						return presenter;
				}
			}

			return null;
		} 

		#endregion // GetActivityPresenter

		#region GetCalendarGroups

		internal IList<CalendarGroupBase> GetCalendarGroups()
		{
			return this.CalendarGroupsResolved;
		} 

		#endregion // GetCalendarGroups

		#region GetKeyCommand

		internal virtual ScheduleControlCommand? GetKeyCommand(KeyEventArgs e)
		{
			Key key = PresentationUtilities.GetKey(e);

			switch (key)
			{
				case Key.Enter:
					// Enter creates an in-place activity only when no modifier key is pressed.
					if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.None))
						return ScheduleControlCommand.CreateInPlaceActivity;

					break;

				case Key.Delete:
					return ScheduleControlCommand.DeleteSelectedActivities;

				case Key.End:
				case Key.Home:
					// Alt+Home/End jumps within the current week. Without Alt the keys go to the
					// home or end position.
					if (PresentationUtilities.IsModifierPressed(ModifierKeys.Alt))
						return key == Key.Home ?
						ScheduleControlCommand.TimeslotFirstDayOfWeek : ScheduleControlCommand.TimeslotLastDayOfWeek;
					else
						return key == Key.Home ?
						ScheduleControlCommand.NavigateHome : ScheduleControlCommand.NavigateEnd;

				case Key.PageUp:
					return ScheduleControlCommand.NavigatePageUp;

				case Key.PageDown:
					return ScheduleControlCommand.NavigatePageDown;

				case Key.Down:
				case Key.Up:
				case Key.Left:
				case Key.Right:
					// Alt+Up/Down shifts the visible dates by a week. Alt+Left/Right returns
					// nothing, because the Shift-only check below fails when Alt is down.
					if (PresentationUtilities.IsModifierPressed(ModifierKeys.Alt))
					{
						if (key == Key.Up)
							return ScheduleControlCommand.VisibleDatesShiftWeekPrevious;
						else if (key == Key.Down)
							return ScheduleControlCommand.VisibleDatesShiftWeekNext;
					}

					if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.Shift))
					{
						switch (key)
						{
							case Key.Up:
								return ScheduleControlCommand.TimeslotAbove;
							case Key.Down:
								return ScheduleControlCommand.TimeslotBelow;
							case Key.Left:
								return ScheduleControlCommand.TimeslotLeft;
							case Key.Right:
								return ScheduleControlCommand.TimeslotRight;
						}
					}
					break;

				case Key.Tab:
					// Ctrl+Tab moves between groups, Tab alone moves between activities. In both
					// cases Shift goes backward.
					if (PresentationUtilities.IsModifierPressed(ModifierKeys.Control, ModifierKeys.Shift))
						return PresentationUtilities.IsModifierPressed(ModifierKeys.Shift, ModifierKeys.Control) ? ScheduleControlCommand.PreviousActivityFromGroup : ScheduleControlCommand.NextActivityFromGroup;

					if (PresentationUtilities.HasNoOtherModifiers(ModifierKeys.Shift))
						return PresentationUtilities.IsModifierPressed(ModifierKeys.Shift, ModifierKeys.Control) ? ScheduleControlCommand.PreviousActivity : ScheduleControlCommand.NextActivity;
					break;
			}

			return null;
		} 

		#endregion // GetKeyCommand

		#region GetLogicalDayInfo

		internal void GetLogicalDayInfo(out TimeSpan offset, out TimeSpan duration)
		{
			offset = TimeSpan.Zero;
			// Without a data manager a logical day starts at midnight and lasts 24 hours.
			duration = TimeSpan.FromDays(1);

			XamScheduleDataManager dataManager = this.DataManagerResolved;
			if (dataManager != null)
			{
				offset = dataManager.LogicalDayOffset;
				duration = dataManager.LogicalDayDuration;
			}
		}

		#endregion // GetLogicalDayInfo

		#region GetMinMaxRange

		internal DateRange GetMinMaxRange()
		{
			XamScheduleDataManager dataManager = this.DataManagerResolved;
			ScheduleSettings settings = dataManager != null ? dataManager.Settings : null;
			DateInfoProvider provider = this.DateInfoProviderResolved;
			DateRange range;

			if (settings != null)
				range = new DateRange(settings.MinDate ?? provider.MinSupportedDateTime, settings.MaxDate ?? provider.MaxSupportedDateTime);
			else
				range = DateRange.Infinite;

			// Normalize makes sure Start is not after End, and the time is removed so the limits
			// are whole dates.
			range.Normalize();

			// always remove the time, since it's not applicable
			range.RemoveTime();

			return range;
		}

		#endregion // GetMinMaxRange

		#region GetNavigationTimeslot

		internal DateRange GetNavigationTimeslot(SpatialDirection direction, bool extendSelection, DateRange source)
		{
			DateRange timeslot;

			// if extending the selection, compute the new range from the source. 
			if (extendSelection)
			{
				// Start <= End marks a selection made forward. Extending moves its far end, so the
				// timeslot is taken from the end when forward and from the start when backward.
				bool useStart = source.Start <= source.End;
				timeslot = this.GetTimeslotFromSelection(source, useStart == false);
			}
			else
			{
				// otherwise, use the source range entirely and get the timeslot starting/following it and return that instead
				timeslot = DateRange.Normalize(source);
				bool belowOrLeft = direction == SpatialDirection.Left || direction == SpatialDirection.Up;
				// Without extending, the move starts from the edge facing the direction: the start
				// for Left/Up, the end for Right/Down.
				timeslot = this.GetTimeslotFromSelection(source, belowOrLeft);
			}

			return timeslot;
		}

		#endregion // GetNavigationTimeslot

		#region GetNowTimeAdjustment

		internal virtual TimeSpan GetNowTimeAdjustment()
		{
			return TimeSpan.Zero;
		} 
		#endregion // GetNowTimeAdjustment

		#region GetParameter

		internal virtual object GetParameter(CommandSource source)
		{
			if (source.Command is ScheduleControlCommandBase)
				return this;

			return null;
		} 

		#endregion // GetParameter

		#region GetSelectedTimeRangeForNavigation

		internal DateRange? GetSelectedTimeRangeForNavigation()
		{
			DateRange? source = this.SelectedTimeRange;

			// if there's no selected time range... just in case even though we should always have one,
			// use the active activity's range
			if (source == null)
				source = this.GetActivitySelectedTimeRange();

			return source;
		} 

		#endregion // GetSelectedTimeRangeForNavigation

		#region GetSelectionAnchor

		internal DateRange? GetSelectionAnchor()
		{
			return this.GetSelectionAnchor(this.GetSelectedTimeRangeForNavigation());
		} 

        internal DateRange? GetSelectionAnchor(DateRange? selection)
		{
			if (selection == null)
				return null;

			DateRange range = selection.Value;
			bool useStart = range.Start <= range.End;

			return this.GetTimeslotFromSelection(range, useStart);
		} 

		#endregion // GetSelectionAnchor

		#region GetTimeslotFromSelection

		internal virtual DateRange GetTimeslotFromSelection(DateRange selection, bool fromStart)
		{
			selection.Normalize();
			// A forward selection is keyed by its start; a backward one by the last instant inside
			// it, because the end is exclusive and would fall in the following timeslot. An empty
			// selection has only a start, so it always uses the start.
			DateTime key = fromStart || selection.IsEmpty ? selection.Start : ScheduleUtilities.GetNonInclusiveEnd(selection.End);

            DateRange? timeslotRange = this.TimeslotInfo.GetTimeslotRange(key);
            // When no timeslot covers the key, the normalized selection itself is returned, so
            // callers always get a range back.
            if (timeslotRange == null)
                return selection;

            return timeslotRange.Value;
		} 

		#endregion // GetTimeslotFromSelection

		#region GetResolvedCalendarHeaderAreaVisibility

		internal virtual Visibility GetResolvedCalendarHeaderAreaVisibility()
		{
			CalendarDisplayMode calendarDisplayMode = this.CalendarDisplayModeResolved;

			// In Overlay mode the header area is hidden only when a single calendar is visible; in
			// Merged mode it is always hidden.
			if (calendarDisplayMode == CalendarDisplayMode.Overlay && this.VisibleCalendarCount == 1) 
				return Visibility.Collapsed;

			if (calendarDisplayMode == CalendarDisplayMode.Merged)
				return Visibility.Collapsed;

			return Visibility.Visible;
		} 

		#endregion //GetResolvedCalendarHeaderAreaVisibility

		#region GetTemplateItemExtent

		internal double GetTemplateItemExtent(Enum itemId)
		{
			double extent;

			// NaN means no extent has been recorded for this item.
			if (_templateItemExtent.TryGetValue(itemId, out extent) == false)
				extent = double.NaN;

			return extent;
		} 
		#endregion //GetTemplateItemExtent

		#region GetTimeslotScrollInfo

		internal virtual ScrollInfo GetTimeslotScrollInfo(TimeslotPanelBase panel)
		{
			return null;
		} 

		#endregion // GetTimeslotScrollInfo

		#endregion // IScheduleControl Interface

		#region GoFirstLastDayOfWeek

		internal bool GoFirstLastDayOfWeek(bool first, bool checkModifiers)
		{
			// get the source/dest range that represents the currently selected range
			DateRange? currentRange = this.GetSelectedTimeRangeForNavigation();

			// if this fails the source range implementation is different than expected
			DateRange? anchor = this.GetSelectionAnchor(currentRange);

			if (anchor == null)
				return false;

			CalendarHelper calHelper = this.DateInfoProviderResolved.CalendarHelper;

			// extend the selection if the shift key is pressed
			bool extendSelection = checkModifiers && PresentationUtilities.IsModifierPressed(ModifierKeys.Shift, ModifierKeys.Control);

			if (this.WeekHelper != null)
			{
				bool extendWeek = checkModifiers && PresentationUtilities.IsModifierPressed(ModifierKeys.Control, ModifierKeys.Shift);

				// With Ctrl pressed a null date is passed instead of the anchor date; otherwise
				// the anchor's start sets the week.
				DateTime? weekStartDate = this.WeekHelper.GetFirstLastDayInWeek(first, extendWeek ? (DateTime?)null : anchor.Value.Start);

				if (weekStartDate == null)
					return false;

				DateTime start = weekStartDate.Value;

				// The new selection is the whole single day that starts at the returned date.
				return this.SetSelectedTimeRange(new DateRange(start, calHelper.AddDays(start, 1)), extendSelection);
			}

			Collections.DateCollection visibleDates = this.VisibleDates;

			if (visibleDates.Count == 0)
				return false;

			visibleDates.Sort();

			DayOfWeek? startDay = ScheduleUtilities.GetFirstDayOfWeek(this.DataManagerResolved);

			DateTime anchorDate = this.ConvertToLogicalDate(anchor.Value.Start);

			int index;
			DateTime firstDateOfWeek = calHelper.GetFirstDayOfWeekForDate(anchorDate, startDay, out index);
			// firstDateOfWeek is the week's first day, counted from startDay, so its last day lies
			// 6 days on, whichever day of the week the anchor is.
			if (first == false)
				firstDateOfWeek = firstDateOfWeek.AddDays(6);

			// The range uses the converted date; the visible dates are checked with the logical
			// date.
			DateTime logicalDateOfWeek = firstDateOfWeek;
			firstDateOfWeek = this.ConvertFromLogicalDate(firstDateOfWeek);

			DateRange newRange = new DateRange(firstDateOfWeek, calHelper.AddDays(firstDateOfWeek, 1));

			// if we should bring a new date into view then update the dates first...
			if (visibleDates.Contains(logicalDateOfWeek) == false)
				this.UpdateVisibleDatesForSelectedRangeOverride(currentRange, newRange);

			// now we want the first/last timeslot in the week
			DateRange timeslot = this.GetTimeslotFromSelection(newRange, first);

			return this.SetSelectedTimeRange(timeslot, extendSelection);
		} 

		#endregion // GoFirstLastDayOfWeek

		#region InitializeActivityProviders

		internal virtual void InitializeActivityProviders(CalendarGroupWrapper wrapper)
		{
			foreach (var tsa in wrapper.GroupTimeslotArea.TimeslotAreas)
			{
				tsa.ActivityProvider.ActivityTypes = _supportedActivityTypes;
			}
		}

		#endregion // InitializeActivityProviders

		#region InitializeTemplatePanel

		internal virtual void InitializeTemplatePanel(Canvas templatePanel)
		{
			// A fixed sample appointment, used only to measure template sizes.
			Appointment sampleActivity = new Appointment
			{
				Id = "0",
				Subject = "Subject", 
				Description = "Description", 
					Location = "Location", 
					Start = new DateTime(2010, 1, 1, 9, 0, 0), 
					End = new DateTime(2010, 1, 1, 9, 30, 0) 
			};
			
			ISupportRecycling wrapper = new ActivityBaseAdapter( sampleActivity);
			ActivityPresenter sampleActivityPresenter = wrapper.CreateInstanceOfRecyclingElement() as ActivityPresenter;
			wrapper.OnElementAttached(sampleActivityPresenter);
			
			sampleActivityPresenter.IsSingleLineDisplay = true;

			// we don't want these elements and their sizes counted for real rows
			sampleActivityPresenter.Tag = MeasureOnlyItemId;

			templatePanel.Children.Add(sampleActivityPresenter);

			
			// measure the single line sizes
			this.TrackTemplateItem(sampleActivityPresenter, null, ScheduleControlTemplateValue.SingleLineApptHeight);

			MoreActivityIndicator indicator = new MoreActivityIndicator();
			indicator.Direction = MoreActivityIndicatorDirection.Down;
			templatePanel.Children.Add(indicator);

			// we don't want these elements and their sizes counted for real rows
			indicator.Tag = MeasureOnlyItemId;
			this.TrackTemplateItem(indicator, null, ScheduleControlTemplateValue.MoreActivityIndicatorHeight);
		}

		#endregion // InitializeTemplatePanel

		#region InvalidateCalendarGroups

		internal void InvalidateCalendarGroups()
		{
			this.QueueInvalidation(InternalFlags.CalendarGroupsChanged);
		} 

		#endregion // InvalidateCalendarGroups

		#region IsInitialActivityNavigationPanel

		internal virtual bool IsInitialActivityNavigationPanel(ScheduleActivityPanel panel, DateRange timeslotRange)
		{
			DateRange? panelRange = panel.TimeslotRange;

			if (panelRange == null)
				return false;

			return panelRange.Value.Contains(timeslotRange.Start);
		} 

		#endregion // IsInitialActivityNavigationPanel

		#region NavigateActivities

		internal virtual bool NavigateActivities(bool next)
		{
			// no-op if no activities are present
			int activitiesCount = this.SelectedActivities.Count;

			if (activitiesCount == 0)
			{
				if (this.SelectedTimeRange.HasValue == false)
					return false;
			}

			// Without an active group, the first resolved group is used.
			CalendarGroupBase group = this.ActiveGroup ?? this.CalendarGroupsResolved.FirstOrDefault();

			if (group == null)
				return false;

			List<Tuple<ScheduleActivityPanel, DateRange?>> navList = this.GetActivityNavigationList(group);

			ActivityBase activity = null;
			int currentIndex = -1;
			ScheduleActivityPanel activityPanel = null;

			// if there's no activity selected then we should take the selected 
			// timeslot range and navigate from that 
			if (activitiesCount == 0)
			{
				DateRange? selectedRange = this.SelectedTimeRange;
				DateRange timeslot = this.GetTimeslotFromSelection(selectedRange.Value, true);

				// find the first panel that corresponds to the activity area containing the 
				// selected timeslot
				for (int i = 0, count = navList.Count; i < count; i++)
				{
					var tuple = navList[i];

					if (this.IsInitialActivityNavigationPanel(tuple.Item1, timeslot))
					{
						currentIndex = i;
						break;
					}
				}

				// No panel contains the selected timeslot, so there is no starting point for
				// navigation.
				if (currentIndex < 0)
					return false; // first/last should have a match

				int first = currentIndex;
				// last is one step past the end of the list in the direction of travel, so the
				// loop stops before indexing out of range.
				int last = next ? navList.Count : -1;
				int step = next ? 1 : -1;

				for (int i = first; i != last; i += step)
				{
					var tuple = navList[i];
					ScheduleActivityPanel panel = tuple.Item1;
					activity = panel.GetNextActivity(timeslot.Start, tuple.Item2, next);

					if (activity != null)
					{
						activityPanel = panel;
						break;
					}
				}
			}
			else
			{
				// otherwise take the first selected activity and continue finding activities following the activity
				ActivityBase activityToMatch = this.SelectedActivities[0];
				bool isMatch = false;

				// go through the panels and see if this activity is in one of the panels
				for (int i = 0, count = navList.Count; i < count; i++)
				{
					var tuple = navList[i];
					activity = tuple.Item1.GetNextActivity(activityToMatch, next, tuple.Item2, out isMatch);

					if (isMatch)
					{
						if (activity != null)
							activityPanel = tuple.Item1;

						currentIndex = i;

						// remove the activity to match so that we will always stop at the next valid event
						activityToMatch = null;
						break;
					}
				}

				// if we hit this point it means that the activity was matched in some panel, but there was no activity beyond that point in that activity panel
				if (activity == null)
				{
					// if we found it then we should continue back and forward until we find the activity
					if (isMatch)
					{
						// go through the remaining panels and then the other groups
						do
						{
							// Start from the panel after (or before) the one that matched. When
							// the loop moves to another group, currentIndex is set to -1 or to
							// Count so that this step lands on that list's first or last element.
							int first = currentIndex + (next ? 1 : -1);
							int last = next ? navList.Count : -1;
							int step = next ? 1 : -1;

							for (int i = first; i != last; i += step)
							{
								var tuple = navList[i];
								activity = tuple.Item1.GetNextActivity(activityToMatch, next, tuple.Item2, out isMatch);

								if (activity != null)
								{
									activityPanel = tuple.Item1;
									break;
								}
							}

							if (activity != null)
								break;

							// well no matches so look at other groups
							group = this.GetNextPreviousGroup(group, next);
							navList = this.GetActivityNavigationList(group);
							currentIndex = next ? -1 : navList.Count;
						}
						while (group != null);
					}
				}
			}

			if (activity == null)
				return false;

			// if necessary select the appropriate calendar first
			if (activity.OwningCalendar != this.ActiveCalendar)
			{
				if (this.SelectCalendar(activity.OwningCalendar, true, group) == false)
					return false;
			}

			// and finally select the activity 
			bool selected = this.SelectActivity(activity, false);
			
			// and then bring the activity into view.
			if( selected && activityPanel != null )
				activityPanel.BringIntoView(activity, true);

			return selected;
		} 

		#endregion // NavigateActivities

		#region NavigateTimeslot

		internal virtual bool NavigateTimeslot(SpatialDirection direction)
		{
			// get the source/dest range that represents the currently selected range
			DateRange? currentRange = this.GetSelectedTimeRangeForNavigation();
			if (currentRange == null)
				return false;

			ScheduleUtilities.AdjustForFlowDirection( this.FlowDirection, ref direction );

			// extend the selection if the shift key is pressed
			bool extendSelection = PresentationUtilities.IsModifierPressed(ModifierKeys.Shift);

			// get the timeslot that represents the beginning or end of the current selection (depending on the direction)
			DateRange timeslot = this.GetNavigationTimeslot(direction, extendSelection, currentRange.Value);

			// get the next/previous timeslot from that anchor timeslot
			DateRange? newRange = this.GetTimeslotRangeInDirection(direction, extendSelection, timeslot);

			// if there is none then fail...
			if (newRange == null)
				return false;

			if (this.SetSelectedTimeRange(newRange.Value, extendSelection) == false)
				return false;

			return true;
		}

		#endregion // NavigateTimeslot

		#region OnActiveGroupChanged

		internal virtual void OnActiveGroupChanged(CalendarGroupBase oldGroup, CalendarGroupBase newGroup)
		{
			// derived instances can override this
		} 

		#endregion //OnActiveGroupChanged

		#region OnCurrentDateChanged

		internal virtual void OnCurrentDateChanged()
		{
			// nop in the base.
		}

		#endregion // OnCurrentDateChanged

		#region OnDayHeaderClicked

		internal virtual void OnDayHeaderClicked(DayHeaderBase header)
		{
		} 

		#endregion // OnDayHeaderClicked

		#region OnIsAllDaySelectionChanged

		internal virtual void OnIsAllDaySelectionChanged()
		{
			// nop in the base. 
		} 

		#endregion // OnIsAllDaySelectionChanged

		#region OnMergedScrollInfoChanged

		internal void OnMergedScrollInfoChanged()
		{
			this.QueueInvalidation(InternalFlags.MergedScrollInfosChanged);
		}

		#endregion // OnMergedScrollInfoChanged

		#region OnPreVerifyGroups

		internal virtual void OnPreVerifyGroups()
		{
			this.TimeslotInfo.VerifyGroupRanges();

			// We need to verify the active calendar/group is valid otherwise we could move to a
			// non-existent calendar within a valid group.
			//
			this.VerifyActiveCalendarGroup();
		} 

		#endregion // OnPreVerifyGroups

		#region OnPostVerifyGroups

		internal virtual void OnPostVerifyGroups()
		{
			// These flags are cleared only after verification has used them.
			this.SetFlag(InternalFlags.CurrentDateChanged, false);
			this.SetFlag(InternalFlags.ActiveCalendarOrGroup, false);
			this.SetFlag(InternalFlags.SupportedActivityTypes, false);
		}


		#endregion // OnPostVerifyGroups

		#region OnSubObjectChanged

		internal virtual void OnSubObjectChanged(object sender, string property, object extraInfo)
		{
			bool workingHourRelatedPropertyChange = false;
			
			bool firstDayOfWeekChange = false;

			InternalFlags additionalFlagInvalidations = 0;

			if (sender is XamScheduleDataManager)
			{
				if (property == "Settings")
				{
					// Replacing the settings object invalidates the groups, the data manager
					// state, working hours and the first day of week in one step.
					additionalFlagInvalidations = InternalFlags.CalendarGroupsChanged | InternalFlags.DataManagerChanged;
					firstDayOfWeekChange = true;
					workingHourRelatedPropertyChange = true;
				}
                else if (property == "BlockingError")
                {
					// In design mode the blocking error is cleared instead of copied from the data
					// manager.
					if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
						this.ClearValue(BlockingErrorPropertyKey);
					else
						this.BlockingError = ((XamScheduleDataManager)sender).BlockingError;
                }
				else if (property == "CurrentDate")
				{
					// we need to notify the panels that the current date changed without the visible date changing
					additionalFlagInvalidations = InternalFlags.CurrentDateChanged;
				}
				else if (property == "CurrentUser")
				{
					// if the calendar groups are generated from the current user's groups then we need to invalidate those as well
					if (_calendarGroupsController.CurrentProvider == CalendarGroupsProvider.CurrentUser || _calendarGroupsController.CurrentProvider == CalendarGroupsProvider.None)
						additionalFlagInvalidations = InternalFlags.CalendarGroupsResolvedChanged;

					// in addition we want to update the notifications for a change in the current user calendar
					additionalFlagInvalidations |= InternalFlags.NotifyCurrentUserChange;

					// if there's no working hours setup in the timeslot info or week helper then we need to 
					// update the working hours calculations that rely on the working hours defined for the resources
					if (_timeslotInfo.WorkHourSource == WorkingHoursSource.AllResourcesInGroups
						||
						(_weekHelper != null && _weekHelper.WorkDaySource == WorkingHoursSource.AllResourcesInGroups))
					{
						workingHourRelatedPropertyChange = true;
					}

					// The active calendar may have a different first day of week so we need to invalidate that.
					//
					firstDayOfWeekChange = true;
				}
				else if (property == "ColorSchemeResolved")
				{
					if (_calendarGroupsController.CurrentProvider == CalendarGroupsProvider.CurrentUser)
						additionalFlagInvalidations = InternalFlags.CalendarGroupsResolvedChanged;
				}
			}
			else if (sender is ScheduleSettings)
			{
				additionalFlagInvalidations = InternalFlags.CalendarGroupsChanged | InternalFlags.DataManagerChanged;

				// when the working hours or work days are changed then we need to invalidate any working hours
				if (property == "WorkingHours" || property == "WorkDays")
					workingHourRelatedPropertyChange = true;

				// first day of week is maintained on the settings
				if (property == "FirstDayOfWeek")
					firstDayOfWeekChange = true;
			}
			else if (sender is CalendarGroupCalendarCollection)
			{
				additionalFlagInvalidations = InternalFlags.CalendarGroupsChanged;
			}
			else if (sender is CalendarGroupCollection)
			{
				additionalFlagInvalidations = InternalFlags.CalendarGroupsChanged | InternalFlags.CalendarGroupsResolvedChanged;

				if (property == "VisibleResources")
				{
					// if there's no working hours setup in the timeslot info or week helper then we need to 
					// update the working hours calculations that rely on the working hours defined for the resources
					if (_timeslotInfo.WorkHourSource == WorkingHoursSource.AllResourcesInGroups
						||
						(_weekHelper != null && _weekHelper.WorkDaySource == WorkingHoursSource.AllResourcesInGroups))
					{
						workingHourRelatedPropertyChange = true;
					}
				}
			}
			else if (sender is CalendarColorScheme)
			{
				// pick up the brush provider and scroll bar style of the resolved color scheme
				XamScheduleDataManager dataManager = _dataManagerResolved;
				// Only changes from the color scheme currently in use are applied; other schemes
				// are ignored.
				if (dataManager != null && dataManager.ColorSchemeResolved == sender)
				{
					CalendarColorScheme colorScheme = sender as CalendarColorScheme;
					this.DefaultBrushProvider = colorScheme.DefaultBrushProvider;
					this.ScrollBarStyle = colorScheme.ScrollBarStyle;
				}
			}
			else if (sender is Resource || sender is ResourceCalendar)
			{
				// if we changed the visibility of the active calendar that might alter the 
				// calendar groups resolved collection so we need to invalidate that as well
				if (sender == _activeCalendar)
				{
					if (property == "IsVisibleResolved")
						this.QueueInvalidation(InternalFlags.ActiveCalendarOrGroup);
				}

				if (property == "DaySettingsOverride" || property == "PrimaryTimeZoneId")
					workingHourRelatedPropertyChange = true;

				if (property == "FirstDayOfWeek")
					firstDayOfWeekChange = true;
			}
			else if (sender is CalendarGroupBase)
			{
				// we need to invalidate when the active calendar changes in our active group in 
				// case it requires the entire control to reformat the elements
				if (sender == _activeGroup)
				{
					if (property == "SelectedCalendar")
						this.QueueInvalidation(InternalFlags.ActiveCalendarOrGroup);
				}
			}
			else if (sender is ScheduleDayOfWeek)
			{
				if (property == "DaySettings")
					workingHourRelatedPropertyChange = true;
			}
			else if (sender is WorkingHoursCollection || sender is DaySettingsOverrideCollection || sender is DaySettingsOverride || sender is DaySettings || sender is ScheduleDaysOfWeek)
			{
				workingHourRelatedPropertyChange = true;
			}

			// The working hours and the first day of week are refreshed right away, while the flag
			// invalidations are queued.
			if (workingHourRelatedPropertyChange)
				this.OnWorkingHourRelatedPropertyChange();

			if (firstDayOfWeekChange && _weekHelper != null)
				_weekHelper.InvalidateFirstDayOfWeek();

			if (additionalFlagInvalidations != 0)
				this.QueueInvalidation(additionalFlagInvalidations);
		}

		#endregion // OnSubObjectChanged

		#region OnTimeslotAreaRecycled

		internal virtual void OnTimeslotAreaRecycled(TimeslotAreaAdapter areaAdapter)
		{
			// derived classes will be interested in this...
		}

		#endregion // OnTimeslotAreaRecycled

		#region OnTimeslotGroupRangesCreated

		internal virtual void OnTimeslotGroupRangesCreated()
		{
			// derived classes will be interested in this...
		}

		#endregion // OnTimeslotGroupRangesCreated	

		#region OnTimeslotGroupRangesInvalidated

		internal virtual void OnTimeslotGroupRangesInvalidated()
		{
			// derived classes will be interested in this...
		}

		#endregion // OnTimeslotGroupRangesInvalidated	

		#region OnVisibleDatesChanged

		/// <summary>
		/// Called when the visible dates of the entire control have been changed.
		/// </summary>
		internal virtual void OnVisibleDatesChanged(System.Collections.Generic.IList<DateTime> added,
			System.Collections.Generic.IList<DateTime> removed)
		{
			// A change in visible dates also counts as a current date change, because the panels
			// showing the current date may be different now.
			this.QueueInvalidation(InternalFlags.VisibleDatesChanged | InternalFlags.CurrentDateChanged | InternalFlags.NotifyPanelVisibleDateChange);
		}

		#endregion // OnVisibleDatesChanged

		#region OnWeekCountChanged

		internal virtual void OnWeekCountChanged()
		{
			// derived instances will handle this
		}

		#endregion // OnWeekCountChanged

		#region OnWorkingHourRelatedPropertyChange

		internal virtual void OnWorkingHourRelatedPropertyChange()
		{
			// if the TimeslotInfo has a working hour source then invalidate it
			WorkingHoursSource? source = _timeslotInfo.WorkHourSource;

			// A null source means working hours are not used, so there is nothing to invalidate.
			if (source != null)
			{
				_timeslotInfo.InvalidateWorkingHours();
			}

			if (_weekHelper != null)
			{
				if (_weekHelper.WorkDaySource != null)
				{
					_weekHelper.InvalidateWorkingHours();
				}
			}
		}

		#endregion // OnWorkingHourRelatedPropertyChange

		#region ProcessKeyDown

		internal virtual void ProcessKeyDown(KeyEventArgs e)
		{
			ScheduleControlCommand? command = this.GetKeyCommand(e);

			// The key is marked handled only when the command actually runs.
			if (command != null && this.ExecuteCommand(command.Value))
				e.Handled = true;
		}

		#endregion // ProcessKeyDown
	} 
	#endregion // ScheduleControlBase
}
