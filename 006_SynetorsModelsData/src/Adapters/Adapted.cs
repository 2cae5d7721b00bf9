/*
 * Second step of the fluent chain: it keeps the registry received from Adapt<TSource>() and hands
 * it to a new AdaptTo for the chosen target; nothing is registered until a With call.
 */
namespace Synetors.Models.Data.Adapters
{
	public class Adapted<TSource> : IAdapted<TSource>
		where TSource : class
	{
		internal Adapted(AdapterRegistry registry)
		{
			_registry = registry;
		}

		#region IAdapted<TSource>

		public IAdaptTo<TSource, TTarget> To<TTarget>() where TTarget : class
		{
			return new AdaptTo<TSource, TTarget>(_registry);
		}

		#endregion //IAdapted<TSource>

		#region Private Members

		private readonly AdapterRegistry _registry;
		#endregion //Private Members
	}
}
