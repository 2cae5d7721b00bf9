using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Synetors.Collections;

namespace Synetors.Controls.Schedules
{
	#region DateRange

	/// <summary>
	/// A range of time from <see cref="Start"/> up to, not including, <see cref="End"/>. A range may be stored
	/// reversed (a selection made backwards); <see cref="Normalize()"/> puts Start first.
	/// </summary>
	public struct DateRange : IEquatable<DateRange>
	{
		private DateTime _start;
		private DateTime _end;

		/// <summary>
		/// An empty range at the given time.
		/// </summary>
		public DateRange(DateTime start)
			: this(start, start)
		{
		}

		public DateRange(DateTime start, DateTime end)
		{
			_start = start;
			_end = end;
		}

		/// <summary>
		/// The range of all supported times.
		/// </summary>
		public static DateRange Infinite
		{
			get { return new DateRange(DateTime.MinValue, DateTime.MaxValue); }
		}

		public DateTime Start
		{
			get { return _start; }
			set { _start = value; }
		}

		public DateTime End
		{
			get { return _end; }
			set { _end = value; }
		}

		/// <summary>
		/// True when Start equals End.
		/// </summary>
		public bool IsEmpty
		{
			get { return _start == _end; }
		}

		/// <summary>
		/// True when the date lies in the range (End excluded); an empty range contains only its Start.
		/// </summary>
		public bool Contains(DateTime date)
		{
			DateRange r = Normalize(this);

			if (r.IsEmpty)
				return date == r._start;

			return date >= r._start && date < r._end;
		}

		/// <summary>
		/// True when the two ranges overlap. An empty range overlaps a range that contains it.
		/// </summary>
		public bool IntersectsWith(DateRange range)
		{
			DateRange a = Normalize(this), b = Normalize(range);

			if (a.IsEmpty || b.IsEmpty)
				return a.IsEmpty ? b.Contains(a._start) : a.Contains(b._start);

			return a._start < b._end && b._start < a._end;
		}

		/// <summary>
		/// Reduces this range to its overlap with the given one and returns true; returns false, leaving this
		/// range as it was, when they do not overlap.
		/// </summary>
		public bool Intersect(DateRange range)
		{
			if (!this.IntersectsWith(range))
				return false;

			DateRange a = Normalize(this), b = Normalize(range);

			_start = a._start > b._start ? a._start : b._start;
			_end = a._end < b._end ? a._end : b._end;

			return true;
		}

		/// <summary>
		/// Swaps Start and End when Start is later.
		/// </summary>
		public void Normalize()
		{
			if (_start > _end)
			{
				DateTime temp = _start;
				_start = _end;
				_end = temp;
			}
		}

		public static DateRange Normalize(DateRange range)
		{
			range.Normalize();
			return range;
		}

		/// <summary>
		/// Drops the time of day from Start and End.
		/// </summary>
		public void RemoveTime()
		{
			_start = _start.Date;
			_end = _end.Date;
		}

		public bool Equals(DateRange other)
		{
			return _start == other._start && _end == other._end;
		}

		public override bool Equals(object obj)
		{
			return obj is DateRange && this.Equals((DateRange)obj);
		}

		public override int GetHashCode()
		{
			return _start.GetHashCode() ^ (_end.GetHashCode() << 1);
		}

		public static bool operator ==(DateRange a, DateRange b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(DateRange a, DateRange b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return _start + " - " + _end;
		}
	}

	#endregion // DateRange

	#region TimeRange

	/// <summary>
	/// A range of the time of day, such as the working hours 9:00 - 17:00. An End at or before Start runs on
	/// into the next day.
	/// </summary>
	public struct TimeRange
	{
		public TimeRange(TimeSpan start, TimeSpan end)
			: this()
		{
			this.Start = start;
			this.End = end;
		}

		public TimeSpan Start { get; set; }

		public TimeSpan End { get; set; }
	}

	#endregion // TimeRange

	#region AggregateTimeRange

	/// <summary>
	/// A set of date ranges kept merged: overlapping or touching ranges become one, in order of start.
	/// </summary>
	public class AggregateTimeRange
	{
		private readonly List<DateRange> _ranges = new List<DateRange>();

		/// <summary>
		/// The merged ranges, sorted by start.
		/// </summary>
		public IList<DateRange> CombinedRanges
		{
			get { return _ranges; }
		}

		/// <summary>
		/// The number of merged ranges.
		/// </summary>
		public int Count
		{
			get { return _ranges.Count; }
		}

