namespace Synetors.Reports.Engine
{
	/// <summary>
	/// Defines a minimum set of members a scope resolver must have
	/// </summary>
	/// <remarks>
	/// Implementors of this interface should have a constructor taking one parameter of the type
	/// ReportItem. 
	/// 
	/// The 'scope' parameter can be the RelativeName of an item.
	/// </remarks>
	internal interface IScopeResolver
    {
        /// <summary>
        /// The scope may be an item's RelativeName; the result's type depends on what the scope
        /// names.
        /// </summary>
        object Resolve(string scope);
    }
}
