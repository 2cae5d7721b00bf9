namespace Synetors.Controls.Reports.Primitives
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Panel for toolbar stack element (part of <see cref="ToolbarStackPanel"/>) that can show / hide elements automatically based on available space.
    /// </summary>
    public class ExpandableStackPanel : DockPanel
    {
        /// <summary>
        /// Measuring children against unbounded space gives their natural width, independent of the
        /// panel's current size.
        /// </summary>
        private readonly Size _infiniteSize;
        /// <summary>
        /// True while ExtrasElement has been appended to Children by UpdateExtras.
        /// </summary>
        private bool _added;
        /// <summary>
        /// Child count left by the last update, not counting the appended ExtrasElement.
        /// </summary>
        private int _lastCount;

        /// <summary>
        /// Identifies the <see cref="Expanded" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty = DependencyProperty.Register("Expanded", typeof(bool), typeof(ExpandableStackPanel), new PropertyMetadata(new PropertyChangedCallback(ExpandedChanged)));

        /// <summary>
        /// Identifies the <see cref="NonExpandedHeight" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty NonExpandedHeightProperty = DependencyProperty.Register("NonExpandedHeight", typeof(double), typeof(ExpandableStackPanel), null);

        /// <summary>
        /// Identifies the <see cref="ExtrasElement" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtrasElementProperty = DependencyProperty.Register("ExtrasElement", typeof(FrameworkElement), typeof(ExpandableStackPanel), null);

        /// <summary>
        /// Identifies the <see cref="ExtrasOffset" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtrasOffsetProperty = DependencyProperty.Register("ExtrasOffset", typeof(double), typeof(ExpandableStackPanel), null);

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpandableStackPanel"/> class.
        /// </summary>
        public ExpandableStackPanel()
        {
            this._infiniteSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            this.SizeChanged += this.ExpandableStackPanelSizeChanged;
            this.LayoutUpdated += this.ExpandableStackPanelLayoutUpdated;
        }

        /// <summary>
        /// Gets the expanded flag.
        /// </summary>
        public bool Expanded
        {
            get
            {
                return (bool)this.GetValue(ExpandableStackPanel.ExpandedProperty);
            }

            set
            {
                this.SetValue(ExpandableStackPanel.ExpandedProperty, value);
            }
        }

        /// <summary>
        /// Gets the control height when it's not expanded.
        /// </summary>
        public double NonExpandedHeight
        {
            get
            {
                return (double)this.GetValue(ExpandableStackPanel.NonExpandedHeightProperty);
            }

            set
            {
                this.SetValue(ExpandableStackPanel.NonExpandedHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets the element that will be shown when there's not enough space.
        /// </summary>
        public FrameworkElement ExtrasElement
        {
            get
            {
                return (FrameworkElement)this.GetValue(ExpandableStackPanel.ExtrasElementProperty);
            }

            set
            {
                this.SetValue(ExpandableStackPanel.ExtrasElementProperty, value);
            }
        }

        /// <summary>
        /// Gets the width subtracted from the available space.
        /// </summary>
        public double ExtrasOffset
        {
            get
            {
                return (double)this.GetValue(ExpandableStackPanel.ExtrasOffsetProperty);
            }

            set
            {
                this.SetValue(ExpandableStackPanel.ExtrasOffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets the list of elements that are currently invisible because of the lack of space.
        /// </summary>
        public IEnumerable<UIElement> InvisibleElements
        {
            get
            {
                // Returns a copy, so callers do not see the queue change on later updates.
                return this._invisibleElements.ToArray();
            }
        }

        private readonly Queue<FrameworkElement> _invisibleElements = new Queue<FrameworkElement>();

        private static void ExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExpandableStackPanel panel = (ExpandableStackPanel)d;

            panel.UpdateExtras();
        }

        private void ExpandableStackPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateExtras();
        }

        private void ExpandableStackPanelLayoutUpdated(object sender, System.EventArgs e)
        {
            // LayoutUpdated fires after every layout pass, including the passes UpdateExtras
            // itself causes. Comparing counts means only children added or removed from outside
            // trigger a new update, which prevents an endless loop.
            if ((!this._added && this._lastCount == this.Children.Count) || (this._added && this._lastCount + 1 == this.Children.Count))
            {
                return;
            }

            this.UpdateExtras();

            this._lastCount = this.Children.Count;

            if (this._added)
            {
                // The extras element is not a regular item, so it is left out of the stored count.
                this._lastCount--;
            }
        }

        private void UpdateExtras()
        {
            // The extras element is taken out first so it is not measured or shown like a regular
            // item. It is added back at the end only when something overflows.
            if (this._added)
            {
                this.Children.Remove(this.ExtrasElement);
            }

            int index;

            // Previously hidden elements are appended after the current children so every item
            // is measured again, or shown when expanded. Each is detached from any other panel
            // first, because an element can have only one parent.
            while (this._invisibleElements.Count > 0)
            {
                FrameworkElement invisibleElement = this._invisibleElements.Dequeue();

                var panel = invisibleElement.Parent as Panel;

                if (panel != null)
                {
                    panel.Children.Remove(invisibleElement);
                }

                this.Children.Add(invisibleElement);
            }

            if (this.Expanded)
            {
                // Every child is shown.
                this.MaxHeight = double.PositiveInfinity;

                for (index = 0; index < this.Children.Count; index++)
                {
                    this.Children[index].Visibility = Visibility.Visible;
                }

                this._added = false;
            }
            else
            {
                this.MaxHeight = this.NonExpandedHeight;

                double width = 0;

                // The parent must be a FrameworkElement, or this cast throws. For example, a
                // parent 500 wide with an offset of 40 leaves 460 for the items.
                double maxWidth = ((FrameworkElement)this.Parent).ActualWidth - this.ExtrasOffset;

                // Widths accumulate in child order, so once one element overflows, every later one
                // is collapsed too. For example, widths 200, 200 and 100 with a limit of 460 give
                // totals of 200, 400 and 500, so only the third is hidden.
                foreach (UIElement element in this.Children)
                {
                    var realElement = (FrameworkElement)element;
                    // The element is made visible before measuring, because a collapsed element
                    // measures to zero width.
                    realElement.Visibility = Visibility.Visible;

                    realElement.Measure(this._infiniteSize);

                    width += realElement.DesiredSize.Width;

                    realElement.Visibility = width <= maxWidth ? Visibility.Visible : Visibility.Collapsed;

                    if (realElement.Visibility == Visibility.Collapsed)
                    {
                        this._invisibleElements.Enqueue(realElement);
                    }
                }

                // Removal happens after the loop because Children cannot be modified while it is
                // being enumerated.
                foreach (FrameworkElement element in this._invisibleElements)
                {
                    this.Children.Remove(element);
                }

                // The extras element is shown only when the total width exceeds the limit. Its own
                // width is not counted against that limit.
                this._added = maxWidth < width;

                if (this._added)
                {
                    this.Children.Add(this.ExtrasElement);
                }
            }
        }
    }
}
