using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Data;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Provides a base class for series that host and wrap instances of XamDataChart series.
    /// </summary>
	public abstract class GeographicMapSeriesHost<T> : Synetors.Controls.Charts.Series where T : Synetors.Controls.Charts.Series
	{
		/// <summary>
		/// The name passed to RaisePropertyChanged, so it must match the "VisibleFromScale" case in
		/// PropertyUpdatedOverride or the scale rule stops being reapplied.
		/// </summary>
		private const string VisibleFromScalePropertyName = "VisibleFromScale";

		/// <summary>
		/// Set once from the constructor through CreateSeries; every binding to the wrapped series
		/// is made when this value changes.
		/// </summary>
		private T _hostedSeries;

		/// <summary>
		/// Returns a newly created instance of the wrapped series.
		/// </summary>
        /// <returns></returns>
		protected abstract T CreateSeries();

        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicMapSeriesHost{T}"/> class.
        /// </summary>
		public GeographicMapSeriesHost()
		{
			this.HostedSeries = this.CreateSeries();
		}

        /// <summary>
        /// Gets the series instance hosted inside this model.
        /// </summary>
		protected internal T HostedSeries
		{
			// Null only if CreateSeries returned null, which ApplyVisibleFromScale guards against
			// but the other members do not.
			get
			{
				return this._hostedSeries;
			}
			private set
			{
                // Skips rebinding when the same instance is assigned again, so
                // OnHostedSeriesUpdated runs once per distinct series.
                if (this.HostedSeries != value)
                {
                    this._hostedSeries = value;
                    // Runs while the base constructor is still executing, so overrides see
                    // subclass fields before their constructors have run.
                    this.OnHostedSeriesUpdated();
                }
			}
		}

        /// <summary>
        /// Invoked when hosted series updated.
        /// </summary>
		protected virtual void OnHostedSeriesUpdated()
		{
            // Tie the ItemsSource of the hosted series to the ItemsSource of this series.
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.Series.ItemsSourceProperty, new System.Windows.Data.Binding("ItemsSource") { Source = this });

			// Tie the Index of the hosted series to the Index of this series.
			this.HostedSeries.SetBinding(Synetors.Controls.Charts.Series.IndexProperty, new System.Windows.Data.Binding("Index") { Source = this });
		}

        /// <summary>
        /// Creates the view of this series instance.
        /// </summary>
        /// <returns></returns>
		protected override Synetors.Controls.Charts.SeriesView CreateView()
		{
			// The view forwards AttachUI to the hosted series' view, so the wrapped series draws
			// onto this series' canvas.
			return new HostSeriesView<T>(this);
		}

		#region VisibleFromScale
		/// <summary>
		/// Identifies the VisibleFromScale dependency property.
		/// </summary>
		/// <remarks>
        /// The identifier for the VisibleFromScale dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty VisibleFromScaleProperty = System.Windows.DependencyProperty.Register(VisibleFromScalePropertyName, typeof(double), typeof(GeographicMapSeriesHost<T>), new PropertyMetadata(1.0, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicMapSeriesHost<T>).RaisePropertyChanged(VisibleFromScalePropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
		/// Gets or sets the window width up to which the hosted series is visible. It is read/write.
		/// </summary>
		public double VisibleFromScale
		{
			get
			{
				return (double)base.GetValue(GeographicMapSeriesHost<T>.VisibleFromScaleProperty);
			}
			set
			{
                base.SetValue(GeographicMapSeriesHost<T>.VisibleFromScaleProperty, value);
			}
		}
        #endregion // VisibleFromScale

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
					// The hosted series gets the same viewer so it can draw in this map's
					// coordinate space.
					this.HostedSeries.SeriesViewer = this.SeriesViewer;
					// Unhooks the previous viewer first; without it an old viewer would keep this
					// series alive and keep toggling visibility.
					if (oldValue is Synetors.Controls.SeriesViewer)
					{
						((Synetors.Controls.SeriesViewer)oldValue).ActualWindowRectChanged -= this.SeriesViewer_ActualWindowRectChanged;
					}
					if (this.SeriesViewer != null)
					{
						this.SeriesViewer.ActualWindowRectChanged += this.SeriesViewer_ActualWindowRectChanged;
					}
					// Applies the rule at once, since no window change may arrive before the first
					// draw.
					this.ApplyVisibleFromScale();
					break;
				case "SyncLink":
					this.HostedSeries.SyncLink = this.SyncLink;
					break;
				case "VisibleFromScale":
					this.ApplyVisibleFromScale();
					break;
				case "Index":
					this.HostedSeries.Index = this.Index;
					break;
			}
		}

        /// <summary>
        /// The hosted series is never laid out itself: it draws into this series' viewport.
        /// </summary>
        protected override void ViewportRectChangedOverride(Rect oldViewportRect, Rect newViewportRect)
        {
            base.ViewportRectChangedOverride(oldViewportRect, newViewportRect);
            this.HostedSeries.View.Viewport = newViewportRect;
            this.HostedSeries.RenderSeries(false);
        }

        private void ApplyVisibleFromScale()
        {
			// Without a viewer there is no window to compare against, so the current visibility is
			// left as it is.
			if (this.SeriesViewer == null || this.HostedSeries == null)
			{
				return;
			}

			Rect rect = this.SeriesViewer.ActualWindowRect;
			// Hides the series once the window is wider than the limit; a width equal to it stays
			// visible. With the default of 1.0 the series shows at any width up to 1.0 and hides
			// above it.
			if (rect.Width > this.VisibleFromScale)
			{
				this.HostedSeries.Visibility = Visibility.Collapsed;
			}
			else
			{
				this.HostedSeries.Visibility = Visibility.Visible;
			}
        }

		private void SeriesViewer_ActualWindowRectChanged(object sender, Synetors.RectChangedEventArgs e)
		{
            this.ApplyVisibleFromScale();
		}
	}
}
