using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Synetors.Collections;
using Synetors.Controls.Primitives;
using Synetors.Controls.Schedules.Primitives;
using Synetors.Shared;

namespace Synetors.Controls.Schedules
{
	public abstract partial class ScheduleControlBase : Control, IScheduleControl, ISupportInitialize, ICommandTarget
	{



		#region Base Class Overrides

		#region ProcessMouseWheel

		internal virtual void ProcessMouseWheel(ITimeRangeArea timeRangeArea, MouseWheelEventArgs e)
		{
			if (timeRangeArea != null)
			{
				TimeslotPanelBase panel = timeRangeArea.TimeRangePanel;
				// Only horizontal timeslot panels scroll here. Each wheel notch scrolls one unit
				// whatever the size of the delta.
				if (panel != null && panel.TimeslotOrientation == Orientation.Horizontal)
				{
					ScrollInfo scroll = this.GetTimeslotScrollInfo(panel);
					if (scroll != null)
					{
						int delta = e.Delta;
						if (delta != 0)
						{
							// In the Silverlight runtime a delta of -120 is towards the user and +120 is away from the user                     
							bool scrollDown = delta < 0;
							scroll.Scroll(scrollDown ? 1.0 : -1.0);
							// The event is marked handled only when a scroll happened, so
							// otherwise it can still reach an outer scroll viewer.
							e.Handled = true;
						}
					}
				}
			}
		}

		#endregion // ProcessMouseWheel

		#region VerifyStateOverride

		/// <summary>
		/// Called when <see cref="VerifyState"/> is called and it decides that all processing in the queue should be cancelled and replaced by the contents of this method. This is a virtual method intended for inheritors.
		/// </summary>
		internal virtual void VerifyStateOverride()
		{
			// We need to synchronize the logical day settings with those of the provider.
			//
			this._timeslotInfo.VerifyLogicalDaySettings();

			if (this.GetFlag(InternalFlags.DataManagerChanged))
			{
				// Since the day range may have been used to normalize a specific timeslot
				// range effecting the selection we should just always update the various 
				// indications of the activity selection.
				this._timeslotInfo.InvalidateGroupRanges();

				// Reinitialize the first day of the week if dealing 
				// with a culture based week.
				//
				if(this._weekHelper != null)
					this._weekHelper.InvalidateFirstDayOfWeek();

				// If the datamanager changed then the AllDaySelection must be verified
				// to ensure it still makes sense based on the weekly/daily time slot scopes.
				// i.e. Previously you could select anything from Tue-Sun and now only Tue-Sat is visible.
				//      So an "AllDay" selection of Tue-Sun would previously be valid, but now no longer allowed.
				VerifyIsAllDaySelection();

				// the min/max values as relate to the da7tamanger,activity dates or other
				// date ranges needs to be verified prior to the visible dates to be verified.
				this._visibleDates.AllowedRange = this.GetMinMaxRange();

				// The flag is cleared only after every data-manager-dependent value has been
				// refreshed. If any step above throws, the work is repeated on the next pass.
				this.SetFlag(InternalFlags.DataManagerChanged, false);
			}

			// In the case where both the selection and the visible dates have changed, we always 
			// do the selection first in case the visible dates update uses it.
			this.VerifySelectedTimeRange();
			// In the case where both the selection and the visible dates have changed and one of
			// them had no value for that item, we should still update the visible dates as well 
			// since the selection may have defaulted a day based on the visible dates.
			//
				this.VerifyVisibleDates();		// updating the current date first since it may relate to the visible range

			// VerifyCurrentDate tests the date against VisibleDates, so it must run after
			// VerifyVisibleDates. Groups are verified last, once dates and selection are settled.
			this.VerifyCurrentDate();
			this.VerifyGroups();
		}

		#endregion // VerifyStateOverride

		#endregion // Base Class Overrides

		#region Methods

		#region Protected Methods

		#region OnActiveCalendarChanged

		/// <summary>
		/// Raises the event that notifies listeners that the active calendar has changed.
		/// </summary>
		/// <param name="oldValue">The previously active calendar.</param>
		/// <param name="newValue">The newly active calendar.</param>
		protected virtual void OnActiveCalendarChanged(ResourceCalendar oldValue, ResourceCalendar newValue)
		{
			RoutedPropertyChangedEventArgs<ResourceCalendar> args = new RoutedPropertyChangedEventArgs<ResourceCalendar>(oldValue, newValue);
			RoutedPropertyChangedEventHandler<ResourceCalendar> handler = this.ActiveCalendarChanged;

			if (handler != null)
				handler(this, args);
		}

		#endregion // OnActiveCalendarChanged

		#endregion // Protected Methods

		#region Internal Methods

		internal virtual void ReinitializeTimeslots(CalendarGroupWrapper wrapper)
		{
			foreach (TimeslotAreaAdapter area in wrapper.GroupTimeslotArea.TimeslotAreas)
			{
				area.Timeslots.Reinitialize();
			}
		}

