using System;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
namespace Synetors.Controls.Charts
{
	/// <summary>a Series class that has an X and Y coordinates and triangles. </summary>
	public abstract class XYTriangulatingSeries : Series
	{
		#region Members

		private const string XMemberPathPropertyName = "XMemberPath";

		private const string YMemberPathPropertyName = "YMemberPath";

		private const string XColumnPropertyName = "XColumn";

		private const string YColumnPropertyName = "YColumn";

		internal const string XAxisPropertyName = "XAxis";

		internal const string YAxisPropertyName = "YAxis";

		private const string TrianglesSourcePropertyName = "TrianglesSource";

		private const string FastTrianglesSourcePropertyName = "FastTrianglesSource";

		private const string TriangleVertexMemberPath1PropertyName = "TriangleVertexMemberPath1";

		private const string TriangleVertexMemberPath2PropertyName = "TriangleVertexMemberPath2";

		private const string TriangleVertexMemberPath3PropertyName = "TriangleVertexMemberPath3";

		private const string TriangleVertexColumn1PropertyName = "TriangleVertexColumn1";

		private const string TriangleVertexColumn2PropertyName = "TriangleVertexColumn2";

		private const string TriangleVertexColumn3PropertyName = "TriangleVertexColumn3";

		private IFastItemColumn<Double> _XColumn;

		private IFastItemColumn<Double> _YColumn;

		private IFastItemColumn<int> _TriangleVertexColumn1;
		private IFastItemColumn<int> _TriangleVertexColumn2;
		private IFastItemColumn<int> _TriangleVertexColumn3;

		#endregion Members

		#region Properties

		#region XMemberPath

		/// <summary>
		/// The name of a property within the item of a data source that the X Axis contained in the series should use as values. 
		/// </summary>
		/// <remarks>This property is required to be set in order to create a valid graph.</remarks>
		public string XMemberPath
		{
			get
			{
				return this.GetValue( XMemberPathProperty ) as string;
			}
			set
			{
				this.SetValue( XMemberPathProperty, value );
			}
		}

