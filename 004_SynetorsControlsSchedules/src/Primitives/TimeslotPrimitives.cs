using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Synetors.Controls.Schedules.Primitives
{
	#region TimeRangePresenterBase

	/// <summary>
	/// An element that shows a range of time.
	/// </summary>
	public abstract class TimeRangePresenterBase : Control
	{
		public DateTime Start { get; internal set; }

		public DateTime End { get; internal set; }

		/// <summary>The logical date the range belongs to.</summary>
		public DateTime LogicalDate { get; internal set; }

		/// <summary>
		/// Starts selecting time by dragging from this range.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			ScheduleControlBase control = ScheduleUtilities.GetAncestor<ScheduleControlBase>(this);

			if (!e.Handled && control != null)
				e.Handled = control.EditHelper.BeginTimeSelectionDrag(this, e.GetPosition(control));
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			ScheduleControlBase control = ScheduleUtilities.GetAncestor<ScheduleControlBase>(this);

			if (control != null)
				control.EditHelper.EndTimeSelectionDrag();
		}
	}

	/// <summary>
	/// The area of a day that shows the activities lasting a day or more.
	/// </summary>
	public class MultiDayActivityArea : TimeRangePresenterBase
	{
		public MultiDayActivityArea()
		{
			this.DefaultStyleKey = typeof(MultiDayActivityArea);
		}
	}

	/// <summary>
	/// The header of a day.
	/// </summary>
	public abstract class DayHeaderBase : TimeRangePresenterBase
	{
	}

	#endregion // TimeRangePresenterBase

	#region TimeslotHeader

	/// <summary>The kinds of tick mark at the edges of a timeslot header.</summary>
	public enum TimeslotTickmarkKind
	{
		Minor,
		Major,
	}

	/// <summary>
	/// The header of a timeslot, marked at the edges where a major interval (such as an hour) starts or
	/// ends.
	/// </summary>
	public abstract class TimeslotHeader : TimeRangePresenterBase
	{
		internal static readonly DependencyPropertyKey LeadingTickmarkKindPropertyKey = DependencyProperty.RegisterReadOnly("LeadingTickmarkKind",
			typeof(TimeslotTickmarkKind), typeof(TimeslotHeader), new PropertyMetadata(TimeslotTickmarkKind.Minor));

		public static readonly DependencyProperty LeadingTickmarkKindProperty = LeadingTickmarkKindPropertyKey.DependencyProperty;

		internal static readonly DependencyPropertyKey TrailingTickmarkKindPropertyKey = DependencyProperty.RegisterReadOnly("TrailingTickmarkKind",
			typeof(TimeslotTickmarkKind), typeof(TimeslotHeader), new PropertyMetadata(TimeslotTickmarkKind.Minor));

		public static readonly DependencyProperty TrailingTickmarkKindProperty = TrailingTickmarkKindPropertyKey.DependencyProperty;

		/// <summary>True when the timeslot is the first of its major interval.</summary>
		public bool IsFirstInMajor { get; internal set; }

		/// <summary>True when the timeslot is the last of its major interval.</summary>
		public bool IsLastInMajor { get; internal set; }

		public TimeslotTickmarkKind LeadingTickmarkKind
		{
			get { return (TimeslotTickmarkKind)this.GetValue(LeadingTickmarkKindProperty); }
			internal set { this.SetValue(LeadingTickmarkKindPropertyKey, value); }
		}

		public TimeslotTickmarkKind TrailingTickmarkKind
		{
			get { return (TimeslotTickmarkKind)this.GetValue(TrailingTickmarkKindProperty); }
			internal set { this.SetValue(TrailingTickmarkKindPropertyKey, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.SetProviderBrushes();
		}

		/// <summary>
		/// Applies the brushes and marks of the header; derived headers add theirs.
		/// </summary>
		internal virtual void SetProviderBrushes()
		{
		}
	}

	#endregion // TimeslotHeader

	#region DayPresenterBaseAdapter

	/// <summary>
	/// Makes the element of a logical day and hands it the day's times.
	/// </summary>
	internal abstract class DayPresenterBaseAdapter : ISupportRecycling
	{
		internal DayPresenterBaseAdapter(DateTime logicalDate, DateTime start, DateTime end)
		{
			this.LogicalDate = logicalDate;
			this.Start = start;
			this.End = end;
		}

		internal DateTime LogicalDate { get; private set; }

		internal DateTime Start { get; private set; }

		internal DateTime End { get; private set; }

		protected abstract TimeRangePresenterBase CreateInstanceOfRecyclingElement();

		protected abstract Type RecyclingElementType { get; }

		object ISupportRecycling.CreateInstanceOfRecyclingElement()
		{
			return this.CreateInstanceOfRecyclingElement();
		}

		void ISupportRecycling.OnElementAttached(object element)
		{
			TimeRangePresenterBase presenter = (TimeRangePresenterBase)element;

			presenter.LogicalDate = this.LogicalDate;
			presenter.Start = this.Start;
			presenter.End = this.End;
		}
	}

	#endregion // DayPresenterBaseAdapter

	#region Panels

	/// <summary>
	/// A panel that lays out timeslots along an orientation.
	/// </summary>
	public abstract class TimeslotPanelBase : Panel
	{
		public Orientation TimeslotOrientation { get; set; }
	}

	/// <summary>
	/// Supplies a panel with the activities of its owner (a calendar group) and the kinds to show.
	/// </summary>
	internal class AdapterActivitiesProvider
	{
		private readonly List<ActivityBase> _activities = new List<ActivityBase>();

		internal AdapterActivitiesProvider(object activityOwner)
		{
			this.ActivityOwner = activityOwner;
		}

		public object ActivityOwner { get; private set; }

		public object ActivityTypes { get; set; }

		/// <summary>The activities, in order of start.</summary>
		public IList<ActivityBase> Activities
		{
			get { return _activities; }
		}
	}

	/// <summary>
	/// The panel that shows the activities of a range of timeslots.
	/// </summary>
	public class ScheduleActivityPanel : TimeslotPanelBase
	{
		internal AdapterActivitiesProvider ActivityProvider { get; set; }

		public int TimeslotCount { get; internal set; }

		public DateRange? TimeslotRange { get; internal set; }

		public TimeSpan TimeslotInterval { get; internal set; }

		public double ActivityColumnExtent { get; set; }

		public double MinEmptySpace { get; set; }

		public ClickToAddType ClickToAddType { get; internal set; }

		/// <summary>True when the last measure reused the previous desired size.</summary>
		public bool UsedLastDesiredSize { get; internal set; }

		public ActivityPresenter GetActivityPresenter(ActivityBase activity)
		{
			return this.Children.OfType<ActivityPresenter>().FirstOrDefault(p => p.Activity == activity);
		}

		/// <summary>
		/// The first activity starting at or after the time (going forward), or the last one starting
		/// before it (going back), within the range if given.
		/// </summary>
		public ActivityBase GetNextActivity(DateTime start, DateRange? range, bool next)
		{
			List<ActivityBase> activities = this.GetActivities(range);

			return next ? activities.FirstOrDefault(a => a.Start >= start) : activities.LastOrDefault(a => a.Start < start);
		}

		/// <summary>
		/// The activity after (or before) the given one; <paramref name="isMatch"/> tells whether the
		/// given one is in the panel. A null activity gives the first (or last) one.
		/// </summary>
		public ActivityBase GetNextActivity(ActivityBase activity, bool next, DateRange? range, out bool isMatch)
		{
			List<ActivityBase> activities = this.GetActivities(range);

			if (activity == null)
			{
				isMatch = true;
				return next ? activities.FirstOrDefault() : activities.LastOrDefault();
			}

			int index = activities.IndexOf(activity);
			isMatch = index >= 0;

			if (!isMatch)
				return null;

			index += next ? 1 : -1;

			return index >= 0 && index < activities.Count ? activities[index] : null;
		}

		public void VerifySelectionState(ScheduleControlBase control)
		{
			foreach (ActivityPresenter presenter in this.Children.OfType<ActivityPresenter>())
				VisualStateManager.GoToState(presenter, control.SelectedActivities.Contains(presenter.Activity) ? "Selected" : "Unselected", true);
		}

		public void OnVisibleDatesChanged()
		{
			this.InvalidateMeasure();
		}

		public void OnCurrentUserChanged()
		{
			this.InvalidateArrange();
		}

		/// <summary>
		/// Scrolls the activity's presenter into view.
		/// </summary>
		public void BringIntoView(ActivityBase activity, bool focus)
		{
			ActivityPresenter presenter = this.GetActivityPresenter(activity);

			if (presenter == null)
				return;

			presenter.BringIntoView();

			if (focus)
				presenter.Focus();
		}

		private List<ActivityBase> GetActivities(DateRange? range)
		{
			IEnumerable<ActivityBase> activities = this.ActivityProvider != null ? this.ActivityProvider.Activities : Enumerable.Empty<ActivityBase>();

			if (range != null)
				activities = activities.Where(a => range.Value.IntersectsWith(new DateRange(a.Start, a.End)));

			return activities.OrderBy(a => a.Start).ThenByDescending(a => a.End).ToList();
		}
	}

	/// <summary>
	/// The timeslots of an area.
	/// </summary>
	internal class TimeslotCollectionBase
	{
		private readonly Func<IList<DateRange>> _source;
		private readonly List<DateRange> _timeslots = new List<DateRange>();

		internal TimeslotCollectionBase(Func<IList<DateRange>> source)
		{
			_source = source;
		}

		internal IList<DateRange> Timeslots
		{
			get { return _timeslots; }
		}

		/// <summary>Takes the timeslots anew from the source.</summary>
		public void Reinitialize()
		{
			_timeslots.Clear();
			_timeslots.AddRange(_source());
		}
	}

	/// <summary>
	/// The data of a timeslot area: its timeslots and activities.
	/// </summary>
	internal class TimeslotAreaAdapter
	{
		internal TimeslotAreaAdapter(TimeslotCollectionBase timeslots, AdapterActivitiesProvider activityProvider)
		{
			this.Timeslots = timeslots;
			this.ActivityProvider = activityProvider;
		}

		public TimeslotCollectionBase Timeslots { get; private set; }

		public AdapterActivitiesProvider ActivityProvider { get; private set; }
	}

	/// <summary>
	/// An element that shows a range of time in a timeslot panel.
	/// </summary>
	public interface ITimeRangeArea
	{
		TimeslotPanelBase TimeRangePanel { get; }
	}

	/// <summary>
	/// The scroll position of a scrollable area.
	/// </summary>
	public class ScrollInfo
	{
		public double Offset { get; set; }

		public double Extent { get; set; }

		public double Viewport { get; set; }

		/// <summary>Scrolls by the number of items, staying within the extent.</summary>
		public void Scroll(double delta)
		{
			this.Offset = Math.Max(0, Math.Min(this.Offset + delta, this.Extent - this.Viewport));
		}
	}

	#endregion // Panels

	#region Small elements

	public enum MoreActivityIndicatorDirection
	{
		Up,
		Down,
	}

	/// <summary>
	/// Tells that more activities are there than are shown.
	/// </summary>
	public class MoreActivityIndicator : Control
	{
		public MoreActivityIndicator()
		{
			this.DefaultStyleKey = typeof(MoreActivityIndicator);
		}

		public MoreActivityIndicatorDirection Direction { get; set; }
	}

	/// <summary>
	/// The bar at the start or end of an activity that resizes it.
	/// </summary>
	public class ActivityResizerBar : Control
	{
		public ActivityResizerBar()
		{
			this.DefaultStyleKey = typeof(ActivityResizerBar);
		}

		/// <summary>True for the bar at the start.</summary>
		public bool IsLeading { get; set; }

		/// <summary>
		/// Starts resizing the activity of the presenter holding the bar.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			ActivityPresenter presenter = ScheduleUtilities.GetAncestor<ActivityPresenter>(this);
			ScheduleControlBase control = ScheduleUtilities.GetAncestor<ScheduleControlBase>(this);

			if (!e.Handled && presenter != null && presenter.Activity != null && control != null)
				e.Handled = control.EditHelper.BeginResize(presenter.Activity, this, false, 0, 0);
		}

		/// <summary>
		/// Commits the resize.
		/// </summary>
		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			ActivityPresenter presenter = ScheduleUtilities.GetAncestor<ActivityPresenter>(this);
			ScheduleControlBase control = ScheduleUtilities.GetAncestor<ScheduleControlBase>(this);

			if (presenter != null && presenter.Activity != null && control != null)
			{
				this.ReleaseMouseCapture();
				control.EditHelper.EndEdit(presenter.Activity, false, false);
			}
		}
	}

	#endregion // Small elements
}