		internal bool SelectActivity(ActivityBase activity, bool keepCurrentSelection)
		{
			if (activity == null)
			{
				// A null activity clears the selection, but only when current selection is not
				// being kept. The method returns false when nothing changed.
				if (keepCurrentSelection || this._selectedActivities.Count == 0)
					return false;

				this._selectedActivities.Clear();
				return true;
			}

			ResourceCalendar calendar = activity.OwningCalendar;

			// An activity with no owning calendar is never selected.
			if (calendar == null)
				return false;

			int originalCount = this._selectedActivities.Count;

			if (0 == originalCount)
			{
				this._selectedActivities.Add(activity);
				return true;
			}

			int index = this._selectedActivities.IndexOf(activity);

			// An activity that is already selected is left as is when it is the only one or when
			// the selection is kept. Otherwise the selection is reduced to this one activity.
			if (index >= 0)
			{
				if (originalCount == 1 || keepCurrentSelection)
					return true;
			}

			if (keepCurrentSelection)
			{


				// EndUpdate sits in finally so the BeginUpdate/EndUpdate pair stays balanced even
				// if an add throws.
				this._selectedActivities.BeginUpdate();

				try
				{
					List<ActivityBase> keep = new List<ActivityBase>();

					// Keeping the selection never mixes calendars. Activities from other calendars
					// are dropped before this one is added.
					foreach (ActivityBase other in this._selectedActivities)
					{
						// only maintain those from the same calendar
						if (other.OwningCalendar == calendar)
							keep.Add(other);
					}

					this._selectedActivities.Clear();

					if (keep.Count > 0)
						this._selectedActivities.AddRange(keep);

					if (index < 0)
						this._selectedActivities.Add(activity);
				}
				finally
				{
					this._selectedActivities.EndUpdate();
				}
			}
			else
				this._selectedActivities.ReInitialize(new ActivityBase[] { activity });

			return true;
		}

		internal bool SelectCalendar(ResourceCalendar calendar, bool makeActive, FrameworkElement element)
		{
			return this.SelectCalendar(calendar, makeActive, ScheduleUtilities.GetCalendarGroupFromElement(element));
		}
		internal bool SelectCalendar(ResourceCalendar calendar, bool makeActive, CalendarGroupBase group)
		{
			if (group == null)
				return false;

			// We should not allow clearing the selected calendar.
			//
			if (calendar == null)
				return false;

			group.SelectedCalendar = calendar;

			// The group may refuse the assignment, so the value is read back to report whether it
			// took effect.
			if (group.SelectedCalendar != calendar)
				return false;

			if (makeActive)
			{
				this.ActiveCalendar = calendar;
				// The ActiveCalendar setter may also reject or replace the value, so the result
				// reflects what was actually applied.
				return (this.ActiveCalendar == calendar);
			}

			return true;
		}

		internal void SetInitialSelectedTimeRange(DateRange? range)
		{
			// Don't defer the selected time range verification. Its only purpose was 
			// to verify that the range is not less than a timeslot or not accross 
			// non continuous timeslots or day boundaries.
			//
			_processedSelectedRange = range;
			// _processedSelectedRange is set before the property so that VerifySelectedTimeRange
			// sees no change and does not move the visible dates. Clearing the flag drops the
			// pending verification.
			this.SelectedTimeRange = range;
			this.SetFlag(InternalFlags.SelectedTimeRangeChanged, false);
		}

		internal virtual bool SetSelectedTimeRange(DateRange timeslotRange, bool extendSelection, bool preventBringIntoView = false)
		{
			if (extendSelection)
			{
				DateRange? anchor = this.GetSelectionAnchor();

				if (anchor.HasValue)
				{
					DateRange anchorRange = anchor.Value;
					// The anchor is normalized because it may itself be stored reversed.
					DateRange normalizedAnchor = DateRange.Normalize(anchorRange);
					DateTime start = ScheduleUtilities.Min(normalizedAnchor.Start, timeslotRange.Start);
					DateTime end = ScheduleUtilities.Max(normalizedAnchor.End, timeslotRange.End);

					// when extending before the anchor the range is kept reversed
					if (timeslotRange.Start < anchorRange.Start)
						timeslotRange = new DateRange(end, start);
					else
						timeslotRange = new DateRange(start, end);
				}
			}

			this.SelectedTimeRange = timeslotRange;
			return true;
		}

		internal virtual void SetTemplateItemExtent(System.Enum itemId, double value)
		{
			this._templateItemExtent[itemId] = value;

			if (ScheduleControlTemplateValue.MoreActivityIndicatorHeight.Equals(itemId))
				this.ActivityGutterHeight = value;

			// NaN is excluded because Math.Max returns NaN when either argument is NaN.
			if (ScheduleControlTemplateValue.SingleLineApptHeight.Equals(itemId) && !double.IsNaN(value))
			{
				// A minimum height of about eight pixels is required 
				// to indicate an expand/collapse indicator.
				//
				this.ActivityColumnHeight = Math.Max(value, 8d);
			}
		}

		/// <summary>
		/// Returns a value indicating if the command can be executed, or is supported by this command target.
		/// </summary>
		/// <param name="command">Command to check support for.</param>
		internal virtual bool SupportsCommand(ICommand command)
		{
			return command is ScheduleControlCommandBase;
		}

