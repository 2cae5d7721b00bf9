namespace Synetors.Controls.Schedules.Primitives
{
	#region DayViewTimeslotHeader
	/// <summary>
	/// The visual element that represents a time in a <see cref="CalendarInfo"/> instance displayed within a <see cref="DayView"/>.
	/// </summary>
	public class DayViewTimeslotHeader : TimeslotHeader
	{
		#region Static Constructor
		static DayViewTimeslotHeader()
		{
		} 
		#endregion // Static Constructor

		#region Constructor
		/// <summary>
		/// Creates a new <see cref="DayViewTimeslotHeader"/>
		/// </summary>
		public DayViewTimeslotHeader()
		{
			this.DefaultStyleKey = typeof(DayViewTimeslotHeader); 
		}
		#endregion // Constructor

		#region Base class overrides
		internal override
			void SetProviderBrushes()
		{
			base.SetProviderBrushes(); 

			// A slot both first and last in its major interval gets major tick marks on both
			// edges.
			if (this.IsFirstInMajor)
			{
				this.LeadingTickmarkKind = TimeslotTickmarkKind.Major;
			}
			else
			{
				// Clearing the local value, rather than setting another kind, restores the default
				// once the slot stops being first.
				this.ClearValue(LeadingTickmarkKindPropertyKey);
			}

			if (this.IsLastInMajor)
			{
				this.TrailingTickmarkKind = TimeslotTickmarkKind.Major;
			}
			else
			{
				this.ClearValue(TrailingTickmarkKindPropertyKey);
			}
		} 
		#endregion
	} 
	#endregion // DayViewTimeslotHeader
}
