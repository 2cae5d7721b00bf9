/*
 * Shows its content as a popup dialog that covers the host surface and can be placed beside a
 * chosen element, while a stack of open dialogs shared by every instance tracks which one is on
 * top. Setting IsOpen drives the whole lifecycle: the change handler calls GotoOpenedState or
 * GotoClosedState, but both act only once OnApplyTemplate has run and Loaded has fired, and a
 * request made earlier is remembered and replayed by GotoInitialState. On the first opening,
 * InitializeInnerParts moves the dialog's content into a wrapper grid and the template root's
 * content into the popup. UpdatePositioning and TryPlaceOnPreferredPlace then set alignment and
 * margins from the target element's bounds. Optional Open and Close storyboards delay the Opened
 * event and the final popup close, and focus is moved into the dialog on open and handed back on
 * close.
 */
namespace Synetors.Controls.Reports.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// The template must contain a ContentControl named Root; OnApplyTemplate throws without it,
    /// and both the content and the Open and Close storyboard resources are taken from that part.
    /// </summary>
    [TemplatePart(Name=DialogRoot, Type=typeof(ContentControl))]
    public class OverflowDialog : ContentControl
    {
        /// <summary>
        /// Names looked up in the template: the Root part, and the keys of the two storyboards in
        /// that part's resources.
        /// </summary>
        private const string DialogRoot = "Root";
        private const string CloseStoryboardName = "Close";
        private const string OpenStoryboardName = "Open";
        /// <summary>
        /// One hour, used as a seek target meant to lie past the end of both storyboards, so that
        /// Begin followed by Seek puts an animation straight into its final state when transitions
        /// are off or on the silent first close.
        /// </summary>
        private static readonly TimeSpan __EndTimeSpan = new TimeSpan(1, 0, 0);
        /// <summary>
        /// Shared by every dialog in the application and kept in opening order, so the last entry
        /// is the topmost dialog; escape routing, z-order events and GetModalOnTop all rely on that
        /// order.
        /// </summary>
        private static readonly List<OverflowDialog> __OpenDialogs = new List<OverflowDialog >();
        /// <summary>
        /// Backing delegates for the instance events below; OnKeyDown and the z-order helpers
        /// invoke these fields on other dialogs in the stack, not only on this one.
        /// </summary>
        private EventHandler<ZOrderChangedEventArgs> _zOrderChanged;
        private EventHandler _opened;
        private EventHandler _closed;
        private EventHandler _opening;
        private EventHandler<ClosingEventArgs> _closing;
        private KeyEventHandler _escape;
        private SizeChangedEventHandler _dialogSizeChanged;
        /// <summary>
        /// Created in OnApplyTemplate, so every member that uses it needs the template applied
        /// first.
        /// </summary>
        private PopupWrapper _popup;
        /// <summary>
        /// Control that had focus when this dialog opened; Close gives focus back to it and then
        /// clears it.
        /// </summary>
        private Control _previouslyFocusedControl;
        /// <summary>
        /// Set when IsOpen turns true before both the template and Loaded are in place, so
        /// GotoInitialState can open the dialog later; a close request in that window clears it
        /// again.
        /// </summary>
        private bool _openAutomatically;
        /// <summary>
        /// The two readiness flags; opening, closing and positioning do nothing until both are
        /// true.
        /// </summary>
        private bool _templateAlreadyApplied;
        private bool _modalAlreadyLoaded;
        /// <summary>
        /// Visual parent looked up once on the first opening; _hasNoParent records a null result so
        /// the lookup is not repeated.
        /// </summary>
        private DependencyObject _parent;
        private bool _hasNoParent;
        private ContentControl _dialogRoot;
        /// <summary>
        /// Stretching grid built by InitializeInnerParts that holds the template root's content and
        /// becomes the popup content; while it is null the inner parts have not been built.
        /// </summary>
        private FrameworkElement _background;
        /// <summary>
        /// Grid that wraps the user's content and becomes this control's Content; its Margin is
        /// what places the dialog next to the target.
        /// </summary>
        private Grid _contentWrapper;
        /// <summary>
        /// Canvas that replaces the wrapper as Content once positioning runs; it is created on
        /// first need.
        /// </summary>
        private Canvas _chromeUnclip;
        /// <summary>
        /// The original Content, captured just before it is moved into the wrapper.
        /// </summary>
        private UIElement _userDefinedContent;
        /// <summary>
        /// Placement inputs stored by SetRelativePositionedElement: the target element, the arrow
        /// sizes added to the room checks, and the preferred sides, which are tried in order.
        /// </summary>
        private FrameworkElement _relativeTo;
        private double _arrowMargin;
        private Storyboard _open;
        private Storyboard _close;
        private Placement[] _preferredPlace;
        private double _arrowHeight;
        /// <summary>
        /// Set just before a focus loss closes the dialog so that the Closing event can report the
        /// cause; RaiseClosing resets it.
        /// </summary>
        private bool _closedByFocusLost;
        /// <summary>
        /// True when RaiseOpened managed to focus a TextBox in the content; Close then restores the
        /// earlier focus even when AutoSetFocus is off.
        /// </summary>
        private bool _focusSet;

        /// <summary>
        /// Extra space kept around the content, counted twice in the room checks of
        /// TryPlaceOnPreferredPlace; with no metadata it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ExternalChromeMarginProperty = DependencyProperty.Register("ExternalChromeMargin", typeof(int), typeof(OverflowDialog), null);
        /// <summary>
        /// Drives opening and closing through IsOpenChanged, which runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(OverflowDialog), new PropertyMetadata(IsOpenChanged));
        /// <summary>
        /// When false, the storyboards are started and at once sought to their end, so the dialog
        /// appears or disappears without animation.
        /// </summary>
        public static readonly DependencyProperty UseTransitionsProperty = DependencyProperty.Register("UseTransitions", typeof(bool), typeof(OverflowDialog), new PropertyMetadata(true));
        public static readonly DependencyProperty CloseOnFocusLostProperty = DependencyProperty.Register("CloseOnFocusLost", typeof(bool), typeof(OverflowDialog), new PropertyMetadata(false, CloseOnFocusLostPropertyChanged));
        /// <summary>
        /// Defaults to false; when true, OnMouseLeftButtonDown closes the open dialog.
        /// </summary>
        public static readonly DependencyProperty CloseOnMouseLeftButtonDownProperty = DependencyProperty.Register("CloseOnMouseLeftButtonDown", typeof(bool), typeof(OverflowDialog), null);
        /// <summary>
        /// When true and no TextBox in the content takes focus, the popup itself is focused on
        /// opening; the earlier focus is restored on close.
        /// </summary>
        public static readonly DependencyProperty AutoSetFocusProperty = DependencyProperty.Register("AutoSetFocus", typeof(bool), typeof(OverflowDialog), new PropertyMetadata(true));

        /// <summary>
        /// Raised for every dialog instance, right after that dialog's own Opening event.
        /// </summary>
        public static event EventHandler PopupOpening;

        /// <summary>
        /// Raised for every dialog instance after its Closing event; unlike Closing it carries no
        /// focus-loss flag.
        /// </summary>
        public static event EventHandler PopupClosing;

        /// <summary>
        /// Reports whether this dialog has just become, or stopped being, the topmost entry of the
        /// open stack.
        /// </summary>
        public event EventHandler<ZOrderChangedEventArgs> ZOrderChanged
        {
            add
            {
                this._zOrderChanged = (EventHandler<ZOrderChangedEventArgs>)Delegate.Combine(this._zOrderChanged, value);
            }

            remove
            {
                this._zOrderChanged = (EventHandler<ZOrderChangedEventArgs>)Delegate.Remove(this._zOrderChanged, value);
            }
        }

        public event EventHandler Opened
        {
            add
            {
                this._opened = (EventHandler)Delegate.Combine(this._opened, value);
            }

            remove
            {
                this._opened = (EventHandler)Delegate.Remove(this._opened, value);
            }
        }

        public event EventHandler Closed
        {
            add
            {
                this._closed = (EventHandler)Delegate.Combine(this._closed, value);
            }

            remove
            {
                this._closed = (EventHandler)Delegate.Remove(this._closed, value);
            }
        }

        public event EventHandler Opening
        {
            add
            {
                this._opening = (EventHandler)Delegate.Combine(this._opening, value);
            }

            remove
            {
                this._opening = (EventHandler)Delegate.Remove(this._opening, value);
            }
        }

        public event EventHandler<ClosingEventArgs> Closing
        {
            add
            {
                this._closing = (EventHandler<ClosingEventArgs>)Delegate.Combine(this._closing, value);
            }

            remove
            {
                this._closing = (EventHandler<ClosingEventArgs>)Delegate.Remove(this._closing, value);
            }
        }

        /// <summary>
        /// Handlers attached here can also receive Escape presses from other dialogs: OnKeyDown
        /// offers the key to the topmost dialog in the stack that has a handler.
        /// </summary>
        public event KeyEventHandler Escape
        {
            add
            {
                this._escape = (KeyEventHandler)Delegate.Combine(this._escape, value);
            }

            remove
            {
                this._escape = (KeyEventHandler)Delegate.Remove(this._escape, value);
            }
        }

        /// <summary>
        /// Raised after the popup background changes size and the dialog has already been
        /// repositioned.
        /// </summary>
        public event SizeChangedEventHandler DialogSizeChanged
        {
            add
            {
                this._dialogSizeChanged = (SizeChangedEventHandler)Delegate.Combine(this._dialogSizeChanged, value);
            }

            remove
            {
                this._dialogSizeChanged = (SizeChangedEventHandler)Delegate.Remove(this._dialogSizeChanged, value);
            }
        }

        /// <summary>
        /// Template application and Loaded are the two events that must both occur before the
        /// dialog can open; the Loaded handler marks the second one.
        /// </summary>
        public OverflowDialog()
        {
            this.DefaultStyleKey = typeof(OverflowDialog);
            Synetors.Controls.Charts.GenericTheme.ApplyDefaultTemplate(this);

            this.LayoutUpdated += this.OnLayoutUpdated;
            this.Loaded += this.OnLoaded;
        }

        /// <summary>
        /// Closing a dialog can remove it from the shared list, so the loop runs over a copy.
        /// Dialogs that are not yet ready only drop a pending open request.
        /// </summary>
        public static void CloseAllOpenedDialogs()
        {
            if (__OpenDialogs.Count == 0)
            {
                return;
            }

            OverflowDialog[] array = new OverflowDialog[__OpenDialogs.Count];
            __OpenDialogs.CopyTo(array);

            foreach (OverflowDialog dialog in array)
            {
                dialog.IsOpen = false;
            }
        }

        /// <summary>
        /// Both dialogs must be in the open stack, or InvalidOperationException is thrown; passing
        /// the same dialog twice also throws, because the else branch then never records the second
        /// index.
        /// </summary>
        public static OverflowDialog GetModalOnTop(OverflowDialog first, OverflowDialog second)
        {
            if (first == null)
            {
                throw new ArgumentNullException("first");
            }

            if (second == null)
            {
                throw new ArgumentNullException("second");
            }

            int indexFirst = -1;
            int indexSecond = -1;

            for (int i = 0; i < __OpenDialogs.Count; i++)
            {
                if (__OpenDialogs[i] == first)
                {
                    indexFirst = i;
                }
                else if (__OpenDialogs[i] == second)
                {
                    indexSecond = i;
                }
            }

            if (indexFirst == -1 || indexSecond == -1)
            {
                throw new InvalidOperationException("The modal dialog is not in the dialog collection.");
            }

            // A smaller index means the dialog was opened earlier, so the dialog with the larger
            // index is on top. If first sits at index 2 and second at index 0, first is returned.
            return indexFirst > indexSecond ? first : second;
        }

        /// <summary>
        /// Scans from the oldest dialog, so when the element sits inside nested dialogs the
        /// earliest-opened match is returned; null when no open dialog contains it.
        /// </summary>
        public static OverflowDialog GetModalDialogFor(FrameworkElement element)
        {
            for (int i = 0; i < __OpenDialogs.Count; i++)
            {
                if (__OpenDialogs[i].IsInsideDialog(element))
                {
                    return __OpenDialogs[i];
                }
            }

            return null;
        }

        /// <summary>
        /// True when the element is the popup's inner element or has it as a visual ancestor. The
        /// popup is made in OnApplyTemplate, so the template must have been applied before this is
        /// called.
        /// </summary>
        public bool IsInsideDialog(FrameworkElement element)
        {
            if (element == this._popup.InnerElement)
            {
                return true;
            }

            IEnumerable<FrameworkElement> ancestors = element.GetVisualAncestors();

            foreach (FrameworkElement item in ancestors)
            {
                if (item == this._popup.InnerElement)
                {
                    return true;
                }
            }

            return false;
        }

        public void FocusPopup()
        {
            this._popup.Focus();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._dialogRoot = this.GetTemplateChild(DialogRoot) as ContentControl;

            if (this._dialogRoot == null)
            {
                throw new ArgumentException(SR.MissingMainPanelErrorMsg);
            }

            // The root part is hidden outside the designer; InitializeInnerParts later moves its
            // content into the popup, so it is never shown in place.
            if (!DesignerProperties.GetIsInDesignMode(this._dialogRoot))
            {
                this._dialogRoot.Visibility = Visibility.Collapsed;
            }

            // Setting the flag right after creating the popup makes the template half of the
            // readiness check true.
            var popup = new Popup();
            this._popup = new PopupWrapper(popup);
            this._templateAlreadyApplied = true;
            // Both storyboards are optional; without an Open storyboard, opening raises Opened at
            // once and closing calls Close directly.
            this._open = this._dialogRoot.Resources[OpenStoryboardName] as Storyboard;

            if (this._open != null)
            {
                this._open.Completed += this.OpenStoryboardComplete;
            }

            this._close = this._dialogRoot.Resources[CloseStoryboardName] as Storyboard;

            if (this._close != null)
            {
                this._close.Completed += this.CloseStoryboardComplete;
            }

            // Opens the dialog or silently closes it if Loaded has already fired; otherwise
            // OnLoaded does it later.
            this.GotoInitialState();
        }

        /// <summary>
        /// No preferred placements are passed, so params supplies an empty array and
        /// TryPlaceOnPreferredPlace keeps the current alignment and margin; the arrow sizes are set
        /// to zero.
        /// </summary>
        public void SetRelativePositionedElement(FrameworkElement element)
        {
            this.SetRelativePositionedElement(element, 0, 0);
        }

        public FrameworkElement PlacementTarget
        {
            get;
            set;
        }

        /// <summary>
        /// Null until the first opening has moved the content into the wrapper.
        /// </summary>
        public UIElement InnerElement
        {
            get
            {
                return this._userDefinedContent;
            }
        }

        public int ExternalChromeMargin
        {
            get
            {
                return (int)this.GetValue(ExternalChromeMarginProperty);
            }

            set
            {
                this.SetValue(ExternalChromeMarginProperty, value);
            }
        }

        public bool UseTransitions
        {
            get
            {
                return (bool)this.GetValue(UseTransitionsProperty);
            }

            set
            {
                this.SetValue(UseTransitionsProperty, value);
            }
        }

        public bool IsOpen
        {
            get
            {
                return (bool)this.GetValue(IsOpenProperty);
            }

            set
            {
                this.SetValue(IsOpenProperty, value);
            }
        }

        public bool CloseOnFocusLost
        {
            get
            {
                return (bool)this.GetValue(CloseOnFocusLostProperty);
            }

            set
            {
                this.SetValue(CloseOnFocusLostProperty, value);
            }
        }

        public bool CloseOnMouseLeftButtonDown
        {
            get
            {
                return (bool)this.GetValue(CloseOnMouseLeftButtonDownProperty);
            }

            set
            {
                this.SetValue(CloseOnMouseLeftButtonDownProperty, value);
            }
        }

        public bool AutoSetFocus
        {
            get
            {
                return (bool)this.GetValue(AutoSetFocusProperty);
            }

            set
            {
                this.SetValue(AutoSetFocusProperty, value);
            }
        }

        /// <summary>
        /// Host-level values used to size the popup and to limit placement to the visible area.
        /// </summary>
        private static UIElement RootVisual
        {
            get
            {
                return Application.Current.RootVisual;
            }
        }

        private static double HostActualWidth
        {
            get
            {
                return Application.Current.Host.Content.ActualWidth;
            }
        }

        private static double HostActualHeight
        {
            get
            {
                return Application.Current.Host.Content.ActualHeight;
            }
        }

        /// <summary>
        /// Turning the option on while the dialog is open and focus is outside it moves focus into
        /// the popup, so that a later focus loss can close it; AutoSetFocus false prevents this.
        /// </summary>
        private static void CloseOnFocusLostPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (OverflowDialog)d;
            bool value = (bool)e.NewValue;

            if (value && dialog.IsOpen && !dialog.IsFocusInsidePopup() && dialog.AutoSetFocus)
            {
                dialog.FocusPopup();
            }
        }

        private static void IsOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            OverflowDialog sheet = (OverflowDialog)sender;
            bool isOpen = (bool)args.NewValue;

            if (isOpen)
            {
                sheet.GotoOpenedState();
            }
            else
            {
                sheet.GotoClosedState(false);
            }
        }

        /// <summary>
        /// Depth-first in child order, and each node is tested before its depth limit is checked,
        /// so with maxDepth 15 every node from depth 0 to depth 15 below the start is examined.
        /// Returns the first TextBox met, or null.
        /// </summary>
        private static TextBox FindTextBoxRecursive(int maxDepth, DependencyObject node)
        {
            TextBox result = node as TextBox;

            if (result != null)
            {
                return result;
            }

            int numberOfChildren = VisualTreeHelper.GetChildrenCount(node);

            if (numberOfChildren == 0 || maxDepth == 0)
            {
                return null;
            }

            for (int n = 0; n < numberOfChildren; n++)
            {
                result = FindTextBoxRecursive(maxDepth - 1, VisualTreeHelper.GetChild(node, n));

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// The inputs are stored first, so a call made before the first opening still takes effect
        /// later. Once the wrapper exists, a null element centres the content and any other element
        /// repositions it at once.
        /// </summary>
        private void SetRelativePositionedElement(FrameworkElement element, double chromeMargin, double chromeHeight, params Placement[] preferredPlace)
        {
            this._preferredPlace = preferredPlace;
            this._relativeTo = element;
            this._arrowMargin = chromeMargin;
            this._arrowHeight = chromeHeight;

            if (this._contentWrapper == null)
            {
                return;
            }

            if (this._relativeTo == null)
            {
                this._contentWrapper.HorizontalAlignment = HorizontalAlignment.Center;
                this._contentWrapper.VerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                this.UpdatePositioning();
            }
        }

        /// <summary>
        /// Null when the dialog has never opened, since the content is captured only on the first
        /// opening.
        /// </summary>
        private TextBox FindFirstTextBox()
        {
            if (this._userDefinedContent == null)
            {
                return null;
            }

            return FindTextBoxRecursive(15, this._userDefinedContent);
        }

        /// <summary>
        /// Repositions first, so DialogSizeChanged handlers see the new placement.
        /// </summary>
        private void PopupSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdatePositioning();

            if (this._dialogSizeChanged != null)
            {
                this._dialogSizeChanged(this, e);
            }
        }

        private void UpdatePositioning()
        {
            // Acts only while open, after the template and inner parts exist, and with a target
            // element set; in every other case the current layout is kept.
            if (!this.IsOpen || !this._templateAlreadyApplied || this._background == null)
            {
                return;
            }

            FrameworkElement placeFrom = this._relativeTo;

            if (placeFrom == null)
            {
                return;
            }

            // TransformToVisual throws when the target is not connected to the root visual's tree;
            // positioning is then skipped.
            GeneralTransform gt;

            try
            {
                gt = placeFrom.TransformToVisual(RootVisual);
            }
            catch (InvalidOperationException)
            {
                return;
            }
            catch (ArgumentException)
            {
                return;
            }

            this.InitializeInnerParts();
            // Target bounds in root coordinates; every offset below is measured from this
            // rectangle.
            Rect relativeTo = gt.TransformBounds(new Rect(0, 0, placeFrom.ActualWidth, placeFrom.ActualHeight));

            // Anchoring the wrapper top-left and updating layout makes its ActualWidth and
            // ActualHeight current before they are used to place it.
            this._contentWrapper.HorizontalAlignment = HorizontalAlignment.Left;
            this._contentWrapper.VerticalAlignment = VerticalAlignment.Top;
            this._contentWrapper.UpdateLayout();

            // May change this control's own HorizontalAlignment, VerticalAlignment and Margin,
            // which the switches below then read as the side and gaps to use.
            this.TryPlaceOnPreferredPlace(relativeTo);

            double dx = 0;  //relative to 'relativeTo'
            double dy = 0;
            double xCorrection = 0;
            double yCorrection = 0;

            // dx puts the wrapper edge against the target and xCorrection adds the gap from
            // Margin. Example: Right alignment, target X 100 and width 50, Margin.Left 10 give a
            // left edge of 100 + 10 + 50 = 160; Center with wrapper width 200 gives dx = (50 -
            // 200) / 2 = -75, so with no margin the left edge is 25.
            switch (this.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    xCorrection = -this.Margin.Right;
                    dx = -this._contentWrapper.ActualWidth;
                    break;

                case HorizontalAlignment.Right:
                    xCorrection = this.Margin.Left;
                    dx = relativeTo.Width;
                    break;

                case HorizontalAlignment.Stretch:
                    dx = this.Margin.Left;
                    break;

                case HorizontalAlignment.Center:
                    xCorrection = this.Margin.Left - this.Margin.Right;
                    dx = (relativeTo.Width - this._contentWrapper.ActualWidth) / 2;
                    break;
            }

            // Same scheme vertically: Bottom puts the wrapper below the target, Top puts it above
            // by its own height, Center centres it, and Stretch uses Margin.Top alone.
            switch (this.VerticalAlignment)
            {
                case VerticalAlignment.Bottom:
                    yCorrection = this.Margin.Top;
                    dy = relativeTo.Height;
                    break;

                case VerticalAlignment.Top:
                    dy = -this._contentWrapper.ActualHeight;
                    yCorrection = -this.Margin.Bottom;
                    break;

                case VerticalAlignment.Stretch:
                    dy = this.Margin.Top;
                    break;

                case VerticalAlignment.Center:
                    yCorrection = this.Margin.Top - this.Margin.Bottom;
                    dy = (relativeTo.Height - this._contentWrapper.ActualHeight) / 2;
                    break;
            }

            // On the first positioned pass the wrapper moves into a Canvas, which neither
            // stretches nor aligns its children, so the Margin set below acts as an absolute
            // offset.
            if (this.Content == this._contentWrapper)
            {
                if (this._chromeUnclip == null)
                {
                    this._chromeUnclip = new Canvas();
                }

                this.Content = this._chromeUnclip;
                this._chromeUnclip.Children.Add(this._contentWrapper);
            }

            // Caps the dialog at the host height, and at the host width less the target's width.
            this._contentWrapper.MaxHeight = HostActualHeight;
            this._contentWrapper.MaxWidth = HostActualWidth - placeFrom.ActualWidth;

            this._contentWrapper.Margin = new Thickness(
                Math.Round(relativeTo.X + xCorrection + dx),
                Math.Round(relativeTo.Y + yCorrection + dy),
                0,
                0);
        }

        /// <summary>
        /// Tries each preferred placement in order and applies the first with enough room by
        /// setting alignment and Margin, which UpdatePositioning then turns into an offset. If
        /// nothing fits, or there is no list or no root element, the previous alignment and margin
        /// stay.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Removing the lambdas would require passing a lot of parameters.")]
        private void TryPlaceOnPreferredPlace(Rect relativeTo)
        {
            if (this._preferredPlace == null || this._preferredPlace.Length == 0)
            {
                return;
            }

            var screenUI = RootVisual as FrameworkElement;

            if (screenUI == null)
            {
                return;
            }

            int twoTimesExternalMargin = this.ExternalChromeMargin * 2;
            var contentSize = new Size(this._contentWrapper.ActualWidth, this._contentWrapper.ActualHeight);
            var screenSize = new Size(screenUI.ActualWidth, screenUI.ActualHeight);

            // Room checks per side: content size plus arrow margin, arrow height and twice the
            // external margin must fit between the target and that screen edge. Example: content
            // height 100, arrow margin 8, arrow height 10 and external margin 5 need 128, so
            // showTop is true only when the target's Y exceeds 128.
            bool showTop = contentSize.Height + this._arrowMargin + this._arrowHeight + twoTimesExternalMargin < relativeTo.Y;
            bool showBottom = relativeTo.Bottom + contentSize.Height + this._arrowMargin + this._arrowHeight + twoTimesExternalMargin < screenSize.Height;
            bool showLeft = contentSize.Width + this._arrowMargin + this._arrowHeight + twoTimesExternalMargin < relativeTo.X;
            bool showRight = relativeTo.Right + contentSize.Width + this._arrowMargin + this._arrowHeight + twoTimesExternalMargin < screenSize.Width;
            // Leg of a right isosceles triangle whose hypotenuse is the arrow height; an arrow
            // height of 10 gives about 7.07.
            var arrowLeg = Math.Sqrt((this._arrowHeight * this._arrowHeight) / 2);

            // Reads this.HorizontalAlignment at call time, so each case sets the alignment before
            // calling it. For Center it returns the shift that keeps the content on screen: centre
            // x 40, content width 200 and external margin 5 give a left edge of -65, so 65 is
            // returned. For Left and Right, a negative result is the overflow past the edge;
            // otherwise it returns the smaller of the arrow leg and the remaining room.
            Func<double> getHorizontalMargin = () =>
            {
                if (this.HorizontalAlignment == HorizontalAlignment.Center)
                {
                    double xCenter = relativeTo.Right - relativeTo.Width / 2;
                    double xLeft = xCenter - (contentSize.Width / 2 + this.ExternalChromeMargin);
                    double xRight = xCenter + (contentSize.Width / 2 + this.ExternalChromeMargin);

                    if (xLeft < 0)
                    {
                        return -xLeft;
                    }

                    if (xRight > screenSize.Width)
                    {
                        return screenSize.Width - xRight;
                    }

                    return 0d;
                }

                if (this.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    var atleft = relativeTo.Left - contentSize.Width - twoTimesExternalMargin;

                    if (atleft < 0)
                    {
                        return atleft;
                    }

                    return Math.Min(arrowLeg, atleft);
                }

                if (this.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    var atright = relativeTo.Right + contentSize.Width + twoTimesExternalMargin;

                    if (atright > screenSize.Width)
                    {
                        return screenSize.Width - atright;
                    }

                    return Math.Min(arrowLeg, screenSize.Width - atright);
                }

                return 0d;
            };

            // Vertical counterpart keyed on VerticalAlignment: Center returns the shift that keeps
            // the content within the screen height, and Top and Bottom return the overflow or the
            // smaller of the arrow leg and the remaining room.
            Func<double> getVerticalMargin = () =>
            {
                if (this.VerticalAlignment == VerticalAlignment.Center)
                {
                    double yCenter = relativeTo.Bottom - relativeTo.Height / 2;
                    double atTop = yCenter - (contentSize.Height / 2 + this.ExternalChromeMargin);
                    double atBottom = yCenter + (contentSize.Height / 2 + this.ExternalChromeMargin);

                    if (atTop < 0)
                    {
                        return -atTop;
                    }

                    if (atBottom > screenSize.Height)
                    {
                        return screenSize.Height - atBottom;
                    }

                    return 0d;
                }

                if (this.VerticalAlignment == VerticalAlignment.Top)
                {
                    var attop = relativeTo.Top - contentSize.Height - twoTimesExternalMargin;

                    if (attop < 0)
                    {
                        return attop;
                    }

                    return Math.Min(arrowLeg, attop);
                }

                if (this.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    var atbottom = relativeTo.Bottom + contentSize.Height + twoTimesExternalMargin;

                    if (atbottom > screenSize.Height)
                    {
                        return screenSize.Height - atbottom;
                    }

                    return Math.Min(arrowLeg, screenSize.Height - atbottom);
                }

                return 0d;
            };

            // Side placements centre the dialog along the target and put the arrow height in the
            // gap; corner placements need room on only one of their two sides.
            for (int i = 0; i < this._preferredPlace.Length; i++)
            {
                switch (this._preferredPlace[i])
                {
                    case Placement.Bottom:
                        if (showBottom)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Center;
                            this.VerticalAlignment = VerticalAlignment.Bottom;
                            this.Margin = new Thickness(getHorizontalMargin(), this._arrowHeight, 0, 0);
                            return;
                        }

                        break;

                    case Placement.Top:
                        if (showTop)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Center;
                            this.VerticalAlignment = VerticalAlignment.Top;
                            this.Margin = new Thickness(getHorizontalMargin(), 0, 0, this._arrowHeight);
                            return;
                        }

                        break;

                    case Placement.Left:
                        if (showLeft)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Left;
                            this.VerticalAlignment = VerticalAlignment.Center;
                            this.Margin = new Thickness(0, getVerticalMargin(), this._arrowHeight, 0);
                            return;
                        }

                        break;

                    case Placement.Right:
                        if (showRight)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Right;
                            this.VerticalAlignment = VerticalAlignment.Center;
                            this.Margin = new Thickness(this._arrowHeight, getVerticalMargin(), 0, 0);
                            return;
                        }

                        break;

                    case Placement.TopRight:
                        // Inside this branch equal flags mean both sides have room, so both gaps
                        // are the arrow leg; when only one side fits, the other gap comes from a
                        // margin helper, which pulls the content back within that edge.
                        if (showRight || showTop)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Right;
                            this.VerticalAlignment = VerticalAlignment.Top;

                            if (showRight == showTop)
                            {
                                this.Margin = new Thickness(arrowLeg, 0, 0, arrowLeg);
                            }
                            else if (showRight)
                            {
                                this.Margin = new Thickness(arrowLeg, 0, 0, getVerticalMargin());
                            }
                            else
                            {
                                this.Margin = new Thickness(getHorizontalMargin(), 0, 0, arrowLeg);
                            }

                            return;
                        }

                        break;

                    case Placement.TopLeft:
                        if (showLeft || showTop)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Left;
                            this.VerticalAlignment = VerticalAlignment.Top;

                            if (showLeft == showTop)
                            {
                                this.Margin = new Thickness(0, 0, arrowLeg, arrowLeg);
                            }
                            else if (showLeft)
                            {
                                this.Margin = new Thickness(0, 0, arrowLeg, getVerticalMargin());
                            }
                            else
                            {
                                this.Margin = new Thickness(0, 0, getHorizontalMargin(), arrowLeg);
                            }

                            return;
                        }

                        break;

                    case Placement.BottomLeft:
                        if (showLeft || showBottom)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Left;
                            this.VerticalAlignment = VerticalAlignment.Bottom;

                            if (showLeft == showBottom)
                            {
                                this.Margin = new Thickness(0, arrowLeg, arrowLeg, 0);
                            }
                            else if (showLeft)
                            {
                                this.Margin = new Thickness(0, getVerticalMargin(), arrowLeg, 0);
                            }
                            else
                            {
                                this.Margin = new Thickness(0, arrowLeg, getHorizontalMargin(), 0);
                            }

                            return;
                        }

                        break;

                    case Placement.BottomRight:
                        if (showRight || showBottom)
                        {
                            this.HorizontalAlignment = HorizontalAlignment.Right;
                            this.VerticalAlignment = VerticalAlignment.Bottom;

                            if (showRight == showBottom)
                            {
                                this.Margin = new Thickness(arrowLeg, arrowLeg, 0, 0);
                            }
                            else if (showRight)
                            {
                                this.Margin = new Thickness(arrowLeg, getVerticalMargin(), 0, 0);
                            }
                            else
                            {
                                this.Margin = new Thickness(getHorizontalMargin(), arrowLeg, 0, 0);
                            }

                            return;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Walks the stack from the topmost dialog down, then reaches this dialog itself at i equal
        /// to -1, and calls only the first Escape handler found. Example: with [A, B] open and only
        /// A handling Escape, B is skipped and A's handler runs with A as sender.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                for (int i = __OpenDialogs.Count - 1; i >= -1; i--)
                {
                    OverflowDialog dialog = i == -1 ? this : __OpenDialogs[i];

                    if (dialog._escape != null)
                    {
                        dialog._escape(dialog, e);
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the background and popup the size of the host on every layout pass while open, so
        /// a resized host is still fully covered.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (!this.IsOpen || !this._templateAlreadyApplied || this._background == null)
            {
                return;
            }

            this._background.Width = this._popup.Width = HostActualWidth;
            this._background.Height = this._popup.Height = HostActualHeight;
        }

        /// <summary>
        /// The popup is closed only when the closing animation ends, so it stays visible while the
        /// animation plays.
        /// </summary>
        private void CloseStoryboardComplete(object sender, EventArgs e)
        {
            this.Close(false);
        }

        /// <summary>
        /// Opened, and the initial focus, wait for the opening animation to finish.
        /// </summary>
        private void OpenStoryboardComplete(object sender, EventArgs e)
        {
            this.RaiseOpened();
        }

        /// <summary>
        /// firstTime is true only when called from GotoInitialState: no Closing or Closed event is
        /// raised and the input handlers were never attached. A close before the dialog is ready
        /// just cancels a pending open.
        /// </summary>
        private void GotoClosedState(bool firstTime)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (!this._templateAlreadyApplied || !this._modalAlreadyLoaded)
            {
                this._openAutomatically = false;
                return;
            }

            if (!firstTime)
            {
                this.RaiseClosing();
            }

            if (!firstTime)
            {
                this._popup.KeyDown -= this.OnKeyDown;
                this._popup.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            }

            // Leaves the open stack before any animation, so z-order events and escape routing
            // already skip this dialog.
            this.UpdateOpenDialogsOnClosing();

            // With an Open storyboard present, the Close storyboard is started; without
            // transitions, or on the silent first close, it is sought to its end straight away.
            if (this._open != null)
            {
                this._open.Stop();

                if (!firstTime && this.UseTransitions)
                {
                    this._close.Begin();
                }
                else
                {
                    this._close.Begin();
                    this._close.Seek(__EndTimeSpan);
                }
            }
            else
            {
                // Without storyboards the dialog is closed at once.
                this.Close(firstTime);
            }
        }

        /// <summary>
        /// Returns early when IsOpen has become true again, for example when the dialog is reopened
        /// while its Close storyboard runs, so the popup is not closed beneath it.
        /// </summary>
        private void Close(bool firstTime)
        {
            if (this.IsOpen)
            {
                return;
            }

            // Focus goes back to the earlier control when AutoSetFocus is on or when RaiseOpened
            // placed focus in a TextBox.
            if (this.AutoSetFocus || this._focusSet)
            {
                if (this._previouslyFocusedControl != null)
                {
                    this._previouslyFocusedControl.Focus();
                }
            }

            this._previouslyFocusedControl = null;
            this._popup.Close();

            if (!firstTime)
            {
                this.RaiseClosed();
            }
        }

        private void GotoOpenedState()
        {
            // Before both readiness flags are set, the request is remembered and replayed by
            // GotoInitialState.
            if (!this._templateAlreadyApplied || !this._modalAlreadyLoaded)
            {
                this._openAutomatically = true;
                return;
            }

            // Gives the popup its content on the first opening, so it must run before the popup is
            // shown.
            this.InitializeInnerParts();
            this._popup.Width = HostActualWidth;
            this._popup.Height = HostActualHeight;
            // The control focused before opening is recorded here so Close can restore it. A
            // closing dialog's hand-off in UpdateOpenDialogsOnClosing may replace it later.
            this._previouslyFocusedControl = FocusManager.GetFocusedElement() as Control;

            // Pushes this dialog on the stack and raises ZOrderChanged for the old top and for
            // this dialog.
            this.UpdateOpenDialogsOnOpening();

            this._popup.Show();
            this.RaiseOpening();

            // Attached on every opening and detached on every close that is not the first, so each
            // open period has one subscription.
            this._popup.KeyDown += this.OnKeyDown;
            this._popup.MouseLeftButtonDown += this.OnMouseLeftButtonDown;

            if (this._parent == null && !this._hasNoParent)
            {
                this._parent = VisualTreeHelper.GetParent(this);

                if (this._parent == null)
                {
                    this._hasNoParent = true;
                }
            }

            // Needs IsOpen true and the inner parts built, both in place by this point.
            this.UpdatePositioning();

            // With transitions off, the Open storyboard is sought to its end; without a
            // storyboard, Opened is raised at once.
            if (this._open != null)
            {
                if (this.UseTransitions)
                {
                    this._open.Begin();
                }
                else
                {
                    this._open.Begin();
                    this._open.Seek(__EndTimeSpan);
                }
            }
            else
            {
                this.RaiseOpened();
            }
        }

        /// <summary>
        /// Runs once, because _background is null only before the first call. Content is set to
        /// null before it goes into the wrapper, since an element can have only one parent; the
        /// template root's content moves into a new stretching grid the same way, and that grid
        /// becomes the popup content.
        /// </summary>
        private void InitializeInnerParts()
        {
            if (this._background == null)
            {
                this._contentWrapper = new Grid();

                this._userDefinedContent = (UIElement)this.Content;
                this.Content = null;
                this._contentWrapper.Children.Add(this._userDefinedContent);
                this.Content = this._contentWrapper;

                UIElement layoutRootContent = (UIElement)this._dialogRoot.Content;
                this._dialogRoot.Content = null;
                Grid popupRoot = new Grid();
                popupRoot.HorizontalAlignment = HorizontalAlignment.Stretch;
                popupRoot.VerticalAlignment = VerticalAlignment.Stretch;
                popupRoot.Children.Add(layoutRootContent);
                this._background = popupRoot;

                // Background size changes trigger repositioning, and focus leaving the popup may
                // close the dialog.
                this._background.SizeChanged += this.PopupSizeChanged;
                this._popup.SetContent(this._background);

                this._popup.LostFocus += this.PopupLostFocus;
            }
        }

        /// <summary>
        /// Closes only when CloseOnFocusLost is on, the dialog is open and focus has left both the
        /// popup and the content wrapper; the flag lets the Closing event report the cause.
        /// </summary>
        private void PopupLostFocus(object sender, RoutedEventArgs e)
        {
            if (!this.CloseOnFocusLost)
            {
                return;
            }

            if (!this.IsOpen)
            {
                return;
            }

            if (!this.IsFocusInsidePopup())
            {
                this._closedByFocusLost = true;
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// Tries to focus the first TextBox within 15 levels of the content; if that fails and
        /// AutoSetFocus is on, the popup takes focus instead. Handlers run after focus has been
        /// placed.
        /// </summary>
        private void RaiseOpened()
        {
            this._focusSet = false;
            TextBox textBox = this.FindFirstTextBox();

            if (textBox != null)
            {
                this._focusSet = textBox.Focus();
            }

            if (this.AutoSetFocus && !this._focusSet)
            {
                this._popup.Focus();
            }

            if (this._opened != null)
            {
                this._opened(this, EventArgs.Empty);
            }
        }

        private void RaiseClosed()
        {
            if (this._closed != null)
            {
                this._closed(this, EventArgs.Empty);
            }
        }

        private void RaiseOpening()
        {
            if (this._opening != null)
            {
                this._opening(this, EventArgs.Empty);
            }

            if (PopupOpening != null)
            {
                PopupOpening(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The focus-loss flag is cleared after both events, so a later close is not reported as
        /// one.
        /// </summary>
        private void RaiseClosing()
        {
            if (this._closing != null)
            {
                this._closing(this, new ClosingEventArgs(this._closedByFocusLost));
            }

            if (PopupClosing != null)
            {
                PopupClosing(this, EventArgs.Empty);
            }

            this._closedByFocusLost = false;
        }

        /// <summary>
        /// Unsubscribes so the readiness step runs only once, even if the control is loaded again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this._modalAlreadyLoaded = true;
            this.GotoInitialState();
            this.Loaded -= this.OnLoaded;
        }

        /// <summary>
        /// Called from both OnApplyTemplate and OnLoaded, and only the later of the two does the
        /// work. IsOpen set in advance or a pending request opens the dialog; otherwise a
        /// first-time close sets the closed state without events.
        /// </summary>
        private void GotoInitialState()
        {
            if (this._templateAlreadyApplied && this._modalAlreadyLoaded)
            {
                if (this._openAutomatically || this.IsOpen)
                {
                    this.GotoOpenedState();
                }
                else
                {
                    this.GotoClosedState(true);
                }
            }
        }

        /// <summary>
        /// When the option is on, a left-button press that reaches this popup handler closes the
        /// open dialog, including presses on the content.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!this.CloseOnMouseLeftButtonDown)
            {
                return;
            }

            if (!this.IsOpen)
            {
                return;
            }

            this.IsOpen = false;
        }

        /// <summary>
        /// Tests the ancestors of the focused element, not the element itself, against the wrapper
        /// and the popup's inner element; false when nothing is focused or the focused object is
        /// not a FrameworkElement.
        /// </summary>
        private bool IsFocusInsidePopup()
        {
            FrameworkElement focused = FocusManager.GetFocusedElement() as FrameworkElement;

            if (focused != null)
            {
                IEnumerable<FrameworkElement> ancestors = focused.GetVisualAncestors();

                foreach (FrameworkElement item in ancestors)
                {
                    if (item == this._contentWrapper || item == this._popup.InnerElement)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The topmost dialog is popped and the new top is told it is topmost again. A dialog lower
        /// down is removed, and the one opened right after it takes over its saved focus: with [A,
        /// B, C] and B closing, C later restores the control focused before B opened instead of one
        /// that may lie inside B.
        /// </summary>
        private void UpdateOpenDialogsOnClosing()
        {
            if (__OpenDialogs.Contains(this))
            {
                if (__OpenDialogs[__OpenDialogs.Count - 1] == this)
                {
                    __OpenDialogs.RemoveAt(__OpenDialogs.Count - 1);

                    if (__OpenDialogs.Count > 0)
                    {
                        OverflowDialog dialog = __OpenDialogs[__OpenDialogs.Count - 1];

                        if (dialog._zOrderChanged != null)
                        {
                            dialog._zOrderChanged(dialog, new ZOrderChangedEventArgs { IsTopmost = true });
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < __OpenDialogs.Count - 1; i++)
                    {
                        if (__OpenDialogs[i] == this)
                        {
                            __OpenDialogs[i + 1]._previouslyFocusedControl = this._previouslyFocusedControl;
                            this._previouslyFocusedControl = null;
                            __OpenDialogs.RemoveAt(i);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The current top is told it is no longer topmost before this dialog is pushed and told
        /// that it is.
        /// </summary>
        private void UpdateOpenDialogsOnOpening()
        {
            if (__OpenDialogs.Count > 0)
            {
                OverflowDialog dialog = __OpenDialogs[__OpenDialogs.Count - 1];

                if (dialog._zOrderChanged != null)
                {
                    dialog._zOrderChanged(dialog, new ZOrderChangedEventArgs { IsTopmost = false });
                }
            }

            __OpenDialogs.Add(this);

            if (this._zOrderChanged != null)
            {
                this._zOrderChanged(this, new ZOrderChangedEventArgs { IsTopmost = true });
            }
        }
    }
}