		/// <summary>
		/// Adds a range, merging it with the ranges it overlaps or touches. Empty ranges are ignored.
		/// </summary>
		public void Add(DateRange range)
		{
			range.Normalize();

			if (range.IsEmpty)
				return;

			int i = 0;

			while (i < _ranges.Count && _ranges[i].End < range.Start)
				i++;

			while (i < _ranges.Count && _ranges[i].Start <= range.End)
			{
				DateRange existing = _ranges[i];

				if (existing.Start < range.Start)
					range.Start = existing.Start;

				if (existing.End > range.End)
					range.End = existing.End;

				_ranges.RemoveAt(i);
			}

			_ranges.Insert(i, range);
		}

		/// <summary>
		/// Adds the given times of day on the date. The times are those of the token's time zone; they are
		/// added as local times. A null token means local times.
		/// </summary>
		public void Add(DateTime date, IList<TimeRange> hours, TimeZoneToken token)
		{
			if (hours == null)
				return;

			date = date.Date;

			foreach (TimeRange hour in hours)
			{
				DateTime start = date.Add(hour.Start);
				DateTime end = date.Add(hour.End);

				// an end at or before the start runs into the next day
				if (end <= start)
					end = end.AddDays(1);

				if (token != null)
				{
					start = token.ConvertToLocal(start);
					end = token.ConvertToLocal(end);
				}

				this.Add(new DateRange(start, end));
			}
		}

		/// <summary>
		/// Returns a copy with every range moved by the offset.
		/// </summary>
		public AggregateTimeRange Clone(TimeSpan offset)
		{
			AggregateTimeRange clone = new AggregateTimeRange();

			foreach (DateRange range in _ranges)
				clone._ranges.Add(new DateRange(range.Start.Add(offset), range.End.Add(offset)));

			return clone;
		}
	}

	#endregion // AggregateTimeRange

	#region CalendarHelper

	/// <summary>
	/// Date arithmetic in the calendar of a culture.
	/// </summary>
	public class CalendarHelper
	{
		private readonly Calendar _calendar;
		private readonly DayOfWeek _firstDayOfWeek;

		public CalendarHelper(CultureInfo culture)
		{
			_calendar = culture.Calendar;
			_firstDayOfWeek = culture.DateTimeFormat.FirstDayOfWeek;
		}

		internal Calendar Calendar
		{
			get { return _calendar; }
		}

		public DateTime AddDays(DateTime date, int days)
		{
			return _calendar.AddDays(date, days);
		}

		/// <summary>
		/// Returns the first day of the week holding the date, and the date's position in that week (0 for
		/// the first day). The week starts on <paramref name="weekStart"/>, or on the culture's first day.
		/// </summary>
		public DateTime GetFirstDayOfWeekForDate(DateTime date, DayOfWeek? weekStart, out int index)
		{
			DayOfWeek first = weekStart ?? _firstDayOfWeek;

			index = ((int)_calendar.GetDayOfWeek(date) - (int)first + 7) % 7;

			return this.AddDays(date.Date, -index);
		}
	}

	#endregion // CalendarHelper

	#region DateInfoProvider

	/// <summary>
	/// The dates a culture's calendar supports, and date arithmetic that gives null instead of throwing
	/// outside them.
	/// </summary>
	public class DateInfoProvider
	{
		private readonly CalendarHelper _calendarHelper;

		public DateInfoProvider(CultureInfo culture)
		{
			_calendarHelper = new CalendarHelper(culture);
		}

		public CalendarHelper CalendarHelper
		{
			get { return _calendarHelper; }
		}

		public DateTime MinSupportedDateTime
		{
			get { return _calendarHelper.Calendar.MinSupportedDateTime; }
		}

		public DateTime MaxSupportedDateTime
		{
			get { return _calendarHelper.Calendar.MaxSupportedDateTime; }
		}

		/// <summary>
		/// The date plus the time span, or null when that lies outside the supported dates.
		/// </summary>
		public DateTime? Add(DateTime date, TimeSpan offset)
		{
			long ticks = date.Ticks + offset.Ticks;

			if (offset.Ticks > 0 ? ticks > this.MaxSupportedDateTime.Ticks || ticks < date.Ticks : ticks < this.MinSupportedDateTime.Ticks || ticks > date.Ticks)
				return null;

			return new DateTime(ticks, date.Kind);
		}

		/// <summary>
		/// The date plus the days, or null when that lies outside the supported dates.
		/// </summary>
		public DateTime? AddDays(DateTime date, int days)
		{
			return this.Add(date, TimeSpan.FromDays(days));
		}
	}

