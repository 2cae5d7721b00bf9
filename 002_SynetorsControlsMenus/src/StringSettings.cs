/*
 * Holds the display strings for a navigation pane and its options dialog as sixteen string
 * dependency properties on one notifier object, so each string can be bound or overridden per
 * instance. Each property's default is fetched once, during static initialization, by passing the
 * property's own name to GetString, which hands it to SR.GetString. Setting a property stores a
 * local value on that instance only. When the effective value changes, WPF runs that property's
 * static callback, which casts the target back to this class and calls the inherited
 * OnPropertyChanged with the same name string. Instances therefore share the defaults but not
 * their overrides.
 */
using System.Windows;
using Synetors;

namespace Synetors.Controls.Menus
{
	/// <summary>
	/// Defines strings used in associated user interface.
	/// </summary>
	public class StringSettings : DependencyObjectNotifier
	{
        #region Public Properties

        #region NavigationPaneMinimizedTooltip

        /// <summary>
        /// Identifies the <see cref="NavigationPaneMinimizedTooltip"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneMinimizedTooltipProperty = DependencyProperty.Register("NavigationPaneMinimizedTooltip",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneMinimizedTooltipDefault, OnNavigationPaneMinimizedTooltipChanged));

        /// <summary>
        /// Runs only after the effective value actually changes, for example a SetValue from the
        /// default to "Show pane", or a ClearValue back from such an override. Setting an equal
        /// string again does not reach here. The name is passed as a literal, so renaming the
        /// property without editing this string leaves the notification naming a property that no
        /// longer exists.
        /// </summary>
        private static void OnNavigationPaneMinimizedTooltipChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance, so the changed object arrives
            // as a plain DependencyObject and must be cast back to reach the instance's
            // OnPropertyChanged.
            StringSettings ss = target as StringSettings;
            // The cast yields null only for a target that is not a StringSettings; such a target
            // is skipped with no notification rather than causing a null dereference.
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneMinimizedTooltip");
        }

        /// <summary>
        /// Gets/sets the tooltip to display for button to show the navigation pane when it is minimized.
        /// </summary>
        public string NavigationPaneMinimizedTooltip
        {
            // GetValue returns this instance's local value if one was set, otherwise the shared
            // default. The cast to string passes a null default through unchanged. Like SetValue,
            // this call must run on the thread that owns the object.
            get { return (string)this.GetValue(StringSettings.NavigationPaneMinimizedTooltipProperty); }
            // Stores a local value that outranks the default. Null is accepted because string is a
            // reference type, and it replaces the default rather than restoring it; only
            // ClearValue brings the default back.
            set { this.SetValue(StringSettings.NavigationPaneMinimizedTooltipProperty, value); }
        }

        #endregion // NavigationPaneMinimizedTooltip

        #region NavigationPaneMinimizedText

        /// <summary>
        /// Identifies the <see cref="NavigationPaneMinimizedText"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneMinimizedTextProperty = DependencyProperty.Register("NavigationPaneMinimizedText",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneMinimizedTextDefault, OnNavigationPaneMinimizedTextChanged));

