namespace Synetors.Models.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Synetors.Models.Data;

    /// <summary>
    /// Renders data objects into their UI representation by the binding styles it is given: each
    /// style (a bindings data type) maps model types to the elements that show them, and a
    /// mapping renders the model's parts through the rendered object it is handed.
    /// </summary>
    public class DataRenderer
    {
        private static readonly Dictionary<DataType, Dictionary<Type, Func<object, RenderedObject, UIElement>>> _Mappings =
            new Dictionary<DataType, Dictionary<Type, Func<object, RenderedObject, UIElement>>>();

        private readonly List<DataType> _styles = new List<DataType>();

        /// <summary>
        /// Registers, under a binding style, how a model type is rendered.
        /// </summary>
        public static void RegisterMapping<TModel>(DataType bindings, Func<TModel, RenderedObject, UIElement> mapping)
        {
            lock (_Mappings)
            {
                Dictionary<Type, Func<object, RenderedObject, UIElement>> mappings;
                if (!_Mappings.TryGetValue(bindings, out mappings))
                {
                    mappings = new Dictionary<Type, Func<object, RenderedObject, UIElement>>();
                    _Mappings.Add(bindings, mappings);
                }
                mappings[typeof(TModel)] = (model, rendered) => mapping((TModel)model, rendered);
            }
        }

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
            var rendered = new RenderedObject(this, model, parent, settings.StoreMappings);
            rendered.Representation = rendered.RenderPart(model);
            return rendered;
        }

        /// <summary>
        /// The mapping of a model type, or of its nearest base type, among this renderer's styles;
        /// a style added later wins.
        /// </summary>
        internal Func<object, RenderedObject, UIElement> FindMapping(Type modelType)
        {
            lock (_Mappings)
            {
                for (var type = modelType; type != null; type = type.BaseType)
                {
                    for (int i = _styles.Count - 1; i >= 0; i--)
                    {
                        Dictionary<Type, Func<object, RenderedObject, UIElement>> mappings;
                        Func<object, RenderedObject, UIElement> mapping;
                        if (_Mappings.TryGetValue(_styles[i], out mappings) && mappings.TryGetValue(type, out mapping))
                        {
                            return mapping;
                        }
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A data object as rendered: its representation and, when mappings are stored, the elements
    /// rendered for each of its parts.
    /// </summary>
    public class RenderedObject
    {
        private readonly DataRenderer _renderer;
        private readonly Dictionary<object, List<UIElement>> _mappings;

        internal RenderedObject(DataRenderer renderer, object model, RenderedObject parent, bool storeMappings)
        {
            _renderer = renderer;
            Model = model;
            Parent = parent;
            _mappings = storeMappings ? new Dictionary<object, List<UIElement>>() : null;
        }

        public object Model { get; private set; }

        public RenderedObject Parent { get; private set; }

        public UIElement Representation { get; internal set; }

        public IEnumerable<UIElement> ToUIElement(object model)
        {
            List<UIElement> elements;
            return _mappings != null && _mappings.TryGetValue(model, out elements) ? elements : Enumerable.Empty<UIElement>();
        }

        /// <summary>
        /// Renders a part of the model by the renderer's mappings (null where none maps it), and
        /// keeps the element as the part's when mappings are stored.
        /// </summary>
        public UIElement RenderPart(object part)
        {
            var mapping = _renderer.FindMapping(part.GetType());
            var element = mapping == null ? null : mapping(part, this);
            if (element != null && _mappings != null)
            {
                List<UIElement> elements;
                if (!_mappings.TryGetValue(part, out elements))
                {
                    elements = new List<UIElement>();
                    _mappings.Add(part, elements);
                }
                elements.Add(element);
            }
            return element;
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
