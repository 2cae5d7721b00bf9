using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// The base of the chart axes: it knows the series that plot on it and re-renders them when
    /// its range changes.
    /// </summary>
    public abstract partial class Axis : Control
    {
        private readonly List<Series> _series = new List<Series>();

        public SeriesViewer SeriesViewer { get; set; }

        public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register("IsInverted", typeof(bool), typeof(Axis),
            new PropertyMetadata(false, (sender, e) => ((Axis)sender).RenderSeries()));

        public bool IsInverted
        {
            get { return (bool)GetValue(IsInvertedProperty); }
            set { SetValue(IsInvertedProperty, value); }
        }

        /// <summary>The series registered on this axis.</summary>
        protected IList<Series> RegisteredSeries
        {
            get { return _series; }
        }

        public void RegisterSeries(Series series)
        {
            if (!_series.Contains(series))
                _series.Add(series);
        }

        public void DeregisterSeries(Series series)
        {
            _series.Remove(series);
            UpdateRange();
        }

        /// <summary>
        /// Brings the axis up to date with the data of its series.
        /// </summary>
        public virtual void RenderAxis()
        {
            UpdateRange();
        }

        /// <summary>
        /// Works out the range again; returns true when it changed, in which case the series of
        /// the axis have been rendered anew.
        /// </summary>
        public virtual bool UpdateRange()
        {
            return false;
        }

        protected void RenderSeries()
        {
            foreach (var series in _series.ToArray())
                series.RenderSeries(false);
        }

        /// <summary>
        /// The union of the ranges that the registered series want to plot; null when none has one.
        /// </summary>
        protected AxisRange GetSeriesRange()
        {
            AxisRange range = null;
            foreach (var series in _series)
            {
                var seriesRange = series.GetRangeInternal(this);
                if (seriesRange == null || double.IsNaN(seriesRange.Minimum) || double.IsNaN(seriesRange.Maximum))
                    continue;
                range = range == null
                    ? seriesRange
                    : new AxisRange(Math.Min(range.Minimum, seriesRange.Minimum), Math.Max(range.Maximum, seriesRange.Maximum));
            }
            return range;
        }
    }

    /// <summary>
    /// A range of axis values.
    /// </summary>
    public class AxisRange
    {
        public AxisRange(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }
    }

    /// <summary>
    /// A numeric axis. Its actual range is <see cref="MinimumValue"/> and <see cref="MaximumValue"/>
    /// where they are set, and otherwise the range of its series' data.
    /// </summary>
    public abstract partial class NumericAxisBase : Axis
    {
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(double), typeof(NumericAxisBase),
            new PropertyMetadata(double.NaN, (sender, e) => ((NumericAxisBase)sender).UpdateRange()));

        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(double), typeof(NumericAxisBase),
            new PropertyMetadata(double.NaN, (sender, e) => ((NumericAxisBase)sender).UpdateRange()));

        public double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public double ActualMinimumValue { get; protected set; }

        public double ActualMaximumValue { get; protected set; }

        /// <summary>
        /// Works out the requested range (set values first, then the series' data, else 0 to 1).
        /// </summary>
        protected void GetRequestedRange(out double minimum, out double maximum)
        {
            var seriesRange = GetSeriesRange();
            minimum = !double.IsNaN(MinimumValue) ? MinimumValue : seriesRange != null ? seriesRange.Minimum : 0;
            maximum = !double.IsNaN(MaximumValue) ? MaximumValue : seriesRange != null ? seriesRange.Maximum : Math.Max(1, minimum + 1);

            // A single value is widened so that it can be scaled.
            if (minimum == maximum)
            {
                minimum -= 1;
                maximum += 1;
            }
        }
    }

    /// <summary>
    /// A numeric axis that maps values to pixels through its <see cref="Scaler"/>.
    /// </summary>
    public abstract class StraightNumericAxisBase : NumericAxisBase
    {
        private NumericScaler _scaler;

        public NumericScaler Scaler
        {
            get { return _scaler; }
            set
            {
                _scaler = value;
                UpdateRange();
            }
        }

        public override bool UpdateRange()
        {
            if (Scaler == null)
                return false;

            double minimum, maximum, actualMinimum, actualMaximum;
            GetRequestedRange(out minimum, out maximum);
            Scaler.CalculateRange(this, minimum, maximum, out actualMinimum, out actualMaximum);

            // The scaler keeps the range it calculated; it maps values against it.
            Scaler.ActualMinimumValue = actualMinimum;
            Scaler.ActualMaximumValue = actualMaximum;
            if (actualMinimum == ActualMinimumValue && actualMaximum == ActualMaximumValue)
                return false;

            ActualMinimumValue = actualMinimum;
            ActualMaximumValue = actualMaximum;
            RenderSeries();
            return true;
        }

        /// <summary>The pixel position of an axis value in the viewport, through the window.</summary>
        public double GetScaledValue(double unscaledValue, Rect windowRect, Rect viewportRect)
        {
            return Scaler.GetScaledValue(unscaledValue, windowRect, viewportRect, IsInverted);
        }

        /// <summary>The axis value at a pixel position of the viewport.</summary>
        public double GetUnscaledValue(double scaledValue, Rect windowRect, Rect viewportRect)
        {
            return Scaler.GetUnscaledValue(scaledValue, windowRect, viewportRect, IsInverted);
        }
    }

    /// <summary>A horizontal numeric axis, linear unless given another scaler.</summary>
    public class NumericXAxis : StraightNumericAxisBase
    {
        public NumericXAxis()
        {
            Scaler = new HorizontalLinearScaler();
        }
    }

    /// <summary>A vertical numeric axis, linear unless given another scaler; values grow upwards.</summary>
    public partial class NumericYAxis : StraightNumericAxisBase
    {
        public NumericYAxis()
        {
            Scaler = new VerticalLinearScaler();
        }
    }

    /// <summary>
    /// Maps axis values to viewport pixels and back, over the range it calculated for its axis.
    /// The window is the visible part of the whole (0,0,1,1 shows all).
    /// </summary>
    public abstract class NumericScaler
    {
        protected internal double ActualMinimumValue { get; set; }

        protected internal double ActualMaximumValue { get; set; }

        public virtual void CalculateRange(NumericAxisBase target, double minimumValue, double maximumValue, out double actualMinimumValue, out double actualMaximumValue)
        {
            actualMinimumValue = minimumValue;
            actualMaximumValue = maximumValue;
        }

        public abstract double GetScaledValue(double unscaledValue, Rect windowRect, Rect viewportRect, bool isInverted);

        public abstract double GetUnscaledValue(double scaledValue, Rect windowRect, Rect viewportRect, bool isInverted);

        /// <summary>The place of a value in the range, from 0 to 1.</summary>
        protected double ToUnit(double value)
        {
            return (value - ActualMinimumValue) / (ActualMaximumValue - ActualMinimumValue);
        }

        protected double FromUnit(double unit)
        {
            return ActualMinimumValue + unit * (ActualMaximumValue - ActualMinimumValue);
        }
    }

    /// <summary>Linear scaling from left to right (right to left when inverted).</summary>
    public class HorizontalLinearScaler : NumericScaler
    {
        public override double GetScaledValue(double unscaledValue, Rect windowRect, Rect viewportRect, bool isInverted)
        {
            var unit = ToUnit(unscaledValue);
            if (isInverted)
                unit = 1 - unit;
            return viewportRect.Left + viewportRect.Width * (unit - windowRect.Left) / windowRect.Width;
        }

        public override double GetUnscaledValue(double scaledValue, Rect windowRect, Rect viewportRect, bool isInverted)
        {
            var unit = windowRect.Left + (scaledValue - viewportRect.Left) / viewportRect.Width * windowRect.Width;
            if (isInverted)
                unit = 1 - unit;
            return FromUnit(unit);
        }
    }

    /// <summary>Linear scaling from bottom to top (top to bottom when inverted).</summary>
    public class VerticalLinearScaler : NumericScaler
    {
        public override double GetScaledValue(double unscaledValue, Rect windowRect, Rect viewportRect, bool isInverted)
        {
            var unit = ToUnit(unscaledValue);
            if (!isInverted)
                unit = 1 - unit;
            return viewportRect.Top + viewportRect.Height * (unit - windowRect.Top) / windowRect.Height;
        }

        public override double GetUnscaledValue(double scaledValue, Rect windowRect, Rect viewportRect, bool isInverted)
        {
            var unit = windowRect.Top + (scaledValue - viewportRect.Top) / viewportRect.Height * windowRect.Height;
            if (!isInverted)
                unit = 1 - unit;
            return FromUnit(unit);
        }
    }
}
