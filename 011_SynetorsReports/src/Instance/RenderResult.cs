namespace Synetors.Reports.Instance
{
    /// <summary>
    /// What rendering an element gave: the object to add to the rendered items, nothing to add,
    /// or a failure.
    /// </summary>
    internal class RenderResult
    {
        /// <summary>
        /// The element was handled and nothing is added for it.
        /// </summary>
        public static readonly RenderResult DoNotRender = new RenderResult(true, false, null);

        /// <summary>
        /// The element could not be rendered.
        /// </summary>
        public static readonly RenderResult RenderFailed = new RenderResult(false, false, null);

        /// <summary>
        /// The element was rendered to objectToAdd, which is added to the rendered items.
        /// </summary>
        public RenderResult(object objectToAdd)
            : this(true, true, objectToAdd)
        {
        }

        private RenderResult(bool isSuccessful, bool addToRendered, object objectToAdd)
        {
            IsSuccessful = isSuccessful;
            AddToRendered = addToRendered;
            ObjectToAdd = objectToAdd;
        }

        public bool IsSuccessful { get; private set; }

        public bool AddToRendered { get; private set; }

        public object ObjectToAdd { get; private set; }
    }
}
