/*
 * Shows a semi-transparent watermark strip over the application's root visual.
 * TrialHelper.SetWatermark tries Load at once and, if the root visual is not yet available,
 * retries when the given element raises Loaded. Load builds a TrialControl, whose content is
 * parsed at run time from a XAML string, puts it in an open, non-interactive Popup and hands that
 * popup to WatermarkManager. The manager listens to the root's LayoutUpdated and SizeChanged
 * events and keeps the strip at the root's bottom edge and full width. A static flag makes calls
 * after the first successful Load create nothing.
 */
namespace Synetors
{
	#region Using directives

	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;

	#endregion // Using directives

	/// <summary>
	/// Trial control visualizer
	/// </summary>
	internal class TrialControl : ContentControl
	{
		#region Members

		/// <summary>
		/// _cc - for internal usage
		/// </summary>
		private readonly ContentControl _cc;

		#endregion //Members	
    
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="TrialControl"/> class.
		/// </summary>
		public TrialControl()
		{
			// Content alignment is set on both layers of the nesting: this control hosts _cc,
			// which hosts a Border holding the parsed XAML element.
			this.HorizontalContentAlignment = HorizontalAlignment.Center;
			this._cc = new ContentControl();
			this._cc.HorizontalContentAlignment = HorizontalAlignment.Center;
			// creating watermark block
			string xamlText = TrialControl.GetTrialWatermarkXaml();

            // XamlReader.Load parses the string into an element tree and returns its root, here
            // the Grid; malformed markup throws from Load, and the cast throws if the root were
            // not a FrameworkElement, either way out of this constructor.
            FrameworkElement fe = (FrameworkElement)XamlReader.Load(xamlText);
            // Aligns the fixed-width Grid to the right inside its Border.
            fe.HorizontalAlignment = HorizontalAlignment.Right;

            Border border = new Border();
			border.Child = fe;
			this._cc.Content = border;
			this.Content = this._cc;
			// Not hit-testable, so mouse input passes through the watermark to the elements
			// underneath.
			this.IsHitTestVisible = false;

			// This opacity multiplies with the opacities set inside the XAML, so the whole strip
			// stays partly see-through.
			this.Opacity = 0.6;
		}

		#endregion Constructor

		#region GetTrialWatermarkXaml

