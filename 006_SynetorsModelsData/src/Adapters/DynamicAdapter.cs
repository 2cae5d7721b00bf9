namespace Synetors.Models.Data.Adapters
{
	/// <summary>
	/// Base for generated adapters; the emitted methods call the source object through Adapted.
	/// </summary>
	public abstract class DynamicAdapter
	{
		protected DynamicAdapter()
		{
		}

		/// <summary>
		/// Gets the source object of the adapter.
		/// </summary>
		public object Adapted { get; internal set; }
	}
}
