namespace Synetors.Reports.Engine
{
    /// <summary>
    /// Defines the members that a binding manager class must have
    /// </summary>
	internal interface IBindingManager
	{
        /// <summary>
        /// Resolves the requirements for data of the report item and provides the bound
        /// items with the current data. Handles both bindings in the afterdata post processing bindings
        /// </summary>
        /// <param name="item">Item to resolve data bindings for</param>
        bool ResolveBindings(IBindable item);

        /// <summary>
        /// Resolves the requirements for data of the report item and provides the bound
        /// items with the current data. 
        /// </summary>
        /// <param name="item">Item to resolve data bindings for</param>
        /// <param name="onlyPostProcessingBindings">If this parameter is true only bindings with
        /// DataResolutionOrder property equal to AfterGroupsProcessed will be resolved.</param>
        bool ResolveBindings(IBindable item, bool onlyPostProcessingBindings);
	}
}
