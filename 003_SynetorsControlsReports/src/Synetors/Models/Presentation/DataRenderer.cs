namespace Synetors.Models.Presentation
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Synetors.Models.Data;

    /// <summary>
    /// Renders data objects into their UI representation by the binding styles it is given. This
    /// is the plain form that the viewer's logic calls: it holds the styles and the rendered
    /// objects; the mappings from report items to elements are the viewer's on-screen part.
    /// </summary>
    public class DataRenderer
    {
        private readonly List<DataType> _styles = new List<DataType>();

        public void AddStyles(DataType bindings)
        {
            _styles.Add(bindings);
        }

        public RenderedObject Render(object model, RenderedObject parent, bool storeMappings)
        {
            return Render(model, parent, new RenderSettings { StoreMappings = storeMappings });
        }

        public RenderedObject Render(object model, RenderedObject parent, RenderSettings settings)
        {
            return new RenderedObject(model, parent, settings.StoreMappings);
        }
    }

    /// <summary>
    /// A data object as rendered: its representation and, when mappings are stored, the elements
    /// rendered for each of its parts.
    /// </summary>
    public class RenderedObject
    {
        private readonly Dictionary<object, List<UIElement>> _mappings;

        public RenderedObject(object model, RenderedObject parent, bool storeMappings)
        {
            Model = model;
            Parent = parent;
            _mappings = storeMappings ? new Dictionary<object, List<UIElement>>() : null;
        }

        public object Model { get; private set; }

        public RenderedObject Parent { get; private set; }

        public UIElement Representation { get; set; }

        public IEnumerable<UIElement> ToUIElement(object model)
        {
            List<UIElement> elements;
            return _mappings != null && _mappings.TryGetValue(model, out elements) ? elements : Enumerable.Empty<UIElement>();
        }
    }

    /// <summary>
    /// How a data object is rendered.
    /// </summary>
    public class RenderSettings
    {
        /// <summary>
        /// Whether the rendered object keeps which elements each part of the model became.
        /// </summary>
        public bool StoreMappings { get; set; }
    }
}
