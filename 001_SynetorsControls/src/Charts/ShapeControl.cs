using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Synetors.Controls.Charts
{
    /// <summary>
    /// A control that displays a shape geometry.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Path))]
    public class ShapeControl : Control
    {
        #region Private Members
        private const string RootElementName = "RootElement";
        private const string DataPropertyName = "Data";
        #endregion Private Members

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeControl"/> class.
        /// </summary>
        public ShapeControl()
        {
            this.DefaultStyleKey = typeof(ShapeControl);
            GenericTheme.ApplyDefaultTemplate(this);
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// This method is called when the control has its template applied.
        /// This gives the control a chance to cache template parts that will
        /// be used when the control gets loaded, and when in template events
        /// are fired like mouse enter which may trigger a visual state change
        /// which could reference a template part.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A missing RootElement part leaves Path null.
            this.Path = GetTemplateChild(RootElementName) as Path;
            // Go to the Normal state without a transition, so a freshly templated control starts
            // at rest.
            VisualStateManager.GoToState(this, "Normal", false); 
        }
        #endregion Public Methods

        #region Private/Internal Methods
        #region Properties
        private Path Path { get; set; }
        #endregion Properties

        #region Data Property
        #region Data





        /// <summary>
        /// Data is only stored here and nothing happens on change. The template must bind to it to
        /// show the geometry.
        /// </summary>
        internal static readonly DependencyProperty DataProperty =
            DependencyProperty.Register(
                DataPropertyName, typeof(Geometry), typeof(ShapeControl), new PropertyMetadata(null,
                    (sender, e) =>
                    {
                        
                    }));

        /// <summary>
        /// Gets or sets the Data associated with this series.
        /// </summary>
        internal Geometry Data
        {
            get { return this.GetValue(ShapeControl.DataProperty) as Geometry; }
            set { this.SetValue(ShapeControl.DataProperty, value); }
        }
        #endregion
        #endregion

        #region Mouse Events

        #region OnMouseEnter
        /// <summary>
        /// Handles mouse entering a shape.
        /// </summary>
        /// <param name="e">Information about the mouse event.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Switch state before calling the base, so the hover visual is applied even if the
            // base handlers raise events.
            VisualStateManager.GoToState(this, "MouseOver", true);

            base.OnMouseEnter(e);
        }


        #endregion

        #region OnMouseLeave
        /// <summary>
        /// Handles mouse exiting a shape.
        /// </summary>
        /// <param name="e">The mouse event arguments.</param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
            base.OnMouseLeave(e);
        }

        #endregion

        #endregion
        #endregion Private/Internal Methods
    }
}
