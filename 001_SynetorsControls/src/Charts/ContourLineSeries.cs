using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System;
using System.Windows.Media;
using Synetors.Controls;
using Synetors.Controls.Charts.Util;
using System.Windows.Shapes;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Media.Effects;
namespace Synetors.Controls.Charts
{
	/// <summary>
	/// Represents the lines of same value inside a triangulated mesh. Requires input points to form a triangulated mesh. Requires a column of normalized values for the isolines to be calculated. 
	/// </summary>
	public class ContourLineSeries : XYTriangulatingSeries
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ContourLineSeries"/> class.
		/// </summary>
		public ContourLineSeries()
		{
			DefaultStyleKey = typeof(ContourLineSeries);
			// A linear resolver is set by default so the series can render without the caller
			// supplying one; ValidateSeries still rejects a null resolver.
			ValueResolver = new LinearContourValueResolver();
		}

		#endregion

		#region View

		private ContourLineSeriesView ContourLineView
		{
			get;
			set;
		}

		/// <summary>
		/// Creates the view for this series.
		/// </summary>
		/// <returns>The created view.</returns>
		protected override SeriesView CreateView()
		{
			ContourLineView = new ContourLineSeriesView(this);
			return ContourLineView;
		}

		#endregion

		#region Dependency and BindableProperties
		#region ValueMemberPath

		/// <summary>
		/// Identifies the <see cref="ValueMemberPath"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ValueMemberPathProperty =
			DependencyProperty.Register("ValueMemberPath",
			typeof(string), typeof(ContourLineSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
			{
				(sender as ContourLineSeries).RaisePropertyChanged(ValueMemberPathPropertyName, e.OldValue, e.NewValue);
			}));

		private const string ValueMemberPathPropertyName = "ValueMemberPath";

		/// <summary>
		/// Gets or sets a path to a value on the source object (item). This is a source column for the normalized values, which will be used for the calculation of the isolines.
		/// </summary>
		public string ValueMemberPath
		{
			get
			{
				return GetValue(ValueMemberPathProperty) as string;
			}
			set
			{
				SetValue(ValueMemberPathProperty, value);
			}
		}

		private Synetors.IFastItemColumn<double> _ValueColumn;
		private const string ValueColumnPropertyName = "ValueColumn";

		/// <summary>
		/// Bound or registered column containing normalized values.
		/// </summary>
		protected Synetors.IFastItemColumn<double> ValueColumn
		{
			get
			{
				return _ValueColumn;
			}
			private set
			{
				if (ValueColumn != value)
				{
					object oldValue = ValueColumn;
					_ValueColumn = value;
					RaisePropertyChanged(ValueColumnPropertyName, oldValue, ValueColumn);
				}
			}
		}

		#endregion

		#region PropertyUpdated

		/// <summary>
		/// Invoked when a Dependency Property on this instance has been updated.
		/// </summary>
		/// <param name="sender">The object whose property was uypdated.</param>
		/// <param name="propertyName">The name of the property that was updated.</param>
		/// <param name="oldValue">The old value of the property.</param>
		/// <param name="newValue">The new value of the property.</param>
		protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
		{
			base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
			switch (propertyName)
			{
				case "FastItemsSource":
					{
						var oldItemsSource = oldValue as Synetors.FastItemsSource;
						if (oldItemsSource != null)
						{
							oldItemsSource.DeregisterColumn(ValueColumn);
							ValueColumn = null;
						}

						var newItemsSource = newValue as Synetors.FastItemsSource;
						if (newItemsSource != null)
						{
							// The column is registered by ValueMemberPath, so a path set before
							// the items source is picked up here rather than in the
							// ValueMemberPath case.
							ValueColumn = newItemsSource.RegisterColumn(ValueMemberPath);
						}

						RenderSeries(false);
					}
					break;
				case ValueMemberPathPropertyName:
					if (FastItemsSource != null)
					{
						// The old column is deregistered before registering the new path so the
						// items source does not keep a column for a path no longer in use.
						FastItemsSource.DeregisterColumn(ValueColumn);
						ValueColumn = FastItemsSource.RegisterColumn(ValueMemberPath);
					}
					RenderSeries(false);
					break;
				case ValueResolverPropertyName:
					RenderSeries(false);
					break;
			}
		}