		internal void TrackTemplateItem(FrameworkElement fe, System.Enum widthId, System.Enum heightId)
		{
			if (null == this._templateItems)
				this._templateItems = new List<TemplateItemSizeChangeHelper>();

			TemplateItemSizeChangeHelper helper = new TemplateItemSizeChangeHelper(fe, widthId, heightId, this);
			this._templateItems.Add(helper);
		}

		internal void UpdateVisualState()
		{
			this.ChangeVisualState(true);
		}

		internal virtual void VerifyInitialState(List<DataErrorInfo> errorList)
		{
			if (this.VisibleCalendarCount == 0)
				errorList.Add(ScheduleUtilities.CreateDiagnosticFromId(this, "LE_NoVisibleCalendars", new object[] { this.GetType().Name }));
		}

		internal void VerifyIsAllDaySelection()
		{
			bool isAllDay = this.CalculateIsAllDaySelection(this._cachedSelectedTimeRange);

			// The change notification is raised only when the value actually changes.
			if (isAllDay != this.IsAllDaySelection)
			{
				this.SetFlag(InternalFlags.IsAllDaySelection, isAllDay);
				this.OnIsAllDaySelectionChanged();
			}
		}

		internal virtual void VerifyMergedScrollInfos()
		{
			this._calendarGroupScrollInfo.VerifyState();
		}

		internal virtual void VerifyTimeslotPanelExtent(TimeslotPanelBase panel)
		{
			ScheduleActivityPanel activityPanel = panel as ScheduleActivityPanel;

			if (activityPanel != null && activityPanel.TimeslotOrientation == Orientation.Vertical)
			{
				activityPanel.ActivityColumnExtent = this._activityColumnHeight;
				// The column height counts toward the empty space only when click-to-add is shown
				// and the height is finite. Otherwise MinEmptySpace would become infinite.
				activityPanel.MinEmptySpace = activityPanel.ClickToAddType != ClickToAddType.None && !double.IsInfinity(this._activityColumnHeight)
					? Math.Max(this._activityGutterHeight, this._activityColumnHeight)
					: this._activityGutterHeight;
			}
		}

		internal virtual void VerifyUIState()
		{
			if (this.GetFlag(InternalFlags.MergedScrollInfosChanged))
			{
				this.VerifyMergedScrollInfos();
				this.SetFlag(InternalFlags.MergedScrollInfosChanged, false);
			}

			bool verifyExtents = this.GetFlag(InternalFlags.TimeslotPanelExtents);
			bool selectionChanged = this.GetFlag(InternalFlags.ActivitySelectionChanged);
			bool visibleDatesChanged = this.GetFlag(InternalFlags.NotifyPanelVisibleDateChange);
			bool currentUserChanged = this.GetFlag(InternalFlags.NotifyCurrentUserChange);

			if (verifyExtents || selectionChanged || visibleDatesChanged || currentUserChanged)
			{
				foreach (TimeslotPanelBase panel in this._timeslotPanels)
				{
					if (verifyExtents)
						this.VerifyTimeslotPanelExtent(panel);

					ScheduleActivityPanel activityPanel = panel as ScheduleActivityPanel;

					if (activityPanel != null)
					{
						if (selectionChanged)
							activityPanel.VerifySelectionState(this);

						if (visibleDatesChanged)
							activityPanel.OnVisibleDatesChanged();

						if (currentUserChanged)
							activityPanel.OnCurrentUserChanged();
					}
				}

				// The pending range is cached after the panels have updated their selection state.
				if (selectionChanged)
					this.CachePendingSelectedTimeRange();

				// All four flags are cleared together, and only after every panel has handled
				// them.
				this.SetFlag(InternalFlags.TimeslotPanelExtents | InternalFlags.ActivitySelectionChanged | InternalFlags.NotifyPanelVisibleDateChange | InternalFlags.NotifyCurrentUserChange, false);
			}
		}
		#endregion // Internal Methods

		#region Private Methods

		#region ProcessVerifyDataManager

		private void ProcessVerifyDataManager()
		{
			_verifyToken = this;

			// if the data manager is set, then nothing to do here
			if (this.DataManagerResolved != null)
				return;

			// A blocking error is raised only when no data manager resolves.
			BlockingError = ScheduleUtilities.CreateBlockingFromId(this, "LE_DataMgrNotSet", new object[] { this.GetType().Name });
		}

		#endregion // ProcessVerifyDataManager



		#region QueueAsyncVerification



		internal void QueueAsyncVerification()
		{
			// No verification is queued while a verification pass is running.
			if (!this.IsVerifyingState)
			{
				this._deferredValidationOperation.StartAsyncOperation();
			}		
		}

		#endregion //QueueAsyncVerification

		#region InitializeGroup




		internal virtual void InitializeGroup(CalendarGroupWrapper group, bool isNewlyRealized)
		{
			group.OnTodayChanged(this._currentDate);

			// Only if the activity types or availability of activity providers
			// changed.
			//
			if (!isNewlyRealized && this.GetFlag(InternalFlags.SupportedActivityTypes))
				this.InitializeActivityProviders(group);

			// We need to always initialize the activity calendar in case the
			// selected calendar in a calendar group changed.
			//
			if (isNewlyRealized || this.GetFlag(InternalFlags.ActiveCalendarOrGroup))
				group.GroupHeader.ActiveCalendar = group.CalendarGroup == this.ActiveGroup ? this._activeCalendar : null;
		}

