using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Synetors.Controls.Schedules
{
	/// <summary>
	/// Helpers of the schedule controls.
	/// </summary>
	public static class ScheduleUtilities
	{
		/// <summary>
		/// True when the lists hold the same items in the same order.
		/// </summary>
		public static bool AreEqual<T>(IList<T> a, IList<T> b, IEqualityComparer<T> comparer)
		{
			if (a == null || b == null)
				return a == b;

			return a.Count == b.Count && a.SequenceEqual(b, comparer ?? EqualityComparer<T>.Default);
		}

		/// <summary>
		/// The first matching item at or after the index, else the nearest matching one before it; default
		/// when none matches.
		/// </summary>
		public static T FindNearestAfterOrDefault<T>(IList<T> list, int index, Predicate<T> match)
		{
			for (int i = Math.Max(0, index); i < list.Count; i++)
			{
				if (match(list[i]))
					return list[i];
			}

			for (int i = Math.Min(index, list.Count) - 1; i >= 0; i--)
			{
				if (match(list[i]))
					return list[i];
			}

			return default(T);
		}

		/// <summary>
		/// The first matching item <paramref name="offset"/> or more steps from the index, going forward or
		/// backward; with <paramref name="wrap"/> the search goes round the ends, back to the index itself.
		/// </summary>
		public static T FindNextOrDefault<T>(IList<T> list, int index, bool next, int offset, bool wrap, Predicate<T> match)
		{
			int count = list.Count;
			int step = next ? 1 : -1;

			for (int k = offset; k <= (wrap ? count + offset - 1 : count); k++)
			{
				int i = index + step * k;

				if (wrap)
					i = ((i % count) + count) % count;
				else if (i < 0 || i >= count)
					break;

				if (match(list[i]))
					return list[i];
			}

			return default(T);
		}

		public static bool HasVisibleCalendars(CalendarGroupBase group)
		{
			return group != null && group.VisibleCalendars.Count > 0;
		}

		/// <summary>
		/// The last instant before the given (exclusive) end.
		/// </summary>
		public static DateTime GetNonInclusiveEnd(DateTime end)
		{
			return end > DateTime.MinValue ? end.AddTicks(-1) : end;
		}

		/// <summary>
		/// The first day of the week of the data manager's settings, or null for the culture's.
		/// </summary>
		public static DayOfWeek? GetFirstDayOfWeek(XamScheduleDataManager dataManager)
		{
			return dataManager != null && dataManager.Settings != null ? dataManager.Settings.FirstDayOfWeek : null;
		}

		/// <summary>
		/// Swaps left and right for right-to-left layouts.
		/// </summary>
		public static void AdjustForFlowDirection(FlowDirection flowDirection, ref SpatialDirection direction)
		{
			if (flowDirection != FlowDirection.RightToLeft)
				return;

			if (direction == SpatialDirection.Left)
				direction = SpatialDirection.Right;
			else if (direction == SpatialDirection.Right)
				direction = SpatialDirection.Left;
		}

		/// <summary>
		/// The calendar group an element shows: that of the nearest element, up the tree, whose data
		/// context is a group or a group's wrapper.
		/// </summary>
		public static CalendarGroupBase GetCalendarGroupFromElement(DependencyObject element)
		{
			for (DependencyObject d = element; d != null; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
			{
				FrameworkElement fe = d as FrameworkElement;
				object context = fe != null ? fe.DataContext : null;

				if (context is CalendarGroupBase)
					return (CalendarGroupBase)context;

				if (context is CalendarGroupWrapper)
					return ((CalendarGroupWrapper)context).CalendarGroup;
			}

			return null;
		}

		/// <summary>
		/// The nearest element of the type up the visual tree from the element, or null.
		/// </summary>
		internal static T GetAncestor<T>(DependencyObject element)
			where T : DependencyObject
		{
			for (DependencyObject d = element; d != null; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
			{
				if (d is T)
					return (T)d;
			}

			return null;
		}

		/// <summary>
		/// A diagnostic with the message of the resource id, formatted with the arguments.
		/// </summary>
		public static DataErrorInfo CreateDiagnosticFromId(object context, string id, params object[] args)
		{
			return new DataErrorInfo(string.Format(GetString(id) ?? id, args)) { Context = context };
		}

		/// <summary>
		/// An error that blocks the control, with the message of the resource id.
		/// </summary>
		public static DataErrorInfo CreateBlockingFromId(object context, string id, params object[] args)
		{
			return CreateDiagnosticFromId(context, id, args);
		}

		public static DateTime Min(DateTime a, DateTime b)
		{
			return a < b ? a : b;
		}

		public static DateTime Max(DateTime a, DateTime b)
		{
			return a > b ? a : b;
		}

		/// <summary>
		/// The activity's times in the token's zone.
		/// </summary>
		public static DateRange ConvertFromUtc(TimeZoneToken token, ActivityBase activity)
		{
			return new DateRange(activity.GetStartLocal(token), activity.GetEndLocal(token));
		}

		public static DateInfoProvider GetDateInfoProvider(ScheduleControlBase control)
		{
			return control.DateInfoProviderResolved;
		}

		/// <summary>
		/// The non-empty ranges, as an array; each holds at least one timeslot of the interval.
		/// </summary>
		public static DateRange[] CreateRangeArray(IList<DateRange> ranges, TimeSpan interval)
		{
			return ranges.Where(r => !r.IsEmpty)
				.Select(r => r.End - r.Start >= interval ? r : new DateRange(r.Start, r.Start.Add(interval)))
				.ToArray();
		}

		/// <summary>
		/// The resources grouped by the token of their time zone; a resource without a known zone goes
		/// with <paramref name="defaultToken"/>, or the local zone.
		/// </summary>
		public static Dictionary<TimeZoneToken, List<Resource>> GetResourcesByToken(ICollection<Resource> resources, TimeZoneInfoProvider provider, TimeZoneToken defaultToken)
		{
			Dictionary<TimeZoneToken, List<Resource>> result = new Dictionary<TimeZoneToken, List<Resource>>();

			foreach (Resource resource in resources)
			{
				TimeZoneToken token = provider.GetTimeZoneToken(resource.PrimaryTimeZoneId) ?? defaultToken ?? provider.LocalToken;
				List<Resource> list;

				if (!result.TryGetValue(token, out list))
					result[token] = list = new List<Resource>();

				list.Add(resource);
			}

			return result;
		}

		public static string GetString(string id)
		{
			return SR.GetString(id);
		}

		public static void AddListener(object source, ITypedPropertyChangeListener<object, string> listener, bool useWeakReference)
		{
			ITypedSupportPropertyChangeNotifications<object, string> notifier = source as ITypedSupportPropertyChangeNotifications<object, string>;

			if (notifier != null)
				notifier.AddListener(listener, useWeakReference);
		}

		public static void RemoveListener(object source, ITypedPropertyChangeListener<object, string> listener)
		{
			ITypedSupportPropertyChangeNotifications<object, string> notifier = source as ITypedSupportPropertyChangeNotifications<object, string>;

			if (notifier != null)
				notifier.RemoveListener(listener);
		}

		/// <summary>
		/// Commits the edit of the activity through the data manager.
		/// </summary>
		public static bool EndEdit(XamScheduleDataManager dataManager, ActivityBase activity, bool force, out DataErrorInfo error)
		{
			return dataManager.EndEdit(activity, force, out error);
		}
	}
}
