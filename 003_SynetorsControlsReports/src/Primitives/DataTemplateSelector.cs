using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Synetors.Reports;
using Synetors.Reports.PageLayout;
using Synetors.Reports.Primitives;
using System.Diagnostics.CodeAnalysis;
using Synetors.Controls.Reports;
using Synetors.Reports.Text;
using Synetors.Reports.Html;
using Synetors.Controls.Reports.Primitives;

namespace Synetors.Controls.Reports.Primitives
{
    /// <summary>
    /// Selects different object datatemplates depending on its type.
    /// </summary>
    /// <remarks>
    /// DataTemplateSelector class retrieves an instance of type <see cref="T:System.Windows.DataTemplate"/> depending on specified type/item.
    /// </remarks>
    public abstract class DataTemplateSelector : System.Windows.Controls.ContentControl
    {
        #region methods

        /// <summary>
        /// Selects the <see cref="T:System.Windows.DataTemplate">DataTemplate</see> specified by the intrinsic sequence.
        /// </summary>
        /// <param name="item">A data item.</param>
        /// <param name="container">A dependency object.</param>
        /// <returns>A <see cref="T:System.Windows.DataTemplate">DataTemplate</see>, depending on specific behavior of an implementation, when overriden.</returns>
        public virtual System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // The base returns null, which clears the ContentTemplate when content changes unless
            // a subclass overrides this.
            return null;
        }

        #endregion // methods

        #region initilization

        /// <summary>
        /// Initializes an instance of the DataTemplateSelector class.
        /// </summary>
        protected DataTemplateSelector()
            : base() { }

        #endregion // Initialization

        #region protected overrides

        /// <summary>
        /// Called when the <see cref="ContentControl.Content"/> property value changed.
        /// </summary>
        /// <param name="oldContent">An old value.</param>
        /// <param name="newContent">A new value.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The template is re-picked on every Content change, with this control passed as the
            // container.
            base.OnContentChanged(oldContent, newContent);
            this.ContentTemplate = this.SelectTemplate(newContent, this);
        }

        #endregion // Protected Overrides
    }
}
