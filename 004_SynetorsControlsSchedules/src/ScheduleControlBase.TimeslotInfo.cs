/*
 * Holds the timeslot settings of a schedule control (slot length, logical day offset and duration,
 * working-hours source) and turns a sorted list of visible dates into groups of timeslot ranges.
 * Changing a setting through its property calls InvalidateGroupRanges or InvalidateWorkingHours
 * instead of rebuilding anything directly. CreateTimeslotCalendarGroupRanges walks the dates,
 * splits them into groups wherever the control reports a break, and fills each group with either
 * whole logical days or only the working hours that fall inside them. Working hours come from the
 * data manager per resource, grouped by time zone token, and are either kept per date or unioned
 * by time of day onto every visible date.
 */
namespace Synetors.Controls.Schedules
{
    #region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

using Synetors;
using Synetors.Controls.Schedules.Primitives;

#endregion

    public abstract partial class ScheduleControlBase : IScheduleControl
    {
        #region ScheduleTimeslotInfo nested class
        internal partial class ScheduleTimeslotInfo
        {
            private ScheduleControlBase _control;
            private bool _useSingleGroup;

            /// <summary>
            /// Length of a logical day; with _dayOffset it defines each visible date's range as
            /// date + offset up to that start + duration.
            /// </summary>
            private TimeSpan _dayDuration = TimeSpan.FromDays( 1.0 );
            private TimeSpan _timeslotInterval;
            private TimeSpan _dayOffset;
            private WorkingHoursSource? _workHourSource;

            /// <summary>
            /// Null until group ranges are allocated, which is what AreGroupRangesAllocated
            /// reports.
            /// </summary>
            private List<TimeslotRangeGroup> _calendarGroupRanges;
            private Dictionary<DateTime, AggregateTimeRange> _currentWorkingHours;
            private bool _areWorkingHoursValid;

            internal ScheduleTimeslotInfo( ScheduleControlBase control, bool usesSingleTimeslotGroup, TimeSpan timeslotInterval )
            {
                _control = control;
                _useSingleGroup = usesSingleTimeslotGroup;
                // Assigned through the property rather than the field, so the clamping in the
                // setter also applies to the initial value.
                this.TimeslotInterval = timeslotInterval;
            }

            internal bool AreGroupRangesAllocated
            {
                get { return null != _calendarGroupRanges; }
            }

            internal bool AreWorkingHoursValid
            {
                get { return _areWorkingHoursValid; }
            }

            public TimeSpan DayDuration
            {
                get { return _dayDuration; }
                // Only this class can change DayDuration and DayOffset; an equal value is ignored,
                // so group ranges are not invalidated needlessly.
                private set
                {
                    if (value != _dayDuration)
                    {
                        _dayDuration = value;
                        this.InvalidateGroupRanges();
                    }
                }
            }

            public TimeSpan DayOffset
            {
                get { return _dayOffset; }
                private set
                {
                    if (value != _dayOffset)
                    {
                        _dayOffset = value;
                        this.InvalidateGroupRanges();
                    }
                }
            }

            internal WorkingHoursSource? WorkHourSource
            {
                get { return _workHourSource; }
                set
                {
                    // The comparison is on the nullable value, so switching from null to a source
                    // or back to null also counts as a change.
                    if (value != _workHourSource)
                    {
                        _workHourSource = value;
                        this.InvalidateWorkingHours();
                    }
                }
            }

            public TimeSpan TimeslotInterval
            {
                get { return _timeslotInterval; }
                set
                {
                    // The zero test forces the first assignment through even when the new value
                    // equals the zero default, so a zero interval is never kept.
                    if (value != _timeslotInterval || _timeslotInterval == TimeSpan.Zero)
                    {
                        // set at least something to avoid an infinite loop
                        if (value <= TimeSpan.FromSeconds(1.0))
                            value = TimeSpan.FromSeconds(1.0);
                        // avoid an out of range exception
                        else if (value.Ticks > TimeSpan.TicksPerDay)
                            value = TimeSpan.FromTicks(TimeSpan.TicksPerDay);

                        // The stored interval lies between one second and one day: for example 0
                        // or 500 ms become 1 s, and 36 h becomes 24 h.
                        _timeslotInterval = value;
                        this.InvalidateGroupRanges();
                    }
                }
            }

