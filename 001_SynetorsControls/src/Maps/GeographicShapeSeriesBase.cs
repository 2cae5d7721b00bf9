using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Data;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Provides a base class for series that can be geographically placed on a Map.
    /// </summary>
	[StyleTypedProperty(Property = ShapeStylePropertyName, StyleTargetType = typeof(System.Windows.Shapes.Path))]
	public abstract class GeographicShapeSeriesBase : GeographicMapSeriesHost<Synetors.Controls.Charts.ShapeSeriesBase>
	{
		/// <summary>
		/// Binding path names; each must match the registered property name or the binding to the
		/// hosted series fails silently.
		/// </summary>
		private const string ShapeMemberPathPropertyName = "ShapeMemberPath";
		internal const string ShapeStyleSelectorPropertyName = "ShapeStyleSelector";
		private const string ShapeStylePropertyName = "ShapeStyle";

		/// <summary>
		/// Invoked when hosted series updated.
		/// </summary>
		protected override void OnHostedSeriesUpdated()
		{
			// The base binds ItemsSource and Index; these bindings add the shape settings on top.
			base.OnHostedSeriesUpdated();
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.ShapeSeriesBase.ShapeMemberPathProperty, new Binding(ShapeMemberPathPropertyName) { Source = this });
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.ShapeSeriesBase.ShapeStyleSelectorProperty, new Binding(ShapeStyleSelectorPropertyName) { Source = this });
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.ShapeSeriesBase.ShapeStyleProperty, new Binding(ShapeStylePropertyName) { Source = this });

			this.HostedSeries.SetBinding(Synetors.Controls.Charts.Series.ActualBrushProperty, new Binding("ActualBrush") { Source = this });
			// Brush and outline follow this series' resolved values, so palette colors given to
			// this series reach the drawn shapes.
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.Series.ActualOutlineProperty, new Binding("ActualOutline") { Source = this });
		}

		#region ShapeMemberPath
		/// <summary>
		/// Identifies the ShapeMemberPath dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the ShapeMemberPath dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty ShapeMemberPathProperty = System.Windows.DependencyProperty.Register(ShapeMemberPathPropertyName, typeof(string), typeof(GeographicShapeSeriesBase), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicShapeSeriesBase).RaisePropertyChanged(ShapeMemberPathPropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
        /// Gets or sets the path to the shape value of an item in the ItemsSource. It is read/write.
		/// </summary>
		public string ShapeMemberPath
		{
			get
			{
				return base.GetValue(GeographicShapeSeriesBase.ShapeMemberPathProperty) as string;
			}
			set
			{
                base.SetValue(GeographicShapeSeriesBase.ShapeMemberPathProperty, value);
			}
		}
        #endregion // ShapeMemberPath

		#region ShapeStyleSelector
		/// <summary>
		/// Identifies the ShapeStyleSelector dependency property.
		/// </summary>
		/// <remarks>
        /// The identifier for the ShapeStyleSelector dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty ShapeStyleSelectorProperty = System.Windows.DependencyProperty.Register(ShapeStyleSelectorPropertyName, typeof(Synetors.Controls.Charts.StyleSelector), typeof(GeographicShapeSeriesBase), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicShapeSeriesBase).RaisePropertyChanged(ShapeStyleSelectorPropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
        /// Gets or sets the Synetors.Controls.Charts.StyleSelector that is used for the shapes of the series. It is read/write.
		/// </summary>
		public Synetors.Controls.Charts.StyleSelector ShapeStyleSelector
		{
			get
			{
				return base.GetValue(GeographicShapeSeriesBase.ShapeStyleSelectorProperty) as Synetors.Controls.Charts.StyleSelector;
			}
			set
			{
                base.SetValue(GeographicShapeSeriesBase.ShapeStyleSelectorProperty, value);
			}
		}
		#endregion // ShapeStyleSelector

        /// <summary>
        /// Invoked when the property updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
		protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
		{
			base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);

			switch (propertyName)
			{
				case "SeriesViewer":
					// Axes come from the new viewer; the bindings are replaced each time the
					// viewer changes, and a null viewer leaves them with no source value.
					this.HostedSeries.SetBinding(Synetors.Controls.Charts.ShapeSeriesBase.XAxisProperty, new Binding("XAxis") { Source = this.SeriesViewer });
					this.HostedSeries.SetBinding(Synetors.Controls.Charts.ShapeSeriesBase.YAxisProperty, new Binding("YAxis") { Source = this.SeriesViewer });
					break;
			}
		}

		#region ShapeStyle
		/// <summary>
		/// Identifies the ShapeStyle dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the ShapeStyle dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty ShapeStyleProperty = System.Windows.DependencyProperty.Register(ShapeStylePropertyName, typeof(System.Windows.Style), typeof(GeographicShapeSeriesBase), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicShapeSeriesBase).RaisePropertyChanged(ShapeStylePropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
        /// Gets or sets the System.Windows.Style that is used for the shapes of the series. It is read/write.
		/// </summary>
		public Style ShapeStyle
		{
			get
			{
				return base.GetValue(GeographicShapeSeriesBase.ShapeStyleProperty) as Style;
			}
			set
			{
                base.SetValue(GeographicShapeSeriesBase.ShapeStyleProperty, value);
			}
		}
		#endregion // ShapeStyle
	}
}
