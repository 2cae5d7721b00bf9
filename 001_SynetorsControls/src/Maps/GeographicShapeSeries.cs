using System.Windows;
using System.Windows.Controls;
using Synetors.Controls.Charts;
using System.Windows.Data;

namespace Synetors.Controls.Maps
{
	/// <summary>
	/// A Silverlight WP7 series used to render vector map shapes into <see cref="XamGeographicMap"/> containers.
	/// </summary>
	public class GeographicShapeSeries : GeographicShapeSeriesBase
	{
		#region Constructors
		/// <summary>
		/// Creates an instance of the <see cref="GeographicShapeSeries"/> class
		/// </summary>
		public GeographicShapeSeries()
			: base()
		{
			//i don't know if this is necessary, but since we're deriving
			//from something in a different project, I test the explicit definition
			//of the default style key
			this.DefaultStyleKey = typeof(GeographicShapeSeries);
		}
		#endregion
		#region dependency properties (internal)

		internal const string MarkerTemplatePropertyName = "MarkerTemplate";
		#endregion
		#region dependency properties (public)
		#region MarkerTemplate

		/// <summary>
		/// Identifies the <see cref="MarkerTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MarkerTemplateProperty
			= DependencyProperty.Register("MarkerTemplate",
				typeof(DataTemplate), typeof(GeographicShapeSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
					{
						(sender as GeographicShapeSeries).RaisePropertyChanged("MarkerTemplate", e.OldValue, e.NewValue);
					}));

		/// <summary>
		/// Gets or sets the marker displayed in the marker.
		/// </summary>
		public System.Windows.DataTemplate MarkerTemplate
		{
			get
			{
				return (System.Windows.DataTemplate)this.GetValue(MarkerTemplateProperty);
			}
			set
			{
				this.SetValue(MarkerTemplateProperty, value);
			}
		}
		#endregion
		#endregion

		protected override void OnHostedSeriesUpdated()
		{
			// The base update runs first so the binding goes onto the current hosted series.
			base.OnHostedSeriesUpdated();

			// The marker template is bound from this map series so the hosted shape series follows
			// changes made here.
			this.HostedSeries.SetBinding(
				ShapeSeries.MarkerTemplateProperty,
				new System.Windows.Data.Binding(MarkerTemplatePropertyName) { Source = this });
		}

		protected override ShapeSeriesBase CreateSeries()
		{
			// The map series renders through a hosted chart ShapeSeries, which receives the
			// forwarded marker template.
			return new ShapeSeries();
		}
	}
}