            /// <summary>
            /// Adds to groupRangeAggregate each combined range of aggregateWorkHours for which
            /// Intersect with range returns true, and reports whether at least one was added; the
            /// caller uses that result to decide whether default hours are needed.
            /// </summary>
            private static bool AddWorkHours( AggregateTimeRange aggregateWorkHours, AggregateTimeRange groupRangeAggregate, DateRange range )
            {
                bool added = false;

                foreach( DateRange workRange in aggregateWorkHours.CombinedRanges )
                {
                    if( workRange.Intersect( range ) )
                    {
                        added = true;
                        groupRangeAggregate.Add( workRange );
                    }
                }

                return added;
            }

            // fix TimeRanges start to be on timeslotInterval boundary
            private static void AdjustForTimeslotBoundary( AggregateTimeRange groupRangeAggregate, DateRange dayRange, TimeSpan timeslotInterval )
            {
                // The ranges are copied into an array first so that adding to the same aggregate
                // inside the loop does not alter the sequence being walked.
                DateRange[] ranges = new DateRange[groupRangeAggregate.CombinedRanges.Count];
                groupRangeAggregate.CombinedRanges.CopyTo( ranges, 0 );

                for( int i=0; i<ranges.Length; i++ )
                {
                    DateRange range = ranges[i];

                    // Only ranges overlapping the logical day are aligned; others keep their
                    // start.
                    if( !range.IntersectsWith( dayRange ) )
                        continue;

                    // this is the offset of the range's start from the start of its day
                    TimeSpan timeFromZero = range.Start.Subtract( dayRange.Start );

                    // if the start is not on a timeslotinterval boundary then move it back to one
                    long overlap = timeFromZero.Ticks % timeslotInterval.Ticks;
                    // Example: with a 30 minute interval and a day starting at 00:00, a range
                    // starting at 09:10 gives timeFromZero 9:10 and an overlap of 10 minutes,
                    // while a start of 09:30 gives 0 and is left alone.
                    if( overlap == 0 )
                        continue;

                    // The start is not moved; instead a filler range from the boundary to the old
                    // start, e.g. 09:00 to 09:10, is added next to the original, extending
                    // coverage back to the boundary.
                    groupRangeAggregate.Add( new DateRange( range.Start.Subtract( TimeSpan.FromTicks( overlap ) ), range.Start ) );
                }
            }