		#endregion //InitializeGroup	

		#region OnLoaded






		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.VerifyState();
		}

		#endregion //OnLoaded

		#region OnRecurrenceDeletionEnded

		private void OnRecurrenceDeletionEnded(ActivityDeletionHelper helper)
		{
			// The helper is cleared first so that CachePendingSelectedTimeRange, which skips while
			// a deletion is in progress, can run below.
			this._deletionHelper = null;

			if (this.SelectedActivities.Count > 0)
			{
				// now that the delete is complete we need to use those activities to define the selection
				this.CachePendingSelectedTimeRange();
			}
			else
			{
				if (!this.SelectedTimeRange.HasValue)
					this.QueueInvalidation(InternalFlags.RestoreSelectedTimeRange);
			}
		}

		#endregion // OnRecurrenceDeletionEnded

		#region OnSubObjectChanged
		private static void OnSubObjectChanged(ScheduleControlBase ctrl, object sender, string propName, object extraInfo)
		{
			ctrl.OnSubObjectChanged(sender, propName, extraInfo);
		}
		#endregion //OnSubObjectChanged

		#region OnWeekFirstDateChanged
		internal virtual void OnWeekFirstDateChanged()
		{
		}
		#endregion // OnWeekFirstDateChanged

		#region QueueInvalidation
		private void QueueInvalidation(InternalFlags flag)
		{
			// Verification is queued only when at least one bit of the flag is not yet set. A
			// combined flag that is only partly set is still queued.
			if ((this._flags & flag) != flag)
			{
				this.SetFlag(flag, true);
				this.QueueAsyncVerification();
			}
		}
		#endregion // QueueInvalidation

		#region SetFlag
		private void SetFlag(InternalFlags flag, bool set)
		{
			if (set)
				this._flags |= flag;
			else
				this._flags &= ~flag;
		}
		#endregion //SetFlag

		#region VerifyActiveCalendarGroup
		private void VerifyActiveCalendarGroup()
		{
			if (!this.GetFlag(InternalFlags.CalendarGroupsChanged | InternalFlags.CalendarGroupsResolvedChanged | InternalFlags.ActiveCalendarOrGroup))
				return;


			ResourceCalendar activeCalendar = this.ActiveCalendar;
			CalendarGroupBase activeGroup = this.ActiveGroup;
			ReadOnlyNotifyCollection<CalendarGroupBase> groups = this.CalendarGroupsResolved;

			// There are three cases. The active calendar is gone or hidden, so a calendar is taken
			// from the nearest usable group. The active group no longer holds the calendar, so
			// another group holding it is found. Otherwise the group's selected calendar wins.
			if (activeCalendar == null || !activeCalendar.IsVisibleResolved)
			{
				// A group that is missing from the list gives -1, and Math.Max turns that into a
				// search from the first group.
				int groupPosition = activeGroup == null ? -1 : groups.IndexOf(activeGroup);

				if ( groupPosition < 0 || activeGroup.VisibleCalendars.Count == 0 )
					activeGroup = ScheduleUtilities.FindNearestAfterOrDefault(groups, Math.Max(0, groupPosition), (g)=>ScheduleUtilities.HasVisibleCalendars(g));

				if (activeGroup != null)
				{
					this.ActiveCalendar = activeGroup.SelectedCalendar;
				}
				else
					this.ActiveGroup = null;
			}
			else if (activeGroup == null || !activeGroup.Contains(activeCalendar) || !groups.Contains(activeGroup))
			{
				CalendarGroupBase newActiveGroup = null;

				// try to find the first group with the active calendar so that we
				// can preserve the calendar with the next group layout
				foreach (CalendarGroupBase group in groups)
				{
					if (group.Contains(activeCalendar))
					{
						newActiveGroup = group;
						break;
					}
				}

				if (newActiveGroup != null)
				{
					this.ActiveGroup = newActiveGroup;
				}
				else
				{
					ResourceCalendar newActiveCalendar = null;

					foreach (CalendarGroupBase group in groups)
					{
						foreach (ResourceCalendar calendar in group.VisibleCalendars)
						{
							// The calendar is matched by Id and owning resource rather than by
							// reference, so an equivalent calendar instance inside the new groups
							// is accepted.
							if (calendar.Id == activeCalendar.Id && 
								calendar.OwningResourceId == activeCalendar.OwningResourceId)
							{
								newActiveCalendar = calendar;
								newActiveGroup = group;
								break;
							}
						}

						if (newActiveCalendar != null)
							break;
					}

					// If no group has a matching calendar, the selected calendar of the first
					// group with visible calendars is used. If there is no such group, the active
					// calendar becomes null.
					if (newActiveCalendar == null)
					{
						newActiveGroup = ScheduleUtilities.FindNearestAfterOrDefault(groups, 0, (g) => ScheduleUtilities.HasVisibleCalendars(g));
						if (newActiveGroup != null)
							newActiveCalendar = newActiveGroup.SelectedCalendar;
					}

					this.ActiveCalendar = newActiveCalendar;
				}
			}
			else // the active group contains the active group so make sure the selected calendar is correct
			{
				if (activeGroup.SelectedCalendar != activeCalendar)
					this.ActiveCalendar = activeGroup.SelectedCalendar;
			}
		}
		#endregion //VerifyActiveCalendarGroup	

