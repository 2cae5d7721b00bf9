using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;


namespace Synetors.Controls.Maps
{
	/// <summary>
	/// The template should contain an Image with this name; the hosted series renders its colored
	/// area into it.
	/// </summary>
	[TemplatePart(Name = RootImageElementName, Type = typeof(Image))]
	public class GeographicScatterAreaSeries : GeographicXYTriangulatingSeries
	{
		private const string RootImageElementName = "RootImage";
		private const string ColorMemberPathPropertyName = "ColorMemberPath";
		private const string ColorScalePropertyName = "ColorScale";
		/// <summary>
		/// Kept as a plain field rather than a dependency property, so it cannot be bound or styled
		/// and is pushed to the hosted series by hand.
		/// </summary>
		private Synetors.Controls.Charts.ColorScale _ColorScale;

        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicScatterAreaSeries"/> class.
        /// </summary>
		public GeographicScatterAreaSeries()
		{
			base.DefaultStyleKey = typeof(GeographicScatterAreaSeries);
		}

		internal Image RootImage
		{
			get;
			private set;
		}

		#region ColorMemberPath
		/// <summary>
		/// Identifies the ColorMemberPath dependency property.
		/// </summary>
		/// <remarks>
		/// The identifier for the ColorMemberPath dependency property.
		/// </remarks>
		public static readonly System.Windows.DependencyProperty ColorMemberPathProperty = System.Windows.DependencyProperty.Register(ColorMemberPathPropertyName, typeof(string), typeof(GeographicScatterAreaSeries), new PropertyMetadata(null, delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as GeographicScatterAreaSeries).RaisePropertyChanged(ColorMemberPathPropertyName, e.OldValue, e.NewValue);
		}));

		/// <summary>
        /// Gets or sets the path to the color value of an item in the ItemsSource. It is read/write.
		/// </summary>
		public string ColorMemberPath
		{
			get
			{
				return base.GetValue(GeographicScatterAreaSeries.ColorMemberPathProperty) as string;
			}
			set
			{
                base.SetValue(GeographicScatterAreaSeries.ColorMemberPathProperty, value);
			}
		}
		#endregion // ColorMemberPath

		#region ColorScale
		/// <summary>
        /// Gets or sets the color scale passed on to the hosted series.
		/// </summary>
		public Synetors.Controls.Charts.ColorScale ColorScale
		{
			get
			{
				return this._ColorScale;
			}
			set
			{
				if (this._ColorScale != value)
				{
					Synetors.Controls.Charts.ColorScale oldValue = this._ColorScale;
					this._ColorScale = value;
					this.RaisePropertyChanged(GeographicScatterAreaSeries.ColorScalePropertyName, oldValue, this._ColorScale);
                    // Null only while the base constructor is still running, before CreateSeries
                    // has assigned it.
                    if (this.HostedScatterAreaSeries != null)
                    {
                        this.HostedScatterAreaSeries.ColorScale = value;
                    }
				}
			}
		}
		#endregion // ColorScale

        private Synetors.Controls.Charts.ScatterAreaSeries HostedScatterAreaSeries
        {
            get;
            set;
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
        /// </summary>
		public override void OnApplyTemplate()
		{
			// Looked up before the base call, which may lead to the view attaching this image.
			this.RootImage = this.GetTemplateChild(RootImageElementName) as System.Windows.Controls.Image;
			base.OnApplyTemplate();
		}

        /// <summary>
        /// Invoked when hosted series updated.
        /// </summary>
		protected override void OnHostedSeriesUpdated()
		{
			base.OnHostedSeriesUpdated();

			this.HostedSeries.SetBinding(Synetors.Controls.Charts.ScatterAreaSeries.ColorMemberPathProperty, new System.Windows.Data.Binding(ColorMemberPathPropertyName) { Source = this });
            // During construction CreateSeries has already set the hosted series, but ColorScale
            // is still null at this point.
            if (this.HostedScatterAreaSeries != null)
            {
                this.HostedScatterAreaSeries.ColorScale = this.ColorScale;
            }
		}

        /// <summary>
        /// Creates the series.
        /// </summary>
        /// <returns></returns>
		protected override Synetors.Controls.Charts.XYTriangulatingSeries CreateSeries()
		{
			// Stores the concrete type as well, so the color scale can be set without a cast.
			this.HostedScatterAreaSeries = new Synetors.Controls.Charts.ScatterAreaSeries();
			return this.HostedScatterAreaSeries;
		}

        /// <summary>
        /// Creates the view of this series instance.
        /// </summary>
        /// <returns></returns>
		protected override Synetors.Controls.Charts.SeriesView CreateView()
		{
			return new GeographicScatterAreaSeriesView(this);
		}
	}
}
