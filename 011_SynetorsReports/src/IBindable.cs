/*
 * Marks an item that carries a data collection of bindings.
 */
namespace Synetors.Reports
{
    #region IBindable
	
	internal interface IBindable
	{
		Synetors.Models.Data.DataCollection<Binding>  Bindings { get; }
	}
	
	#endregion // IBindable
}