		#region VerifyCurrentDate

		private void VerifyCurrentDate()
		{
			if (this.GetFlag(InternalFlags.CurrentDateChanged))
			{
				XamScheduleDataManager dataManager = this.DataManagerResolved;

				if (dataManager == null)
				{
					this.CurrentLogicalDate = null;
				}
				else
				{
					DateTime currentDate = dataManager.CurrentDate;

					// CurrentLogicalDate is non-null only when today is one of the visible dates.
					if (!this.VisibleDates.ContainsDate(currentDate))
						this.CurrentLogicalDate = null;
					else
						this.CurrentLogicalDate = currentDate;
				}
			}
		}
		#endregion //VerifyCurrentDate	
    
		#region VerifyDataManagerResolved

		private void VerifyDataManagerResolved()
		{
			if (this._dataManagerResolved != null)
				return;

			// Any explicit local value, even one that resolved to nothing, prevents a default data
			// manager from being created. A default is created only in design mode.
			object value = this.ReadLocalValue(DataManagerProperty);

			if (value != null && value != DependencyProperty.UnsetValue)
				return;

			if (DesignerProperties.GetIsInDesignMode(this))
			{
				this.DataManagerResolved = CreateDefaultDataManager();
			}
		}

		#endregion //VerifyDataManagerResolved	
        
		#region VerifyGroups

		private void VerifyGroups()
		{
			this.OnPreVerifyGroups();

			if (this.IsVerifyGroupsPending)
			{
				this.VerifyGroupsImpl();
			}
			else if (this.ShouldReinitializeGroups)
			{
				foreach (CalendarGroupWrapper wrapper in this._groupWrappers)
				{
					this.InitializeGroup(wrapper, false);
				}
			}
			else
				return;

			this.OnPostVerifyGroups();
		}

		private void VerifyGroupsImpl()
		{
			this.SetFlag(InternalFlags.CalendarGroupsChanged, false);

			// store a mapping of any existing group wrappers for reuse
			Dictionary<CalendarGroupBase, CalendarGroupWrapper> mapWrappers = new Dictionary<CalendarGroupBase, CalendarGroupWrapper>();

			foreach (CalendarGroupWrapper wrapper in this._groupWrappers)
			{
				// Existing wrappers are keyed by group so they can be reused. Any wrapper still
				// left in the map after the loop belongs to a group that is gone and is dropped.
				mapWrappers[wrapper.CalendarGroup] = wrapper;
			}

			this._groupWrappers.Clear();
			this._groupTimeslots.Clear();
			this._groupHeaders.Clear();

            IList<CalendarGroupBase> groups = this.GetCalendarGroups();
			int visibleCount = 0;

			for (int i = 0, count = groups.Count; i < count; i++)
			{
				CalendarGroupBase group = groups[i];
				int calendarCount = group.VisibleCalendars.Count;

				// only include those groups that have calendars
				if (0 == calendarCount)
					continue;

				visibleCount += calendarCount;
                
				// sometimes we may have a wrapper for a given group - see if there
				// is one available and if so remove it from our map
				CalendarGroupWrapper wrapper;
				bool newWrapper;

				if (!mapWrappers.TryGetValue(group, out wrapper))
				{
					wrapper = this.CreateCalendarGroupWrapper(group);
					newWrapper = true;
				}
				else
				{
					newWrapper = false;
					mapWrappers.Remove(group);
				}

				// A reused wrapper is initialized with isNewlyRealized false, so it refreshes only
				// what the current flags mark as changed.
				this.InitializeGroup(wrapper, newWrapper);
				this._groupWrappers.Add(wrapper);

				// add the group elements to our collections
				this._groupTimeslots.Add(wrapper.GroupTimeslotArea);
				this._groupHeaders.Add(wrapper.GroupHeader);

				// let the wrapper verify its state
				wrapper.VerifyState();	
			}

			this.VisibleCalendarCount = visibleCount;
			this.CalendarHeaderAreaVisibilityResolved = this.GetResolvedCalendarHeaderAreaVisibility();
		}
		#endregion //VerifyGroups	
    
