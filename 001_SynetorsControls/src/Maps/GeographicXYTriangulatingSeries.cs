using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Data;

namespace Synetors.Controls.Maps
{
	/// <summary>
	/// Provides a base class for series that can be geographically placed on a Map.
	/// </summary>
	public abstract class GeographicXYTriangulatingSeries : GeographicMapSeriesHost<Synetors.Controls.Charts.XYTriangulatingSeries>
	{
		/// <summary>
		/// Names used as binding paths in OnHostedSeriesUpdated; renaming a property without
		/// changing these breaks the forwarding to the hosted series.
		/// </summary>
		private const string LongitudeMemberPathPropertyName = "LongitudeMemberPath";
		private const string LatitudeMemberPathPropertyName = "LatitudeMemberPath";
		private const string TrianglesSourcePropertyName = "TrianglesSource";
		private const string TriangleVertexMemberPath1PropertyName = "TriangleVertexMemberPath1";
		private const string TriangleVertexMemberPath2PropertyName = "TriangleVertexMemberPath2";
		private const string TriangleVertexMemberPath3PropertyName = "TriangleVertexMemberPath3";

		/// <summary>
		/// Invoked when hosted series updated.
		/// </summary>
		protected override void OnHostedSeriesUpdated()
		{
			// Longitude and latitude are passed on as the hosted series' X and Y member paths, so
			// longitude is the horizontal axis and latitude the vertical one.
			base.OnHostedSeriesUpdated();
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.XMemberPathProperty, new Binding(LongitudeMemberPathPropertyName) { Source = this });
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.YMemberPathProperty, new Binding(LatitudeMemberPathPropertyName) { Source = this });
			// Triangles and the three vertex paths travel together: each triangle object in
			// TrianglesSource names three items of ItemsSource through these paths.
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.TrianglesSourceProperty, new Binding(TrianglesSourcePropertyName) { Source = this });
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.TriangleVertexMemberPath1Property, new Binding(TriangleVertexMemberPath1PropertyName) { Source = this });
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.TriangleVertexMemberPath2Property, new Binding(TriangleVertexMemberPath2PropertyName) { Source = this });
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.TriangleVertexMemberPath3Property, new Binding(TriangleVertexMemberPath3PropertyName) { Source = this });
		}

		#region LongitudeMemberPath
		/// <summary>
		/// Identifies the LongitudeMemberPath dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the LongitudeMemberPath dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty LongitudeMemberPathProperty = System.Windows.DependencyProperty.Register(LongitudeMemberPathPropertyName, typeof(string), typeof(GeographicXYTriangulatingSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicXYTriangulatingSeries).RaisePropertyChanged(LongitudeMemberPathPropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
        /// Gets or sets the path to the longitude value of an item in the ItemsSource. It is read/write.
		/// </summary>
		public string LongitudeMemberPath
		{
			get
			{
				return base.GetValue(GeographicXYTriangulatingSeries.LongitudeMemberPathProperty) as string;
			}
			set
			{
                base.SetValue(GeographicXYTriangulatingSeries.LongitudeMemberPathProperty, value);
			}
		}
        #endregion // LongitudeMemberPath

		#region LatitudeMemberPath
		/// <summary>
		/// Identifies the LatitudeMemberPath dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the LatitudeMemberPath dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty LatitudeMemberPathProperty = System.Windows.DependencyProperty.Register(LatitudeMemberPathPropertyName, typeof(string), typeof(GeographicXYTriangulatingSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicXYTriangulatingSeries).RaisePropertyChanged(LatitudeMemberPathPropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
        /// Gets or sets the path to the latitude value of an item in the ItemsSource. It is read/write.
		/// </summary>
		public string LatitudeMemberPath
		{
			get
			{
				return base.GetValue(GeographicXYTriangulatingSeries.LatitudeMemberPathProperty) as string;
			}
			set
			{
                base.SetValue(GeographicXYTriangulatingSeries.LatitudeMemberPathProperty, value);
			}
		}
        #endregion // LatitudeMemberPath

		#region TrianglesSource
		/// <summary>
		/// Identifies the TrianglesSource dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the TrianglesSource dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty TrianglesSourceProperty = System.Windows.DependencyProperty.Register(TrianglesSourcePropertyName, typeof(System.Collections.IEnumerable), typeof(GeographicXYTriangulatingSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicXYTriangulatingSeries).RaisePropertyChanged(TrianglesSourcePropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
		/// Gets or sets the collection of triangles used by the series. It is read/write.
		/// </summary>
		public System.Collections.IEnumerable TrianglesSource
		{
			get
			{
				return base.GetValue(GeographicXYTriangulatingSeries.TrianglesSourceProperty) as System.Collections.IEnumerable;
			}
			set
			{
                base.SetValue(GeographicXYTriangulatingSeries.TrianglesSourceProperty, value);
			}
		}
		#endregion // TrianglesSource

		#region TriangleVertexMemberPath1
		/// <summary>
		/// Identifies the TriangleVertexMemberPath1 dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the TriangleVertexMemberPath1 dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty TriangleVertexMemberPath1Property = System.Windows.DependencyProperty.Register(TriangleVertexMemberPath1PropertyName, typeof(string), typeof(GeographicXYTriangulatingSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicXYTriangulatingSeries).RaisePropertyChanged(TriangleVertexMemberPath1PropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
		/// Gets or sets a value to get vertex from a triangle object.
		/// </summary>
		public string TriangleVertexMemberPath1
		{
			get
			{
				return base.GetValue(GeographicXYTriangulatingSeries.TriangleVertexMemberPath1Property) as string;
			}
			set
			{
                base.SetValue(GeographicXYTriangulatingSeries.TriangleVertexMemberPath1Property, value);
			}
		}
		#endregion // TriangleVertexMemberPath1

		#region TriangleVertexMemberPath2
		/// <summary>
		/// Identifies the TriangleVertexMemberPath2 dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the TriangleVertexMemberPath2 dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty TriangleVertexMemberPath2Property = System.Windows.DependencyProperty.Register(TriangleVertexMemberPath2PropertyName, typeof(string), typeof(GeographicXYTriangulatingSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicXYTriangulatingSeries).RaisePropertyChanged(TriangleVertexMemberPath2PropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
		/// Gets or sets a value to get vertex from a triangle object.
		/// </summary>
		public string TriangleVertexMemberPath2
		{
			get
			{
				return base.GetValue(GeographicXYTriangulatingSeries.TriangleVertexMemberPath2Property) as string;
			}
			set
			{
                base.SetValue(GeographicXYTriangulatingSeries.TriangleVertexMemberPath2Property, value);
			}
		}
		#endregion // TriangleVertexMemberPath2

		#region TriangleVertexMemberPath3
		/// <summary>
		/// Identifies the TriangleVertexMemberPath3 dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the TriangleVertexMemberPath3 dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty TriangleVertexMemberPath3Property = System.Windows.DependencyProperty.Register(TriangleVertexMemberPath3PropertyName, typeof(string), typeof(GeographicXYTriangulatingSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicXYTriangulatingSeries).RaisePropertyChanged(TriangleVertexMemberPath3PropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
		/// Gets or sets a value to get vertex from a triangle object.
		/// </summary>
		public string TriangleVertexMemberPath3
		{
			get
			{
				return base.GetValue(GeographicXYTriangulatingSeries.TriangleVertexMemberPath3Property) as string;
			}
			set
			{
                base.SetValue(GeographicXYTriangulatingSeries.TriangleVertexMemberPath3Property, value);
			}
		}
		#endregion // TriangleVertexMemberPath3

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
					// As in the shape base, the axes are bound to the viewer's XAxis and YAxis
					// each time the viewer changes.
					this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.XAxisProperty, new Binding("XAxis") { Source = this.SeriesViewer });
					this.HostedSeries.SetBinding(Synetors.Controls.Charts.XYTriangulatingSeries.YAxisProperty, new Binding("YAxis") { Source = this.SeriesViewer });
					break;
			}
		}
	}
}
