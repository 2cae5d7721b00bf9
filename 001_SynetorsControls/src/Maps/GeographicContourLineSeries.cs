using System.Windows;
using System.Windows.Controls;
using Synetors.Controls.Charts;
using System.Windows.Data;
namespace Synetors.Controls.Maps
{
	/// <summary>
	/// A Silverlight series used to render contour lines into <see cref="XamGeographicMap"/> containers.
	/// </summary>
	public class GeographicContourLineSeries : GeographicXYTriangulatingSeries
	{
		#region Constructors
		/// <summary>
		/// Creates an instance of the <see cref="GeographicContourLineSeries"/> class
		/// </summary>
		public GeographicContourLineSeries()
			: base()
		{
			//i don't know if this is necessary, but since we're deriving
			//from something in a different project, I test the explicit definition
			//of the default style key
			this.DefaultStyleKey = typeof(GeographicContourLineSeries);
		}
		#endregion

		#region dependency properties (public)
		#region ValueMemberPath

		/// <summary>
		/// Identifies the <see cref="ValueMemberPath"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ValueMemberPathProperty =
			DependencyProperty.Register("ValueMemberPath",
			typeof(string), typeof(GeographicContourLineSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
			{
				(sender as GeographicContourLineSeries).RaisePropertyChanged("ValueMemberPath", e.OldValue, e.NewValue);
			}));

		private const string ValueMemberPathPropertyName = "ValueMemberPath";

		/// <summary>
		/// Gets or sets the ValueMemberPath.
		/// </summary>
		public string ValueMemberPath
		{
			get
			{
				return this.GetValue(ValueMemberPathProperty) as string;
			}
			set
			{
				this.SetValue(ValueMemberPathProperty, value);
			}
		}
		#endregion

		#region FillScale

		/// <summary>
		/// Identifies the <see cref="FillScale"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FillScaleProperty =
			DependencyProperty.Register("FillScale",
			typeof(ValueBrushScale), typeof(GeographicContourLineSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
			{
				(sender as GeographicContourLineSeries).RaisePropertyChanged("FillScale", e.OldValue, e.NewValue);
			}));

		private const string FillScalePropertyName = "FillScale";

		/// <summary>
		/// Gets or sets the FillScale.
		/// </summary>
		public ValueBrushScale FillScale
		{
			get
			{
				return this.GetValue(FillScaleProperty) as ValueBrushScale;
			}
			set
			{
				this.SetValue(FillScaleProperty, value);
			}
		}
		#endregion
		#endregion
		protected override void OnHostedSeriesUpdated()
		{
			// The base call runs first so HostedSeries refers to the current hosted series before
			// these bindings are set.
			base.OnHostedSeriesUpdated();

			// Binding forwards this map series' value path onto the hosted chart series, so
			// changes here reach the series that actually renders.
			this.HostedSeries.SetBinding(
				ContourLineSeries.ValueMemberPathProperty,
				new System.Windows.Data.Binding(ValueMemberPathPropertyName) { Source = this });

			// The fill scale is forwarded the same way so colouring by value follows this series'
			// setting.
			this.HostedSeries.SetBinding(
				ContourLineSeries.FillScaleProperty,
				new System.Windows.Data.Binding(FillScalePropertyName) { Source = this });
		}

		protected override XYTriangulatingSeries CreateSeries()
		{
			// The hosted series is created here and then receives the forwarded bindings in
			// OnHostedSeriesUpdated.
			return new ContourLineSeries();
		}
	}
}