		#endregion

		#region RenderSeries

		/// <summary>
		/// Invoked when this instance must render its data.
		/// </summary>
		/// <param name="animate">Indicates whether to animate the rendering.</param>
		protected override void RenderSeriesOverride(bool animate)
		{
			base.RenderSeriesOverride(animate);

			if (ClearAndAbortIfInvalid())
				return;

			Rect rectViewport;
			Rect rectWindow;
			GetViewInfo(out rectViewport, out rectWindow);

			// The levels are enumerated more than once (Count, per triangle, ApplyVisuals), so a
			// lazy resolver recomputes them each pass; every pass must yield the same values in
			// the same order.
			var contourValues = ValueResolver.GetContourValues(ValueColumn);
			var contourCount = contourValues.Count();

			// One builder per level keeps each level's segments joined only with segments of that
			// same level.
			var contourBuilders = new ContourBuilder[contourCount];

			// По одному ContourBuilder-у на каждый уровень
			for (var i = 0; i < contourCount; i++)
			{
				contourBuilders[i] = new ContourBuilder();
			}

			// Для каждого треугольника
			for (var i = 0; i < TriangleVertexColumn1.Count; i++)
			{
				// Получаем индексы вершин
				var index1 = TriangleVertexColumn1[i];
				var index2 = TriangleVertexColumn2[i];
				var index3 = TriangleVertexColumn3[i];

				// Получаем их координаты
				var x1 = XAxis.GetScaledValue(XColumn[index1], rectWindow, rectViewport);
				var y1 = YAxis.GetScaledValue(YColumn[index1], rectWindow, rectViewport);
				var p1 = new Point(x1, y1);

				var x2 = XAxis.GetScaledValue(XColumn[index2], rectWindow, rectViewport);
				var y2 = YAxis.GetScaledValue(YColumn[index2], rectWindow, rectViewport);
				var p2 = new Point(x2, y2);

				var x3 = XAxis.GetScaledValue(XColumn[index3], rectWindow, rectViewport);
				var y3 = YAxis.GetScaledValue(YColumn[index3], rectWindow, rectViewport);
				var p3 = new Point(x3, y3);

				// Проверяем, попадает ли треугольник в область отображения
				var yMin = MathUtil.Min(p1.Y, p2.Y, p3.Y);
				// The negated comparisons also skip a triangle when any scaled coordinate is NaN,
				// since every comparison with NaN is false.
				if (!(yMin < rectViewport.Bottom))
					continue;

				var yMax = MathUtil.Max(p1.Y, p2.Y, p3.Y);
				if (!(yMax > rectViewport.Top))
					continue;

				var xMin = MathUtil.Min(p1.X, p2.X, p3.X);
				if (!(xMin < rectViewport.Right))
					continue;

				var xMax = MathUtil.Max(p1.X, p2.X, p3.X);
				if (!(xMax > rectViewport.Left))
					continue;

				// Получаем значения на вершинах
				var z1 = ValueColumn[index1];
				var z2 = ValueColumn[index2];
				var z3 = ValueColumn[index3];

				// A triangle with any missing vertex value is dropped, leaving a gap in every
				// level's line there.
				if (double.IsNaN(z1) || double.IsNaN(z2) || double.IsNaN(z3))
					continue;

				// Для каждого уровня
				var contourIndex = 0;
				foreach (var contourValue in contourValues)
				{
					var contourBuilder = contourBuilders[contourIndex];

					// Получаем состояние треугольника
					// (выше или ниже соответсвующих точек
					var c =
						(z1 < contourValue ? 0x001 : 0x000) |
						(z2 < contourValue ? 0x002 : 0x000) |
						(z3 < contourValue ? 0x004 : 0x000);

					// Each bit marks a vertex below the level, so 0 (all at or above) and 7 (all
					// below) cannot cross it; the other six cases each cut exactly two edges.
					switch (c)
					{
						// полностью ввереу или внизу треугольника
						case 0x000:
						case 0x007:
							break;

						//                 x P3P
						// p1 x < ... ... --- ... p2 x
						//                P1P P2P

						case 0x001:
							// Segment direction is chosen per case so that the below-level side is
							// consistent, which lets neighbouring triangles share endpoints and
							// chain in AddSegment.
							contourBuilder.AddSegment(
								contourBuilder.Point(index1, p1.X, p1.Y, z1, index2, p2.X, p2.Y, z2, contourValue),
							  	contourBuilder.Point(index3, p3.X, p3.Y, z3, index1, p1.X, p1.Y, z1, contourValue)
							);
							break;

						//                 x P2P
						// p3 x < ... ... --- ... p1 x
						//                P3P P1P

						case 0x002:
							contourBuilder.AddSegment(
								contourBuilder.Point(index2, p2.X, p2.Y, z2, index3, p3.X, p3.Y, z3, contourValue),
							  	contourBuilder.Point(index1, p1.X, p1.Y, z1, index2, p2.X, p2.Y, z2, contourValue)
							);
							break;

						//                 x P1P
						// p2 x < ... ... --- ... p3 x
						//                P2P P3P

						case 0x003:
							contourBuilder.AddSegment(
								contourBuilder.Point(index2, p2.X, p2.Y, z2, index3, p3.X, p3.Y, z3, contourValue),
							  	contourBuilder.Point(index3, p3.X, p3.Y, z3, index1, p1.X, p1.Y, z1, contourValue)
							);
							break;

						//                 x P1P
						// p2 x > ... ... --- ... p3 x
						//                P2P P3P

						case 0x004:
							contourBuilder.AddSegment(
							  	contourBuilder.Point(index3, p3.X, p3.Y, z3, index1, p1.X, p1.Y, z1, contourValue),
								contourBuilder.Point(index2, p2.X, p2.Y, z2, index3, p3.X, p3.Y, z3, contourValue)
							);
							break;

						//                 x P2P
						// p3 x > ... ... --- ... p1 x
						//                P3P P1P

						case 0x005:
							contourBuilder.AddSegment(
							  	contourBuilder.Point(index1, p1.X, p1.Y, z1, index2, p2.X, p2.Y, z2, contourValue),
								contourBuilder.Point(index2, p2.X, p2.Y, z2, index3, p3.X, p3.Y, z3, contourValue)
							);
							break;

						//                 x P3P
						// p1 x > ... ... --- ... p2 x
						//                P1P P2P

						case 0x006:
							contourBuilder.AddSegment(
							  	contourBuilder.Point(index3, p3.X, p3.Y, z3, index1, p1.X, p1.Y, z1, contourValue),
								contourBuilder.Point(index1, p1.X, p1.Y, z1, index2, p2.X, p2.Y, z2, contourValue)
							);
							break;
					}

					// The index must advance in step with the enumeration so each level reaches
					// its own builder.
					contourIndex++;
				}
			}

			// The viewport is inflated by 2 pixels so line ends just outside the view are not cut
			// visibly at the edge.
			var clipper = new Clipper(RectUtil.Inflate(rectViewport, new Thickness(2)), false);

			var contours = new List<List<List<Point>>>();

			// По одному ContourBuilder-у на каждый уровень
			for (var i = 0; i < contourCount; i++)
			{
				var contourBuilder = contourBuilders[i];
				var polylines = new List<List<Point>>();

				foreach (var polyline in contourBuilder.Polylines)
				{
					var points = new List<Point>();

					// The clipper writes into whatever list is its target; it is reset to null
					// after each polyline so later adds cannot leak into a finished list.
					clipper.Target = points;

					foreach (var p in polyline)
					{
						clipper.Add(new Point(contourBuilder.X[p], contourBuilder.Y[p]));
					}

					clipper.Target = null;

					polylines.Add(points);
				}

				contours.Add(polylines);
			}

			// The contours list is built in level order so ApplyVisuals can pair it by index with
			// the same level values.
			ContourLineView.ApplyVisuals(contours, contourValues);
		}

