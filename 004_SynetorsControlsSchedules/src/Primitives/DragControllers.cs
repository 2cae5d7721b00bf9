using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Synetors.Controls.Schedules.Primitives
{
	/// <summary>
	/// Follows a mouse drag over the control's root panel.
	/// </summary>
	internal abstract class DragControllerBase
	{
		private UIElement _captureElement;

		protected DragControllerBase(ScheduleControlBase control, Panel rootPanel)
		{
			this.Control = control;
			this.RootPanel = rootPanel;
		}

		protected ScheduleControlBase Control { get; private set; }

		protected Panel RootPanel { get; private set; }

		internal bool IsAborted { get; private set; }

		/// <summary>
		/// Captures the mouse for the drag.
		/// </summary>
		public bool BeginMouseCapture(UIElement element)
		{
			if (!element.CaptureMouse())
				return false;

			_captureElement = element;
			return true;
		}

		/// <summary>
		/// Stops the drag without applying it.
		/// </summary>
		public void Abort()
		{
			this.IsAborted = true;
			this.ReleaseMouseCapture();
		}

		protected void ReleaseMouseCapture()
		{
			if (_captureElement != null)
			{
				_captureElement.ReleaseMouseCapture();
				_captureElement = null;
			}
		}
	}

	/// <summary>
	/// A drag that changes an activity.
	/// </summary>
	internal abstract class ActivityDragControllerBase : DragControllerBase
	{
		protected ActivityDragControllerBase(ScheduleControlBase control, Panel rootPanel, ActivityBase activity)
			: base(control, rootPanel)
		{
			this.Activity = activity;
		}

		internal ActivityBase Activity { get; private set; }
	}

	/// <summary>
	/// Moves (or, with Ctrl, copies) an activity.
	/// </summary>
	internal class ActivityDragController : ActivityDragControllerBase
	{
		internal ActivityDragController(ScheduleControlBase control, Panel rootPanel, ActivityBase activity)
			: base(control, rootPanel, activity)
		{
		}

		/// <summary>True when the drag copies the activity instead of moving it.</summary>
		internal bool IsCopy { get; private set; }

		public void OnControlKeyToggled()
		{
			this.IsCopy = !this.IsCopy;
		}

		public void EndDrag(bool cancel)
		{
			if (cancel)
				this.Abort();
			else
				this.ReleaseMouseCapture();
		}
	}

	/// <summary>
	/// Moves the start or the end of an activity.
	/// </summary>
	internal class ActivityResizeController : ActivityDragControllerBase
	{
		private readonly ActivityResizerBar _resizerBar;

		public ActivityResizeController(ScheduleControlBase control, ActivityResizerBar resizerBar, Panel rootPanel, ActivityBase activity)
			: base(control, rootPanel, activity)
		{
			_resizerBar = resizerBar;
		}

		/// <summary>
		/// Applies a move of the bar requested by an automation peer: the edge moves by whole timeslots,
		/// one per unit of the delta along the timeslots' direction.
		/// </summary>
		public void ProcessMoveFromPeer(ActivityResizerBar resizerBar, double deltaX, double deltaY)
		{
			DateRange? slot = this.Control.TimeslotInfo.GetTimeslotRange(resizerBar.IsLeading ? this.Activity.Start : this.Activity.End);
			TimeSpan interval = slot.HasValue ? slot.Value.End - slot.Value.Start : TimeSpan.Zero;
			double delta = deltaY != 0 ? deltaY : deltaX;
			TimeSpan move = TimeSpan.FromTicks((long)(interval.Ticks * Math.Round(delta)));

			if (resizerBar.IsLeading)
				this.Activity.Start = ScheduleUtilities.Min(this.Activity.Start + move, this.Activity.End);
			else
				this.Activity.End = ScheduleUtilities.Max(this.Activity.End + move, this.Activity.Start);
		}
	}

	/// <summary>
	/// Selects a range of time by dragging over timeslots.
	/// </summary>
	internal class TimeSelectionDragController : DragControllerBase
	{
		private readonly TimeRangePresenterBase _presenter;

		public TimeSelectionDragController(ScheduleControlBase control, Panel rootPanel, TimeRangePresenterBase presenter)
			: base(control, rootPanel)
		{
			_presenter = presenter;
		}

		/// <summary>
		/// Starts the drag by selecting the presenter's range and capturing the mouse.
		/// </summary>
		public bool BeginDrag()
		{
			if (_presenter == null)
				return false;

			this.Control.SetSelectedTimeRange(new DateRange(_presenter.Start, _presenter.End), false);

			return this.BeginMouseCapture(this.RootPanel);
		}

		public void EndDrag()
		{
			this.ReleaseMouseCapture();
		}
	}
}
