using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synetors.Reports.Controls
{
    /// <summary>
    /// A class that represents a <see cref="Canvas" /> that supports clipping.
    /// </summary>
    /// <remarks>
    /// This class can be used to create canvases that support clipping.
    /// </remarks>
    public sealed class ClippingCanvas
        : Canvas
    {
        #region Fields

        /// <summary>
        /// Identifies the <see cref="ClipHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClipHeightProperty = DependencyProperty.Register(
			"ClipHeight", typeof( double ), typeof( ClippingCanvas ), new PropertyMetadata( OnClipHeightPropertyChanged ) );

        /// <summary>
        /// Identifies the <see cref="ClipWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClipWidthProperty = DependencyProperty.Register(
			"ClipWidth", typeof( double ), typeof( ClippingCanvas ), new PropertyMetadata( OnClipWidthPropertyChanged ) );

		#endregion //Fields	
    
		#region Properties

		/// <summary>
		/// Gets or sets the clipping width of the canvas.
		/// </summary>
		/// <remarks>
		/// Modifies the <see cref="ClipWidthProperty"/> dependency property.
		/// </remarks>
		public double ClipWidth
		{
			get { return ( double )GetValue( ClipWidthProperty ); }
			set { SetValue( ClipWidthProperty, value ); }
		}

		/// <summary>
		/// Gets or sets the clipping height of the canvas.
		/// </summary>
		/// <remarks>
		/// Modifies the <see cref="ClipHeightProperty"/> dependency property.
		/// </remarks>
		public double ClipHeight
		{
			get { return ( double )GetValue( ClipHeightProperty ); }
			set { SetValue( ClipHeightProperty, value ); }
		}

		#endregion //Properties	
        
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ClippingCanvas"/> class.
		/// </summary>
		public ClippingCanvas()
		{
			this.SizeChanged += this.ClippingCanvasSizeChanged;
		}

		#endregion //Constructors

        #region Methods

		#region Private

		/// <summary>
		/// The clip rectangle starts at the canvas origin, so content beyond ClipWidth or
		/// ClipHeight is hidden. Both default to 0, so anything not set is clipped completely.
		/// </summary>
		private static void DoClip( UIElement uiElement, double width, double height )
		{
			RectangleGeometry rectClipRegion = new RectangleGeometry
			{
				Rect = new Rect( 0, 0, width, height )
			};

			uiElement.Clip = rectClipRegion;
		}

		// Passes new value to function to determine if additional clipping
		// is required.
		private static void OnClipWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ClippingCanvas canvas = ( ClippingCanvas )d;
			// The callback runs before the new value can be read back reliably, so it passes the
			// new value from the event arguments and reads the other dimension from the property.
			DoClip( canvas, ( double )e.NewValue, canvas.ClipHeight );
		}

		// Passes new value to function to determine if additional clipping
		// is required.
		private static void OnClipHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ClippingCanvas canvas = ( ClippingCanvas )d;
			DoClip( canvas, canvas.ClipWidth, ( double )e.NewValue );
		}

		private void ClippingCanvasSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// A size change reapplies the same rectangle; the clip depends only on ClipWidth and
			// ClipHeight, never on the actual size.
			DoClip( this, this.ClipWidth, this.ClipHeight );
		}

		#endregion //Private

		#endregion //Methods
    }
}