		#endregion

		#region FillScale

		/// <summary>
		/// Identifies the <see cref="FillScale"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FillScaleProperty =
			DependencyProperty.Register("FillScale",
			typeof(ValueBrushScale), typeof(ContourLineSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
			{
				(sender as ContourLineSeries).RaisePropertyChanged(FillScalePropertyName, e.OldValue, e.NewValue);
			}));

		private const string FillScalePropertyName = "FillScale";

		/// <summary>
		/// Gets or sets an instance of <see cref="ValueBrushScale"/> providing colors for isolines based on their value.
		/// </summary>
		public ValueBrushScale FillScale
		{
			get
			{
				return GetValue(FillScaleProperty) as ValueBrushScale;
			}
			set
			{
				SetValue(FillScaleProperty, value);
			}
		}

		#endregion

		#region ValueResolver

		private const string ValueResolverPropertyName = "ValueResolver";

		private ContourValueResolver _ValueResolver;

		/// <summary>
		/// Gets or sets the <see cref="ContourValueResolver"/> which determines the values of the isolines.
		/// </summary>
		public ContourValueResolver ValueResolver
		{
			get
			{
				return _ValueResolver;
			}
			set
			{
				// Unhooking the old resolver's Updated event before hooking the new one keeps a
				// replaced resolver from still triggering renders.
				if (value != ValueResolver)
				{
					if (_ValueResolver != null)
					{
						_ValueResolver.Updated -= ValueResolverEvent;
					}

					object oldValue = _ValueResolver;
					_ValueResolver = value;

					if (_ValueResolver != null)
					{
						_ValueResolver.Updated += ValueResolverEvent;
					}

					RaisePropertyChanged(ValueResolverPropertyName, oldValue, value);
					RenderSeries(false);
				}
			}
		}

