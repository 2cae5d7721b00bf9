using System.Windows;
using Synetors.Controls.Charts;
using System.Windows.Data;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// A series type that plots out geographic symbols such that each item will be rendered at a geographic position specified by a member path.
    /// </summary>
    public class GeographicSymbolSeries : GeographicMapSeriesHost<Synetors.Controls.Charts.ScatterSeries>
    {
        /// <summary>
        /// Instantiates a new instance of the GeographicSymbolSeries class. 
        /// Sets up the defaultstylekey for the GeographicSymbolSeries type.
        /// </summary>
        public GeographicSymbolSeries()
        {
            // Ties the control to this type's own default style rather than to the host's.
            this.DefaultStyleKey = typeof(GeographicSymbolSeries);
        }

        /// <summary>
        /// The following methods expose properties and features that work with markers.
        /// </summary>
        #region Marker Features

        private Synetors.Controls.Charts.ScatterSeries ScatterSeries
        {
            get;
            set;
        }

        /// <summary>
        /// This name is used for the registration, the change notification and the binding path in
        /// OnHostedSeriesUpdated. A binding resolves its path by name, so the constant must keep
        /// matching the public property name.
        /// </summary>
        private const string LatitudeMemberPathPropertyName = "LatitudeMemberPath";

        /// <summary>
        /// Identifies the LatitudeMemberPath dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:Synetors.Controls.Maps.GeographicSymbolSeries.LatitudeMemberPath" /> dependency property.
        /// </returns>
        public static readonly DependencyProperty LatitudeMemberPathProperty =
                DependencyProperty.Register(
                LatitudeMemberPathPropertyName,
                typeof(string),
                typeof(GeographicSymbolSeries),
                new PropertyMetadata((string)null,
                    delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                    {
                        (sender as GeographicSymbolSeries).
                        RaisePropertyChanged(LatitudeMemberPathPropertyName,
                            e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets a component's LatitudeMemberPath property.
        /// </summary>
        public string LatitudeMemberPath
        {
            get
            {
                return (string)GetValue(GeographicSymbolSeries.LatitudeMemberPathProperty);
            }
            set
            {
                SetValue(GeographicSymbolSeries.LatitudeMemberPathProperty, value);
            }
        }

        /// <summary>
        /// As with the latitude name, this string is the binding path for the hosted series' X
        /// member path and must match the property name.
        /// </summary>
        private const string LongitudeMemberPathPropertyName = "LongitudeMemberPath";

        /// <summary>
        /// Identifies the LongitudeMemberPath dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:Synetors.Controls.Maps.GeographicSymbolSeries.LongitudeMemberPath" /> dependency property.
        /// </returns>
        public static readonly DependencyProperty LongitudeMemberPathProperty =
                DependencyProperty.Register(
                LongitudeMemberPathPropertyName,
                typeof(string),
                typeof(GeographicSymbolSeries),
                new PropertyMetadata((string)null,
                    delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                    {
                        (sender as GeographicSymbolSeries).
                        RaisePropertyChanged(LongitudeMemberPathPropertyName,
                            e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets a component's LongitudeMemberPath property.
        /// </summary>
        public string LongitudeMemberPath
        {
            get
            {
                return (string)GetValue(GeographicSymbolSeries.LongitudeMemberPathProperty);
            }
            set
            {
                SetValue(GeographicSymbolSeries.LongitudeMemberPathProperty, value);
            }
        }
        /// <summary>
        /// Forwarded to the hosted series through a binding. The change callback only raises the
        /// change notification.
        /// </summary>
        private const string MarkerTypePropertyName = "MarkerType";

        /// <summary>
        /// Identifies the MarkerType dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:Synetors.Controls.Maps.GeographicSymbolSeries.MarkerType" /> dependency property.
        /// </returns>
        public static readonly DependencyProperty MarkerTypeProperty =
                DependencyProperty.Register(
                MarkerTypePropertyName,
                typeof(Charts.MarkerType),
                typeof(GeographicSymbolSeries),
                new PropertyMetadata(Charts.MarkerType.None,
                    delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                    {
                        (sender as GeographicSymbolSeries).
                        RaisePropertyChanged(MarkerTypePropertyName,
                            e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets a component's MarkerType property.
        /// </summary>
        public Charts.MarkerType MarkerType
        {
            get
            {
                return (Charts.MarkerType)GetValue(GeographicSymbolSeries.MarkerTypeProperty);
            }
            set
            {
                SetValue(GeographicSymbolSeries.MarkerTypeProperty, value);
            }
        }

        /// <summary>
        /// Also reaches the hosted series only through a binding, so the template is applied to the
        /// markers the hosted series draws.
        /// </summary>
        private const string MarkerTemplatePropertyName = "MarkerTemplate";

        /// <summary>
        /// Identifies the MarkerTemplate dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:Synetors.Controls.Maps.GeographicSymbolSeries.MarkerTemplate" /> dependency property.
        /// </returns>
        public static readonly DependencyProperty MarkerTemplateProperty =
        DependencyProperty.Register(
                MarkerTemplatePropertyName,
                typeof(DataTemplate),
                typeof(GeographicSymbolSeries),
                new PropertyMetadata((DataTemplate)null,
                    delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                    {
                        (sender as GeographicSymbolSeries).
                        RaisePropertyChanged(MarkerTemplatePropertyName,
                            e.OldValue, e.NewValue);
                    }));

        /// <summary>
        /// Gets or sets a component's MarkerTemplate property.
        /// </summary>
        public DataTemplate MarkerTemplate
        {
            get
            {
                return (DataTemplate)GetValue(GeographicSymbolSeries.MarkerTemplateProperty);
            }
            set
            {
                SetValue(GeographicSymbolSeries.MarkerTemplateProperty, value);
            }
        }

        /// <summary>
        /// Runs each time the hosted series is set up. The bindings are rebuilt on the new instance
        /// so it keeps following this object's properties. The base call comes first so any base
        /// setup of the hosted series is done before the bindings are added.
        /// </summary>
        protected override void OnHostedSeriesUpdated()
        {
            base.OnHostedSeriesUpdated();
            // Longitude drives X and latitude drives Y. An item at latitude 51.5 and longitude
            // -0.1 is plotted at X = -0.1, Y = 51.5. Swapping these two bindings would transpose
            // every symbol.
            this.HostedSeries.SetBinding(ScatterSeries.XMemberPathProperty, new Binding(LongitudeMemberPathPropertyName) { Source = this });
            this.HostedSeries.SetBinding(ScatterSeries.YMemberPathProperty, new Binding(LatitudeMemberPathPropertyName) { Source = this });
            this.HostedSeries.SetBinding(MarkerSeries.MarkerTypeProperty, new Binding(MarkerTypePropertyName) { Source = this });
            this.HostedSeries.SetBinding(MarkerSeries.MarkerTemplateProperty, new Binding(MarkerTemplatePropertyName) { Source = this });
        }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
            switch (propertyName)
            {
                // When the series is attached to a viewer, the hosted scatter series takes its
                // axes from that viewer. The map and its symbols then share one coordinate system.
                // Other property names are handled only by the base.
                case "SeriesViewer":
                    this.HostedSeries.SetBinding(ScatterSeries.XAxisProperty, new Binding("XAxis") { Source = this.SeriesViewer });
                    this.HostedSeries.SetBinding(ScatterSeries.YAxisProperty, new Binding("YAxis") { Source = this.SeriesViewer });
                    break;
            }
        }

        /// <summary>
        /// Factory for the hosted series. The series it returns receives the bindings set up above.
        /// </summary>
        protected override ScatterSeries CreateSeries()
        {
            return new ScatterSeries();
        }
        #endregion
    }
}
