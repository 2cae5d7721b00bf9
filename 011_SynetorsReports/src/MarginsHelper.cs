namespace Synetors.Reports
{
	/// <summary>
	/// Helper class which contains predefined margins.
	/// </summary>
	internal static class MarginsHelper
	{
		/// <summary>
		/// The margins with width 1.0.
		/// </summary>
		public static Margin Normal
		{
			get
			{
				// Each getter builds a new Margin, so callers may change the result without
				// affecting other users of the same preset.
				return new Margin
				{
					Top = new Measure(1, Unit.Inches),
					Left = new Measure(1, Unit.Inches),
					Bottom = new Measure(1, Unit.Inches),
					Right = new Measure(1, Unit.Inches)
				};
			}
		}
		
		/// <summary>
		/// The margins with width 0.5.
		/// </summary>
		public static Margin Narrow
		{
			get
			{
				return new Margin
				{
					Top = new Measure(0.5, Unit.Inches),
					Left = new Measure(0.5, Unit.Inches),
					Bottom = new Measure(0.5, Unit.Inches),
					Right = new Measure(0.5, Unit.Inches)
				};
			}
		}
		
		/// <summary>
		/// The margins with top and bottom 1.0 and left and right 0.75.
		/// </summary>
		public static Margin Moderate
		{
			get
			{
				return new Margin
				{
					Top = new Measure(1, Unit.Inches),
					Left = new Measure(0.75, Unit.Inches),
					Bottom = new Measure(1, Unit.Inches),
					Right = new Measure(0.75, Unit.Inches)
				};
			}
		}
		
		/// <summary>
		/// The margins with top and bottom 1.0 and left and right 2.0.
		/// </summary>
		public static Margin Wide
		{
			get
			{
				return new Margin
				{
					Top = new Measure(1, Unit.Inches),
					Left = new Measure(2, Unit.Inches),
					Bottom = new Measure(1, Unit.Inches),
					Right = new Measure(2, Unit.Inches)
				};
			}
		}
		
		/// <summary>
		/// The mirrored margins with outer values 1.0 and inner 1.25.
		/// </summary>
		public static Margin Mirrored
		{
			get
			{
				// With Mirrored set, Left is the inner margin at 1.25 inches and Right the outer
				// one at 1 inch.
				return new Margin {
					Top = new Measure(1, Unit.Inches),
					Left = new Measure(1.25, Unit.Inches),
					Bottom = new Measure(1, Unit.Inches),
					Right = new Measure(1, Unit.Inches),
					Mirrored = true
				};
			}
		}

		/// <summary>
		/// Returns the normal margins.
		/// </summary>
		public static Margin DefaultMargins
		{
			get
			{
				// This returns a fresh copy of Normal, with 1 inch on every side.
				return Normal;
			}
		}
	}
}