		#region VerifySelectionForVisibleDates
		private void VerifySelectionForVisibleDates()
		{
			// Cache these for performance because of the binary searching.
			DateCollection visibleDateCollection = this.VisibleDates;
			int visibleDateCount = visibleDateCollection.Count;

			// Do not let one effect the other unnecessararily
			if (visibleDateCount > 0)
			{
				// make sure the selected range intersects with the visible dates
				// if not then reset it to some visible date
				DateRange? proposedSelectedRange = this.SelectedTimeRangeNormalized;
				DateRange? newSelection = proposedSelectedRange;

				if (proposedSelectedRange.HasValue)
				{
					DateRange logicalRange = this.ConvertToLogicalDate(proposedSelectedRange.Value);
					DateCollection visibleDates = visibleDateCollection;

					// The visible dates just contain a date portion so we don't have to 
					// perform the comparison on all of the date time (which defeats the 
					// purpose of the binary search).
					//
					// We want to calculate both of these regardless of containment. For 
					// example the dates in the collection may be 
					//
					// Jul 28-Aug 3, Aug 4-10, Aug11-17, Aug 18-24
					//
					// and we're passing in Jul 30-Aug 7 as the proposed selected range 
					// which would not be contained. However that gets converted 
					// to visible index 0 to 2 where 0 is the Jul 28-Aug 3 and 2 is the 
					// Aug 4-10, so both the start and end index may need to be shifted 
					// to indicate the containing week.
					//
					int startVisibleIndex = visibleDates.BinarySearch(logicalRange.Start.Date);

					// if its an empty range, we'll perform the search at the end
					int endVisibleIndex = logicalRange.IsEmpty ? startVisibleIndex : visibleDates.BinarySearch(ScheduleUtilities.GetNonInclusiveEnd(logicalRange.End).Date);

					// BinarySearch returns the index when the date is found and otherwise the
					// bitwise complement of the insertion point, so a negative value means the day
					// is not a visible date. For example, with visible dates Aug 4, 5 and 6,
					// searching for Aug 8 returns ~3, and complementing gives 3, which equals the
					// count and places the range after every visible date.
					bool containsStart = startVisibleIndex >= 0;
					bool containsEnd = endVisibleIndex >= 0;

					// Only a start or end that falls outside the visible dates needs trimming.
					// After complementing, each index points at the first visible date after the
					// missing day. A start index equal to the count means the whole range is after
					// the last visible date. An end index of 0 means the whole range is before the
					// first one.
					if (!containsStart || !containsEnd)
					{
						if (!containsStart)
	                        startVisibleIndex = ~startVisibleIndex;

						if (!containsEnd)
	                        endVisibleIndex = ~endVisibleIndex;

	                    // If the startVisibleIndex is the default binary search value (i.e. ~Count) then it represents an item that is *after* the range that was provided.
	                    // In that case we will just set the range to just the last day in the list.
	                    if (startVisibleIndex == visibleDateCount)
							newSelection = this.GetDefaultSelectedRange(visibleDateCollection[startVisibleIndex - 1]);
	                    // If endVisibleIndex is the default binary search value (i.e. ~0) then it represents an item that is *before* the range that was provided.
	                    // In that case we will just set the range to just the first day in the list.
	                    else if (endVisibleIndex == 0)
							newSelection = this.GetDefaultSelectedRange(visibleDateCollection[0]);
	                    // Otherwise trim the day range down so it just contains the overlap between the visible days and the selected range.
	                    // The binary search provides us with the days immediately before or after the range that was provided that isn't 
	                    // in the visible dates collection. We need to use those values to trim the range to the overlap.
	                    else if (!containsStart && !containsEnd)
	                    {
	                        // if both are not contained and the indexes are the same then 
	                        // the range is smaller than a day so just use that whole date
	                        if (startVisibleIndex == endVisibleIndex)
								newSelection = this.GetDefaultSelectedRange(visibleDateCollection[startVisibleIndex]);
							else
							{
								// Both ends fall in gaps, so the range is trimmed to the visible
								// days between them. For example, with visible dates Aug 4, 6 and
								// 7 and a logical range from Aug 5 10:00 to Aug 9, the start index
								// is 1 and the end index is 3, which gives Aug 6 to Aug 8.
								DateTime start = visibleDateCollection[startVisibleIndex];
								DateTime dt = visibleDateCollection[endVisibleIndex - 1];

								newSelection = this.ConvertFromLogicalDate(new DateRange(start, dt.AddDays(1)));
							}
	                    }
	                    else
	                    {
							// Start from the date key because we want to make sure that everything 
							// on the specified date is encompassed.
							//
							if (!containsStart)
								logicalRange.Start = visibleDateCollection[startVisibleIndex];
							else if (startVisibleIndex == endVisibleIndex)
								logicalRange.End = visibleDateCollection[startVisibleIndex].AddDays(1);
							else
							{
	                            // With visible dates Aug 4, 5 and 6 and a logical range from Aug 5
	                            // 10:00 to Aug 9, the start is found at 1 and the end complements
	                            // to 3. The end becomes Aug 6 plus one day, which is Aug 7, and
	                            // the start time is kept.
	                            DateTime dt = visibleDateCollection[endVisibleIndex - 1];
	                            logicalRange.End = dt.AddDays(1);
	                        }
	
							newSelection = this.ConvertFromLogicalDate(logicalRange);
	                    }
					}
				}

				// if the selection has been set to something invalid or isnt set at all, 
				// set it to something relevant now that we have visible dates
				if (newSelection != proposedSelectedRange)
				{
					this.SelectedTimeRange = newSelection;
					// If the selection is being updated, we should verify the selected 
					// time range (which will verify that its for an activatable range).
					//
					this.VerifySelectedTimeRange();
				}
			}

			// The iteration above may have verified the selection.
			//
			this.SetFlag(InternalFlags.SelectedTimeRangeChanged, false);
		}
		#endregion //VerifySelectionForVisibleDates

