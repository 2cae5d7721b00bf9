/*
 * Tests of the schedule controls: calendar groups that resolve their calendars from escaped id
 * lists and then follow changes in visibility, resources, calendars and selection; resource
 * strings; date range normalization and intersection; merging of time ranges; and the per-day
 * lookup of working hours. Each calendar group test builds a fresh data manager with
 * CreateDataManager, gives a new CalendarGroupCollection that manager's resources through
 * CreateGroups, and only then adds the group. Later edits to the same ObservableCollection are
 * then expected to show up in the group.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Synetors.Controls.Schedules;
using Synetors.Controls.Schedules.Primitives;
using Xunit;

namespace Synetors.Tests
{
    public class ScheduleTests
    {
        // the resources "a,b" (primary calendar only) and "r" (primary and "c[1]") of a data manager
        private static XamScheduleDataManager CreateDataManager(ObservableCollection<Resource> resources)
        {
            // Resource "r" gets a second calendar "c[1]" next to its primary one; the brackets in
            // that id are why the group id lists below escape them.
            var r = new Resource { Id = "r" };
            r.Calendars.Add(new ResourceCalendar { Id = "c[1]" });
            // The comma in "a,b" is written as "a\,b" in the group id lists, where commas separate
            // the entries.
            resources.Add(new Resource { Id = "a,b" });
            resources.Add(r);

            // The tests later edit this same collection and expect the groups to react, so it must
            // be the list the connector is given.
            return new XamScheduleDataManager { DataConnector = new ListScheduleDataConnector { ResourceItemsSource = resources } };
        }

        // the control hands its groups the data manager's resources through CalendarGroupCollection.Resources
        private static CalendarGroupCollection CreateGroups(XamScheduleDataManager dm)
        {
            var groups = new CalendarGroupCollection();
            // Resources is not public, so it is set through reflection, and it is given
            // dm.ResourceItems rather than the raw source list.
            typeof(CalendarGroupCollection).GetProperty("Resources", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(groups, dm.ResourceItems);
            return groups;
        }

        [Fact]
        public void CalendarGroupTakesItsCalendarsFromTheIdsAndFollowsTheirVisibility()
        {
            var source = new ObservableCollection<Resource>();
            var dm = CreateDataManager(source);
            var ab = source[0].PrimaryCalendar;
            var c1 = source[1].GetCalendar("c[1]");
            // "a\,b" names the primary calendar of resource "a,b", "r[c\[1\]]" names calendar
            // "c[1]" of resource "r", and "missing" matches no resource; the asserts show it is
            // dropped both from Calendars and from the ids that GetInitialCalendarIds writes back.
            var group = new CalendarGroup { InitialCalendarIds = @"a\,b, r[c\[1\]], missing", InitialSelectedCalendarId = @"r[c\[1\]]" };

            CreateGroups(dm).Add(group);

            Assert.Equal(new[] { ab, c1 }, group.Calendars);
            Assert.Equal(new[] { ab, c1 }, group.VisibleCalendars);
            Assert.Same(c1, group.SelectedCalendar);
            Assert.Equal(@"a\,b, r[c\[1\]]", group.GetInitialCalendarIds());

            // Hiding c1 takes it out of VisibleCalendars, and the selection moves to ab, the only
            // visible calendar left.
            c1.IsVisible = false;
            Assert.Equal(new[] { ab }, group.VisibleCalendars);
            Assert.Same(ab, group.SelectedCalendar);

            // With its own visibility cleared to null, c1 shows again; hiding resource "a,b" hides
            // its primary calendar ab.
            c1.IsVisible = null;
            source[0].IsVisible = false;
            Assert.Equal(new[] { c1 }, group.VisibleCalendars);
        }

        [Fact]
        public void CalendarGroupDropsTheCalendarsOfARemovedResourceAndRepairsItsSelection()
        {
            var source = new ObservableCollection<Resource>();
            var dm = CreateDataManager(source);
            // No InitialSelectedCalendarId is given, and the assert below expects the first listed
            // calendar, the one owned by "r", to be selected.
            var group = new CalendarGroup { InitialCalendarIds = "r[c\\[1\\]], a\\,b" };
            CreateGroups(dm).Add(group);
            Assert.Equal("r", group.SelectedCalendar.OwningResourceId);

            // Removing resource "r" drops c1 from both lists and moves the selection to the one
            // calendar that remains.
            source.RemoveAt(1);

            Assert.Equal(new[] { source[0].PrimaryCalendar }, group.Calendars);
            Assert.Equal(new[] { source[0].PrimaryCalendar }, group.VisibleCalendars);
            Assert.Same(source[0].PrimaryCalendar, group.SelectedCalendar);

            // a resource that comes (back) is taken in from the ids
            source.Add(new Resource { Id = "r" });
            // The new "r" has no "c[1]" yet, so nothing from it matches the ids.
            Assert.Equal(new[] { "a,b" }, group.Calendars.Select(c => c.OwningResourceId));
            var r = source[1];
            r.Calendars.Add(new ResourceCalendar { Id = "c[1]" });
            // After "c[1]" is added and the resources are reordered, r's calendar is listed first,
            // in the order the ids give.
            source.Move(0, 1);
            Assert.Equal(new[] { "r", "a,b" }, group.Calendars.Select(c => c.OwningResourceId));
        }

        [Fact]
        public void CalendarGroupDropsACalendarTakenFromItsResourceAndRepairsItsSelection()
        {
            var source = new ObservableCollection<Resource>();
            var dm = CreateDataManager(source);
            var r = source[1];
            // The ids name both r's "c[1]" and r's primary calendar (the bare "r").
            var group = new CalendarGroup { InitialCalendarIds = @"r[c\[1\]], r", InitialSelectedCalendarId = @"r[c\[1\]]" };
            var groups = CreateGroups(dm);
            groups.Add(group);

            // Index 0 is "c[1]", the only calendar added to r.Calendars, so the primary calendar
            // remains and takes over the selection.
            r.Calendars.RemoveAt(0);
            Assert.Equal(new[] { r.PrimaryCalendar }, group.VisibleCalendars);
            Assert.Same(r.PrimaryCalendar, group.SelectedCalendar);

            // Replacing the primary calendar empties the group: the old one is dropped and the new
            // "p" is not taken in, so nothing is left to select.
            r.PrimaryCalendar = new ResourceCalendar { Id = "p" };
            Assert.Empty(group.Calendars);
            Assert.Null(group.SelectedCalendar);

            // a group made by hand drops such a calendar when added, while the resource's primary calendar is made on its first read
            var home = new ResourceCalendar { Id = "home" };
            source[0].Calendars.Add(home);
            source[0].Calendars.Remove(home);
            // This group is filled directly, with a calendar that no longer belongs to any
            // resource, and it loses that calendar when it joins the collection.
            var byHand = new CalendarGroup { Calendars = { home } };
            groups.Add(byHand);
            Assert.Empty(byHand.Calendars);
        }

        [Fact]
        public void CalendarGroupKeepsTheSelectedCalendarWhenTheResourcesChange()
        {
            var source = new ObservableCollection<Resource>();
            var dm = CreateDataManager(source);
            var group = new CalendarGroup { InitialCalendarIds = @"a\,b, r", InitialSelectedCalendarId = @"a\,b" };
            CreateGroups(dm).Add(group);
            // The selection is changed by hand away from the initial "a\,b".
            group.SelectedCalendar = source[1].PrimaryCalendar;

            // Adding an unrelated resource must not reset the selection to the initial id.
            source.Add(new Resource { Id = "x" });

            Assert.Same(source[1].PrimaryCalendar, group.SelectedCalendar);
        }

        [Fact]
        public void ScheduleResourceStringGivesTheTextOfItsResourceOrEmpty()
        {
            // Value and ToString both give the text looked up by ResourceName.
            var text = new ScheduleResourceString { ResourceName = "MSG_TITLE_EditActivity" };
            Assert.Equal("Edit Activity", text.Value);
            Assert.Equal("Edit Activity", text.ToString());

            // An unknown name gives the empty string rather than an exception.
            text.ResourceName = "NoSuchResource";
            Assert.Equal("", text.Value);
        }

        [Fact]
        public void DateRangesNormalizeContainAndIntersect()
        {
            var day = new DateTime(2024, 3, 4);
            // Start is later than end, yet Contains treats the range as 8:00 to 10:00 with the end
            // excluded: 9:00 is inside, 10:00 is not.
            var reversed = new DateRange(day.AddHours(10), day.AddHours(8));

            Assert.True(reversed.Contains(day.AddHours(9)));
            Assert.False(reversed.Contains(day.AddHours(10)));
            Assert.Equal(new DateRange(day.AddHours(8), day.AddHours(10)), DateRange.Normalize(reversed));

            var range = new DateRange(day, day.AddDays(1));
            // Intersect changes range in place to the overlap with the reversed range (8:00 to
            // 10:00) and returns true.
            Assert.True(range.Intersect(reversed));
            Assert.Equal(new DateRange(day.AddHours(8), day.AddHours(10)), range);

            // Ranges that only touch at 10:00 do not intersect, and a failed Intersect leaves
            // range unchanged.
            Assert.False(range.IntersectsWith(new DateRange(day.AddHours(10), day.AddHours(12))));
            Assert.False(range.Intersect(new DateRange(day.AddHours(10), day.AddHours(12))));
            Assert.Equal(new DateRange(day.AddHours(8), day.AddHours(10)), range);
            // A range built from one date has no length, yet it intersects a range around it and
            // contains its own date.
            Assert.True(range.IntersectsWith(new DateRange(day.AddHours(9))));
            Assert.True(new DateRange(day).Contains(day));
        }

        [Fact]
        public void AggregateTimeRangeMergesOverlappingAndTouchingRanges()
        {
            var day = new DateTime(2024, 3, 4);
            var hours = new AggregateTimeRange();
            // Times are added to the day in any order; 13-17 and 9-12 stay apart until the range
            // below fills the gap.
            hours.Add(day, new[] { new TimeRange(TimeSpan.FromHours(13), TimeSpan.FromHours(17)), new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(12)) }, null);
            // 12:00 to 13:00 touches both ranges, so all three merge into 9:00 to 17:00, while
            // 22:00 to 23:00 stays separate.
            hours.Add(new DateRange(day.AddHours(12), day.AddHours(13)));
            hours.Add(new DateRange(day.AddHours(22), day.AddHours(23)));

            Assert.Equal(new[] { new DateRange(day.AddHours(9), day.AddHours(17)), new DateRange(day.AddHours(22), day.AddHours(23)) }, hours.CombinedRanges);
            // Cloning with a one-day offset moves every range: 9 + 24 = 33 hours and 17 + 24 = 41
            // hours after the day's start.
            Assert.Equal(new DateRange(day.AddHours(33), day.AddHours(41)), hours.Clone(TimeSpan.FromDays(1)).CombinedRanges[0]);

            // a night shift runs on into the next day
            var night = new AggregateTimeRange();
            // The end 6:00 is before the start 22:00, so it is read as the next day: 22 to 24 + 6
            // = 30 hours.
            night.Add(day, new[] { new TimeRange(TimeSpan.FromHours(22), TimeSpan.FromHours(6)) }, null);
            Assert.Equal(new DateRange(day.AddHours(22), day.AddHours(30)), night.CombinedRanges.Single());
        }

        [Fact]
        public void WorkingHoursPerDayComeFromTheDateTheWeekdayTheSettingsOrTheDefault()
        {
            var monday = new DateTime(2024, 3, 4);
            var resource = new Resource { Id = "r" };
            var dm = new XamScheduleDataManager();
            bool open;

            // With no settings anywhere, the working hours are 9:00 to 17:00.
            Assert.Equal(new[] { new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(17)) }, dm.GetWorkingHours(resource, monday, out open));

            dm.Settings.WorkingHours.Add(new TimeRange(TimeSpan.FromHours(8), TimeSpan.FromHours(16)));
            dm.Settings.DaysOfWeek[DayOfWeek.Sunday].DaySettings = new DaySettings { IsWorkday = false };
            var early = new DaySettings();
            early.WorkingHours.Add(new TimeRange(TimeSpan.Zero, TimeSpan.FromHours(4)));
            resource.DaysOfWeek[DayOfWeek.Monday].DaySettings = early;
            var holiday = new DaySettings { IsWorkday = false };
            resource.DaySettingsOverride.Add(new DaySettingsOverride { Date = monday.AddDays(7), DaySettings = holiday });

            // The resource's own Monday settings win over the data manager's hours; open is true
            // here.
            Assert.Equal(new[] { new TimeRange(TimeSpan.Zero, TimeSpan.FromHours(4)) }, dm.GetWorkingHours(resource, monday, out open));
            Assert.True(open);
            // The resource has no Tuesday settings, so the data manager's 8:00 to 16:00 apply;
            // open is false here.
            Assert.Equal(new[] { new TimeRange(TimeSpan.FromHours(8), TimeSpan.FromHours(16)) }, dm.GetWorkingHours(resource, monday.AddDays(1), out open));
            Assert.False(open);
            // Six days on is Sunday, which the data manager's settings make a day off.
            Assert.Empty(dm.GetWorkingHours(resource, monday.AddDays(6), out open));
            // Seven days on is Monday, yet the resource's override for that date makes it a day
            // off despite the early Monday settings.
            Assert.Empty(dm.GetWorkingHours(resource, monday.AddDays(7), out open));

            // a date made a workday stays one on the settings' day off, with the hours of the next settings that have some
            resource.DaySettingsOverride.Add(new DaySettingsOverride { Date = monday.AddDays(13), DaySettings = new DaySettings { IsWorkday = true } });
            // Thirteen days on is Sunday; the override with no hours of its own gets the data
            // manager's 8:00 to 16:00.
            Assert.Equal(new[] { new TimeRange(TimeSpan.FromHours(8), TimeSpan.FromHours(16)) }, dm.GetWorkingHours(resource, monday.AddDays(13), out open));
        }
    }
}