		/// <summary>
		/// Identifies the XMemberPath dependency property.
		/// </summary>
		/// <returns>The identifier for the XMemberPath dependency property.
		/// </returns>
		public static readonly DependencyProperty XMemberPathProperty =
			DependencyProperty.Register( "XMemberPath", typeof( string ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( XMemberPathPropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // XMemberPath

		#region YMemberPath

		/// <summary>
		/// The name of a property within the item of a data source that the Y Axis contained in the series should use as values. 
		/// </summary>
		public string YMemberPath
		{
			get
			{
				return this.GetValue( YMemberPathProperty ) as string;
			}
			set
			{
				this.SetValue( YMemberPathProperty, value );
			}
		}

		/// <summary>
		/// Identifies the YMemberPath dependency property.
		/// </summary>
		/// <returns>The identifier for the YMemberPath dependency property.
		/// </returns>
		public static readonly DependencyProperty YMemberPathProperty =
			DependencyProperty.Register( "YMemberPath", typeof( string ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( YMemberPathPropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // YMemberPath

		#region XColumn

		/// <summary>
		/// Gets an <see cref="IFastItemColumn{T}"/> which beholds double values for X coordinates of the <see cref="Series"/>.
		/// </summary>
		/// <remarks>It is best to use the first registration of a column and stick to it
		/// throughout without using additional Registers.
		/// Returned column is as faster to get from as farther it is in the order of registration, the fastest is the first.
		/// </remarks>
		protected IFastItemColumn<Double> XColumn
		{
			get
			{
				return _XColumn;
			}
			private set
			{
				// The change notification is raised only when the column instance actually
				// changes. Assigning the same column again does not trigger
				// PropertyUpdatedOverride.
				if ( XColumn != value )
				{
					var old = XColumn;
					_XColumn = value;
					RaisePropertyChanged( XColumnPropertyName, old, XColumn );
				}
			}
		}

		#endregion
		#region YColumn

		/// <summary>
		/// Gets an <see cref="IFastItemColumn{T}"/> which beholds double values for Y coordinates of the <see cref="Series"/>.
		/// </summary>
		/// <remarks>It is best to use the first registration of a column and stick to it
		/// throughout without using additional Registers.
		/// Returned column is as faster to get from as farther it is in the order of registration, the fastest is the first.
		/// </remarks>
		protected IFastItemColumn<Double> YColumn
		{
			get
			{
				return _YColumn;
			}
			private set
			{
				// This raises only on a real change, like XColumn.
				if ( YColumn != value )
				{
					var old = YColumn;
					_YColumn = value;
					RaisePropertyChanged( YColumnPropertyName, old, YColumn );
				}
			}
		}

		#endregion

		#region XAxis
		/// <summary>
		/// Identifies the <see cref="Axis"/> of the <see cref="XAxis"/> value on the Chart.
		/// </summary>
		public NumericXAxis XAxis
		{
			get
			{
				return (NumericXAxis)this.GetValue( XAxisProperty );
			}
			set
			{
				this.SetValue( XAxisProperty, value );
			}
		}

		/// <summary>
		/// Identifies the XAxis dependency property.
		/// </summary>
		/// <returns>The identifier for the XAxis dependency property.
		/// </returns>
		public static readonly DependencyProperty XAxisProperty =
				DependencyProperty.Register( XAxisPropertyName, typeof( NumericXAxis ), typeof( XYTriangulatingSeries ),
				new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( XAxisPropertyName, e.OldValue, e.NewValue ); }
				)
			 );
		#endregion // XAxis

		#region YAxis
		/// <summary>
		/// Identifies the <see cref="Axis"/> of the <see cref="YAxis"/> value on the Chart.
		/// </summary>
		public NumericYAxis YAxis
		{
			get
			{
				return (NumericYAxis)this.GetValue( YAxisProperty );
			}
			set
			{
				this.SetValue( YAxisProperty, value );
			}
		}

		/// <summary>
		/// Identifies the YAxis dependency property.
		/// </summary>
		/// <returns>The identifier for the YAxis dependency property.
		/// </returns>
		public static readonly DependencyProperty YAxisProperty =
				DependencyProperty.Register( YAxisPropertyName, typeof( NumericYAxis ), typeof( XYTriangulatingSeries ),
				new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( YAxisPropertyName, e.OldValue, e.NewValue ); }
				)
			 );
		#endregion // YAxis

		#endregion  //Properties

		#region Render

		/// <summary>
		/// This is true once a mesh has been computed from the points and no triangle source was
		/// set. It blocks recomputation on every render until data or the item source changes.
		/// </summary>
		private bool AutoTriangulated
		{
			get;
			set;
		}

		/// <summary>
		/// Perform actual rendering.
		/// </summary>
		/// <param name="animate"><c>True</c> if the Series should animate this rendering; otherwise, <c>False</c>.</param>
		protected override void RenderSeriesOverride( bool animate )
		{ 
			// Triangulation is computed automatically only when there are points but no triangle
			// source, nothing is cached and the last result has not been invalidated. This keeps
			// it a one-time cost per data set instead of a cost per render.
			// RefreshAutoTriangulation clears both Triangulation and AutoTriangulated so that the
			// next render recomputes.
			if ( FastItemsSource != null && FastTrianglesSource == null && Triangulation == null && ! AutoTriangulated  )
			{
				int count = FastItemsSource.Count;
				// Point i of the triangulation is built from row i of the X and Y columns, so
				// vertex indices in the result refer to item positions in FastItemsSource. Both
				// columns must already be registered here.
				Triangulation = TriangulationSource.Util.PointsTriangulation( count, i => new System.Windows.Point( XColumn[ i ], YColumn[ i ] ) );
				FastItemsSource source = new FastItemsSource()
				{
					ItemsSource = Triangulation
				};

				// The vertex columns are read from the generated triangles under the fixed names
				// V1, V2 and V3, not from the TriangleVertexMemberPath properties, which apply
				// only to a user-supplied triangle source.
				TriangleVertexColumn1 = source.RegisterColumnInt( "V1" );

				TriangleVertexColumn2 = source.RegisterColumnInt( "V2" );

				TriangleVertexColumn3 = source.RegisterColumnInt( "V3" );

				// This is set only after the vertex columns are bound, so a render that finds
				// AutoTriangulated true also finds the columns assigned.
				AutoTriangulated = true;
			}
		}

		/// <summary>
		/// Updates properties and handles changes.
		/// </summary>
		protected override void PropertyUpdatedOverride( object sender, string propertyName, object oldValue, object newValue )
		{
			base.PropertyUpdatedOverride( sender, propertyName, oldValue, newValue );

			switch ( propertyName )
			{
				case "FastItemsSource":
					FastItemsSource oldItemsSource = oldValue as FastItemsSource;
					
					if ( oldItemsSource != null )
					{
						// Columns are deregistered from the source that registered them (the old
						// value), not the current FastItemsSource, which already holds the new
						// one.
						oldItemsSource.DeregisterColumn( XColumn );
						oldItemsSource.DeregisterColumn( YColumn );

						XColumn = null;
						YColumn = null;
					}
					
					// The cached automatic triangulation is cleared before the new item source's
					// columns are bound. Indices computed for the old points would otherwise be
					// applied to the new items. Nothing is cleared when TrianglesSource is set,
					// because user triangles are kept across item source changes.
					RefreshAutoTriangulation();

					FastItemsSource newItemsSource = newValue as FastItemsSource;
					
					if ( newItemsSource != null )
					{
						// A null XMemberPath or YMemberPath is passed to RegisterColumn as it
						// stands. Both paths are expected to be set before the item source.
						XColumn = newItemsSource.RegisterColumn( XMemberPath );
						YColumn = newItemsSource.RegisterColumn( YMemberPath );
					}

					// A render is always requested here even when the new source is null, so that
					// points from the old source are not left drawn.
					RenderSeries( false );
					break;
				// A path change rebinds only when an item source exists. Without one, the path is
				// read when the next FastItemsSource is assigned. Here the old column is
				// deregistered before the new one is registered.
				case XMemberPathPropertyName:
					RefreshAutoTriangulation();
					if ( FastItemsSource != null )
					{
						FastItemsSource.DeregisterColumn( XColumn );
						XColumn = FastItemsSource.RegisterColumn( XMemberPath );
						InvalidateAxes();
					}
					RenderSeries( false );
					break;

				case YMemberPathPropertyName:
					RefreshAutoTriangulation();
					if ( FastItemsSource != null )
					{
						FastItemsSource.DeregisterColumn( YColumn );
						YColumn = FastItemsSource.RegisterColumn( YMemberPath );
						InvalidateAxes();
					}
					RenderSeries( false );
					break;

				case XAxisPropertyName:
					if ( oldValue != null )
					{
						( oldValue as Axis ).DeregisterSeries( this );
					}

					if ( newValue != null )
					{
						( newValue as Axis ).RegisterSeries( this );
					}

					// A render is skipped when the axis is null or UpdateRange returns true,
					// unless the axis was just removed. A render is forced when the new axis
					// reports no range change (UpdateRange false), or when an existing axis is
					// replaced by null so the old plot is cleared. The empty branch is there only
					// to express that inverted condition.
					if ( ( XAxis == null || XAxis.UpdateRange() ) && ( newValue != null || oldValue == null ) )
					{
					}
					else
					{
						RenderSeries( false );
					}
					break;

				case YAxisPropertyName:
					if ( oldValue != null )
					{
						( oldValue as Axis ).DeregisterSeries( this );
					}

					if ( newValue != null )
					{
						( newValue as Axis ).RegisterSeries( this );
					}

					// This follows the same rule as the X axis: skip when the axis is absent or
					// UpdateRange returns true, except on removal. Otherwise render.
					if ( ( YAxis == null || YAxis.UpdateRange() ) && ( newValue != null || oldValue == null ) )
					{
					}
					else
					{
						RenderSeries( false );
					}
					break;

				case TrianglesSourcePropertyName:
					// Each TrianglesSource assignment creates a fresh FastItemsSource wrapper.
					// Setting FastTrianglesSource then runs its own case below, which moves the
					// vertex columns from the old wrapper to the new one. A cleared source leaves
					// no wrapper and drops the cached mesh, so automatic triangulation comes back.
					if ( TrianglesSource == null )
						RefreshAutoTriangulation();
					FastTrianglesSource = TrianglesSource == null ? null : new FastItemsSource() { ItemsSource = TrianglesSource };
					break;

				// The vertex columns are dropped from the old triangle source before the new
				// source's columns are bound. Render is called in either case so that a removed
				// triangle source stops being drawn.
				case FastTrianglesSourcePropertyName:
					FastItemsSource oldTrianglesItemsSource = oldValue as FastItemsSource;
					
					if ( oldTrianglesItemsSource != null )
					{
						oldTrianglesItemsSource.DeregisterColumn( TriangleVertexColumn1 );
						oldTrianglesItemsSource.DeregisterColumn( TriangleVertexColumn2 );
						oldTrianglesItemsSource.DeregisterColumn( TriangleVertexColumn3 );

						TriangleVertexColumn1 = null;
						TriangleVertexColumn2 = null;
						TriangleVertexColumn3 = null;
					}

					FastItemsSource newTrianglesItemsSource = newValue as FastItemsSource;
					
					if ( newTrianglesItemsSource != null )
					{
						TriangleVertexColumn1 = newTrianglesItemsSource.RegisterColumnInt( TriangleVertexMemberPath1 );
						TriangleVertexColumn2 = newTrianglesItemsSource.RegisterColumnInt( TriangleVertexMemberPath2 );
						TriangleVertexColumn3 = newTrianglesItemsSource.RegisterColumnInt( TriangleVertexMemberPath3 );
					}
					RenderSeries( false );
					break;

				case TriangleVertexMemberPath1PropertyName:
					// A vertex path change takes effect at once only if a triangle source is
					// bound. Otherwise the path is used when FastTrianglesSource is next set.
					if ( FastTrianglesSource != null )
					{
						FastTrianglesSource.DeregisterColumn( TriangleVertexColumn1 );
						TriangleVertexColumn1 = FastTrianglesSource.RegisterColumnInt( TriangleVertexMemberPath1 );
					}
					break;

				case TriangleVertexMemberPath2PropertyName:
					if ( FastTrianglesSource != null )
					{
						FastTrianglesSource.DeregisterColumn( TriangleVertexColumn2 );
						TriangleVertexColumn2 = FastTrianglesSource.RegisterColumnInt( TriangleVertexMemberPath2 );
					}
					break;

				case TriangleVertexMemberPath3PropertyName:
					if ( FastTrianglesSource != null )
					{
						FastTrianglesSource.DeregisterColumn( TriangleVertexColumn3 );
						TriangleVertexColumn3 = FastTrianglesSource.RegisterColumnInt( TriangleVertexMemberPath3 );
					}
					break;

			}

		}

		/// <summary>
		/// Verifies whether the Series is prepared for rendering.
		/// </summary>
		/// <param name="viewportRect">The minimal rectangle that contains all data points in Viewport.</param>
		/// <param name="windowRect">The minimal rectangle that contains all data points in Window.</param>
		/// <returns>True if validation passes; False otherwise.</returns>
		protected override bool ValidateSeries( Rect viewportRect, Rect windowRect )
		{
			// Rendering needs items, both numeric axes and a non-empty viewport. A zero-width or
			// zero-height viewport fails validation and nothing is drawn.
			return base.ValidateSeries( viewportRect, windowRect ) &&
					FastItemsSource != null &&
					XAxis != null &&
					YAxis != null &&
					viewportRect.Width > 0.0 &&
					viewportRect.Height > 0.0;
		}

		/// <summary>
		/// The automatic mesh is discarded only when no TrianglesSource is set, because the vertex
		/// columns of a user triangle source must survive item or data updates. Setting the vertex
		/// columns to null leaves no stale indices bound to the points.
		/// </summary>
		private void RefreshAutoTriangulation()
		{ 
			if ( TrianglesSource == null )
			{
				Triangulation = null;

				TriangleVertexColumn1 = null;

				TriangleVertexColumn2 = null;

				TriangleVertexColumn3 = null;

				AutoTriangulated = false;
			}
		}

		/// <summary>
		/// This holds the triangles computed from the points when no triangle source is supplied.
		/// It is null whenever the automatic mesh has been invalidated.
		/// </summary>
		private IEnumerable<Triangle> Triangulation
		{
			get;
			set;
		}
		#endregion

		#region Invalidation
		/// <summary>
		/// Called when the data has to be completely re-validated.
		/// </summary>
		protected override void InvalidateAxes()
		{
			// After the base invalidation, each attached axis is redrawn so that its range
			// reflects the current data. An absent axis is skipped.
			base.InvalidateAxes();
			if ( XAxis != null )
				( (Axis)XAxis ).RenderAxis();

			if ( YAxis != null )
				( (Axis)YAxis ).RenderAxis();
		}

		#endregion

		#region Updates
		/// <summary>
		/// Called when the data of the Series is updated. 
		/// </summary>
		/// <param name="action">Action performed on the Data Source.</param>
		/// <param name="position">Position in the Data Source.</param>
		/// <param name="count">Count of items updated.</param>
		/// <param name="propertyName">Name of property that was updated.</param>
		protected override void DataUpdatedOverride( FastItemsSourceEventAction action, int position, int count,
													string propertyName )
		{
			base.DataUpdatedOverride( action, position, count, propertyName );
			// Any data change (insert, remove, replace or reset) invalidates the automatic mesh,
			// because its indices and geometry depend on every point. The next render then
			// recomputes the mesh in full.
			RefreshAutoTriangulation();
			RenderSeries( false );
		}

		/// <summary>
		/// Gets the <see cref="AxisRange"/> which this <see cref="Series"/> wants to plot on the provided <paramref name="axis"/>.
		/// </summary>
		/// <param name="axis">The <see cref="Axis"/> in questions.</param>
		protected override AxisRange GetRange( Axis axis )
		{
			// A range is reported only for this series' own axes, and only once the matching
			// column exists. For example, XColumn values 2, 7 and -1 give the range -1 to 7. Any
			// other axis, or an unbound column, gets null.
			if ( axis != null && axis == XAxis && XColumn != null )
				return new AxisRange( XColumn.Minimum, XColumn.Maximum );

			if ( axis != null && axis == YAxis && YColumn != null )
				return new AxisRange( YColumn.Minimum, YColumn.Maximum );

			return null;
		}

		/// <summary>
		/// Called when the Series Window Rect is changed.
		/// </summary>
		/// <param name="oldWindowRect">Old Window Rect.</param>
		/// <param name="newWindowRect">New Window Rect.</param>
		protected override void WindowRectChangedOverride( Rect oldWindowRect, Rect newWindowRect )
		{
			// Any change of the window rectangle needs a full redraw, because point positions in
			// view depend on it.
			RenderSeries( false );
		}

		/// <summary>
		/// Called when the Series Viewport Rect is changed.
		/// </summary>
		/// <param name="oldViewportRect">Old Viewport Rect.</param>
		/// <param name="newViewportRect">New Viewport Rect.</param>
		protected override void ViewportRectChangedOverride( Rect oldViewportRect, Rect newViewportRect )
		{
			// Any change of the viewport size likewise needs a full redraw, because point
			// positions in view depend on it.
			RenderSeries( false );
		}

		#endregion Updates

		#region TrianglesSource

		/// <summary>
		/// Gets or sets the source of data for Triangles for the series. 
		/// </summary>
		/// <remarks>
		/// The source of data for the triangles can differ from the source of data for the <see cref="XYTriangulatingSeries"/>.
		/// This way one can use a multitude of triangulation sources with one series and compare the result
		/// with one <see cref="ItemsSource"/>.
		/// All triangles' associations to the items of ItemsSource are made via indices of items.
		/// </remarks>
		public IEnumerable TrianglesSource
		{
			get
			{
				return this.GetValue( TrianglesSourceProperty ) as IEnumerable;
			}
			set
			{
				this.SetValue( TrianglesSourceProperty, value );
			}
		}

		/// <summary>
		/// Identifies the TrianglesSource dependency property.
		/// </summary>
		public static readonly DependencyProperty TrianglesSourceProperty =
			DependencyProperty.Register( TrianglesSourcePropertyName, typeof( IEnumerable ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( TrianglesSourcePropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // TrianglesSource

		#region FastTrianglesSource

		/// <summary>
		/// Gets or sets the source of triangles' data preprocessed for fast accessing of the values and other.
		/// </summary>
		/// <remarks>In order for the source to be used <see cref="TrianglesSource"/> must be unassigned.</remarks>
		protected internal FastItemsSource FastTrianglesSource
		{
			get
			{
				return this.GetValue( FastTrianglesSourceProperty ) as FastItemsSource;
			}
			set
			{
				this.SetValue( FastTrianglesSourceProperty, value );
			}
		}

		/// <summary>
		/// Identifies the FastTrianglesSource dependency property.
		/// </summary>
		protected internal static readonly DependencyProperty FastTrianglesSourceProperty =
			DependencyProperty.Register( FastTrianglesSourcePropertyName, typeof( FastItemsSource ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( FastTrianglesSourcePropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // FastTrianglesSource
		#region TriangleVertexMemberPath1

		/// <summary>
		/// The name of a property within the item of a data source that the first vertex index of the <see cref="TrianglesSource"/> should use as values of integers. 
		/// </summary>
		public string TriangleVertexMemberPath1
		{
			get
			{
				return this.GetValue( TriangleVertexMemberPath1Property ) as string;
			}
			set
			{
				this.SetValue( TriangleVertexMemberPath1Property, value );
			}
		}

		/// <summary>
		/// Identifies the TriangleVertexMemberPath1 dependency property.
		/// </summary>
		/// <returns>The identifier for the TriangleVertexMemberPath1 dependency property.
		/// </returns>
		public static readonly DependencyProperty TriangleVertexMemberPath1Property =
			DependencyProperty.Register( TriangleVertexMemberPath1PropertyName, typeof( string ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( TriangleVertexMemberPath1PropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // TriangleVertexMemberPath1

		#region TriangleVertexMemberPath2

		/// <summary>
		/// The name of a property within the item of a data source that the second vertex index of the <see cref="TrianglesSource"/> uses as values of integers. 
		/// </summary>
		public string TriangleVertexMemberPath2
		{
			get
			{
				return this.GetValue( TriangleVertexMemberPath2Property ) as string;
			}
			set
			{
				this.SetValue( TriangleVertexMemberPath2Property, value );
			}
		}

		/// <summary>
		/// Identifies the TriangleVertexMemberPath2 dependency property.
		/// </summary>
		/// <returns>The identifier for the TriangleVertexMemberPath2 dependency property.
		/// </returns>
		public static readonly DependencyProperty TriangleVertexMemberPath2Property =
			DependencyProperty.Register( TriangleVertexMemberPath2PropertyName, typeof( string ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( TriangleVertexMemberPath2PropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // TriangleVertexMemberPath2

		#region TriangleVertexMemberPath3

		/// <summary>
		/// The name of a property within the item of a data source that the third vertex index of the <see cref="TrianglesSource"/> uses as values of integers. 
		/// </summary>
		public string TriangleVertexMemberPath3
		{
			get
			{
				return this.GetValue( TriangleVertexMemberPath3Property ) as string;
			}
			set
			{
				this.SetValue( TriangleVertexMemberPath3Property, value );
			}
		}

		/// <summary>
		/// Identifies the TriangleVertexMemberPath3 dependency property.
		/// </summary>
		/// <returns>The identifier for the TriangleVertexMemberPath3 dependency property.
		/// </returns>
		public static readonly DependencyProperty TriangleVertexMemberPath3Property =
			DependencyProperty.Register( TriangleVertexMemberPath3PropertyName, typeof( string ), typeof( XYTriangulatingSeries ),
			new PropertyMetadata( null,
				( sender, e ) => { ( sender as XYTriangulatingSeries ).RaisePropertyChanged( TriangleVertexMemberPath3PropertyName, e.OldValue, e.NewValue ); }
			)
		 );
		#endregion // TriangleVertexMemberPath3

		#region TriangleVertexColumn1

		/// <summary>
		/// Gets an <see cref="IFastItemColumn{T}"/> which beholds Integer values for first vertex of the triangles from <see cref="TrianglesSource"/>.
		/// </summary>
		/// <remarks>It is best to use the first registration of a column and stick to it
		/// throughout without using additional Registers.
		/// Returned column is as faster to get from as farther it is in the order of registration, the fastest is the first.
		/// </remarks>
		protected IFastItemColumn<int> TriangleVertexColumn1
		{
			get
			{
				return _TriangleVertexColumn1;
			}
			private set
			{
				// The change is raised only when the column instance differs. A null to null
				// assignment in RefreshAutoTriangulation therefore raises nothing.
				if ( TriangleVertexColumn1 != value )
				{
					var old = TriangleVertexColumn1;
					_TriangleVertexColumn1 = value;
					RaisePropertyChanged( TriangleVertexColumn1PropertyName, old, TriangleVertexColumn1 );
				}
			}
		}

		#endregion
		#region TriangleVertexColumn2

		/// <summary>
		/// Gets an <see cref="IFastItemColumn{T}"/> which beholds Integer values for second vertex of the triangles from <see cref="TrianglesSource"/>.
		/// </summary>
		/// <remarks>It is best to use the first registration of a column and stick to it
		/// throughout without using additional Registers.
		/// Returned column is as faster to get from as farther it is in the order of registration, the fastest is the first.
		/// </remarks>
		protected IFastItemColumn<int> TriangleVertexColumn2
		{
			get
			{
				return _TriangleVertexColumn2;
			}
			private set
			{
				if ( TriangleVertexColumn2 != value )
				{
					var old = TriangleVertexColumn2;
					_TriangleVertexColumn2 = value;
					RaisePropertyChanged( TriangleVertexColumn2PropertyName, old, TriangleVertexColumn2 );
				}
			}
		}
		#endregion

		#region TriangleVertexColumn3

		/// <summary>
		/// Gets an <see cref="IFastItemColumn{T}"/> which beholds Integer values for third vertex of the triangles from <see cref="TrianglesSource"/>.
		/// </summary>
		/// <remarks>It is best to use the first registration of a column and stick to it
		/// throughout without using additional Registers.
		/// Returned column is as faster to get from as farther it is in the order of registration, the fastest is the first.
		/// </remarks>
		protected IFastItemColumn<int> TriangleVertexColumn3
		{
			get
			{
				return _TriangleVertexColumn3;
			}
			private set
			{
				if ( TriangleVertexColumn3 != value )
				{
					var old = TriangleVertexColumn3;
					_TriangleVertexColumn3 = value;
					RaisePropertyChanged( TriangleVertexColumn3PropertyName, old, TriangleVertexColumn3 );
				}
			}
		}


		#endregion TriangleVertexColumn3
	}
}