            /// <summary>
            /// Returns one TimeslotRangeGroup for each run of dates without a break, recording its
            /// first and last contributing date and the ranges built from its aggregated hours.
            /// With workingHours null every logical day is added whole; otherwise only work hours
            /// are added, default hours fill days where none matched, and starts are aligned to the
            /// interval. An empty date list yields an empty list.
            /// </summary>
            private static List<TimeslotRangeGroup> CreateTimeslotCalendarGroupRanges(ScheduleControlBase control, IList<DateTime> sortedDates, TimeSpan timeslotInterval, TimeSpan dayOffset, TimeSpan dayDuration, Dictionary<DateTime, AggregateTimeRange> workingHours)
            {
                CoreUtilities.ValidateNotNull(control);

                List<TimeslotRangeGroup> rangeGroups = new List<TimeslotRangeGroup>();

                IList<DateTime> dates = sortedDates;
                int count = sortedDates.Count;

                if (count > 0)
                {
                    DateInfoProvider provider = ScheduleUtilities.GetDateInfoProvider(control);

                    AggregateTimeRange aggregateWorkHours = new AggregateTimeRange();
                    DateTime? groupStart = null;

                    // Default hours are fetched only when per-date working hours are in use, since
                    // otherwise whole days are added and defaults are never consulted.
                    IList<TimeRange> defaultWorkingHours = null != workingHours ? GetDefaultWorkingHours( control ) : null;

                    // Tracks the last date that actually produced a day range, so a group ends on
                    // it rather than on a date skipped because its range could not be computed.
                    DateTime lastAddedDate = provider.MinSupportedDateTime;

                    TimeZoneToken localToken = control.TimeZoneInfoProviderResolved.LocalToken;

                    for (int i = 0; i < count; i++)
                    {
                        DateTime currDate = dates[i];

                        // A break between the previous and current date closes the open group with
                        // the hours gathered so far and starts a fresh aggregate; the test uses
                        // dates[i - 1] even if that date produced no range.
                        if (i > 0 && control.IsTimeslotRangeGroupBreak(dates[i - 1], currDate))
                        {
                            rangeGroups.Add(new TimeslotRangeGroup(groupStart.Value, lastAddedDate, ScheduleUtilities.CreateRangeArray(aggregateWorkHours.CombinedRanges, timeslotInterval)));

                            aggregateWorkHours = new AggregateTimeRange();

                            groupStart = null;
                        }

                        DateTime providerDate, end;


                        // provider.Add returns null when the result falls outside the supported
                        // range; such dates are skipped and neither open nor extend a group.
                        DateTime? start = provider.Add(currDate, dayOffset);

                        if (start.HasValue)
                        {
                            providerDate = start.Value;
                            DateTime? tempEnd = provider.Add(providerDate, dayDuration);
                            if (tempEnd.HasValue)
                            {
                                end = tempEnd.Value;

                                if (!groupStart.HasValue)
                                    groupStart = currDate;


                                // remember the last date for which a day with timeslots was produced
                                lastAddedDate = currDate;

                                DateRange range = new DateRange(providerDate, end);

                                // Work hours within a logical day can exist on two different consecutive days
                                DateTime startDate = range.Start.Date;

                                // Subtracting 1 ms keeps a range ending exactly at midnight from
                                // pulling in the next date: offset 0 and duration 1 day give Mon
                                // 00:00 to Tue 00:00, so endDate is Mon; offset 20 h gives Mon
                                // 20:00 to Tue 20:00, so endDate is Tue and both days are scanned.
                                DateTime? endValue = provider.Add( range.End, -TimeSpan.FromMilliseconds( 1.0 ) );

                                // If that subtraction fails the rest of this date is skipped,
                                // although groupStart and lastAddedDate were already updated for
                                // it.
                                if ( endValue == null )
                                    continue;

                                DateTime endDate = endValue.Value.Date;


                                bool foundWorkHours = false;
                                for (DateTime day = startDate;
                                    day <= endDate;
                                    day = provider.AddDays(day, 1).Value)
                                {
                                    // Checking the next day first stops the loop at the provider's
                                    // upper limit before the loop increment reads .Value on a null
                                    // result.
                                    DateTime? nextDay = provider.AddDays(day, 1);
                                    if (!nextDay.HasValue)
                                        break;

                                    DateTime toDate = nextDay.Value;
                                    DateRange dayRange = new DateRange(day, toDate);
                                    dayRange.Intersect(range);

                                    // if we do have separate working hours then find any day that 
                                    // intersects the range and apply any of the resource's work
                                    // times
                                    if (null != workingHours)
                                    {
                                        AggregateTimeRange dayWorkHours;

                                        // if we found some work during this day then add it
                                        if ( workingHours.TryGetValue(day, out dayWorkHours) &&
                                            AddWorkHours(dayWorkHours, aggregateWorkHours, dayRange))
                                        {
                                            foundWorkHours = true;
                                        }
                                    }
                                    else
                                    {
                                        aggregateWorkHours.Add( dayRange );
                                    }
                                }

                                // if no work hours were found for any of the days in the range then
                                // use the default working hours
                                if ( !foundWorkHours && null != defaultWorkingHours )
                                {
                                    // Defaults are applied only when no resource hours matched any
                                    // day of this logical day, so explicit hours on one of its
                                    // days suppress the defaults for all of them.
                                    for ( DateTime day = startDate;
                                        day <= endDate;
                                        day = provider.AddDays( day, 1 ).Value)
                                    {
                                        DateTime? nextDay = provider.AddDays(day, 1);
                                        if (!nextDay.HasValue)
                                            break;

                                        DateTime toDate = nextDay.Value;
                                        DateRange dayRange = new DateRange(day, toDate);

                                        dayRange.Intersect(range);

                                        AggregateTimeRange dayWorkHours = new AggregateTimeRange();

                                        // Default hours are placed on the day using the local time
                                        // zone token.
                                        dayWorkHours.Add( day, defaultWorkingHours, localToken );

                                        AddWorkHours(dayWorkHours, aggregateWorkHours, dayRange);
                                    }
                                }

                                // fix TimeRanges start to be on timeslotInterval boundary
                                if (null != workingHours)
                                    AdjustForTimeslotBoundary(aggregateWorkHours, range, timeslotInterval);
                            }
                        }
                    }

                    // Closes the last open group; if no date produced a range, no trailing group
                    // is added.
                    if (groupStart.HasValue)
                        rangeGroups.Add(new TimeslotRangeGroup(groupStart.Value, lastAddedDate, ScheduleUtilities.CreateRangeArray(aggregateWorkHours.CombinedRanges, timeslotInterval)));
                }

                return rangeGroups;
            }

            // get the default working hours for the schedule control
            private static IList<TimeRange> GetDefaultWorkingHours( ScheduleControlBase control )
            {
                // Uses the data manager's resolved default hours when a data manager exists,
                // otherwise the static default collection.
                XamScheduleDataManager dm = control.DataManagerResolved;
                if( null != dm )
                    return dm.GetResolvedDefaultWorkingHours();

                return WorkingHoursCollection.DefaultWorkingHours;
            }

