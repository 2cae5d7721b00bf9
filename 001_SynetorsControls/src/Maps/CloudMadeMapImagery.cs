/*
 * Shows map tiles from a tile source that takes a key and a parameter string from this control.
 * The constructor gives a new CloudMadeTileSource to the base class and binds its Key and
 * Parameter properties to the same-named properties here. Both change callbacks go through
 * OnPropertyChanged, which invalidates arrange and then hands the change to the base
 * OnPropertyUpdated to raise PropertyChanged.
 */
using System.Windows;
using System.Windows.Data;

namespace Synetors.Controls.Maps
{
    /// <summary>
    /// A <see cref="GeographicMapImagery"/> that displays CloudMade Imagery.
    /// </summary>
    public class CloudMadeMapImagery : GeographicMapImagery
    {
        #region Constants

        /// <summary>
        /// Used both as registered property names and as binding paths in the constructor, so each
        /// must match its CLR property name.
        /// </summary>
        private const string KeyPropertyName        = "Key";
        private const string ParameterPropertyName  = "Parameter";

        #endregion // Constants

        #region Events
        #endregion // Events

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Key"/> property.
        /// </summary>
        public static readonly DependencyProperty KeyProperty       = DependencyProperty.Register( 
            KeyPropertyName, 
            typeof( string ), 
            typeof( CloudMadeMapImagery ), 
            new PropertyMetadata( null, OnKeyChanged ) );

        /// <summary>
        /// Identifies the <see cref="Parameter"/> property.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register( 
            ParameterPropertyName, 
            typeof( string ), 
            typeof( CloudMadeMapImagery ), 
            new PropertyMetadata( null, OnParameterChanged ) );
        #endregion // Dependency Properties

        #region Constructors

        public CloudMadeMapImagery()
            : base( new CloudMadeTileSource() )
        {
            // With this control as Source, the tile source's Key and Parameter follow the values
            // set here; the target is the TileSource stored by the base constructor.
            BindingOperations.SetBinding( TileSource, CloudMadeTileSource.KeyProperty, new Binding( KeyPropertyName ) { Source = this } );
            BindingOperations.SetBinding( TileSource, CloudMadeTileSource.ParameterProperty, new Binding( ParameterPropertyName ) { Source = this } );
        }

        #endregion // Constructors

        #region Overrides

        #endregion // Overrides

        #region Properties


        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get
            {
                return (string)GetValue(KeyProperty);
            }
            set
            {
                SetValue(KeyProperty, value);
            }
        }

        /// <summary>
        /// Casts the sender and forwards the change, with its name, to the instance
        /// OnPropertyChanged.
        /// </summary>
        private static void OnKeyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (CloudMadeMapImagery) d ).OnPropertyChanged(KeyPropertyName, e.OldValue, e.NewValue);
        }



        /// <summary>
        /// Gets or sets the Parameter.
        /// </summary>
        /// <value>The Parameter.</value>
        public string Parameter
        {
            get
            {
                return (string)GetValue(ParameterProperty);
            }
            set
            {
                SetValue(ParameterProperty, value);
            }
        }

        private static void OnParameterChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( (CloudMadeMapImagery) d ).OnPropertyChanged(ParameterPropertyName, e.OldValue, e.NewValue);
        }

        #endregion // Properties

        #region Methods

        private void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                    // Either change just requests a new arrange pass; the tile source already
                    // receives the value through its binding.
                    case KeyPropertyName:
                    case ParameterPropertyName:
                        InvalidateArrange();
                        break;
            }

            // Runs after the switch for every name, so PropertyChanged fires for Key and Parameter
            // as well.
            OnPropertyUpdated( propertyName, oldValue, newValue );
        }

        #endregion // Methods
    }
}