        /// <summary>
        /// All sixteen callbacks differ only in the name string. That string must match both the
        /// name registered on the field above and the public property, so adding a property by
        /// copying a block means changing all three together.
        /// </summary>
        private static void OnNavigationPaneMinimizedTextChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            // Elements bound to this property through the dependency system update from the value
            // itself, independent of the name-based notification raised below.
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneMinimizedText");
        }

        /// <summary>
        /// Gets/sets the text to show when the navigation pane is minimized.
        /// </summary>
        public string NavigationPaneMinimizedText
        {
            // Falls through to the default only while no local value is set. Because the default
            // string was obtained once for the type, every instance that never sets this property
            // returns the same text.
            get { return (string)this.GetValue(StringSettings.NavigationPaneMinimizedTextProperty); }
            set { this.SetValue(StringSettings.NavigationPaneMinimizedTextProperty, value); }
        }

        #endregion // NavigationPaneMinimizedText

        #region MinimizeButtonMinimizeTooltip

        /// <summary>
        /// Identifies the <see cref="MinimizeButtonMinimizeTooltip"/> dependency property
        /// </summary>
        public static readonly DependencyProperty MinimizeButtonMinimizeTooltipProperty = DependencyProperty.Register("MinimizeButtonMinimizeTooltip",
            typeof(string), typeof(StringSettings), new PropertyMetadata(MinimizeButtonMinimizeTooltipDefault, OnMinimizeButtonMinimizeTooltipChanged));

        /// <summary>
        /// WPF supplies e.OldValue and e.NewValue, but only the name is forwarded, so anything
        /// reacting to the notification must read MinimizeButtonMinimizeTooltip back from the
        /// instance to get the new text.
        /// </summary>
        private static void OnMinimizeButtonMinimizeTooltipChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("MinimizeButtonMinimizeTooltip");
        }

        /// <summary>
        /// Gets/sets the tooltip to display for button to minimize the navigation pane.
        /// </summary>
        public string MinimizeButtonMinimizeTooltip
        {
            // Example: one instance that sets this to "Collapse" returns "Collapse" here, while a
            // second instance that never set it still returns the shared default.
            get { return (string)this.GetValue(StringSettings.MinimizeButtonMinimizeTooltipProperty); }
            set { this.SetValue(StringSettings.MinimizeButtonMinimizeTooltipProperty, value); }
        }

        #endregion // MinimizeButtonMinimizeTooltip

        #region MinimizeButtonExpandTooltip

        /// <summary>
        /// Identifies the <see cref="MinimizeButtonExpandTooltip"/> dependency property
        /// </summary>
        public static readonly DependencyProperty MinimizeButtonExpandTooltipProperty = DependencyProperty.Register("MinimizeButtonExpandTooltip",
            typeof(string), typeof(StringSettings), new PropertyMetadata(MinimizeButtonExpandTooltipDefault, OnMinimizeButtonExpandTooltipChanged));

        /// <summary>
        /// Also fires when ClearValue removes a local value that differed from the default.
        /// Clearing "Show" from an instance therefore notifies just as setting a new string does.
        /// </summary>
        private static void OnMinimizeButtonExpandTooltipChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("MinimizeButtonExpandTooltip");
        }

        /// <summary>
        /// Gets/sets the tooltip to display for button to expand the navigation pane.
        /// </summary>
        public string MinimizeButtonExpandTooltip
        {
            // Reads and writes go only through the registered dependency property; the class keeps
            // no backing field, so the dependency system holds the single copy of each value.
            get { return (string)this.GetValue(StringSettings.MinimizeButtonExpandTooltipProperty); }
            set { this.SetValue(StringSettings.MinimizeButtonExpandTooltipProperty, value); }
        }

        #endregion // MinimizeButtonExpandTooltip

        #region ShowMoreButtonsMenuItemHeader

        /// <summary>
        /// Identifies the <see cref="ShowMoreButtonsMenuItemHeader"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ShowMoreButtonsMenuItemHeaderProperty = DependencyProperty.Register("ShowMoreButtonsMenuItemHeader",
            typeof(string), typeof(StringSettings), new PropertyMetadata(ShowMoreButtonsMenuItemHeaderDefault, OnShowMoreButtonsMenuItemHeaderChanged));

        /// <summary>
        /// WPF invokes this callback synchronously inside SetValue on the calling thread, so
        /// OnPropertyChanged has already run by the time the setter returns.
        /// </summary>
        private static void OnShowMoreButtonsMenuItemHeaderChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("ShowMoreButtonsMenuItemHeader");
        }

        /// <summary>
        /// Gets/sets the header of the 'Show More Buttons' menu item when displayed in the navigation pane's overflow menu.
        /// </summary>
        public string ShowMoreButtonsMenuItemHeader
        {
            // The setter passes the value straight to SetValue with no check. An empty string is
            // stored as is and reads back as empty rather than falling back to the default.
            get { return (string)this.GetValue(StringSettings.ShowMoreButtonsMenuItemHeaderProperty); }
            set { this.SetValue(StringSettings.ShowMoreButtonsMenuItemHeaderProperty, value); }
        }

        #endregion // ShowMoreButtonsMenuItemHeader

        #region ShowFewerButtonsMenuItemHeader

        /// <summary>
        /// Identifies the <see cref="ShowFewerButtonsMenuItemHeader"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ShowFewerButtonsMenuItemHeaderProperty = DependencyProperty.Register("ShowFewerButtonsMenuItemHeader",
            typeof(string), typeof(StringSettings), new PropertyMetadata(ShowFewerButtonsMenuItemHeaderDefault, OnShowFewerButtonsMenuItemHeaderChanged));

        /// <summary>
        /// Registration runs in the static initializer, and DependencyProperty.Register throws if
        /// the same name is registered twice for one owner type. Each of the sixteen names here is
        /// distinct, which lets the type initialize.
        /// </summary>
        private static void OnShowFewerButtonsMenuItemHeaderChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("ShowFewerButtonsMenuItemHeader");
        }

        /// <summary>
        /// Gets/sets the header of the 'Show Fewer Buttons' menu item when displayed in the navigation pane's overflow menu.
        /// </summary>
        public string ShowFewerButtonsMenuItemHeader
        {
            // Returns whatever string the dependency system resolves for this instance: a local
            // value if set, otherwise the default fetched with the key
            // "ShowFewerButtonsMenuItemHeader".
            get { return (string)this.GetValue(StringSettings.ShowFewerButtonsMenuItemHeaderProperty); }
            set { this.SetValue(StringSettings.ShowFewerButtonsMenuItemHeaderProperty, value); }
        }

        #endregion // ShowFewerButtonsMenuItemHeader

        #region AddOrRemoveButtonsMenuItemHeader

        /// <summary>
        /// Identifies the <see cref="AddOrRemoveButtonsMenuItemHeader"/> dependency property
        /// </summary>
        public static readonly DependencyProperty AddOrRemoveButtonsMenuItemHeaderProperty = DependencyProperty.Register("AddOrRemoveButtonsMenuItemHeader",
            typeof(string), typeof(StringSettings), new PropertyMetadata(AddOrRemoveButtonsMenuItemHeaderDefault, OnAddOrRemoveButtonsMenuItemHeaderChanged));

        /// <summary>
        /// The 'as' cast also succeeds for any class derived from StringSettings, so a derived
        /// settings class receives these notifications without declaring its own callbacks.
        /// </summary>
        private static void OnAddOrRemoveButtonsMenuItemHeaderChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("AddOrRemoveButtonsMenuItemHeader");
        }

        /// <summary>
        /// Gets/sets the header of the 'Add or Remove Buttons' menu item when displayed in the navigation pane's overflow menu.
        /// </summary>
        public string AddOrRemoveButtonsMenuItemHeader
        {
            // The getter performs no lookup of its own; the resource key was consulted only once,
            // when the registration stored the default.
            get { return (string)this.GetValue(StringSettings.AddOrRemoveButtonsMenuItemHeaderProperty); }
            set { this.SetValue(StringSettings.AddOrRemoveButtonsMenuItemHeaderProperty, value); }
        }

        #endregion // AddOrRemoveButtonsMenuItemHeader

        #region NavigationAreaOptionsMenuItemHeader

        /// <summary>
        /// Identifies the <see cref="NavigationAreaOptionsMenuItemHeader"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationAreaOptionsMenuItemHeaderProperty = DependencyProperty.Register("NavigationAreaOptionsMenuItemHeader",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationAreaOptionsMenuItemHeaderDefault, OnNavigationAreaOptionsMenuItemHeaderChanged));

        /// <summary>
        /// The string here, the registered name and the default's resource key are all
        /// "NavigationAreaOptionsMenuItemHeader". Keeping the three identical is what ties the
        /// notification, the dependency property and its resource entry together.
        /// </summary>
        private static void OnNavigationAreaOptionsMenuItemHeaderChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationAreaOptionsMenuItemHeader");
        }

        /// <summary>
        /// Gets/sets the header of the 'Navigation Pane Options' menu item when displayed in the navigation pane's overflow menu.
        /// </summary>
        public string NavigationAreaOptionsMenuItemHeader
        {
            // The getter and setter use the NavigationAreaOptions field, so renaming the public
            // property alone leaves the registered name and the resource key unchanged.
            get { return (string)this.GetValue(StringSettings.NavigationAreaOptionsMenuItemHeaderProperty); }
            set { this.SetValue(StringSettings.NavigationAreaOptionsMenuItemHeaderProperty, value); }
        }

        #endregion // NavigationAreaOptionsMenuItemHeader

        #region OverflowMenuButtonTooltip

        /// <summary>
        /// Identifies the <see cref="OverflowMenuButtonTooltip"/> dependency property
        /// </summary>
        public static readonly DependencyProperty OverflowMenuButtonTooltipProperty = DependencyProperty.Register("OverflowMenuButtonTooltip",
            typeof(string), typeof(StringSettings), new PropertyMetadata(OverflowMenuButtonTooltipDefault, OnOverflowMenuButtonTooltipChanged));

        /// <summary>
        /// The registration supplies no coerce or validate callback, so any string, including null,
        /// becomes the effective OverflowMenuButtonTooltip and reaches this callback once it
        /// differs from the old value.
        /// </summary>
        private static void OnOverflowMenuButtonTooltipChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("OverflowMenuButtonTooltip");
        }

        /// <summary>
        /// Gets/sets the tooltip of the overflow menu button.
        /// </summary>
        public string OverflowMenuButtonTooltip
        {
            // Like every getter here, this goes through GetValue and so must be called on the
            // object's owning thread.
            get { return (string)this.GetValue(StringSettings.OverflowMenuButtonTooltipProperty); }
            set { this.SetValue(StringSettings.OverflowMenuButtonTooltipProperty, value); }
        }

        #endregion // OverflowMenuButtonTooltip

        #region NavigationPaneOptionsControlMoveUpButton

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsControlMoveUpButton"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsControlMoveUpButtonProperty = DependencyProperty.Register("NavigationPaneOptionsControlMoveUpButton",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsControlMoveUpButtonDefault, OnNavigationPaneOptionsControlMoveUpButtonChanged));

        /// <summary>
        /// Notifies under "NavigationPaneOptionsControlMoveUpButton", which is the property name
        /// itself and not a separate event key.
        /// </summary>
        private static void OnNavigationPaneOptionsControlMoveUpButtonChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsControlMoveUpButton");
        }

        /// <summary>
        /// Gets/sets the tooltip for the 'Navigation Pane Options' dialog's 'Move Up' button.
        /// </summary>
        public string NavigationPaneOptionsControlMoveUpButton
        {
            // Example: with no local value, this returns the default obtained from
            // GetString("NavigationPaneOptionsControlMoveUpButton"); after setting "Up", it
            // returns "Up" for this instance only.
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsControlMoveUpButtonProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsControlMoveUpButtonProperty, value); }
        }

        #endregion // NavigationPaneOptionsControlMoveUpButton

        #region NavigationPaneOptionsControlMoveDownButton

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsControlMoveDownButton"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsControlMoveDownButtonProperty = DependencyProperty.Register("NavigationPaneOptionsControlMoveDownButton",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsControlMoveDownButtonDefault, OnNavigationPaneOptionsControlMoveDownButtonChanged));

        /// <summary>
        /// The DependencyPropertyChangedEventArgs is not inspected. Any change, including one to or
        /// from null, produces the same single notification.
        /// </summary>
        private static void OnNavigationPaneOptionsControlMoveDownButtonChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsControlMoveDownButton");
        }

        /// <summary>
        /// Gets/sets the tooltip for the 'Navigation Pane Options' dialog's 'Move Down' button.
        /// </summary>
        public string NavigationPaneOptionsControlMoveDownButton
        {
            // Setting the value back to the same string as the default still counts as a local
            // value, so a later change of the default would not show through until ClearValue
            // removes it.
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsControlMoveDownButtonProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsControlMoveDownButtonProperty, value); }
        }

        #endregion // NavigationPaneOptionsControlMoveDownButton

        #region NavigationPaneOptionsControlResetButton

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsControlResetButton"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsControlResetButtonProperty = DependencyProperty.Register("NavigationPaneOptionsControlResetButton",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsControlResetButtonDefault, OnNavigationPaneOptionsControlResetButtonChanged));

        /// <summary>
        /// The null check is the only guard. OnPropertyChanged is called with a fixed, non-empty
        /// name, so every change notifies for exactly this one property.
        /// </summary>
        private static void OnNavigationPaneOptionsControlResetButtonChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsControlResetButton");
        }

        /// <summary>
        /// Gets/sets the label text for the 'Navigation Pane Options' dialog's 'Reset' button.
        /// </summary>
        public string NavigationPaneOptionsControlResetButton
        {
            // Holds the Reset button's label; the setter stores it on the instance without
            // affecting other StringSettings objects.
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsControlResetButtonProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsControlResetButtonProperty, value); }
        }

        #endregion // NavigationPaneOptionsControlResetButton

        #region NavigationPaneOptionsControlCancelButton

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsControlCancelButton"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsControlCancelButtonProperty = DependencyProperty.Register("NavigationPaneOptionsControlCancelButton",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsControlCancelButtonDefault, OnNavigationPaneOptionsControlCancelButtonChanged));

        /// <summary>
        /// Shares the same static pattern as the other callbacks; because it is private and static,
        /// only the registration's PropertyMetadata on the field above can reach it.
        /// </summary>
        private static void OnNavigationPaneOptionsControlCancelButtonChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsControlCancelButton");
        }

        /// <summary>
        /// Gets/sets the label text for the 'Navigation Pane Options' dialog's 'Cancel' button.
        /// </summary>
        public string NavigationPaneOptionsControlCancelButton
        {
            // Null can be stored here and is returned as null, since the getter's cast does not
            // replace it with the default.
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsControlCancelButtonProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsControlCancelButtonProperty, value); }
        }

        #endregion // NavigationPaneOptionsControlCancelButton

        #region NavigationPaneOptionsControlOkButton

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsControlOkButton"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsControlOkButtonProperty = DependencyProperty.Register("NavigationPaneOptionsControlOkButton",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsControlOkButtonDefault, OnNavigationPaneOptionsControlOkButtonChanged));

        /// <summary>
        /// Fires for changes made through the property setter and for direct SetValue or ClearValue
        /// calls on NavigationPaneOptionsControlOkButtonProperty alike, because both go through the
        /// dependency system.
        /// </summary>
        private static void OnNavigationPaneOptionsControlOkButtonChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsControlOkButton");
        }

        /// <summary>
        /// Gets/sets the label text for the 'Navigation Pane Options' dialog's 'OK' button.
        /// </summary>
        public string NavigationPaneOptionsControlOkButton
        {
            // Instances created before or after a local value is set elsewhere all start from the
            // same default, since the default lives in the shared metadata rather than on any
            // instance.
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsControlOkButtonProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsControlOkButtonProperty, value); }
        }

        #endregion // NavigationPaneOptionsControlOkButton

        #region NavigationPaneOptionsControlOrderLabel

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsControlOrderLabel"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsControlOrderLabelProperty = DependencyProperty.Register("NavigationPaneOptionsControlOrderLabel",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsControlOrderLabelDefault, OnNavigationPaneOptionsControlOrderLabelChanged));

        /// <summary>
        /// Forwards the change of NavigationPaneOptionsControlOrderLabel under that exact name.
        /// </summary>
        private static void OnNavigationPaneOptionsControlOrderLabelChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsControlOrderLabel");
        }

        /// <summary>
        /// Gets/sets the label of the 'Order' column in the 'Navigation Pane Options' dialog.
        /// </summary>
        public string NavigationPaneOptionsControlOrderLabel
        {
            // With no local value, returns the default looked up by the key
            // "NavigationPaneOptionsControlOrderLabel".
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsControlOrderLabelProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsControlOrderLabelProperty, value); }
        }

        #endregion // NavigationPaneOptionsControlOrderLabel

        #region NavigationPaneOptionsDialogTitle

        /// <summary>
        /// Identifies the <see cref="NavigationPaneOptionsDialogTitle"/> dependency property
        /// </summary>
        public static readonly DependencyProperty NavigationPaneOptionsDialogTitleProperty = DependencyProperty.Register("NavigationPaneOptionsDialogTitle",
            typeof(string), typeof(StringSettings), new PropertyMetadata(NavigationPaneOptionsDialogTitleDefault, OnNavigationPaneOptionsDialogTitleChanged));

        /// <summary>
        /// This is the last of the sixteen callbacks; the same cast-and-notify steps apply to the
        /// dialog title.
        /// </summary>
        private static void OnNavigationPaneOptionsDialogTitleChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            StringSettings ss = target as StringSettings;
            if (null != ss)
                ss.OnPropertyChanged("NavigationPaneOptionsDialogTitle");
        }

        /// <summary>
        /// Gets/sets the title of the 'Navigation Pane Options' dialog.
        /// </summary>
        public string NavigationPaneOptionsDialogTitle
        {
            // Returns the dialog title string, either this instance's own value or the shared
            // default.
            get { return (string)this.GetValue(StringSettings.NavigationPaneOptionsDialogTitleProperty); }
            set { this.SetValue(StringSettings.NavigationPaneOptionsDialogTitleProperty, value); }
        }

        #endregion // NavigationPaneOptionsDialogTitle
        #endregion // Public Properties

        #region Private Properties

        #region NavigationPaneMinimizedTooltip

        /// <summary>
        /// Read only by the registration field's PropertyMetadata during static initialization. Its
        /// result becomes the fixed default, so later differences in what GetString returns do not
        /// change the registered default.
        /// </summary>
        static private string NavigationPaneMinimizedTooltipDefault
        {
            // The key is the property's name, so the resource entry must be named exactly
            // "NavigationPaneMinimizedTooltip". Whatever GetString returns for it, including null,
            // becomes the default.
            get { return StringSettings.GetString("NavigationPaneMinimizedTooltip"); }
        }

        #endregion // NavigationPaneMinimizedTooltip

        #region NavigationPaneMinimizedText

        static private string NavigationPaneMinimizedTextDefault
        {
            // Uses the key "NavigationPaneMinimizedText", matching the public property and the
            // callback's notification name.
            get { return StringSettings.GetString("NavigationPaneMinimizedText"); }
        }

        #endregion // NavigationPaneMinimizedText

        #region MinimizeButtonMinimizeTooltip

        static private string MinimizeButtonMinimizeTooltipDefault
        {
            // Computed on each read, but the class reads it only once, at registration.
            get { return StringSettings.GetString("MinimizeButtonMinimizeTooltip"); }
        }

        #endregion // MinimizeButtonMinimizeTooltip

        #region MinimizeButtonExpandTooltip

        static private string MinimizeButtonExpandTooltipDefault
        {
            // The key "MinimizeButtonExpandTooltip" must exist in the resources for the default to
            // be a real string rather than whatever GetString yields for a missing name.
            get { return StringSettings.GetString("MinimizeButtonExpandTooltip"); }
        }

        #endregion // MinimizeButtonExpandTooltip

        #region ShowMoreButtonsMenuItemHeader

        static private string ShowMoreButtonsMenuItemHeaderDefault
        {
            // Supplies the shared default for every instance's ShowMoreButtonsMenuItemHeader.
            get { return StringSettings.GetString("ShowMoreButtonsMenuItemHeader"); }
        }

        #endregion // ShowMoreButtonsMenuItemHeader

        #region ShowFewerButtonsMenuItemHeader

        static private string ShowFewerButtonsMenuItemHeaderDefault
        {
            // Same lookup by name as the other defaults, using "ShowFewerButtonsMenuItemHeader".
            get { return StringSettings.GetString("ShowFewerButtonsMenuItemHeader"); }
        }

        #endregion // ShowFewerButtonsMenuItemHeader

        #region AddOrRemoveButtonsMenuItemHeader

        static private string AddOrRemoveButtonsMenuItemHeaderDefault
        {
            // Example: if GetString("AddOrRemoveButtonsMenuItemHeader") returns "Add or Remove
            // Buttons", every instance without a local value reads that text.
            get { return StringSettings.GetString("AddOrRemoveButtonsMenuItemHeader"); }
        }

        #endregion // AddOrRemoveButtonsMenuItemHeader

        #region NavigationAreaOptionsMenuItemHeader

        static private string NavigationAreaOptionsMenuItemHeaderDefault
        {
            // The key follows the property name "NavigationAreaOptionsMenuItemHeader", so the
            // resource entry uses that name as well.
            get { return StringSettings.GetString("NavigationAreaOptionsMenuItemHeader"); }
        }

        #endregion // NavigationAreaOptionsMenuItemHeader

        #region OverflowMenuButtonTooltip

        static private string OverflowMenuButtonTooltipDefault
        {
            // Default for the overflow menu button's tooltip, fetched once by name.
            get { return StringSettings.GetString("OverflowMenuButtonTooltip"); }
        }

        #endregion // OverflowMenuButtonTooltip

        #region NavigationPaneOptionsControlMoveUpButton

        static private string NavigationPaneOptionsControlMoveUpButtonDefault
        {
            // Reads the default for the Move Up button text from the resources.
            get { return StringSettings.GetString("NavigationPaneOptionsControlMoveUpButton"); }
        }

        #endregion // NavigationPaneOptionsControlMoveUpButton

        #region NavigationPaneOptionsControlMoveDownButton

        static private string NavigationPaneOptionsControlMoveDownButtonDefault
        {
            // Reads the default for the Move Down button text from the resources.
            get { return StringSettings.GetString("NavigationPaneOptionsControlMoveDownButton"); }
        }

        #endregion // NavigationPaneOptionsControlMoveDownButton

        #region NavigationPaneOptionsControlResetButton

        static private string NavigationPaneOptionsControlResetButtonDefault
        {
            // Reads the default for the Reset button label from the resources.
            get { return StringSettings.GetString("NavigationPaneOptionsControlResetButton"); }
        }

        #endregion // NavigationPaneOptionsControlResetButton

        #region NavigationPaneOptionsControlCancelButton

        static private string NavigationPaneOptionsControlCancelButtonDefault
        {
            // Reads the default for the Cancel button label from the resources.
            get { return StringSettings.GetString("NavigationPaneOptionsControlCancelButton"); }
        }

        #endregion // NavigationPaneOptionsControlCancelButton

        #region NavigationPaneOptionsControlOkButton

        static private string NavigationPaneOptionsControlOkButtonDefault
        {
            // Reads the default for the OK button label from the resources.
            get { return StringSettings.GetString("NavigationPaneOptionsControlOkButton"); }
        }

        #endregion // NavigationPaneOptionsControlOkButton

        #region NavigationPaneOptionsControlOrderLabel

        static private string NavigationPaneOptionsControlOrderLabelDefault
        {
            // Reads the default for the Order column label from the resources.
            get { return StringSettings.GetString("NavigationPaneOptionsControlOrderLabel"); }
        }

        #endregion // NavigationPaneOptionsControlOrderLabel

        #region NavigationPaneOptionsDialogTitle

        static private string NavigationPaneOptionsDialogTitleDefault
        {
            // Reads the default dialog title; it is the last default consulted during static
            // initialization.
            get { return StringSettings.GetString("NavigationPaneOptionsDialogTitle"); }
        }

        #endregion // NavigationPaneOptionsDialogTitle
        #endregion // Private Properties

        #region Helper Methods

        #region GetString

		/// <summary>
		/// Returns a localized version of a string from the currently associate resources.
		/// </summary>
        static public string GetString(string resourceName)
		{
            // Public, so callers can fetch any key, not just the sixteen above. It passes
            // resourceName through unchanged and returns the result as is, with no fallback of its
            // own for an unknown name.
            return SR.GetString(resourceName);
		}

        #endregion // GetString

        #endregion // Helper Methods


    }
}
