using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Synetors.Models.Data;

using DataObject = Synetors.Models.Data.DataObject;
namespace Synetors.Controls.Reports.Primitives {
	/// <summary>
	/// Templated image element whose look comes from the style keyed by DefaultStyleKey. The
	/// properties are registered without metadata, so they default to default(T): Stretch.None and
	/// a zero-sized Rect at the origin. RenderExplicitly is a plain property and cannot be bound in
	/// the template.
	/// </summary>
	public class ImageView : Control
	{
		#region Constants
		/// <summary>
		/// Identifies the <see cref="Stretch"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageView), null);

		/// <summary>
		/// Identifies the <see cref="Model"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(DataObject), typeof(ImageView), null);

		/// <summary>
		/// Identifies the <see cref="ClipRectangle"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty ClipRectangleProperty = DependencyProperty.Register("ClipRectangle", typeof(Rect), typeof(ImageView), null);
		#endregion Constants

		#region Constructors
		/// <summary>
		/// Creates an instance of <see cref="ImageView"/>
		/// </summary>
		public ImageView()
		{
			// Set the Default Style kind
			this.DefaultStyleKey = typeof( ImageView );
			Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
		}
		#endregion Constructors

		#region Properties
		#region Action
		/// <summary>
		/// Gets/sets an <see cref="System.Windows.Media.Stretch"/> enumeration.
		/// </summary>
		public Stretch Stretch
		{
			get 
			{ 
				return (Stretch)this.GetValue(ImageView.StretchProperty); 
			}
			set 
			{ 
				this.SetValue(ImageView.StretchProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets the model
		/// </summary>
		public DataObject Model
		{
			get 
			{ 
				return (DataObject)this.GetValue(ImageView.ModelProperty); 
			}
			set 
			{ 
				this.SetValue(ImageView.ModelProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets the area to be rendered.
		/// </summary>
		public Rect ClipRectangle
		{
			get 
			{ 
				return (Rect)this.GetValue(ImageView.ClipRectangleProperty); 
			}
			set 
			{ 
				this.SetValue(ImageView.ClipRectangleProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets value determinig whether Visual Tree
		/// should be regenerated for every change.
		/// </summary>
		internal bool RenderExplicitly { get; set; }
		#endregion Action

		#endregion Properties
	}
}
