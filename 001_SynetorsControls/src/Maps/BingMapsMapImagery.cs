/*
 * Shows map tiles from a tile source whose tile path, subdomain list and culture name come from
 * this control's own dependency properties. The constructor passes a new BingMapsTileSource to the
 * base class and binds three of its properties to the matching properties here, so values set on
 * the imagery reach the tile source. Each change callback funnels into OnPropertyChanged, which
 * invalidates arrange and then forwards to the base OnPropertyUpdated so PropertyChanged is
 * raised. SubDomains also tracks edits made inside its collection, through a CollectionChanged
 * handler that moves with the property value.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// A <see cref="GeographicMapImagery"/> that displays Bing Maps Imagery.
    /// </summary>
    public class BingMapsMapImagery : GeographicMapImagery
    {
        #region Constants

        /// <summary>
        /// These strings are both the registered dependency property names and the binding paths in
        /// the constructor, so each must stay equal to its CLR property name or the bindings to the
        /// tile source find nothing.
        /// </summary>
        private const string TilePathPropertyName       = "TilePath";
        private const string SubDomainsPropertyName     = "SubDomains";
        private const string CultureNamePropertyName    = "CultureName";

        #endregion // Constants

        #region Events
        #endregion // Events

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="TilePath"/> property.
        /// </summary>
        public static readonly DependencyProperty TilePathProperty      = DependencyProperty.Register( 
            TilePathPropertyName, 
            typeof( string ), 
            typeof( BingMapsMapImagery ), 
            new PropertyMetadata( null, OnTilePathChanged ) );

        /// <summary>
        /// Identifies the <see cref="SubDomains"/> property.
        /// </summary>
        public static readonly DependencyProperty SubDomainsProperty    = DependencyProperty.Register( 
            SubDomainsPropertyName, 
            typeof( ObservableCollection<string> ), 
            typeof( BingMapsMapImagery ), 
            new PropertyMetadata( null, OnSubDomainsChanged ) );

        /// <summary>
        /// Identifies the <see cref="CultureName"/> property.
        /// </summary>
        public static readonly DependencyProperty CultureNameProperty   = DependencyProperty.Register( 
            CultureNamePropertyName, 
            typeof( string ), 
            typeof( BingMapsMapImagery ), 
            new PropertyMetadata( null, OnCultureNameChanged ) );

        #endregion // Dependency Properties

        #region Constructors

        public BingMapsMapImagery()
            : base( new BingMapsTileSource() )
        {
            // Each binding uses this imagery as Source and the property name as path, so the tile
            // source's property takes its value from the same-named property here; the target is
            // the TileSource the base constructor just stored.
            BindingOperations.SetBinding( TileSource, BingMapsTileSource.TilePathProperty,  new Binding( TilePathPropertyName ) { Source = this } );
            BindingOperations.SetBinding( TileSource, BingMapsTileSource.SubDomainsProperty, new Binding( SubDomainsPropertyName ) { Source = this } );
            BindingOperations.SetBinding( TileSource, BingMapsTileSource.CultureNameProperty, new Binding( CultureNamePropertyName ) { Source = this } );
        }

        #endregion // Constructors

        #region Overrides

        #endregion // Overrides

        #region Properties


        /// <summary>
        /// Gets or sets the tile path.
        /// </summary>
        /// <value>The tile path.</value>
        public string TilePath
        {
            get
            {
                return (string)GetValue(TilePathProperty);
            }
            set
            {
                SetValue(TilePathProperty, value);
            }
        }

        /// <summary>
        /// Static callbacks cannot reach instance state, so each one casts the sender and routes
        /// the change, with its name, into the shared OnPropertyChanged.
        /// </summary>
        private static void OnTilePathChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (BingMapsMapImagery) d ).OnPropertyChanged(TilePathPropertyName, e.OldValue, e.NewValue);
        }



        /// <summary>
        /// Gets or sets the SubDomains.
        /// </summary>
        /// <value>The SubDomains.</value>
        public ObservableCollection<string> SubDomains
        {
            get
            {
                return (ObservableCollection<string>) GetValue(SubDomainsProperty);
            }
            set
            {
                SetValue(SubDomainsProperty, value);
            }
        }

        private static void OnSubDomainsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (BingMapsMapImagery) d ).OnPropertyChanged(SubDomainsPropertyName, e.OldValue, e.NewValue);
        }



        /// <summary>
        /// Gets or sets the culture name.
        /// </summary>
        /// <value>The culture name.</value>
        public string CultureName
        {
            get
            {
                return (string)GetValue(CultureNameProperty);
            }
            set
            {
                SetValue(CultureNameProperty, value);
            }
        }

        private static void OnCultureNameChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (BingMapsMapImagery) d ).OnPropertyChanged(CultureNamePropertyName, e.OldValue, e.NewValue);
        }


        #endregion // Properties

        #region Methods

        private void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                    // Path and culture changes only request a new arrange pass; the tile source
                    // already sees the new value through its binding.
                    case TilePathPropertyName:
                    case CultureNamePropertyName:
                        InvalidateArrange();
                        break;
                    case SubDomainsPropertyName:

                    {
                        var oldSubDomains   = (ObservableCollection<string>) oldValue;
                        var newSubDomains   = (ObservableCollection<string>) newValue;

                        // Unhooking the old collection stops edits to a list no longer in use from
                        // invalidating this control, and drops the handler reference that
                        // collection held to it; a null old or new value is simply skipped.
                        if ( oldSubDomains != null )
                            oldSubDomains.CollectionChanged -= subDomains_CollectionChanged;

                        // Hooking the new collection makes Add, Remove or Replace inside it
                        // invalidate arrange too, not only swapping the whole collection.
                        if ( newSubDomains != null )
                            newSubDomains.CollectionChanged += subDomains_CollectionChanged;

                        InvalidateArrange();
                        break;
                    }
            }

            // Every change, whether the switch handled it or not, is passed to the base so
            // PropertyChanged is raised with the same name.
            OnPropertyUpdated( propertyName, oldValue, newValue );
        }

        /// <summary>
        /// Any kind of collection change, Reset included, just invalidates arrange; the event
        /// arguments are not inspected.
        /// </summary>
        private void subDomains_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            InvalidateArrange();
        }

        #endregion // Methods
    }
}
