/*
 * Turns a Func into an adapter factory. The untyped CreateAdapter casts its argument to TSource,
 * so other types throw InvalidCastException, and forwards it to the delegate.
 */
using System;

namespace Synetors.Models.Data.Adapters
{
	internal class FromDelegateAdapterFactory<TSource, TTarget> : IAdapterFactory<TSource, TTarget>
		where TSource : class
		where TTarget : class
	{
		private readonly Func<TSource, TTarget> _factory;

		public FromDelegateAdapterFactory(Func<TSource, TTarget> factory)
		{
			this._factory = factory;
		}

		public object CreateAdapter(object adaptedObject)
		{
			return this.CreateAdapter((TSource)adaptedObject);
		}

		public TTarget CreateAdapter(TSource adaptedObject)
		{
			return this._factory.Invoke(adaptedObject);
		}
	}
}