		/// <summary>
		/// Gets the trial watermark XAML.
		/// </summary>
		/// <returns>return value result</returns>
		private static string GetTrialWatermarkXaml()
		{
			// The root Grid must declare the presentation namespace and the x namespace, because
			// XamlReader.Load resolves element names and the {x:Null} extension only through those
			// declarations.
			string xamlText = "<Grid  ";
			xamlText += "              xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"";
			xamlText += "              xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";
			// Height 23 and Width 265 fix the strip's size inside the control.
			xamlText += "              Height=\"23\" Background=\"{x:Null}\" VerticalAlignment=\"Top\" Width=\"265\">";
			// Paths inside the Grid paint in document order, so each later Path is drawn over the
			// earlier ones; this first one is the lowest layer.
			xamlText += "         <Path Stretch=\"Fill\" Opacity=\"1\" Data=\"M 4.4449462890625,-0.4130859375 C4.4449462890625,-0.4130859375 226.79248046875,-0.4130859375 226.79248046875,-0.4130859375 229.247314453125,-0.4130859375 229.69403076171875,0.028564453125 229.69403076171875,2.4554443359375 229.69403076171875,2.4554443359375 229.75,19.25 229.75,19.25 229.75,21.677001953125 227.70391845703125,21 225.24908447265625,21 225.24908447265625,21 4.4449462890625,21 4.4449462890625,21 1.99005126953125,21 0,21.0325927734375 0,18.6055908203125 0,18.6055908203125 0,2.981201171875 0,2.981201171875 0,0.5543212890625 1.99005126953125,-0.4130859375 4.4449462890625,-0.4130859375 z\" UseLayoutRounding=\"False\" Fill=\"#7FF6F1F1\"/>";
			// The one-unit margin leaves the lower shape visible as a thin rim around this
			// gradient-filled copy.
			xamlText += "         <Path Margin=\"1\" Stretch=\"Fill\" Opacity=\"1\" Data=\"M 4.4449462890625,-0.4130859375 C4.4449462890625,-0.4130859375 226.79248046875,-0.4130859375 226.79248046875,-0.4130859375 229.247314453125,-0.4130859375 229.69403076171875,0.028564453125 229.69403076171875,2.4554443359375 229.69403076171875,2.4554443359375 229.75,19.25 229.75,19.25 229.75,21.677001953125 227.70391845703125,21 225.24908447265625,21 225.24908447265625,21 4.4449462890625,21 4.4449462890625,21 1.99005126953125,21 0,21.0325927734375 0,18.6055908203125 0,18.6055908203125 0,2.981201171875 0,2.981201171875 0,0.5543212890625 1.99005126953125,-0.4130859375 4.4449462890625,-0.4130859375 z\" UseLayoutRounding=\"False\">";
			xamlText += "             <Path.Fill>";
			xamlText += "                 <LinearGradientBrush StartPoint=\"0.2017278992961099,0\" EndPoint=\"0.2017278992961099,0.9959619032478476\">";
			xamlText += "                     <LinearGradientBrush.GradientStops>";
			xamlText += "                         <GradientStopCollection>";
			xamlText += "                             <GradientStop Color=\"#FF1f143a\" Offset=\"0\" /> <GradientStop Color=\"#FF2c1e53\" Offset=\"0.4462999999523163\" /> <GradientStop Color=\"#FF603094\" Offset=\"0.7354999780654907\" /> <GradientStop Color=\"#FFb734db\" Offset=\"1\" />";
			xamlText += "                         </GradientStopCollection>";
			xamlText += "                     </LinearGradientBrush.GradientStops>";
			xamlText += "                 </LinearGradientBrush>";
			xamlText += "             </Path.Fill>";
			xamlText += "         </Path>";
			// Margin 2,2,2,13 confines this gradient band to the upper part: 23 - 2 - 13 leaves 8
			// units of height.
			xamlText += "         <Path Margin=\"2,2,2,13\" Stretch=\"Fill\" Opacity=\"1\" Data=\"M 1,1 C1,1 229,1 229,1 229,1 229,8 229,8 229,8 1,8 1,8 1,8 1,1 1,1 z\" UseLayoutRounding=\"False\">";
			xamlText += "             <Path.Fill>";
			xamlText += "                 <LinearGradientBrush StartPoint=\"0.1552201655873081,-1.1066720145089286\" EndPoint=\"0.1552201655873081,1.2166399274553572\">";
			xamlText += "                     <LinearGradientBrush.GradientStops>";
			xamlText += "                         <GradientStopCollection>";
			xamlText += "                              <GradientStop Color=\"#FFffffff\" Offset=\"0\" /> <GradientStop Color=\"#00ffffff\" Offset=\"1\" />";
			xamlText += "                         </GradientStopCollection>";
			xamlText += "                     </LinearGradientBrush.GradientStops>";
			xamlText += "                 </LinearGradientBrush>";
			xamlText += "             </Path.Fill>";
			xamlText += "         </Path>";
			// A one-unit-high line placed at top margin 20, drawn at reduced opacity.
			xamlText += "         <Path  Margin=\"2,20,2,0\" HorizontalAlignment=\"Left\" VerticalAlignment=\"Top\" Height=\"1\" Width=\"261\" Stretch=\"Fill\" Opacity=\"0.2784313725490196\" Data=\"M 228,20 C228,20 228,19 228,19 228,19 2,19 2,19 2,19 2,20 2,20 2,20 228,20 228,20 z\" Fill=\"#ffffff\" UseLayoutRounding=\"False\" />";
			// A 13.87 by 13.744 white shape placed 6.029 from the left and 3.687 from the top, to
			// the left of the text, which starts at margin 22.
			xamlText += "         <Path Margin=\"6.029,3.687,0,0\" HorizontalAlignment=\"Left\" VerticalAlignment=\"Top\" Height=\"13.744\" Width=\"13.87\" Stretch=\"Fill\" Opacity=\"1\" Data=\"M 4,7 C4,5.3431396484375 5.3431396484375,4 7,4 8.6568603515625,4 10,5.3431396484375 10,7 10,8.6568603515625 8.6568603515625,10 7,10 5.3431396484375,10 4,8.6568603515625 4,7 zM 7,0 C6.3553466796875,0 5.301025390625,2.3828125 5.301025390625,2.3828125 5.301025390625,2.3828125 2.969970703125,1.23876953125 2.47607421875,1.6553955078125 1.9822998046875,2.072021484375 2.69805908203125,4.578857421875 2.69805908203125,4.578857421875 2.69805908203125,4.578857421875 0.180908203125,5.2088623046875 0.0689697265625,5.84716796875 -0.04296875,6.485595703125 2.1080322265625,7.9432373046875 2.1080322265625,7.9432373046875 2.1080322265625,7.9432373046875 0.5826416015625,10.0526123046875 0.90496826171875,10.614013671875 1.227294921875,11.17529296875 3.8070068359375,10.90185546875 3.8070068359375,10.90185546875 3.8070068359375,10.90185546875 3.987060546875,13.5035400390625 4.5928955078125,13.7252197265625 5.19873046875,13.9468994140625 7,12.0703125 7,12.0703125 7,12.0703125 8.80126953125,13.9468994140625 9.4071044921875,13.7252197265625 10.012939453125,13.5035400390625 10.1929931640625,10.90185546875 10.1929931640625,10.90185546875 10.1929931640625,10.90185546875 12.772705078125,11.17529296875 13.09503173828125,10.614013671875 13.4173583984375,10.0526123046875 11.8919677734375,7.9432373046875 11.8919677734375,7.9432373046875 11.8919677734375,7.9432373046875 14.04296875,6.485595703125 13.9310302734375,5.84716796875 13.819091796875,5.2088623046875 11.30194091796875,4.578857421875 11.30194091796875,4.578857421875 11.30194091796875,4.578857421875 12.0177001953125,2.072021484375 11.52392578125,1.6553955078125 11.030029296875,1.23876953125 8.698974609375,2.3828125 8.698974609375,2.3828125 8.698974609375,2.3828125 7.6446533203125,0 7,0 z\" Fill=\"#ffffff\" UseLayoutRounding=\"False\" />";
			xamlText += "         <Path Margin=\"2,2,0,0\" HorizontalAlignment=\"Left\"  Height=\"18\" Width=\"1\" Stretch=\"Fill\" Opacity=\"0.2784313725490196\" Data=\"M 228.01324462890625,1 C228.01324462890625,1 229,1 229,1 229,1 229,19 229,19 229,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,1 228.01324462890625,1 z\" UseLayoutRounding=\"False\">";
			xamlText += "             <Path.Fill>";
			xamlText += "                 <LinearGradientBrush StartPoint=\"0,0\"  EndPoint=\"0,1.0818277994791667\">";
			xamlText += "                     <LinearGradientBrush.GradientStops>";
			xamlText += "                         <GradientStopCollection>";
			xamlText += "                             <GradientStop Color=\"#16ffffff\" Offset=\"0\" /> <GradientStop Color=\"#FFffffff\" Offset=\"1\" />";
			xamlText += "                         </GradientStopCollection>";
			xamlText += "                     </LinearGradientBrush.GradientStops>";
			xamlText += "                 </LinearGradientBrush>";
			xamlText += "             </Path.Fill>";
			xamlText += "         </Path>";
			// This line and the next sit side by side at left margins 23 and 24, with different
			// gradients and opacities, between the small shape and the text.
			xamlText += "         <Path Margin=\"23,2,0,0\" HorizontalAlignment=\"Left\" VerticalAlignment=\"Top\" Height=\"18\" Width=\"1\" Stretch=\"Fill\" Opacity=\"0.3\" Data=\"M 228.01324462890625,1 C228.01324462890625,1 229,1 229,1 229,1 229,19 229,19 229,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,1 228.01324462890625,1 z\" UseLayoutRounding=\"False\">";
			xamlText += "             <Path.Fill>";
			xamlText += "                 <LinearGradientBrush StartPoint=\"0,0\"  EndPoint=\"0,1.0818277994791667\">";
			xamlText += "                     <LinearGradientBrush.GradientStops>";
			xamlText += "                         <GradientStopCollection>";
			xamlText += "                             <GradientStop Color=\"#FFFFFBFB\" Offset=\"0\" /> <GradientStop Color=\"#FFffffff\" Offset=\"1\" />";
			xamlText += "                         </GradientStopCollection>";
			xamlText += "                     </LinearGradientBrush.GradientStops>";
			xamlText += "                 </LinearGradientBrush>";
			xamlText += "             </Path.Fill>";
			xamlText += "         </Path>";
			xamlText += "         <Path Margin=\"24,2,0,0\" HorizontalAlignment=\"Left\" VerticalAlignment=\"Top\" Height=\"18\" Width=\"1\" Stretch=\"Fill\" Opacity=\"0.5\" Data=\"M 228.01324462890625,1 C228.01324462890625,1 229,1 229,1 229,1 229,19 229,19 229,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,1 228.01324462890625,1 z\" UseLayoutRounding=\"False\">";
			xamlText += "             <Path.Fill>";
			xamlText += "                 <LinearGradientBrush StartPoint=\"0,0\"  EndPoint=\"0,1.0818277994791667\">";
			xamlText += "                     <LinearGradientBrush.GradientStops>";
			xamlText += "                         <GradientStopCollection>";
			xamlText += "                             <GradientStop Color=\"#C8343333\" Offset=\"0\" /> <GradientStop Color=\"#FF272727\" Offset=\"1\" />";
			xamlText += "                         </GradientStopCollection>";
			xamlText += "                     </LinearGradientBrush.GradientStops>";
			xamlText += "                 </LinearGradientBrush>";
			xamlText += "             </Path.Fill>";
			xamlText += "         </Path>";
			// The only part not fixed in the string: the value of SR.TrialVersion is inserted into
			// a quoted Text attribute, so it must not contain characters that end the quote or
			// break the markup, or Load will fail to parse.
			xamlText += "         <TextBlock FontSize=\"11.667\" Foreground=\"#E5FFFBFB\" TextWrapping=\"Wrap\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\" Margin=\"22,0,0,0\"><Run Text=\"Synetors NetAdvantage \"/><Run FontWeight=\"Bold\" Text=\"" + Synetors.Reports.SR.TrialVersion + "\"/></TextBlock>";
			// A right-aligned copy of the earlier left-aligned thin vertical line.
			xamlText += "         <Path Margin=\"2,2,2,0\" HorizontalAlignment=\"Right\" VerticalAlignment=\"Top\" Height=\"18\" Width=\"1\" Stretch=\"Fill\" Opacity=\"0.2784313725490196\" Data=\"M 228.01324462890625,1 C228.01324462890625,1 229,1 229,1 229,1 229,19 229,19 229,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,19 228.01324462890625,1 228.01324462890625,1 z\" UseLayoutRounding=\"False\">";
			xamlText += "             <Path.Fill>";
			xamlText += "                 <LinearGradientBrush StartPoint=\"0,0\"  EndPoint=\"0,1.0818277994791667\">";
			xamlText += "                     <LinearGradientBrush.GradientStops>";
			xamlText += "                         <GradientStopCollection>";
			xamlText += "                             <GradientStop Color=\"#16ffffff\" Offset=\"0\" /> <GradientStop Color=\"#FFffffff\" Offset=\"1\" />";
			xamlText += "                         </GradientStopCollection>";
			xamlText += "                     </LinearGradientBrush.GradientStops>";
			xamlText += "                 </LinearGradientBrush>";
			xamlText += "             </Path.Fill>";
			xamlText += "         </Path>";
			xamlText += "     </Grid>";

			// The markup is rebuilt on every TrialControl construction.
			return xamlText;
		}

