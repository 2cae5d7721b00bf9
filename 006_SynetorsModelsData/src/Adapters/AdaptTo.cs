/*
 * Completes the fluent registration chain started by
 * AdapterRegistry.Adapt<TSource>().To<TTarget>(). Each With overload wraps its argument in an
 * adapter factory and records it in the shared registry, with TSource as the adapted type and
 * TTarget as the target. Each then returns the registry so calls can continue. Registration goes
 * through InnerRegisterAdapter, which throws IllegalStateException while the registry is frozen,
 * so Defreeze must be called first.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Models.Data.Adapters
{
	public class AdaptTo<TSource, TTarget> : IAdaptTo<TSource, TTarget>
		where TSource : class
		where TTarget : class
	{
		internal AdaptTo(AdapterRegistry registry)
		{
			_registry = registry;
		}

		#region IAdaptTo<TSource, TTarget>

		[SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "It is the intended usage.")]
		public IAdapterRegistry With<TAdapter>()
			where TAdapter : TTarget
		{
			// The registry's current DependenciesFactory value is passed in at registration, so it
			// must be set before this call.
			_registry.InnerRegisterAdapter<TSource, TTarget>(typeof(TSource), new FromTypeAdapterFactory<TSource, TTarget>(typeof(TAdapter), _registry.DependenciesFactory));
			return _registry;
		}

		public IAdapterRegistry With(IAdapterFactory<TSource, TTarget> factory)
		{
			_registry.InnerRegisterAdapter<TSource, TTarget>(typeof(TSource), factory);
			return _registry;
		}

		public IAdapterRegistry With(TTarget singletonAdapter)
		{
			_registry.InnerRegisterAdapter<TSource, TTarget>(typeof(TSource), new FromSingletonAdapterFactory<TSource, TTarget>(singletonAdapter));
			return _registry;
		}

		public IAdapterRegistry With(Func<TSource, TTarget> factory)
		{
			_registry.InnerRegisterAdapter<TSource, TTarget>(typeof(TSource), new FromDelegateAdapterFactory<TSource, TTarget>(factory));
			return _registry;
		}

		#endregion //IAdaptTo<TSource, TTarget>

		#region Private Members

		private readonly AdapterRegistry _registry;

		#endregion //Private Members
	}
}
