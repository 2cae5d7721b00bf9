using Synetors.Controls.Schedules;
using System.Windows.Controls;

namespace Synetors.Controls.Schedules.Primitives
{
	/// <summary>
	/// Represents a tooltip used to display items in the XamSchedule controls.
	/// </summary>
	[System.ComponentModel.DesignTimeVisibleAttribute(false)]
	public class ScheduleToolTip : ToolTip
	{
		static ScheduleToolTip()
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScheduleToolTip"/> class.
		/// </summary>
		public ScheduleToolTip()
			: base()
		{
			// This makes the control look up the default style keyed to ScheduleToolTip rather
			// than the one for ToolTip.
			this.DefaultStyleKey = typeof( ScheduleToolTip );
		}
	}
}