		#endregion //GetTrialWatermarkXaml
	}

    /// <summary>
    /// Trial helper
    /// </summary>
    internal static class TrialHelper
    {

        #region Class Members

        /// <summary>
        /// _alreadySet
        /// </summary>
        private static bool _alreadySet = false;

        #endregion //Class Members	
    
        #region SetWatermark

		/// <summary>
		/// Sets the watermark.
		/// </summary>
		/// <param name="parent">The parent.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Trial warnings should not affect program flow.")]
		public static void SetWatermark(FrameworkElement parent)
        {
			// Any exception from Load or from hooking the event, such as a null parent, is
			// swallowed so the watermark never interrupts the caller.
			try
			{
				// Load succeeds only when Application.Current.RootVisual is already a
				// FrameworkElement; otherwise _alreadySet stays false and the check below applies.
				Load();
				// we can't be sure that the page is already loaded
				if (!_alreadySet)
				{
					// Retries when the parent is loaded, by which time the root visual may have
					// been assigned; if Load already succeeded, no handler is attached.
					parent.Loaded += new RoutedEventHandler(ParentLoaded);
				}
			}
			catch { }
        }

        /// <summary>
        /// Parents the loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private static void ParentLoaded(object sender, RoutedEventArgs e)
        {
            // Load checks _alreadySet itself, so if another call already created the watermark
            // this does nothing; the handler is then removed, so this parent schedules no further
            // retry, and removing a freshly created delegate works because delegates to the same
            // static method compare equal.
            Load();

            (sender as FrameworkElement).Loaded -= new RoutedEventHandler(ParentLoaded);
        }

