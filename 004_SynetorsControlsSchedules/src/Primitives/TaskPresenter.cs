/*
 * Gives a task item its own calendar brush ids by overriding the brush members of its activity
 * presenter base. Background, border and date-time text ids are fixed; the foreground id depends
 * on overlay permission and owning-calendar selection.
 */
using System.Windows;
namespace Synetors.Controls.Schedules.Primitives
{
	#region TaskPresenter
	/// <summary>
	/// A <see cref="TaskPresenter"/> instance is used to visually represent an instance of the <see cref="ITask"/> interface.
	/// </summary>
	public class TaskPresenter : ActivityPresenter
	{
		#region Static Constructor
		static TaskPresenter()
		{
		} 
		#endregion // Static Constructor

		#region Constructor
		/// <summary>
		/// Initializes a new <see cref="TaskPresenter"/>
		/// </summary>
		public TaskPresenter()
		{
			// Points the default style lookup at this type, so a theme style keyed to
			// TaskPresenter applies.
			this.DefaultStyleKey = typeof(TaskPresenter); 
		}
		#endregion // Constructor

		#region Base class overrides

		#region BackgroundBrushId
		internal override
			CalendarBrushId BackgroundBrushId
		{
			get { return CalendarBrushId.TaskBackground; }
		}
		#endregion //BackgroundBrushId

		#region BorderBrushId
		internal override
			CalendarBrushId BorderBrushId
		{
			get { return CalendarBrushId.TaskBorder; }
		}
		#endregion // BorderBrushId

		#region DateTimeForegroundBrushId
		internal override
			CalendarBrushId DateTimeForegroundBrushId
		{
			get { return CalendarBrushId.TaskDateTimeForeground; }
		}
		#endregion DateTimeForegroundBrushId

		#region GetForegroundBrushId
		internal override
			CalendarBrushId GetForegroundBrushId(bool allowOverlay)
		{
			// For example, allowOverlay true with the owning calendar unselected gives
			// TaskForegroundOverlayed; allowOverlay false gives TaskForeground regardless.
			if (!allowOverlay || this.IsOwningCalendarSelected)
				return CalendarBrushId.TaskForeground;
			else
				return CalendarBrushId.TaskForegroundOverlayed;
		}
		#endregion

		#endregion
	}
	#endregion
}
