/*
 * Defines the base control that shows chart series, which keeps a requested window and the window
 * actually in use and supplies default brushes by series index. A change to WindowRect, or a new
 * render size, recomputes ActualWindowRect through the virtual CalculateActualWindowRect. When
 * ActualWindowRect changes, PropertyChanged and PropertyUpdatedOverride run first, then the
 * ActualWindowRectChanged event that series subscribe to. Brushes cycle through a fixed palette.
 * The view is created in the constructor and receives the plot-area background presenter when the
 * template is applied.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synetors.Controls
{
    /// <summary>
    /// The base of the controls that show chart series: it holds the window (the visible part of
    /// the whole, 0,0,1,1 shows all) that its series render through, and the default brushes of
    /// its series by index.
    /// </summary>
    public abstract class SeriesViewer : Control, INotifyPropertyChanged
    {
        private const string WindowRectPropertyName = "WindowRect";
        private const string PlotAreaBackgroundElementName = "PlotAreaBackground";

        /// <summary>
        /// Indexed modulo its length, so any series index maps to one of these colours.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Color.FromRgb(0x4F, 0x81, 0xBD), Color.FromRgb(0xC0, 0x50, 0x4D), Color.FromRgb(0x9B, 0xBB, 0x59),
            Color.FromRgb(0x80, 0x64, 0xA2), Color.FromRgb(0x4B, 0xAC, 0xC6), Color.FromRgb(0xF7, 0x96, 0x46)
        };

        /// <summary>
        /// CreateView is virtual and runs before any derived constructor body.
        /// </summary>
        protected SeriesViewer()
        {
            View = CreateView();
            OnViewCreated(View);
        }

        public SeriesViewerView View { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Series subscribe to this when their SeriesViewer property is set, and unsubscribe when
        /// it changes.
        /// </summary>
        public event EventHandler<RectChangedEventArgs> ActualWindowRectChanged;

        /// <summary>
        /// A change goes through RaisePropertyChanged and then PropertyUpdatedOverride, which
        /// recomputes ActualWindowRect.
        /// </summary>
        public static readonly DependencyProperty WindowRectProperty = DependencyProperty.Register(WindowRectPropertyName, typeof(Rect), typeof(SeriesViewer),
            new PropertyMetadata(new Rect(0, 0, 1, 1), (sender, e) => ((SeriesViewer)sender).RaisePropertyChanged(WindowRectPropertyName, e.OldValue, e.NewValue)));

        public Rect WindowRect
        {
            get { return (Rect)GetValue(WindowRectProperty); }
            set { SetValue(WindowRectProperty, value); }
        }

        /// <summary>
        /// Its callback calls OnActualWindowRectChanged directly. A value set from outside is
        /// replaced by the next WindowRect or size change.
        /// </summary>
        public static readonly DependencyProperty ActualWindowRectProperty = DependencyProperty.Register("ActualWindowRect", typeof(Rect), typeof(SeriesViewer),
            new PropertyMetadata(new Rect(0, 0, 1, 1), (sender, e) => ((SeriesViewer)sender).OnActualWindowRectChanged((Rect)e.OldValue, (Rect)e.NewValue)));

        /// <summary>The window in use, as <see cref="CalculateActualWindowRect"/> gives it.</summary>
        public Rect ActualWindowRect
        {
            get { return (Rect)GetValue(ActualWindowRectProperty); }
            set { SetValue(ActualWindowRectProperty, value); }
        }

        protected virtual SeriesViewerView CreateView()
        {
            return new SeriesViewerView(this);
        }

        protected virtual void OnViewCreated(SeriesViewerView view)
        {
        }

        /// <summary>
        /// The presenter is null if the template lacks the part, and OnTemplateProvided runs either
        /// way.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            View.PlotAreaBackgroundPresenter = GetTemplateChild(PlotAreaBackgroundElementName) as ContentPresenter;
            View.OnTemplateProvided();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Lets overrides of CalculateActualWindowRect depend on size. If the result equals the
            // current value, the callback does not fire and no event is raised.
            UpdateActualWindowRect();
        }

        protected void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

            PropertyUpdatedOverride(this, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// An override must call this base version, or WindowRect changes stop reaching
        /// ActualWindowRect.
        /// </summary>
        protected virtual void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == WindowRectPropertyName)
                UpdateActualWindowRect();
        }

        private void UpdateActualWindowRect()
        {
            ActualWindowRect = CalculateActualWindowRect();
        }

        /// <summary>
        /// The base version passes WindowRect through unchanged.
        /// </summary>
        protected virtual Rect CalculateActualWindowRect()
        {
            return WindowRect;
        }

        private void OnActualWindowRectChanged(Rect oldRect, Rect newRect)
        {
            RaisePropertyChanged("ActualWindowRect", oldRect, newRect);
            var handler = ActualWindowRectChanged;
            if (handler != null)
                handler(this, new RectChangedEventArgs(oldRect, newRect));
        }

        #region Brushes by series index

        protected virtual Brush GetBrushByIndex(int index)
        {
            // Index -1 clamps to 0, giving the first colour, and index 8 gives 8 % 6 = 2, the
            // third colour. Each call returns a new brush.
            return new SolidColorBrush(Palette[Math.Max(index, 0) % Palette.Length]);
        }

        protected virtual Brush GetOutlineByIndex(int index)
        {
            return GetBrushByIndex(index);
        }

        protected virtual Brush GetMarkerBrushByIndex(int index)
        {
            return GetBrushByIndex(index);
        }

        /// <summary>
        /// Marker outlines default to white whatever the index.
        /// </summary>
        protected virtual Brush GetMarkerOutlineByIndex(int index)
        {
            return new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// These wrappers let Series call the protected virtual brush getters.
        /// </summary>
        internal Brush GetBrushByIndexInternal(int index)
        {
            return GetBrushByIndex(index);
        }

        internal Brush GetOutlineByIndexInternal(int index)
        {
            return GetOutlineByIndex(index);
        }

        #endregion
    }

    /// <summary>
    /// The visual part of a series viewer: the presenter of the plot area's background.
    /// </summary>
    public class SeriesViewerView
    {
        public SeriesViewerView(SeriesViewer model)
        {
            Model = model;
        }

        public SeriesViewer Model { get; set; }

        public ContentPresenter PlotAreaBackgroundPresenter { get; set; }

        public virtual void OnTemplateProvided()
        {
        }
    }
}