		#region VerifySelectedTimeRange

		private void VerifySelectedTimeRange()
		{
			// this can be called twice when the visible dates also change so cache
			// off the initial value
			DateRange? initialSelectedRange = _processedSelectedRange;

			// the provided range may not be a valid selection range in which case, we should update it
			DateRange? current = this.SelectedTimeRange;

			if (current.HasValue)
			{
				DateRange adjusted = this.GetActivatableRange(current.Value);

				if (adjusted != current)
				{
					current = this.SelectedTimeRange = adjusted;
				}
			}

			// if our actual selection has changed then we need to verify the visible dates because the 
			// selection may have moved outside of the range of the visible dates - i.e. the user navigated 
			// with the previous/next commands on the UI or change the visible dates programmatically but 
			// the selected range has to fit within the visible dates
			if (initialSelectedRange != current)
			{
				// Change is measured against the last processed range, not the previous property
				// value. A second call in the same pass therefore does not move the visible dates
				// again unless the range changed since the first call.
				_processedSelectedRange = current;

				if (_processedSelectedRange != null)
					this.UpdateVisibleDatesForSelectedRangeOverride(initialSelectedRange, _processedSelectedRange.Value);
			}

			this.SetFlag(InternalFlags.SelectedTimeRangeChanged, false);
		}
		#endregion //VerifySelectedTimeRange	
    
		#region VerifyVisibleDates

		private void VerifyVisibleDates()
		{
			if (this.GetFlag(InternalFlags.VisibleDatesChanged))
			{
				this.VerifyVisibleDatesOverride();

				// BinarySearch in VerifySelectionForVisibleDates needs the dates in sorted order,
				// so this sort must come before that call.
				this.VisibleDates.Sort();

				this.SetFlag(InternalFlags.VisibleDatesChanged, false);

				// after the visible dates changed verify that the selected time range
				// is still valid for the visible dates
				//
				this.VerifySelectionForVisibleDates();
			}
		}
		#endregion //VerifySelectedTimeRange	

		#endregion // Private Methods

		#region Static Methods

		#region BeginInPlaceCreate

		private bool BeginInPlaceCreate(ActivityType activityType, out ActivityPresenter presenter)
		{
			presenter = null;

			DateRange range;
			ResourceCalendar calendar;
			bool isAllDay;

			if (this.GetCreateNewInfo(activityType, out range, out calendar, out isAllDay) == false)
				return false;

			bool succeeded = this.EditHelper.AddNew(range.Start, range.End, isAllDay, calendar, out presenter, activityType);
			if (succeeded == false)
				presenter = null;

			return succeeded;
		}

		#endregion // BeginInPlaceCreate

        #region CachePendingSelectedTimeRange

        private void CachePendingSelectedTimeRange()
        {
			// This is skipped while a deletion is in progress, so the activities being removed do
			// not define the selection.
			if (this.SelectedActivities.Count > 0 && this._deletionHelper == null)
			{
                DateRange? logicalRange = null;
                DateRange originalRange = new DateRange(DateTime.MaxValue);
                TimeZoneToken currentTimeZone = this.TimeZoneInfoProviderResolved.LocalToken;

                foreach (ActivityBase activity in this.SelectedActivities)
                {
                    DateRange tempRange = ScheduleUtilities.ConvertFromUtc(currentTimeZone, activity);

                    // This keeps the earliest start, and on a tie the latest end. For example,
                    // with activities at 9:00-9:30 and 9:00-10:00, the second one is kept.
                    if (tempRange.Start < originalRange.Start ||
                        (tempRange.Start == originalRange.Start && tempRange.End > originalRange.End))
                    {
                        originalRange = tempRange;
                    }
                }

                // Start is still DateTime.MaxValue only if no activity replaced the initial value.
                // In that case the pending range stays null.
                if (originalRange.Start < DateTime.MaxValue)
                    logicalRange = originalRange;

				this._pendingSelectedTimeRange = logicalRange;
            }
        }

        #endregion // CachePendingSelectedTimeRange

        #region CreateBrushVersionBinding

        private static Binding CreateBrushVersionBinding(object source)
        {
            BindingPart bp = new BindingPart();
            bp.PathParameter = typeof(ScheduleControlBase).GetField("BrushVersionProperty");
            Binding b;

            try
            {
                b = PresentationUtilities.CreateBinding(new BindingPart[] { bp });
            }
            catch
            {
                // Callers must accept a null binding when binding creation throws.
                return null;
            }

            b.Source = source;

            return b;

        }

        #endregion // CreateBrushVersionBinding

		#region CreateDefaultDataManager

		private static XamScheduleDataManager CreateDefaultDataManager()
		{
			XamScheduleDataManager dataManager = new XamScheduleDataManager();
			ListScheduleDataConnector connector = new ListScheduleDataConnector();

			List<Resource> resources = new List<Resource>();
			resources.Add(new Resource { Id = "Default", Name="Default" });

			connector.ResourceItemsSource = resources;
			dataManager.DataConnector = connector;
			// The current user is the single "Default" resource, so a design-time control always
			// has a resource to show.
			dataManager.CurrentUser = connector.ResourceItems[0];

			return dataManager;
		}