            /// <summary>
            /// Groups resources by time zone token and lets the static overload fill one shared
            /// dictionary for each group; returns an empty dictionary when there is no data
            /// manager.
            /// </summary>
            private Dictionary<DateTime, AggregateTimeRange> GetSeparatedWorkingHours(IList<DateTime> visDates, XamScheduleDataManager dataManager, ICollection<Resource> resources)
            {
                Dictionary<DateTime, AggregateTimeRange> workingHours = new Dictionary<DateTime, AggregateTimeRange>();

                if (null != dataManager)
                {
                    // We should consider the timezone of the resource when finding the working hours.
                    Dictionary<TimeZoneToken, List<Resource>> resourcesByToken = ScheduleUtilities.GetResourcesByToken( resources, _control.TimeZoneInfoProviderResolved, null );

                    DateInfoProvider provider = ScheduleUtilities.GetDateInfoProvider(_control);

                    foreach( KeyValuePair<TimeZoneToken, List<Resource>> pair in resourcesByToken )
                    {
                        GetSeparatedWorkingHours( visDates, dataManager, pair.Value, pair.Key, workingHours, provider, _dayOffset, _dayDuration );
                    }
                }
                return workingHours;
            }

            /// <summary>
            /// For each visible date, converts its logical day from local time into token's zone
            /// and collects, for every calendar date it covers, the working hours of every
            /// resource. foundDateRange lets each date be handled once per call, but an entry left
            /// by an earlier call for another token is extended in place, so hours from different
            /// zones merge per date.
            /// </summary>
            internal static void GetSeparatedWorkingHours(IList<DateTime> visDates, XamScheduleDataManager dataManager, ICollection<Resource> resources, TimeZoneToken token, Dictionary<DateTime, AggregateTimeRange> workingHours, DateInfoProvider dateProvider, TimeSpan logicalDayOffset, TimeSpan logicalDayDuration)
            {
                int count = visDates.Count;

                HashSet<DateTime> foundDateRange = new HashSet<DateTime>();

                for (int i = 0; i < count; i++)
                {
                    var logicalStart = dateProvider.Add( visDates[i], logicalDayOffset );
                    // Stops at the first logical day the provider cannot represent; later visible
                    // dates are not processed.
                    if ( !logicalStart.HasValue )
                        break;

                    var logicalEnd = dateProvider.Add( logicalStart.Value, logicalDayDuration );
                    if ( !logicalEnd.HasValue )
                        break;

                    DateTime start = logicalStart.Value;
                    DateTime end = logicalEnd.Value;

                    if ( token != null )
                    {
                        start = token.ConvertFromLocal( start );
                        end = token.ConvertFromLocal( end );
                    }

                    DateTime endDate = ScheduleUtilities.GetNonInclusiveEnd( end ).Date;

                    for (DateTime date = start.Date; date <= endDate; date = date.AddDays(1.0))
                    {
                        bool isNew = foundDateRange.Add( date );
                        if ( !isNew )
                            continue;

                        AggregateTimeRange aggregateWorkingHours;
                        bool foundAggregate = workingHours.TryGetValue( date, out aggregateWorkingHours );

                        if ( !foundAggregate )
                            aggregateWorkingHours = new AggregateTimeRange();

                        foreach ( Resource resource in resources )
                        {
                            bool isOpenFromStartOfPeriod;
                            IList<TimeRange> dayWorkingHours = dataManager.GetWorkingHours(resource, date, out isOpenFromStartOfPeriod);
                            
                            aggregateWorkingHours.Add( date, dayWorkingHours, token );
                        }

                        // A new aggregate is stored only if some resource contributed hours, so
                        // dates without work stay absent; an existing entry was already changed in
                        // place and needs no store.
                        if ( !foundAggregate && aggregateWorkingHours.Count > 0 )
                            workingHours[ date ] = aggregateWorkingHours;
                    }
                }
            }