        #endregion //SetWatermark

        #region Load private method

		/// <summary>
		/// Loads this instance.
		/// </summary>
		private static void Load()
		{
			// get the root and check that trial info is not exist
			if (!_alreadySet)
			{
				// RootVisual is null until the application assigns it, and the as-cast also gives
				// null for a root that is not a FrameworkElement; in both cases nothing is created
				// and the flag stays false so a later call can retry.
				FrameworkElement root = Application.Current.RootVisual as FrameworkElement;

				if (root != null)
				{
					TrialControl tc = new TrialControl();
					// A Popup renders above the normal visual tree; IsOpen shows it at once and
					// disabling hit testing keeps it from taking input.
					System.Windows.Controls.Primitives.Popup watermark =
						new System.Windows.Controls.Primitives.Popup
						{
							Child = tc,
							IsOpen = true,
							IsHitTestVisible = false
						};

					// Hands the popup over; Load keeps no reference to it or to the manager.
					WatermarkManager.Add(watermark);

					// Set only after the popup exists, so every later Load, whether from
					// SetWatermark or ParentLoaded, skips creation.
					_alreadySet = true;
				}
			}
		}

		#endregion //Load private method

		#region WatermarkManager class

		/// <summary>
		/// Ties one Popup to the root visual's layout events and repositions it whenever they fire.
		/// </summary>
		private class WatermarkManager
		{
			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="WatermarkManager"/> class.
			/// </summary>
			/// <param name="pop">The pop.</param>
			private WatermarkManager(System.Windows.Controls.Primitives.Popup pop)
			{
				// Pop is stored before subscribing, so the handlers find it set.
				this.Pop = pop;
				// The root is read again here; if it is null, no events are hooked and the popup
				// is never repositioned.
				FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
				if (root != null)
				{
					// LayoutUpdated follows any layout pass, including one that changes the
					// watermark's own ActualHeight, and SizeChanged follows resizing of the root;
					// one handler serves both because a method taking EventArgs converts to both
					// delegate types.
					root.LayoutUpdated += new EventHandler(this.NeedUpdateHandler);
					root.SizeChanged += new SizeChangedEventHandler(this.NeedUpdateHandler);
				}
			}