		private void ValueResolverEvent(object sender, EventArgs e)
		{
			RenderSeries(false);
		}

		#endregion
		#endregion

		#region ValidateSeries

		/// <summary>
		/// Checks whether the series has everything it needs to render.
		/// </summary>
		/// <param name="viewportRect">The viewport rectangle.</param>
		/// <param name="windowRect">The window rectangle.</param>
		/// <returns>True if the series can be rendered.</returns>
		protected override bool ValidateSeries(Rect viewportRect, Rect windowRect)
		{
			return base.ValidateSeries(viewportRect, windowRect)
				&& ValueResolver != null
				&& ValueColumn != null
				&& XColumn != null
				&& YColumn != null
				&& TriangleVertexColumn1 != null
				&& TriangleVertexColumn2 != null
				&& TriangleVertexColumn3 != null
				&& XColumn.Count > 0
				&& YColumn.Count > 0
				&& TriangleVertexColumn1.Count > 0
				&& TriangleVertexColumn2.Count > 0
				&& TriangleVertexColumn3.Count > 0;
		}

		#endregion

		#region ContourBuilder
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private class PolylineBuilder
		{
			#region Fields

			protected Dictionary<int, List<int>> byBegin = new Dictionary<int, List<int>>();
			protected Dictionary<int, List<int>> byEnd = new Dictionary<int, List<int>>();

			#endregion

			#region Methods

			public virtual void Clear()
			{
				byBegin.Clear();
				byEnd.Clear();
			}

			#endregion 

			#region Properties

			public IEnumerable<List<int>> Polylines
			{
				get
				{
					foreach (var polyline in byBegin.Values)
					{
						yield return polyline;
					}
				}
			}

			#endregion

			#region AddSegment

			public void AddSegment(int begin, int end)
			{
				List<int> polylineB = null;
				List<int> polylineE = null;

				// A polyline ending where this segment begins can be extended at its tail; one
				// beginning where this segment ends can be extended at its head.
				byEnd.TryGetValue(begin, out polylineB);
				byBegin.TryGetValue(end, out polylineE);

				// Конец никуда не подставляется и начало никуда не подставляется - сегмент новый
				if (polylineB == null && polylineE == null)
				{
					var polyline = new List<int>() { begin, end };

					// Dictionary.Add throws on a duplicate key, so two polylines may never share a
					// start or end index.
					byBegin.Add(begin, polyline);
					byEnd.Add(end, polyline);
				}

				// Конец подставляется в начало - полилиния с концом
				if (polylineB == null && polylineE != null)
				{
					byBegin.Remove(end);
					polylineE.Insert(0, begin);
					byBegin.Add(begin, polylineE);
				}

				// Начало подставляется в конец - полилиния с началом
				if (polylineB != null && polylineE == null)
				{
					byEnd.Remove(begin);
					polylineB.Add(end);
					byEnd.Add(end, polylineB);
				}

				// Подставляется и в начало, и в конец
				if (polylineB != null && polylineE != null)
				{
					// Соединяется сам с собой - выдергиваем
					if (ReferenceEquals(polylineB, polylineE))
					{
						// The segment closes a ring: the end index is appended so the last point
						// repeats the first, and only byEnd drops it, leaving the ring reachable
						// through byBegin for Polylines.
						polylineB.Add(end);

						byEnd.Remove(begin);

						return;
					}

					// Встает между двумя полилиниями - склеиваем
					byBegin.Remove(polylineE[0]);
					byEnd.Remove(polylineE[polylineE.Count - 1]);
					byEnd.Remove(polylineB[polylineB.Count - 1]);

					polylineB.AddRange(polylineE);

					byEnd.Add(polylineB[polylineB.Count - 1], polylineB);
				}
			}

			#endregion
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		private class ContourBuilder : PolylineBuilder
		{
			#region Fields

			private const long HASH_CONSTANT = 1L << 32;

			private Dictionary<long, int> dictionary = new Dictionary<long, int>();

			private List<float> x = new List<float>();
			private List<float> y = new List<float>();

			#endregion

			#region Methods

			public override void Clear()
			{
				base.Clear();

				dictionary.Clear();

				x.Clear();
				y.Clear();
			}
			#endregion 

			#region Properties

			public IList<float> X
			{
				get
				{
					return x;
				}
			}

			public IList<float> Y
			{
				get
				{
					return y;
				}
			}

			#endregion

			#region Point

			public int Point(int b, double xb, double yb, double zb, int e, double xe, double ye, double ze, double z)
			{
				// The key is order independent, so edge (3, 7) and edge (7, 3) both map to 3 +
				// 7·2^32 and share one point.
				var key = Math.Min(b, e) + HASH_CONSTANT * Math.Max(b, e);
				var index = -1;

				if (!dictionary.TryGetValue(key, out index))
				{
					index = x.Count;

					// Linear interpolation along the edge, e.g. zb 10, ze 20, z 15 gives 0.5, the
					// midpoint; zb and ze differ here because the level lies strictly between
					// them.
					var value = (z - zb) / (ze - zb);

					dictionary.Add(key, index);

					x.Add((float)(xb + value * (xe - xb)));
					y.Add((float)(yb + value * (ye - yb)));
				}

				return index;
			}
			#endregion

		}

		#endregion 

		#region Contour line view

		internal class ContourLineSeriesView : SeriesView
		{
			private Pool<Path> Paths
			{
				get;
				set;
			}
			private ContourLineSeries ContourLineModel
			{
				get;
				set;
			}
			public ContourLineSeriesView(ContourLineSeries model)
				: base(model)
			{
				ContourLineModel = model;

				Paths = new Pool<Path>
				{
					Create = this.PathCreate,
					Destroy = this.PathDestroy,

					Activate = this.PathActivate,
					Disactivate = this.PathDeactivate
				};
			}

			private Path PathCreate()
			{
				var path = new Path();
				path.SetBinding(Shape.StrokeProperty, new Binding("ActualOutline") { Source = Model });
				path.SetBinding(Shape.StrokeThicknessProperty, new Binding("Thickness") { Source = Model });
				// The dash array is passed through a converter instead of shared directly across
				// every pooled path.
				path.SetBinding(Shape.StrokeDashArrayProperty, new Binding("DashArray") { Source = Model, Converter = new DoubleCollectionDuplicator() });
				path.SetBinding(Shape.StrokeDashCapProperty, new Binding("DashCap") { Source = Model });
				path.SetBinding(Shape.StrokeStartLineCapProperty, new Binding("StartCap") { Source = Model });
				path.SetBinding(Shape.StrokeEndLineCapProperty, new Binding("EndCap") { Source = Model });
				path.SetBinding(Shape.StrokeMiterLimitProperty, new Binding("MiterLimit") { Source = Model });
				path.SetBinding(Shape.StrokeLineJoinProperty, new Binding("LineJoin") { Source = Model });
				return path;
			}
			private void PathActivate(Path pth)
			{
				// The path is detached first because an element can have only one parent when
				// added to the canvas.
				pth.Detach();
				RootCanvas.Children.Add(pth);
			}
			private void PathDeactivate(Path pth)
			{
				if (pth.Parent is Panel)
				{
					RootCanvas.Children.Remove(pth);
				}
			}
			private void PathDestroy(Path pth)
			{
				pth.ClearValue(Shape.StrokeProperty);
				pth.ClearValue(Shape.StrokeThicknessProperty);
				pth.ClearValue(Shape.StrokeDashArrayProperty);
				pth.ClearValue(Shape.StrokeDashCapProperty);
				pth.ClearValue(Shape.StrokeStartLineCapProperty);
				pth.ClearValue(Shape.StrokeEndLineCapProperty);
				pth.ClearValue(Shape.StrokeMiterLimitProperty);
				pth.ClearValue(Shape.StrokeLineJoinProperty);
			}

			internal void ApplyVisuals(List<List<List<Point>>> contours, IEnumerable<double> contourValues)
			{
				var contourIndex = 0;

				foreach (var contourValue in contourValues)
				{
					var polylines = contours[contourIndex];
					var geometry = new PathGeometry();

					foreach (var polyline in polylines)
					{
						if (polyline.Count == 0)
							continue;

						var points = polyline.ToPointCollection();

						var figure = new PathFigure
						{
							IsClosed = false,
							IsFilled = false,
							StartPoint = points[0]
						};

						figure.Segments.Add(new PolyLineSegment { Points = points });

						geometry.Figures.Add(figure);
					}

					// The pool is indexed by level, so one path is used per level; its count is
					// set to the number of levels after the loop.
					Paths[contourIndex].Data = geometry;

					if (ContourLineModel.FillScale != null)
					{
						// With a fill scale each level's colour comes from its value against the
						// whole column; otherwise every line uses the series brush.
						Paths[contourIndex].Stroke = ContourLineModel.FillScale.GetBrushByValue(contourValue, ContourLineModel.ValueColumn);
					}
					else
					{
						Paths[contourIndex].Stroke = Model.ActualBrush;
					}

					contourIndex++;
				}

				// Paths of levels that no longer exist leave the canvas.
				Paths.Count = contourIndex;
			}
		}
		#endregion
	}
}