	#endregion // DateInfoProvider

	#region TimeZoneToken

	/// <summary>
	/// Stands for a time zone; converts between local times and the zone's times.
	/// </summary>
	public class TimeZoneToken
	{
		private readonly TimeZoneInfo _timeZone;

		internal TimeZoneToken(TimeZoneInfo timeZone)
		{
			_timeZone = timeZone;
		}

		public string Id
		{
			get { return _timeZone.Id; }
		}

		/// <summary>
		/// Converts a local time to the time in this zone.
		/// </summary>
		public DateTime ConvertFromLocal(DateTime date)
		{
			return Convert(date, TimeZoneInfo.Local, _timeZone);
		}

		/// <summary>
		/// Converts a time in this zone to local time.
		/// </summary>
		public DateTime ConvertToLocal(DateTime date)
		{
			return Convert(date, _timeZone, TimeZoneInfo.Local);
		}

		/// <summary>
		/// Converts a UTC time to the time in this zone.
		/// </summary>
		public DateTime ConvertFromUtc(DateTime date)
		{
			return Convert(date, TimeZoneInfo.Utc, _timeZone);
		}

		/// <summary>
		/// Converts a time in this zone to UTC.
		/// </summary>
		public DateTime ConvertToUtc(DateTime date)
		{
			return Convert(date, _timeZone, TimeZoneInfo.Utc);
		}

		private static DateTime Convert(DateTime date, TimeZoneInfo from, TimeZoneInfo to)
		{
			if (from.Id == to.Id)
				return date;

			date = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);

			// a time skipped by a daylight saving change is taken an hour later
			if (from.IsInvalidTime(date))
				date = date.AddHours(1);

			return DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(date, from, to), DateTimeKind.Unspecified);
		}
	}

	/// <summary>
	/// Hands out the tokens of the time zones, the local one first.
	/// </summary>
	public class TimeZoneInfoProvider
	{
		private readonly TimeZoneToken _localToken = new TimeZoneToken(TimeZoneInfo.Local);
		private readonly Dictionary<string, TimeZoneToken> _tokens = new Dictionary<string, TimeZoneToken>();

		public TimeZoneToken LocalToken
		{
			get { return _localToken; }
		}

		/// <summary>
		/// The token of the zone with the id, or null when there is no such zone.
		/// </summary>
		public TimeZoneToken GetTimeZoneToken(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;

			if (id == _localToken.Id)
				return _localToken;

			TimeZoneToken token;

			if (!_tokens.TryGetValue(id, out token))
			{
				try
				{
					token = new TimeZoneToken(TimeZoneInfo.FindSystemTimeZoneById(id));
				}
				catch (TimeZoneNotFoundException)
				{
					token = null;
				}
				catch (InvalidTimeZoneException)
				{
					token = null;
				}

				_tokens[id] = token;
			}

			return token;
		}
	}

	#endregion // TimeZoneToken

	#region WorkingHoursCollection

	/// <summary>
	/// The working hours of a day.
	/// </summary>
	public class WorkingHoursCollection : ObservableCollectionExtended<TimeRange>
	{
		private static readonly IList<TimeRange> s_defaultWorkingHours = new ReadOnlyCollection<TimeRange>(
			new TimeRange[] { new TimeRange(TimeSpan.FromHours(9), TimeSpan.FromHours(17)) });

		public WorkingHoursCollection()
			: base(false, false)
		{
		}

		/// <summary>
		/// The working hours used when none are set: 9:00 to 17:00.
		/// </summary>
		public static IList<TimeRange> DefaultWorkingHours
		{
			get { return s_defaultWorkingHours; }
		}

		protected override bool NotifyItemsChanged
		{
			get { return true; }
		}
	}

	#endregion // WorkingHoursCollection

	#region TimeslotRangeGroup

	/// <summary>
	/// A run of consecutive logical dates and the time ranges in which they show timeslots.
	/// </summary>
	internal class TimeslotRangeGroup
	{
		internal TimeslotRangeGroup(DateTime start, DateTime end, DateRange[] ranges)
		{
			this.Start = start;
			this.End = end;
			this.Ranges = ranges;
		}

		/// <summary>
		/// The first logical date of the group.
		/// </summary>
		internal DateTime Start { get; private set; }

		/// <summary>
		/// The last logical date of the group.
		/// </summary>
		internal DateTime End { get; private set; }

		/// <summary>
		/// The time ranges of the timeslots, sorted.
		/// </summary>
		internal DateRange[] Ranges { get; private set; }
	}

	#endregion // TimeslotRangeGroup
}