			#endregion //Constructor	

			#region Add

			/// <summary>
			/// Adds the specified pop.
			/// </summary>
			/// <param name="pop">The pop.</param>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Synetors.TrialHelper+WatermarkManager",
				Justification = "The result is not needed.")]
			internal static void Add(System.Windows.Controls.Primitives.Popup pop)
			{
				// The instance is not stored; the root's event handlers reference it, which keeps
				// it alive and its repositioning active.
				new TrialHelper.WatermarkManager(pop);
			}

			#endregion //Add

			#region Properties

			/// <summary>
			/// Gets or sets the pop.
			/// </summary>
			/// <value>The pop.</value>
			private System.Windows.Controls.Primitives.Popup Pop { get; set; }

			#endregion //Properties	

			#region NeedUpdateHandler

			/// <summary>
			/// Needs the update handler.
			/// </summary>
			/// <param name="sender">The sender.</param>
			/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
			private void NeedUpdateHandler(object sender, EventArgs e)
			{
				// The sender and arguments are unused because FixLayout reads the current sizes
				// directly.
				this.FixLayout();
			}

			#endregion //NeedUpdateHandler

			#region FixLayout

			/// <summary>
			/// Fixes the layout.
			/// </summary>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Trial warnings should not affect program flow.")]
			private void FixLayout()
			{
				if (this.Pop == null)
				{
					return;
				}

				// Both the popup child and the root are read afresh on each call, since either may
				// have changed; if either is missing or not a FrameworkElement, nothing is moved.
				FrameworkElement child = this.Pop.Child as FrameworkElement;
				FrameworkElement root = Application.Current.RootVisual as FrameworkElement;

				if (root != null && child != null)
				{
					// Failures while repositioning are swallowed, so they never reach whatever
					// raised the layout event.
					try
					{
						// Horizontal offset 0 keeps the strip at the left edge; with the width set
						// below it spans the root.
						double x = 0;

						// Each property is written only when it differs, because this runs on
						// every LayoutUpdated and a write that changes layout would start another
						// pass and raise the event again.
						if (this.Pop.HorizontalOffset != x)
						{
							this.Pop.HorizontalOffset = x;
						}

						// Puts the child's bottom at the root's bottom: for a root 600 high and a
						// child 23 high, y is 577. Before the child is measured its ActualHeight
						// is 0, so y first equals the full root height and is corrected on a later
						// layout event.
						double y = root.ActualHeight - child.ActualHeight;

						if (this.Pop.VerticalOffset != y)
						{
							this.Pop.VerticalOffset = y;
						}

						// Stretches the TrialControl to the root's width, for example 1024 for a
						// root 1024 wide; the alignments set in its constructor then place the
						// fixed-width Grid inside that width.
						if (child.Width != root.ActualWidth)
						{
							child.Width = root.ActualWidth;
						}
					} catch { }
				}
			}

			#endregion //FixLayout

		}

		#endregion //WatermarkManager class
    }
}
