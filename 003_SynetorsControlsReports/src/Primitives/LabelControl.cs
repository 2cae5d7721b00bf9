using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Synetors.Controls.Reports.Primitives {
	/// <summary>
	/// <see cref="Primitives.LabelControl"/> represents Label Control
	/// </summary>
	public class LabelControl : Control
	{
		#region Constants
		/// <summary>
		/// Identifies the <see cref="Text"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LabelControl), null);

		/// <summary>
		/// Identifies the <see cref="HorizontalTextAlignment"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty HorizontalTextAlignmentProperty = DependencyProperty.Register("HorizontalTextAlignment", typeof(TextAlignment), typeof(LabelControl), null);

		/// <summary>
		/// Identifies the <see cref="VerticalTextAlignment"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty VerticalTextAlignmentProperty = DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(LabelControl), null);

		/// <summary>
		/// Identifies the <see cref="TextDecorations"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty TextDecorationsProperty = DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(LabelControl), null);

		/// <summary>
		/// Identifies the <see cref="ClipRectangle"/> Dependency Property.
		/// </summary>
		public static readonly DependencyProperty ClipRectangleProperty = DependencyProperty.Register("ClipRectangle", typeof(Rect), typeof(LabelControl), null);
		#endregion Constants

		#region Constructors
		/// <summary>
		/// Creates an instance of <see cref="LabelControl"/>
		/// </summary>
		public LabelControl()
			: base()
		{
			// Set the Default Style kind
			this.DefaultStyleKey = typeof(LabelControl);
			Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);
		}
		#endregion Constructors

		#region Properties

		#region Public

		#region Action
		/// <summary>
		/// Represents the Text to be displayed
		/// </summary>
		public string Text
		{
			get
			{
				return (string)this.GetValue(LabelControl.TextProperty);
			}
			set
			{
				this.SetValue(LabelControl.TextProperty, value);
			}
		}

		/// <summary>
		/// Horizontal text alignment.
		/// </summary>
		public TextAlignment HorizontalTextAlignment
		{
			get
			{
				return (TextAlignment)this.GetValue(LabelControl.HorizontalTextAlignmentProperty);
			}
			set
			{
				this.SetValue(LabelControl.HorizontalTextAlignmentProperty, value);
			}
		}

		/// <summary>
		/// Vertical text alignment
		/// </summary>
		public VerticalAlignment VerticalTextAlignment
		{
			get
			{
				return (VerticalAlignment)this.GetValue(LabelControl.VerticalTextAlignmentProperty);
			}
			set
			{
				this.SetValue(LabelControl.VerticalTextAlignmentProperty, value);
			}
		}

		/// <summary>
		/// Defines text decoration
		/// </summary>
		public TextDecorationCollection TextDecorations
		{
			get
			{
				return (TextDecorationCollection)this.GetValue(LabelControl.TextDecorationsProperty);
			}
			set
			{
				this.SetValue(LabelControl.TextDecorationsProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets the area to be rendered.
		/// </summary>
		public Rect ClipRectangle
		{
			get
			{
				return (Rect)this.GetValue(LabelControl.ClipRectangleProperty);
			}
			set
			{
				this.SetValue(LabelControl.ClipRectangleProperty, value);
			}
		}
		#endregion Action

		#endregion Public

		#endregion Properties

		#region Base class overrides
		/// <summary>
		/// Called before the Measure method
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The part name must match the template. If the part is missing or is not a TextBlock,
			// the height adjustment is skipped.
			var textBlock = this.GetTemplateChild("TEXTBLOCK_PART") as TextBlock;
			if (textBlock != null)
			{
				// The height is fixed on Loaded, when the TextBlock is in the visual tree and can
				// be measured.
				textBlock.Loaded += new RoutedEventHandler(OnTextBlockLoaded);
			}
		}
		#endregion Base class overrides

		#region Privates

		#region Events
		#region OnTextBlockLoaded
		/// <summary>
		/// Static, so the handler holds no reference to the control.
		/// </summary>
		static private void OnTextBlockLoaded(object sender, RoutedEventArgs args)
		{
			var textBlock = sender as TextBlock;
			if (textBlock != null)
			{
				// Detached first so the height is set once per TextBlock, even if Loaded fires
				// again. Removing with a new delegate works because delegates compare by method
				// and target.
				textBlock.Loaded -= new RoutedEventHandler(OnTextBlockLoaded);

				// Forces a layout pass so ActualHeight reflects the current text.
				textBlock.UpdateLayout();
				// Pins Height to the measured height plus vertical padding. For example,
				// ActualHeight 20 with Top 2 and Bottom 3 gives 25. Later text changes no longer
				// resize it.
				textBlock.Height = textBlock.ActualHeight + textBlock.Padding.Bottom + textBlock.Padding.Top;
			}
		}
		#endregion OnTextBlockLoaded
		#endregion Events

		#endregion Privates
	}
}
