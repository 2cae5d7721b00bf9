/*
 * Builds a WPF chart view from a report chart instance. Render wraps a new XamDataChart in a
 * XamDock that is sized and clipped to the model, then adds an optional legend, the axes and the
 * series, and finishes with a layout pass. The model is set through the Model property. Render
 * reads it through RelatedChart for the legend, axis and series settings. Axes must be built
 * before series, because each series factory looks up its X and Y axes by position in the chart's
 * axis list. Model colours, thicknesses, fonts and enums become WPF values through the static
 * helpers here and the converters in DataMappings.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Synetors.Controls.Charts;
using Synetors.Reports.DataMappings;
using LinearAxis = Synetors.Controls.Charts.Axis;
using Synetors.Controls;
using Synetors.Models.Data;
using Synetors.Reports.Instance;
using SeriesCommon = Synetors.Reports.Series;

namespace Synetors.Reports.Controls
{
	/// <summary>
	/// Holds the elements from the most recent Render call in _resultingObject and _resultingChart;
	/// each call replaces both with new instances.
	/// </summary>
	public class ChartAdapterViewer : IChartAdapter
	{
		private Synetors.Reports.Instance.Chart _model;
        private XamDock _resultingObject;
        private XamDataChart _resultingChart;

		/// <summary>
		/// Applied to the chart only when non-null, so a null style leaves the chart's default
		/// style in place.
		/// </summary>
		internal System.Windows.Style ChartStyle { get; set; }

		#region IChartAdapter Members

		public Synetors.Models.Data.DataObject Model
		{
			get
			{
				return _model;
			}

			set
			{
				// The cast throws InvalidCastException for any DataObject that is not a report
				// chart instance. Null passes through, but Render then fails on its first read of
				// the model.
				_model = (Synetors.Reports.Instance.Chart)value;
			}
		}

		#region Viewer

		/// <summary>
		/// Creates a new visual element representing the chart, based on the current model.
		/// </summary>
		public object Render()
		{
			// Model must be set before this call. Legend, axis and series settings come from the
			// related chart definition, while background and dock size come from the instance.
			Chart modelChart = _model.RelatedChart;

			// The clip rectangle spans from (0,0) to the model's pixel width and height, so 400 by
			// 300 gives Rect(0,0,400,300) and anything drawn past the dock's bounds is cut off.
			_resultingObject = new XamDock
			{
				Background = GetBrush(_model.Background),
				Width = _model.WidthInPx,
				Height = _model.HeightInPx,
				Clip = new RectangleGeometry
				{
					Rect = new System.Windows.Rect(new System.Windows.Point(0, 0), new System.Windows.Point(_model.WidthInPx, _model.HeightInPx))
				}
			};

			// Chart element
			_resultingChart = new XamDataChart {IsTabStop = false };
			if (ChartStyle != null)
				_resultingChart.Style = ChartStyle;

			_resultingObject.Children.Add(_resultingChart);

			// inner elements
			if (modelChart.Legend != null && modelChart.Legend.LegendVisible)
			{
				// The legend is both a child of the dock, which positions it, and the chart's
				// Legend. UpdateLegend then sets its look and dock edge.
				var legendElement = new Synetors.Controls.Charts.Legend();
				_resultingObject.Children.Add(legendElement);
				_resultingChart.Legend = legendElement;
				UpdateLegend(legendElement);
			}

			// Axes are created before series because the series factories read
			// _resultingChart.Axes[0] and [1], which would not exist yet if the order were
			// swapped.
			if (modelChart.Axes != null && modelChart.Axes.Count > 0)
			{
				UpdateAxes();
			}
			
			// This check reads the related chart's series list, whereas UpdateSeries loops over
			// the instance's own ChartSeries.
			if (modelChart.ChartSeries != null && modelChart.ChartSeries.Count > 0)
			{
				UpdateSeries();
			}

			// Measure, Arrange and UpdateLayout force a layout pass at the chart's pixel size, so
			// the returned element has its size and child positions worked out before it is placed
			// anywhere.
			_resultingObject.Measure(new System.Windows.Size(modelChart.Width.InPixels, modelChart.Height.InPixels));
			_resultingObject.Arrange(new System.Windows.Rect(0, 0, modelChart.Width.InPixels, modelChart.Height.InPixels));
			_resultingObject.UpdateLayout();

			return _resultingObject;
		}

		/// <summary>
		/// Returns the dock from the most recent Render call, or null before the first one.
		/// </summary>
		public object Child
		{
			get { return _resultingObject; }
		}

        #endregion

		#endregion

        #region XLayout specific members

        /// <summary>
        /// Updates axis common properties from model representation.
        /// </summary>
		private static void UpdateAxisCommonProperties(Synetors.Controls.Charts.Axis wpfAxis, Axis modelAxis)
		{
			// An empty crossing value becomes null rather than an empty string. Stroke and strip
			// colours go through GetBrush, so an empty colour leaves that brush null.
			wpfAxis.CrossingValue = string.IsNullOrEmpty(modelAxis.CrossingValue) ? null : modelAxis.CrossingValue;
			wpfAxis.IsInverted = modelAxis.IsInverted;
			wpfAxis.MajorStroke = GetBrush(modelAxis.MajorStroke);
			wpfAxis.MinorStroke = GetBrush(modelAxis.MinorStroke);
			wpfAxis.MajorStrokeThickness = modelAxis.MajorStrokeThickness.InPixels;
			wpfAxis.MinorStrokeThickness = modelAxis.MinorStrokeThickness.InPixels;
			wpfAxis.Strip = GetBrush(modelAxis.Strip);
			wpfAxis.LabelSettings = CreateAxisLabelSettings(modelAxis.LabelSettings);
		}

		/// <summary>
		/// Sets brush, title and tooltip for whichever series kind was built; an empty tooltip
		/// becomes null.
		/// </summary>
		private static void UpdateSeriesCommonProperties(Synetors.Controls.Charts.Series wpfSeries, SeriesCommon modelSeries)
		{
			wpfSeries.Brush = GetBrush(modelSeries.Brush);
			wpfSeries.Title = modelSeries.Title;
			wpfSeries.ToolTip = string.IsNullOrEmpty(modelSeries.Tooltip) ? null : modelSeries.Tooltip;
		}

		/// <summary>
		/// chart factory - returns brush from color
		/// </summary>
		private static System.Windows.Media.Brush GetBrush(Color color)
		{
			// An empty or null colour value yields a null brush without a parse attempt. This is
			// how unset model colours reach WPF properties throughout this class.
			if (string.IsNullOrEmpty(color.Value))
				return null;

            return new SolidColorBrush(Utilities.ParseColor(color.Value));
		}

		private static Synetors.Controls.Charts.AxisLabelSettings CreateAxisLabelSettings(AxisLabelSettings labelSettings)
		{
			// Without model label settings, a default of 35 pixels extent with labels outside the
			// top is used.
			if (labelSettings == null)
				return new Synetors.Controls.Charts.AxisLabelSettings { Extent = 35, Location = Synetors.Controls.Charts.AxisLabelsLocation.OutsideTop };

			// Horizontal alignment is always Stretch, whatever the model holds, and Visible false
			// maps to Collapsed so the labels take no space.
			var labelSettingsWpf = new Synetors.Controls.Charts.AxisLabelSettings
			{
				Angle = labelSettings.Angle,
				Extent = labelSettings.Extent.InPixels,
				FontFamily = new System.Windows.Media.FontFamily(labelSettings.FontFamily),
				FontSize = labelSettings.FontSize.InPixels,
                FontStyle = FontStyleMapping.ConvertValue(labelSettings.FontStyle),
                FontWeight = FontWeightMapping.ConvertValue(labelSettings.FontWeight),
				Foreground = GetBrush(labelSettings.Foreground),
				Location = AxisLabelsLocationMapping.ConvertValue(labelSettings.Location),
				Opacity = labelSettings.Opacity,
				OpacityMask = GetBrush(labelSettings.OpacityMask),
				Padding = GetThickness(labelSettings.Padding),
                TextDecorations = TextDecorationMapping.ConvertValue(labelSettings.TextDecoration),
                VerticalAlignment = VerticalTextAlignmentMapping.ConvertValue(labelSettings.VerticalTextAlignment),
                TextAlignment = HorizontalTextAlignmentMapping.ConvertValue(labelSettings.HorizontalTextAlignment),
                HorizontalAlignment =  System.Windows.HorizontalAlignment.Stretch,
				Visibility = labelSettings.Visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed           
			};
			return labelSettingsWpf;
		}

		/// <summary>
		/// Copies all four sides in pixels as given; unlike DoubleThicknessMapping, negative values
		/// are not clamped to zero.
		/// </summary>
		private static System.Windows.Thickness GetThickness(Synetors.Reports.Thickness thickness)
		{
		    return new System.Windows.Thickness(thickness.Left.InPixels, thickness.Top.InPixels, thickness.Right.InPixels, thickness.Bottom.InPixels);
		}

		/// <summary>
		/// Only category, date-time category and numeric axes are recognised. Any other axis type
		/// leaves axisWpf null, and null is returned.
		/// </summary>
		private static LinearAxis CreateAxis(Axis modelAxis)
		{
			LinearAxis axisWpf = null;

			var categoryAxisModel = modelAxis as CategoryXAxis;
			if (categoryAxisModel != null)
			{
			    // The label is wrapped in braces using the invariant culture, so a label of Month
			    // becomes {Month}; an empty label becomes null.
			    axisWpf = new Synetors.Controls.Charts.CategoryXAxis
			                  {
			                      Interval = modelAxis.Interval,
			                      Label =
			                          string.IsNullOrEmpty(modelAxis.Label)
			                              ? null
			                              : string.Format(CultureInfo.InvariantCulture, "{{{0}}}", modelAxis.Label),
			                  };
			}


		    // The type checks are separate ifs, not else-ifs, so if a model axis matched more than
		    // one type the last matching block would decide the result.
		    var categoryDateTimeAxisModel = modelAxis as CategoryDateTimeXAxis;
            if (categoryDateTimeAxisModel != null)
            {
                // The date-time axis takes its DateTimeMemberPath from the model axis label
                // itself, and its Label is the braced form of that same text.
                axisWpf = new Synetors.Controls.Charts.CategoryDateTimeXAxis
                              {
                                  DateTimeMemberPath = categoryDateTimeAxisModel.Label,
                                  Label =
                                      string.IsNullOrEmpty(modelAxis.Label)
                                          ? null
                                          : string.Format(CultureInfo.InvariantCulture, "{{{0}}}", modelAxis.Label),
                              };
            }


		    var numericAxisModel = modelAxis as NumericYAxis;

			if (numericAxisModel != null)
			{
			    // The numeric axis gets no Label; its interval, range and logarithm settings come
			    // straight from the model.
			    axisWpf = new Synetors.Controls.Charts.NumericYAxis
			                  {
			                      Interval = modelAxis.Interval,
			                      MinimumValue = numericAxisModel.MinimumValue,
			                      MaximumValue = numericAxisModel.MaximumValue,
			                      IsLogarithmic = numericAxisModel.IsLogarithmic,
			                      LogarithmBase = numericAxisModel.LogarithmBase
			                  };
			}

			if (axisWpf != null)
				UpdateAxisCommonProperties(axisWpf, modelAxis);
			return axisWpf;
		}

		#endregion

		#region Legend
		/// <summary>
		/// Called from Render after the legend has been added to the dock and assigned to the
		/// chart.
		/// </summary>
		private void UpdateLegend(Synetors.Controls.Charts.Legend xmLegend)
		{
            Chart modelChart = _model.RelatedChart;

            if (modelChart.Legend == null)
			    return;

		    var chartLegend = modelChart.Legend;
		    xmLegend.Background = GetBrush(chartLegend.Background);
			xmLegend.Content = chartLegend.Content;
			xmLegend.Orientation = chartLegend.HorizontalOrientation ? System.Windows.Controls.Orientation.Horizontal : System.Windows.Controls.Orientation.Vertical;
			
            // DockEdgeMapping renames the edges, for example OutsideTop becomes Top and Central
            // becomes Center.
            XamDock.SetEdge(xmLegend, DockEdgeMapping.ConvertValue(chartLegend.Location));

			// A central legend is centred both through the dock's alignment properties and through
			// its own FrameworkElement alignment, so it sits in the middle in both directions.
			if( chartLegend.Location == DockEdge.Central)
			{
				xmLegend.SetValue(XamDock.HorizontalDockAlignmentProperty, System.Windows.HorizontalAlignment.Center);	
				xmLegend.SetValue(XamDock.VerticalDockAlignmentProperty, System.Windows.VerticalAlignment.Center);
				xmLegend.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
				xmLegend.SetValue(FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
			}

		}

		#endregion

		#region Axes
        /// <summary>
        /// Creates the axes
        /// </summary>
		private void UpdateAxes()
		{
            Chart modelChart = _model.RelatedChart;

		    foreach (Axis axis in modelChart.Axes)
			{
                // Unrecognised axes are skipped, so the chart's axis list holds only the
                // recognised axes in model order. The series factories depend on those positions.
                LinearAxis axisWpf = CreateAxis(axis);
                if (axisWpf == null)
                    continue;
                // Axes are kept out of the keyboard tab order, as are series.
                axisWpf.IsTabStop = false;
                _resultingChart.Axes.Add(axisWpf);
           } 
        }

		#endregion

		#region Series

		/// <summary>
		/// paints charseries as defined by chartModel's series.
		/// </summary>
		private void UpdateSeries()
		{
            Synetors.Controls.Charts.Series seriesWpf;

		    foreach (Synetors.Reports.Instance.ChartSeries chartSeries in _model.ChartSeries)
			{
                // Reset on each pass so that a series matching no kind is not added again with the
                // previous iteration's element.
                seriesWpf = null;

			    var series = chartSeries.RelatedSeries;
                
                // The checks are independent ifs, so should a series match more than one type, the
                // last matching factory's result is used.
                var areaSeries = series as AreaSeries;
                if (areaSeries != null)
                {
                    seriesWpf = UpdateAreaSeries(chartSeries, areaSeries);
                }  

                var lineSeries = series as LineSeries;
                if (lineSeries != null)
                {
                    seriesWpf = UpdateLineSeries(chartSeries, lineSeries);
                }

                var columnSeries = series as ColumnSeries;
			    if (columnSeries != null)
			    {
			        seriesWpf = UpdateColumnSeries(chartSeries, columnSeries);
			    }

                var financialPriceSeries = series as FinancialPriceSeries;
                if (financialPriceSeries != null)
                {
                    seriesWpf = UpdateFinancialPriceSeries(chartSeries, financialPriceSeries);
                }

                // Common properties are applied only when a branch matched.
                if (seriesWpf != null)
                {
                    // Common properties are read from the related series definition, the same
                    // object the type checks above used.
                    UpdateSeriesCommonProperties(seriesWpf, chartSeries.RelatedSeries);
                    seriesWpf.IsTabStop = false;
	                _resultingChart.Series.Add(seriesWpf);
                }
			}
        }

	    /// <summary>
	    /// Expects at least two axes in the chart, with a numeric Y axis at index 1 and a category
	    /// or date-time category axis at index 0. The as casts give null when the axis there is
	    /// another kind.
	    /// </summary>
	    private Synetors.Controls.Charts.Series UpdateAreaSeries(Synetors.Reports.Instance.ChartSeries modelSeries, AreaSeries areaSeries)
	    {
            var seriesWpf = new Synetors.Controls.Charts.AreaSeries
            {
                YAxis = _resultingChart.Axes[1] as Synetors.Controls.Charts.NumericYAxis,
                ItemsSource = modelSeries.DataSource,
                ValueMemberPath = areaSeries.ValueMemberPath,
                Outline = GetBrush(areaSeries.Outline),
                Thickness = areaSeries.OutlineThickness.InPixels
			};

	        // The ?? chain tries the plain category axis first and falls back to the date-time
	        // category axis.
	        var categoryAxis = _resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryXAxis ?? (Synetors.Controls.Charts.CategoryAxisBase)(_resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryDateTimeXAxis);

		    seriesWpf.XAxis = categoryAxis;
            
            // The X axis is shared by all series. Each series sets the axis ItemsSource to its own
            // data source, so the last series processed decides the axis data.
            seriesWpf.XAxis.ItemsSource = modelSeries.DataSource;

	        // The label is rebuilt from the model's first axis without an empty check, so a label
	        // of Month gives {Month} and an empty one gives {}.
	        seriesWpf.XAxis.Label = string.Format(CultureInfo.InvariantCulture, "{{{0}}}", _model.RelatedChart.Axes[0].Label);
            return seriesWpf;
        }

	    private Synetors.Controls.Charts.Series UpdateLineSeries(Synetors.Reports.Instance.ChartSeries modelSeries, LineSeries lineSeries)
		{
            // Line series are built with no markers, and Thickness is the line's own thickness
            // rather than an outline; the axis setup matches UpdateAreaSeries.
            var seriesWpf = new Synetors.Controls.Charts.LineSeries
	        {
		        YAxis = _resultingChart.Axes[1] as Synetors.Controls.Charts.NumericYAxis,
		        ItemsSource = modelSeries.DataSource,
		        ValueMemberPath = lineSeries.ValueMemberPath,
		        MarkerType = Synetors.Controls.Charts.MarkerType.None,		        
		        Thickness = lineSeries.Thickness.InPixels,
	        };

		    var categoryAxis = _resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryXAxis ?? (Synetors.Controls.Charts.CategoryAxisBase)(_resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryDateTimeXAxis);

		    seriesWpf.XAxis = categoryAxis;

			seriesWpf.XAxis.ItemsSource = modelSeries.DataSource;

			seriesWpf.XAxis.Label = string.Format(CultureInfo.InvariantCulture, "{{{0}}}", _model.RelatedChart.Axes[0].Label);
			return seriesWpf;
		}

        private Synetors.Controls.Charts.Series UpdateColumnSeries(Synetors.Reports.Instance.ChartSeries modelSeries, ColumnSeries columnSeries)
		{
            // Same axis lookup and X-axis updates as UpdateAreaSeries, with outline colour and
            // thickness taken from the column series.
            var seriesWpf = new Synetors.Controls.Charts.ColumnSeries
			{
                YAxis = _resultingChart.Axes[1] as Synetors.Controls.Charts.NumericYAxis,
                ItemsSource = modelSeries.DataSource,
                ValueMemberPath = columnSeries.ValueMemberPath,
                Outline = GetBrush(columnSeries.Outline),
                Thickness = columnSeries.OutlineThickness.InPixels
			};

            var categoryAxis = _resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryXAxis ?? (Synetors.Controls.Charts.CategoryAxisBase)(_resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryDateTimeXAxis);

			seriesWpf.XAxis = categoryAxis;

			seriesWpf.XAxis.ItemsSource = modelSeries.DataSource;

			seriesWpf.XAxis.Label = string.Format(CultureInfo.InvariantCulture, "{{{0}}}", _model.RelatedChart.Axes[0].Label);
            return seriesWpf;
        }

        private Synetors.Controls.Charts.Series UpdateFinancialPriceSeries(Synetors.Reports.Instance.ChartSeries modelSeries, FinancialPriceSeries financialPriceSeries)
        {
            // Candlestick display maps to Candlestick and any other display value maps to OHLC.
            // The four member paths name the open, high, low and close fields in each data item.
            var seriesWpf = new Synetors.Controls.Charts.FinancialPriceSeries
			{
                YAxis = _resultingChart.Axes[1] as Synetors.Controls.Charts.NumericYAxis,
                ItemsSource = modelSeries.DataSource,
                DisplayType = financialPriceSeries.Display == FinancialPriceSeriesDisplayType.Candlestick ? Synetors.Controls.Charts.PriceDisplayType.Candlestick : Synetors.Controls.Charts.PriceDisplayType.OHLC,
                Outline = GetBrush(financialPriceSeries.Outline),
				Thickness = financialPriceSeries.OutlineThickness.InPixels,

                // negative brush
                NegativeBrush = GetBrush(financialPriceSeries.NegativeBrush),
                
                // data mapping
                CloseMemberPath = financialPriceSeries.CloseMemberPath,
                HighMemberPath = financialPriceSeries.HighMemberPath,
                LowMemberPath = financialPriceSeries.LowMemberPath,
                OpenMemberPath = financialPriceSeries.OpenMemberPath
			};

            var categoryAxis = _resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryXAxis ?? (Synetors.Controls.Charts.CategoryAxisBase)(_resultingChart.Axes[0] as Synetors.Controls.Charts.CategoryDateTimeXAxis);

			seriesWpf.XAxis = categoryAxis;

			// Unlike the other factories, this one does not set the X-axis label, so the axis
			// keeps the label from CreateAxis or from an earlier series.
			seriesWpf.XAxis.ItemsSource = modelSeries.DataSource;

            return seriesWpf;
        }
        #endregion
	}
}
