/*
 * Defines the base chart series, which turns property changes into data, window and brush updates,
 * and its view, which holds the canvas and viewport it draws into. Every dependency property is
 * registered through one helper, so each change raises PropertyChanged and then reaches
 * PropertyUpdatedOverride. There, a new ItemsSource is wrapped in a fresh FastItemsSource, whose
 * Event is wired to DataUpdatedOverride followed by InvalidateAxes. A new SeriesViewer is wired to
 * ActualWindowRectChanged, refreshes the actual brushes and renders again. The template supplies
 * the canvas, and size changes set the viewport. The drawing itself is left to the virtual hooks,
 * which do nothing here.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// The base of the chart series. A series reads its items through a <see cref="FastItemsSource"/>,
    /// draws through the view that its constructor creates, and renders into the viewport it is
    /// arranged in, through the window of its <see cref="SeriesViewer"/>. Every property change is
    /// handed to <see cref="PropertyUpdatedOverride"/>.
    /// </summary>
    [TemplatePart(Name = RootCanvasElementName, Type = typeof(Canvas))]
    public abstract partial class Series : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// OnApplyTemplate looks up this name, and a template without a Canvas of this name leaves
        /// RootCanvas null, so ValidateSeries keeps failing.
        /// </summary>
        private const string RootCanvasElementName = "RootCanvas";
        /// <summary>
        /// These names are passed to Register and compared in PropertyUpdatedOverride's switch, so
        /// a name used for registration and the name in its case must stay identical.
        /// </summary>
        private const string ItemsSourcePropertyName = "ItemsSource";
        private const string FastItemsSourcePropertyName = "FastItemsSource";
        private const string SeriesViewerPropertyName = "SeriesViewer";
        private const string BrushPropertyName = "Brush";
        private const string OutlinePropertyName = "Outline";
        private const string IndexPropertyName = "Index";

        /// <summary>
        /// The unit rectangle shows the whole data range, so a series with no viewer still gets a
        /// non-empty window from GetViewInfo.
        /// </summary>
        private static readonly Rect DefaultWindowRect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// CreateView is virtual and runs inside the base constructor, before the subclass
        /// constructor body, so an override can use field initializers but nothing that constructor
        /// sets.
        /// </summary>
        protected Series()
        {
            GenericTheme.ApplyDefaultTemplate(this);
            // The view is created and handed on here, so subclasses hold it from construction on.
            View = CreateView();
            OnViewCreated(View);
        }

        /// <summary>
        /// The view may be null, because the base CreateView returns null, and every user of the
        /// view checks for that.
        /// </summary>
        public SeriesView View { get; set; }

        protected virtual SeriesView CreateView()
        {
            // With no view, OnRenderSizeChanged returns early and ValidateSeries is false, so the
            // series never renders.
            return null;
        }

        protected virtual void OnViewCreated(SeriesView view)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Dependency properties

        /// <summary>
        /// Setting this replaces FastItemsSource with a new wrapper in PropertyUpdatedOverride, and
        /// null clears it.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = Register(ItemsSourcePropertyName, typeof(IEnumerable), null);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// A change moves the Event subscription from the old source to the new one.
        /// </summary>
        public static readonly DependencyProperty FastItemsSourceProperty = Register(FastItemsSourcePropertyName, typeof(FastItemsSource), null);

        protected internal FastItemsSource FastItemsSource
        {
            get { return (FastItemsSource)GetValue(FastItemsSourceProperty); }
            set { SetValue(FastItemsSourceProperty, value); }
        }

        /// <summary>
        /// A change moves the ActualWindowRectChanged subscription, refreshes the actual brushes
        /// and renders without animation.
        /// </summary>
        public static readonly DependencyProperty SeriesViewerProperty = Register(SeriesViewerPropertyName, typeof(SeriesViewer), null);

        public SeriesViewer SeriesViewer
        {
            get { return (SeriesViewer)GetValue(SeriesViewerProperty); }
            set { SetValue(SeriesViewerProperty, value); }
        }

        /// <summary>
        /// Registered through the helper, so a change raises PropertyChanged, but
        /// PropertyUpdatedOverride here takes no further action on it.
        /// </summary>
        public static readonly DependencyProperty SyncLinkProperty = Register("SyncLink", typeof(SyncLink), null);

        public SyncLink SyncLink
        {
            get { return (SyncLink)GetValue(SyncLinkProperty); }
            set { SetValue(SyncLinkProperty, value); }
        }

        /// <summary>
        /// The default of -1 reaches the viewer's GetBrushByIndex, which clamps it to 0, so a
        /// series without an index gets the first palette colour.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = Register(IndexPropertyName, typeof(int), -1);

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// Null by default, so ActualBrush falls back to the viewer's brush for Index.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = Register(BrushPropertyName, typeof(Brush), null);

        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        public static readonly DependencyProperty OutlineProperty = Register(OutlinePropertyName, typeof(Brush), null);

        public Brush Outline
        {
            get { return (Brush)GetValue(OutlineProperty); }
            set { SetValue(OutlineProperty, value); }
        }

        /// <summary>
        /// Recomputed by UpdateActualBrushes whenever Brush, Outline, Index or SeriesViewer
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ActualBrushProperty = Register("ActualBrush", typeof(Brush), null);

        /// <summary>The brush in use: <see cref="Brush"/>, or the viewer's brush for the series index.</summary>
        public Brush ActualBrush
        {
            get { return (Brush)GetValue(ActualBrushProperty); }
            set { SetValue(ActualBrushProperty, value); }
        }

        public static readonly DependencyProperty ActualOutlineProperty = Register("ActualOutline", typeof(Brush), null);

        /// <summary>The outline in use: <see cref="Outline"/>, or the viewer's outline for the series index.</summary>
        public Brush ActualOutline
        {
            get { return (Brush)GetValue(ActualOutlineProperty); }
            set { SetValue(ActualOutlineProperty, value); }
        }

        /// <summary>
        /// Like the other pen settings below, this only raises notifications here, and the base
        /// class does nothing else with it.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = Register("Thickness", typeof(double), 1.5);

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public static readonly DependencyProperty DashArrayProperty = Register("DashArray", typeof(DoubleCollection), null);

        public DoubleCollection DashArray
        {
            get { return (DoubleCollection)GetValue(DashArrayProperty); }
            set { SetValue(DashArrayProperty, value); }
        }

        public static readonly DependencyProperty DashCapProperty = Register("DashCap", typeof(PenLineCap), PenLineCap.Flat);

        public PenLineCap DashCap
        {
            get { return (PenLineCap)GetValue(DashCapProperty); }
            set { SetValue(DashCapProperty, value); }
        }

        public static readonly DependencyProperty StartCapProperty = Register("StartCap", typeof(PenLineCap), PenLineCap.Flat);

        public PenLineCap StartCap
        {
            get { return (PenLineCap)GetValue(StartCapProperty); }
            set { SetValue(StartCapProperty, value); }
        }

        public static readonly DependencyProperty EndCapProperty = Register("EndCap", typeof(PenLineCap), PenLineCap.Flat);

        public PenLineCap EndCap
        {
            get { return (PenLineCap)GetValue(EndCapProperty); }
            set { SetValue(EndCapProperty, value); }
        }

        public static readonly DependencyProperty MiterLimitProperty = Register("MiterLimit", typeof(double), 10.0);

        public double MiterLimit
        {
            get { return (double)GetValue(MiterLimitProperty); }
            set { SetValue(MiterLimitProperty, value); }
        }

        public static readonly DependencyProperty LineJoinProperty = Register("LineJoin", typeof(PenLineJoin), PenLineJoin.Miter);

        public PenLineJoin LineJoin
        {
            get { return (PenLineJoin)GetValue(LineJoinProperty); }
            set { SetValue(LineJoinProperty, value); }
        }

        public static readonly DependencyProperty ResolutionProperty = Register("Resolution", typeof(double), 1.0);

        /// <summary>The tolerance in pixels to which shapes are simplified.</summary>
        public double Resolution
        {
            get { return (double)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }

        /// <summary>
        /// The lambda captures name, so the string that PropertyUpdatedOverride switches on is
        /// exactly the one registered. The callback runs only when the effective value changes, so
        /// setting an equal value triggers nothing.
        /// </summary>
        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(Series), new PropertyMetadata(defaultValue,
                (sender, e) => ((Series)sender).RaisePropertyChanged(name, e.OldValue, e.NewValue)));
        }

        #endregion

        #region Property changes

        /// <summary>
        /// Outside listeners are notified before the class itself reacts. The handler is copied
        /// first, so an unsubscribe between the null check and the call cannot leave a null
        /// delegate.
        /// </summary>
        protected internal void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            PropertyUpdatedOverride(this, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// An override that does not call this base version loses the items wrapping, the event
        /// subscriptions and the brush updates.
        /// </summary>
        protected virtual void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case ItemsSourcePropertyName:
                    // Kept so the old wrapper can be emptied after the new one is in place.
                    var oldFastItemsSource = FastItemsSource;
                    // A null ItemsSource gives a null FastItemsSource, which the FastItemsSource
                    // case then unsubscribes from.
                    var fastItemsSource = newValue == null ? null : new FastItemsSource();
                    // The subclasses register their columns on the new source first; the items then
                    // arrive as a reset, which brings the axes and the rendering up to date.
                    FastItemsSource = fastItemsSource;
                    // The assignment above has already run the FastItemsSource case synchronously,
                    // so the series is subscribed before the items are handed over.
                    if (fastItemsSource != null)
                        fastItemsSource.ItemsSource = (IEnumerable)newValue;
                    // Its Event handler was removed when FastItemsSource changed, so whatever it
                    // raises while being cleared does not reach DataUpdatedOverride.
                    if (oldFastItemsSource != null)
                        oldFastItemsSource.ItemsSource = null;
                    break;

                case FastItemsSourcePropertyName:
                    // The as-casts turn a null or missing value into a skipped step, for both the
                    // old source and the new one.
                    var oldSource = oldValue as FastItemsSource;
                    if (oldSource != null)
                        oldSource.Event -= OnFastItemsSourceEvent;
                    var newSource = newValue as FastItemsSource;
                    if (newSource != null)
                        newSource.Event += OnFastItemsSourceEvent;
                    break;

                case SeriesViewerPropertyName:
                    var oldViewer = oldValue as SeriesViewer;
                    if (oldViewer != null)
                        oldViewer.ActualWindowRectChanged -= OnActualWindowRectChanged;
                    var newViewer = newValue as SeriesViewer;
                    if (newViewer != null)
                        newViewer.ActualWindowRectChanged += OnActualWindowRectChanged;
                    // Without a viewer, each actual brush becomes the explicit Brush or Outline,
                    // or null.
                    UpdateActualBrushes();
                    RenderSeries(false);
                    break;

                // Any of these three can change which brush wins, so each recomputes both actual
                // brushes.
                case BrushPropertyName:
                case OutlinePropertyName:
                case IndexPropertyName:
                    UpdateActualBrushes();
                    break;
            }
        }

        /// <summary>
        /// For example, with Brush null, Index 7 and the default viewer, ActualBrush is Palette[7 %
        /// 6], the second colour.
        /// </summary>
        private void UpdateActualBrushes()
        {
            var viewer = SeriesViewer;
            // A bound brush (a map series binds its hosted series' to its own) is left to its binding.
            if (!BindingOperations.IsDataBound(this, ActualBrushProperty))
                ActualBrush = Brush ?? (viewer == null ? null : viewer.GetBrushByIndexInternal(Index));
            if (!BindingOperations.IsDataBound(this, ActualOutlineProperty))
                ActualOutline = Outline ?? (viewer == null ? null : viewer.GetOutlineByIndexInternal(Index));
        }

        /// <summary>
        /// Every items event, including one-item changes, ends in InvalidateAxes.
        /// </summary>
        private void OnFastItemsSourceEvent(object sender, FastItemsSourceEventArgs e)
        {
            // The series answers the change first (dropping what it derived from the old items),
            // then the axes take the new data range, rendering the series again if it moved.
            DataUpdatedOverride(e.Action, e.Position, e.Count, e.PropertyName);
            InvalidateAxes();
        }

        private void OnActualWindowRectChanged(object sender, RectChangedEventArgs e)
        {
            WindowRectChangedOverride(e.OldRect, e.NewRect);
        }

        #endregion

        #region Template and viewport

        /// <summary>
        /// When the canvas is missing, the view is not attached, yet TemplateProvided still runs
        /// and the series still tries to render, which ValidateSeries then stops.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var rootCanvas = GetTemplateChild(RootCanvasElementName) as Canvas;
            if (View != null)
            {
                if (rootCanvas != null)
                    View.AttachUI(rootCanvas);
                View.TemplateProvided();
            }
            RenderSeries(false);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (View == null)
                return;

            // The series draws over the whole area it is arranged in.
            var oldViewport = View.Viewport;
            // A 400 by 300 arrangement gives Rect(0, 0, 400, 300). A zero size gives a 0 by 0
            // rect, which is not Rect.Empty, so ValidateSeries does not reject it.
            View.Viewport = new Rect(0, 0, sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);
            ViewportRectChangedOverride(oldViewport, View.Viewport);
        }

        /// <summary>
        /// The viewport is Rect.Empty until the first size change, and also when there is no view.
        /// The window is the unit rectangle when there is no viewer.
        /// </summary>
        protected void GetViewInfo(out Rect viewportRect, out Rect windowRect)
        {
            viewportRect = View == null ? Rect.Empty : View.Viewport;
            windowRect = SeriesViewer == null ? DefaultWindowRect : SeriesViewer.ActualWindowRect;
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Every render request, from a viewer change or from the template, goes through here to
        /// the override, with animate passed on unchanged.
        /// </summary>
        protected internal void RenderSeries(bool animate)
        {
            RenderSeriesOverride(animate);
        }

        protected virtual void RenderSeriesOverride(bool animate)
        {
        }

        /// <summary>
        /// Clears what was drawn and returns true when the series cannot render now.
        /// </summary>
        protected bool ClearAndAbortIfInvalid()
        {
            // When validation fails, the old drawing is wiped completely, so nothing stale stays
            // on the canvas.
            Rect viewportRect, windowRect;
            GetViewInfo(out viewportRect, out windowRect);
            if (ValidateSeries(viewportRect, windowRect))
                return false;

            ClearRendering(true);
            return true;
        }

        /// <summary>
        /// A series can render once its template gave it a canvas and it has a viewport.
        /// </summary>
        protected virtual bool ValidateSeries(Rect viewportRect, Rect windowRect)
        {
            // The window is empty only if the viewer's ActualWindowRect was set to Rect.Empty.
            return View != null && View.RootCanvas != null && !viewportRect.IsEmpty && !windowRect.IsEmpty;
        }

        protected virtual void ClearRendering(bool wipeClean)
        {
        }

        /// <summary>
        /// Runs after DataUpdatedOverride for every items event, and the base version does nothing.
        /// </summary>
        protected virtual void InvalidateAxes()
        {
        }

        /// <summary>
        /// The arguments are copied straight from the FastItemsSourceEventArgs.
        /// </summary>
        protected virtual void DataUpdatedOverride(FastItemsSourceEventAction action, int position, int count, string propertyName)
        {
        }

        /// <summary>
        /// The range of values that this series wants to plot on the axis; null for none.
        /// </summary>
        protected virtual AxisRange GetRange(Axis axis)
        {
            return null;
        }

        /// <summary>
        /// Lets axis code in the assembly reach the protected virtual GetRange.
        /// </summary>
        internal AxisRange GetRangeInternal(Axis axis)
        {
            return GetRange(axis);
        }

        /// <summary>
        /// Receives the viewer's old and new ActualWindowRect through OnActualWindowRectChanged.
        /// </summary>
        protected virtual void WindowRectChangedOverride(Rect oldWindowRect, Rect newWindowRect)
        {
        }

        /// <summary>
        /// Called after View.Viewport already holds the new rect.
        /// </summary>
        protected virtual void ViewportRectChangedOverride(Rect oldViewportRect, Rect newViewportRect)
        {
        }

        #endregion
    }

    /// <summary>
    /// The visual part of a series: the canvas it draws on and the viewport it draws into.
    /// </summary>
    public abstract class SeriesView
    {
        /// <summary>
        /// The viewport starts empty, so the series cannot validate until it has been sized.
        /// </summary>
        protected SeriesView(Series model)
        {
            Model = model;
            Viewport = Rect.Empty;
        }

        public Series Model { get; set; }

        /// <summary>
        /// Stays null until AttachUI, which runs only when the template has a RootCanvas part.
        /// </summary>
        public Canvas RootCanvas { get; set; }

        /// <summary>The canvas of the markers; the root canvas unless a view sets another.</summary>
        public Canvas MarkerCanvas { get; set; }

        public Rect Viewport { get; set; }

        /// <summary>
        /// An override that sets a separate marker canvas should still set RootCanvas, because
        /// ValidateSeries checks it.
        /// </summary>
        public virtual void AttachUI(Canvas rootCanvas)
        {
            RootCanvas = rootCanvas;
            MarkerCanvas = rootCanvas;
        }

        /// <summary>
        /// Series.OnApplyTemplate calls this after AttachUI, whether or not a canvas was found.
        /// </summary>
        internal void TemplateProvided()
        {
            OnTemplateProvided();
        }

        protected virtual void OnTemplateProvided()
        {
        }
    }

    /// <summary>
    /// Links series and viewers that zoom together.
    /// </summary>
    public class SyncLink
    {
    }
}
