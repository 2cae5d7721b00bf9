using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Synetors.Controls.Schedules.Primitives
{
	/// <summary>
	/// An element that can be made by, and handed its data from, an adapter.
	/// </summary>
	public interface ISupportRecycling
	{
		object CreateInstanceOfRecyclingElement();

		void OnElementAttached(object element);
	}

	/// <summary>
	/// The element that shows an activity. Each kind of activity names the brushes of its calendar it
	/// is drawn with.
	/// </summary>
	public abstract class ActivityPresenter : Control
	{
		private ActivityBase _activity;
		private bool _isInEditMode;

		public ActivityBase Activity
		{
			get { return _activity; }
			internal set
			{
				_activity = value;
				this.DataContext = value;
			}
		}

		/// <summary>True while the activity is edited in place.</summary>
		public bool IsInEditMode
		{
			get { return _isInEditMode; }
			set
			{
				if (value == _isInEditMode)
					return;

				_isInEditMode = value;
				VisualStateManager.GoToState(this, value ? "InEdit" : "NotInEdit", true);
			}
		}

		/// <summary>True when the activity is shown on a single line.</summary>
		public bool IsSingleLineDisplay { get; set; }

		/// <summary>True when the activity's calendar is the selected calendar of its group.</summary>
		public bool IsOwningCalendarSelected { get; internal set; }

		internal abstract CalendarBrushId BackgroundBrushId { get; }

		internal abstract CalendarBrushId BorderBrushId { get; }

		internal abstract CalendarBrushId DateTimeForegroundBrushId { get; }

		internal abstract CalendarBrushId GetForegroundBrushId(bool allowOverlay);

		/// <summary>
		/// Writes the text being typed in the presenter's focused text box to its source, which a binding
		/// would otherwise only do when the text box loses focus.
		/// </summary>
		internal void ForceLostFocusBindingUpdates()
		{
			TextBox textBox = Keyboard.FocusedElement as TextBox;

			if (textBox == null || !this.IsAncestorOf(textBox))
				return;

			BindingExpression expression = textBox.GetBindingExpression(TextBox.TextProperty);

			if (expression != null)
				expression.UpdateSource();
		}
	}

	/// <summary>
	/// Shows an appointment.
	/// </summary>
	public class AppointmentPresenter : ActivityPresenter
	{
		public AppointmentPresenter()
		{
			this.DefaultStyleKey = typeof(AppointmentPresenter);
		}

		internal override CalendarBrushId BackgroundBrushId
		{
			get { return CalendarBrushId.AppointmentBackground; }
		}

		internal override CalendarBrushId BorderBrushId
		{
			get { return CalendarBrushId.AppointmentBorder; }
		}

		internal override CalendarBrushId DateTimeForegroundBrushId
		{
			get { return CalendarBrushId.AppointmentDateTimeForeground; }
		}

		internal override CalendarBrushId GetForegroundBrushId(bool allowOverlay)
		{
			if (!allowOverlay || this.IsOwningCalendarSelected)
				return CalendarBrushId.AppointmentForeground;
			else
				return CalendarBrushId.AppointmentForegroundOverlayed;
		}
	}

	/// <summary>
	/// Makes the presenter of an activity and hands it the activity.
	/// </summary>
	internal class ActivityBaseAdapter : ISupportRecycling
	{
		private readonly ActivityBase _activity;

		public ActivityBaseAdapter(ActivityBase activity)
		{
			CoreUtilities.ValidateNotNull(activity);
			_activity = activity;
		}

		public ActivityBase Activity
		{
			get { return _activity; }
		}

		public object CreateInstanceOfRecyclingElement()
		{
			if (_activity is Appointment)
				return new AppointmentPresenter();

			throw new NotSupportedException();
		}

		public void OnElementAttached(object element)
		{
			((ActivityPresenter)element).Activity = _activity;
		}
	}
}