		#endregion // CreateDefaultDataManager    
    
        #region DeleteSelectedActivities

        private void DeleteSelectedActivities()
        {
			// Only one deletion runs at a time. Further requests are ignored until
			// OnRecurrenceDeletionEnded clears the helper.
			if (this._deletionHelper != null)
				return;

            if (this.SelectedActivities.Count > 0)
            {
                XamScheduleDataManager dataManager = this.DataManagerResolved;

                if (dataManager != null)
                {
                    // This must run before _deletionHelper is assigned, because
                    // CachePendingSelectedTimeRange does nothing while a deletion helper exists.
                    this.CachePendingSelectedTimeRange();

                    this._deletionHelper = new ActivityDeletionHelper(this);
                    this._deletionHelper.ProcessDeletions();
                }
            }
        }

        #endregion // DeleteSelectedActivities

        #region GetActivitySelectedTimeRange

        private DateRange? GetActivitySelectedTimeRange()
        {
            // The union range is cached until it is reset. An empty selection always resets the
            // cache to null.
            if (this._selectedActivities.Count == 0)
            {
                _activitySelectedTimeRange = null;
            }
            else if (_activitySelectedTimeRange.HasValue == false)
            {
                TimeZoneToken timeZoneId = this.TimeZoneInfoProviderResolved.LocalToken;
                DateRange range = DateRange.Infinite;

                for (int i = 0, count = this._selectedActivities.Count; i < count; i++)
                {
                    ActivityBase activity = this._selectedActivities[i];
                    DateTime start = activity.GetStartLocal(timeZoneId);
                    DateTime end = activity.GetEndLocal(timeZoneId);

                    // If we have an activity starting and ending at midnight then we don't
                    // want this to include the following day so we get the non-inclusive end.
                    //
                    if (end > start)
                        end = ScheduleUtilities.GetNonInclusiveEnd(end);

                    // The first activity seeds the range. Later ones only widen it, so the result
                    // is the union of the activities' local times.
                    if (i > 0)
                    {
                        if (range.Start > start)
                            range.Start = start;

                        if (range.End < end)
                            range.End = end;
                    }
                    else
                        range = new DateRange(start, end);
                }

                // ask the timeslot info for the timeslot range for that time. It is possible that
                // the start time or the end time is beyond a period to which a time slot applies
                // and if so we want the time slot to be treated as the selection
                DateRange? scopeRange = this.TimeslotInfo.GetTimeslotRange(range.Start);

                // GetTimeslotRange returns a non-inclusive end for that time
                // so the results are used in their entirety.
                //
                if (scopeRange != null)
                {
                    DateRange timeslotRange = scopeRange.Value;
                    range.Start = timeslotRange.Start;
                }

                // Both ends are widened to whole timeslots. For example, an activity from 9:10 to
                // 9:40 with 30-minute slots becomes 9:00 to 10:00.
                scopeRange = this.TimeslotInfo.GetTimeslotRange(range.End);

                if (scopeRange != null)
                    range.End = scopeRange.Value.End;

                _activitySelectedTimeRange = range;
            }

            return this._activitySelectedTimeRange;
        }

        #endregion // GetActivitySelectedTimeRange

        #region GetCreateNewInfo
        private bool GetCreateNewInfo(ActivityType activityType, out DateRange range, out ResourceCalendar calendar, out bool isAllDay)
        {
            range = DateRange.Infinite;
            calendar = null;
            isAllDay = false;

            DateRange? maybeRange = this.SelectedTimeRangeNormalized;
            calendar = ActiveCalendar;

            if (maybeRange == null || calendar == null)
                return false;

            range = maybeRange.Value;

            isAllDay = CalculateIsAllDaySelection(range);

            XamScheduleDataManager dataManager = this.DataManagerResolved;

            // An all-day selection is created as a timed activity when the data manager does not
            // allow time-zone-neutral activities of this type for the calendar.
            if (dataManager != null &&
                !dataManager.IsTimeZoneNeutralActivityAllowed(activityType, calendar))
            {
                isAllDay = false;
            }

            return true;
        }
        #endregion //GetCreateNewInfo	
    
		#region GetFlag
		private bool GetFlag(InternalFlags flag)
		{
			// This is true when any bit of the flag is set, so a combined flag such as the one in
			// VerifyActiveCalendarGroup passes if any of its parts changed.
			return ((this._flags & flag) != 0);
		}
		#endregion //GetFlag

		#region GetNextPreviousGroup

		private CalendarGroupBase GetNextPreviousGroup(CalendarGroupBase group, bool next)
		{
			ReadOnlyNotifyCollection<CalendarGroupBase> groups = this.CalendarGroupsResolved;
			int testPosition = groups.IndexOf(group);

			// Returns null when the group is not in the resolved list.
			if (testPosition < 0)
				return null;

			return ScheduleUtilities.FindNextOrDefault(groups, testPosition, next, 1, true, (g) => ScheduleUtilities.HasVisibleCalendars(g));
		}

		#endregion // GetNextPreviousGroup	
    
		#endregion //Static Methods

		#endregion //Methods
	}
}
