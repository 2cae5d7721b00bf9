namespace Synetors.Reports.Engine
{
    /// <summary>
    ///	Provides the data loader with generic requirements
    /// for the given item.
    /// </summary>
	interface IDataStoreRequirements
	{
        /// <summary>
        /// Gets the data requirements for items.
        /// </summary>
		DataStoreRequirement[] GetDataRequirements();
	}
}