            /// <summary>
            /// Collects each calendar date covered by the logical days of visDates, converted
            /// through token when one is given; GetUnionedWorkingHours passes null, so local dates
            /// are used there.
            /// </summary>
            private HashSet<DateTime> GetUniqueDates( IList<DateTime> visDates, TimeZoneToken token, DateInfoProvider dateProvider )
            {
                int count = visDates.Count;

                HashSet<DateTime> dates = new HashSet<DateTime>();

                for ( int i = 0; i < count; i++ )
                {
                    var logicalDate = visDates[ i ];

                    var logicalStart = dateProvider.Add( logicalDate, _dayOffset );
                    var logicalEnd = logicalStart.HasValue ? dateProvider.Add( logicalStart.Value, _dayDuration ) : null;

                    if ( logicalEnd == null )
                        break;

                    DateTime start = logicalStart.Value;
                    DateTime end = logicalEnd.Value;

                    if ( token != null )
                    {
                        start = token.ConvertFromLocal( start );
                        end = token.ConvertFromLocal( end );
                    }

                    DateTime endDate = ScheduleUtilities.GetNonInclusiveEnd( end ).Date;

                    for ( DateTime date = start.Date; date <= endDate; date = date.AddDays( 1.0 ) )
                    {
                        dates.Add( date );
                    }
                }

                return dates;
            }

            /// <summary>
            /// Builds the per-date hours, then unions them by time of day: every work range that
            /// meets a logical day is moved onto the first visible date, and the combined set is
            /// cloned onto each covered date.
            /// </summary>
            private Dictionary<DateTime, AggregateTimeRange> GetUnionedWorkingHours(IList<DateTime> visDates, XamScheduleDataManager dataManager, ICollection<Resource> resources)
            {
                Dictionary<DateTime, AggregateTimeRange> workingHours = GetSeparatedWorkingHours(visDates, dataManager, resources);

                // merge explcit work hours together
                if (workingHours.Count > 0 && visDates.Count > 0)
                {
                    DateInfoProvider provider = ScheduleUtilities.GetDateInfoProvider(_control);

                    AggregateTimeRange aggregateTime = new AggregateTimeRange();

                    // All hours are mapped onto the first visible date, so the merged pattern is
                    // identical for every day; e.g. Mon 09:00-12:00 and Tue 13:00-17:00 both land
                    // on Mon as 09:00-12:00 and 13:00-17:00.
                    DateTime baseDate = visDates[0];

                    int count = visDates.Count;

                    for (int i = 0; i < count; i++)
                    {
                        var logicalStart = provider.Add( visDates[ i ], _dayOffset );
                        var logicalEnd = logicalStart.HasValue ? provider.Add( logicalStart.Value, _dayDuration ) : null;

                        if ( logicalEnd == null )
                            break;

                        DateRange range = new DateRange(logicalStart.Value, logicalEnd.Value);
                        AggregateTimeRange dayAggregateTime;

                        if (workingHours.TryGetValue(range.Start.Date, out dayAggregateTime))
                        {
                            foreach (DateRange intersectingRange in dayAggregateTime.CombinedRanges)
                            {
                                if (intersectingRange.Intersect(range))
                                {
                                    // we need to adjust the work range so that it is relative to the base date
                                    // since we're creating a single unified calendar group
                                    aggregateTime.Add(new DateRange(
                                        baseDate.Add(intersectingRange.Start.TimeOfDay),
                                        baseDate.Add(intersectingRange.End.TimeOfDay)));
                                }
                            }
                        }

                        // a time range that crosses midnight will be split in two across days so
                        // let's check the end date in case there is truly some overlap
                        if (range.Start.Date != range.End.Date)
                        {
                            // A logical day crossing midnight, e.g. offset 20 h giving Mon 20:00
                            // to Tue 20:00, also has its end date's hours checked against the
                            // range.
                            if (workingHours.TryGetValue(range.End.Date, out dayAggregateTime))
                            {
                                foreach (DateRange intersectingRange in dayAggregateTime.CombinedRanges)
                                {
                                    if (intersectingRange.Intersect(range))
                                    {
                                        // we need to adjust the work range so that it is relative to the base date
                                        // since we're creating a single unified calendar group
                                        aggregateTime.Add(new DateRange(
                                            baseDate.Add(intersectingRange.Start.TimeOfDay),
                                            baseDate.Add(intersectingRange.End.TimeOfDay)));
                                    }
                                }
                            }
                        }
                    }

                    // copy the merged hours to each unique date, offset from the base date
                    workingHours.Clear();
                    // The dictionary is rebuilt from scratch: each covered date gets a clone of
                    // the union shifted by its distance from baseDate, so Tue receives the Mon
                    // pattern moved one day.
                    foreach( DateTime uniqueDate in this.GetUniqueDates( visDates, null, provider ) )
                    {
                        workingHours[ uniqueDate ] = aggregateTime.Clone( uniqueDate.Subtract( baseDate ) );
                    }
                }

                return workingHours;
            }
        }
        #endregion
    }
}
