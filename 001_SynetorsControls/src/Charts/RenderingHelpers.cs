using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// Clips a stream of points to a rectangle, one edge after the other (Sutherland–Hodgman).
    /// The points of each polyline go to the current <see cref="Target"/>; where a line leaves
    /// the rectangle and comes back, the clipped line runs along the rectangle's edge.
    /// </summary>
    public class Clipper
    {
        private readonly bool _isClosed;
        private readonly ClipEdge[] _edges;
        private IList<Point> _target;

        public Clipper(Rect clip, bool isClosed)
        {
            _isClosed = isClosed;
            _edges = new[]
            {
                new ClipEdge(p => p.X >= clip.Left, (a, b) => AtX(a, b, clip.Left)),
                new ClipEdge(p => p.X <= clip.Right, (a, b) => AtX(a, b, clip.Right)),
                new ClipEdge(p => p.Y >= clip.Top, (a, b) => AtY(a, b, clip.Top)),
                new ClipEdge(p => p.Y <= clip.Bottom, (a, b) => AtY(a, b, clip.Bottom)),
            };
            for (int i = 0; i < _edges.Length - 1; i++)
            {
                _edges[i].Next = _edges[i + 1].Add;
            }
            _edges[_edges.Length - 1].Next = p => { if (_target != null) _target.Add(p); };
        }

        /// <summary>
        /// The list that receives the clipped points; setting it ends the polyline before (closing
        /// it when the clipper is for closed shapes) and starts a new one.
        /// </summary>
        public IList<Point> Target
        {
            get { return _target; }
            set
            {
                foreach (var edge in _edges)
                {
                    if (_isClosed)
                        edge.Close();
                    edge.Reset();
                }
                _target = value;
            }
        }

        public void Add(Point point)
        {
            _edges[0].Add(point);
        }

        private static Point AtX(Point a, Point b, double x)
        {
            return new Point(x, a.Y + (x - a.X) * (b.Y - a.Y) / (b.X - a.X));
        }

        private static Point AtY(Point a, Point b, double y)
        {
            return new Point(a.X + (y - a.Y) * (b.X - a.X) / (b.Y - a.Y), y);
        }

        private class ClipEdge
        {
            private readonly Func<Point, bool> _inside;
            private readonly Func<Point, Point, Point> _intersect;
            private bool _started;
            private Point _first;
            private Point _previous;

            public ClipEdge(Func<Point, bool> inside, Func<Point, Point, Point> intersect)
            {
                _inside = inside;
                _intersect = intersect;
            }

            public Action<Point> Next;

            public void Add(Point point)
            {
                if (!_started)
                {
                    _started = true;
                    _first = point;
                    if (_inside(point))
                        Next(point);
                }
                else if (_inside(point))
                {
                    if (!_inside(_previous))
                        Next(_intersect(_previous, point));
                    Next(point);
                }
                else if (_inside(_previous))
                {
                    Next(_intersect(_previous, point));
                }
                _previous = point;
            }

            public void Close()
            {
                if (_started)
                    Add(_first);
            }

            public void Reset()
            {
                _started = false;
            }
        }
    }

    /// <summary>
    /// Simplifies a polyline (Douglas–Peucker): points closer than the resolution to the line
    /// through their neighbours are dropped.
    /// </summary>
    public class DefaultFlattener
    {
        public IEnumerable<Point> Flatten(IEnumerable<Point> points, double resolution)
        {
            var list = points as IList<Point> ?? points.ToList();
            if (list.Count < 3)
                return list;

            var keep = new bool[list.Count];
            keep[0] = keep[list.Count - 1] = true;
            var ranges = new Stack<KeyValuePair<int, int>>();
            ranges.Push(new KeyValuePair<int, int>(0, list.Count - 1));
            while (ranges.Count > 0)
            {
                var range = ranges.Pop();
                int farthest = -1;
                double farthestDistance = resolution;
                for (int i = range.Key + 1; i < range.Value; i++)
                {
                    var distance = DistanceToSegment(list[i], list[range.Key], list[range.Value]);
                    if (distance > farthestDistance)
                    {
                        farthest = i;
                        farthestDistance = distance;
                    }
                }

                if (farthest >= 0)
                {
                    keep[farthest] = true;
                    ranges.Push(new KeyValuePair<int, int>(range.Key, farthest));
                    ranges.Push(new KeyValuePair<int, int>(farthest, range.Value));
                }
            }

            var result = new List<Point>();
            for (int i = 0; i < list.Count; i++)
            {
                if (keep[i])
                    result.Add(list[i]);
            }
            return result;
        }

        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            var lengthSquared = dx * dx + dy * dy;
            var t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            var x = a.X + t * dx - p.X;
            var y = a.Y + t * dy - p.Y;
            return Math.Sqrt(x * x + y * y);
        }
    }

    /// <summary>
    /// Point list helpers.
    /// </summary>
    public static class PointCollectionUtil
    {
        public static PointCollection ToPointCollection(this IEnumerable<Point> points)
        {
            return new PointCollection(points);
        }

        public static Rect GetBounds(IEnumerable<Point> points)
        {
            var bounds = Rect.Empty;
            foreach (var point in points)
                bounds.Union(point);
            return bounds;
        }

        public static Rect GetBounds(IEnumerable<IEnumerable<Point>> rings)
        {
            var bounds = Rect.Empty;
            foreach (var ring in rings)
                bounds.Union(GetBounds(ring));
            return bounds;
        }
    }

    /// <summary>
    /// Rectangle helpers.
    /// </summary>
    public static class RectUtil
    {
        public static Rect Inflate(Rect rect, Thickness thickness)
        {
            return new Rect(rect.Left - thickness.Left, rect.Top - thickness.Top,
                Math.Max(0, rect.Width + thickness.Left + thickness.Right), Math.Max(0, rect.Height + thickness.Top + thickness.Bottom));
        }

        public static Point GetCenter(this Rect rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
    }

    /// <summary>
    /// Element helpers.
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Takes the element out of the panel or content control that holds it.
        /// </summary>
        public static void Detach(this FrameworkElement element)
        {
            var panel = element.Parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(element);
                return;
            }

            var contentControl = element.Parent as ContentControl;
            if (contentControl != null)
                contentControl.Content = null;
        }
    }

    /// <summary>
    /// Hands each target a copy of the bound dash array, so that pooled shapes do not share one.
    /// </summary>
    public class DoubleCollectionDuplicator : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var collection = value as DoubleCollection;
            return collection == null ? value : new DoubleCollection(collection);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// The data context of the elements that a series makes: the series and the item drawn.
    /// </summary>
    public class DataContext : INotifyPropertyChanged
    {
        private object _series;
        private object _item;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Series
        {
            get { return _series; }
            set
            {
                _series = value;
                OnPropertyChanged("Series");
            }
        }

        public object Item
        {
            get { return _item; }
            set
            {
                _item = value;
                OnPropertyChanged("Item");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A marker of a series item, shown through the series' marker template.
    /// </summary>
    public class Marker : ContentControl
    {
    }

    /// <summary>
    /// The kind of marker a series shows.
    /// </summary>
    public enum MarkerType
    {
        None
    }

    /// <summary>
    /// Places markers: at most the given number, one per cell of a grid over the viewport;
    /// items whose markers are shown already keep them where they can.
    /// </summary>
    internal class NumericMarkerManager
    {
        private readonly Func<object, Marker> _getMarker;
        private readonly Func<int, object> _getData;
        private readonly Action<Dictionary<object, OwnedPoint>> _trimUntouchedMarkers;
        private readonly Func<Point[]> _getLocations;
        private readonly Func<int[]> _getIndexes;

        public NumericMarkerManager(Func<object, Marker> getMarker, Func<int, object> getData,
            Action<Dictionary<object, OwnedPoint>> trimUntouchedMarkers, Func<Point[]> getLocations, Func<int[]> getIndexes)
        {
            _getMarker = getMarker;
            _getData = getData;
            _trimUntouchedMarkers = trimUntouchedMarkers;
            _getLocations = getLocations;
            _getIndexes = getIndexes;
        }

        public void WinnowMarkers(Dictionary<object, OwnedPoint> markers, int maximumMarkers, Rect windowRect, Rect viewportRect, double resolution)
        {
            var locations = _getLocations();
            var shown = new HashSet<int>(_getIndexes());
            var cellSize = Math.Max(Math.Max(resolution, 1), Math.Sqrt(viewportRect.Width * viewportRect.Height / Math.Max(maximumMarkers, 1)));
            var buckets = new Dictionary<long, Bucket>();

            for (int i = 0; i < locations.Length; i++)
            {
                var location = locations[i];
                if (double.IsNaN(location.X) || double.IsNaN(location.Y) || !viewportRect.Contains(location))
                    continue;

                var key = (long)((location.Y - viewportRect.Top) / cellSize) * 1000000L + (long)((location.X - viewportRect.Left) / cellSize);
                Bucket bucket;
                if (!buckets.TryGetValue(key, out bucket))
                    buckets.Add(key, bucket = new Bucket());
                if (shown.Contains(i))
                    bucket.PriorityItems.Add(i);
                else
                    bucket.Items.Add(i);
            }

            foreach (var bucket in buckets.Values)
            {
                if (markers.Count >= maximumMarkers)
                    break;

                bool wasPriority;
                var index = bucket.GetItem(out wasPriority);
                var item = _getData(index);
                if (item != null && !markers.ContainsKey(item))
                    markers.Add(item, new OwnedPoint { Point = locations[index], OwnerItem = item });
            }
        }

        public void Render(Dictionary<object, OwnedPoint> markers, bool lightweight)
        {
            _trimUntouchedMarkers(markers);
            foreach (var pair in markers)
            {
                var marker = _getMarker(pair.Key);
                var context = marker.Content as DataContext;
                if (!lightweight && context != null)
                    context.Item = pair.Value.OwnerItem;

                // The marker is centred on its point.
                marker.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(marker, pair.Value.Point.X - marker.DesiredSize.Width / 2);
                Canvas.SetTop(marker, pair.Value.Point.Y - marker.DesiredSize.Height / 2);
            }
        }
    }

    /// <summary>
    /// Gives each value the brush at its place in the column's range, from the first brush at
    /// the minimum to the last at the maximum.
    /// </summary>
    public class ValueBrushScale : DependencyObject
    {
        public ValueBrushScale()
        {
            Brushes = new BrushCollection();
        }

        public BrushCollection Brushes { get; set; }

        /// <summary>The brush for the value; null when there are no brushes or the value lies outside the range.</summary>
        public Brush GetBrushByValue(double value, IFastItemColumn<double> column)
        {
            if (Brushes == null || Brushes.Count == 0 || column == null)
                return null;

            var scale = (value - column.Minimum) / (column.Maximum - column.Minimum);
            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale < 0 || scale > 1)
                return null;

            return Brushes[(int)Math.Round(scale * (Brushes.Count - 1))];
        }
    }

    /// <summary>
    /// A list of brushes.
    /// </summary>
    public class BrushCollection : ObservableCollection<Brush>
    {
    }

    /// <summary>
    /// Reads a colour from its name or #hex form, as the palette strings give it.
    /// </summary>
    internal static class ColorConverterExtensions
    {
        extension(ColorConverter)
        {
            public static Color FromString(string value)
            {
                return (Color)ColorConverter.ConvertFromString(value);
            }
        }
    }
}
