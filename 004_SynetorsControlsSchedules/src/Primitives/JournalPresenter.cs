/*
 * Gives a journal item its own calendar brush ids by overriding the brush members of its activity
 * presenter base. Background, border and date-time text ids are fixed; the foreground id depends
 * on overlay permission and owning-calendar selection.
 */
using System.Windows;
namespace Synetors.Controls.Schedules.Primitives
{
	#region JournalPresenter
	/// <summary>
	/// A <see cref="JournalPresenter"/> instance is used to visually represent an instance of the <see cref="IJournal"/> interface.
	/// </summary>
	public class JournalPresenter : ActivityPresenter
	{
		#region Static Constructor
		static JournalPresenter()
		{
		} 
		#endregion // Static Constructor

		#region Constructor
		/// <summary>
		/// Initializes a new <see cref="JournalPresenter"/>
		/// </summary>
		public JournalPresenter()
		{
			// Points the default style lookup at this type, so a theme style keyed to
			// JournalPresenter applies.
			this.DefaultStyleKey = typeof(JournalPresenter); 
		}
		#endregion // Constructor

		#region Base class overrides

		#region BackgroundBrushId
		internal override
			CalendarBrushId BackgroundBrushId
		{
			get { return CalendarBrushId.JournalBackground; }
		}
		#endregion //BackgroundBrushId

		#region BorderBrushId
		internal override
			CalendarBrushId BorderBrushId
		{
			get { return CalendarBrushId.JournalBorder; }
		}
		#endregion // BorderBrushId

		#region DateTimeForegroundBrushId
		internal override
			CalendarBrushId DateTimeForegroundBrushId
		{
			get { return CalendarBrushId.JournalDateTimeForeground; }
		}
		#endregion DateTimeForegroundBrushId

		#region GetForegroundBrushId
		internal override
			CalendarBrushId GetForegroundBrushId(bool allowOverlay)
		{
			// Only allowOverlay true with the owning calendar unselected yields the overlayed id;
			// every other combination yields JournalForeground.
			if (!allowOverlay || this.IsOwningCalendarSelected)
				return CalendarBrushId.JournalForeground;
			else
				return CalendarBrushId.JournalForegroundOverlayed;
		}
		#endregion

		#endregion
	}
	#endregion
}
