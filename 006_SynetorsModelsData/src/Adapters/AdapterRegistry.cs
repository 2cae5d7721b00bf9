using System;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Models.Data.Adapters
{
	/// <summary>
	/// Adapter lookups require the registry to be frozen; registering requires it to be unfrozen.
	/// It starts frozen, so Defreeze must be called before adding adapters.
	/// </summary>
	public class AdapterRegistry : IAdapterRegistry
	{
		private readonly IDictionary<Type, TypeAdapters> _adapters = new Dictionary<Type, TypeAdapters>();

		private readonly object _sync = new object();
		private bool _frozen = true;

		#region IAdapterRegistry

		public DependenciesFactory DependenciesFactory { get; set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="AdapterRegistry" /> is read-only.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if frozen; otherwise, <c>false</c>.
		/// </value>
		public bool Frozen
		{
			get { return _frozen; }
		}

		public IAdapted<TSource> Adapt<TSource>() where TSource : class
		{
			return new Adapted<TSource>(this);
		}

		public object As<TTarget>(object adaptedObject, Action<TTarget> action) where TTarget : class
		{
			this.CheckFrozen();
			TTarget adapter = this.Require<TTarget>(adaptedObject);
			action.Invoke(adapter);

			return adaptedObject;
		}

		public TResult As<TTarget, TResult>(object adaptedObject, Func<TTarget, TResult> function) where TTarget : class
		{
			this.CheckFrozen();
			TTarget adapter = this.Require<TTarget>(adaptedObject);
			return function.Invoke(adapter);
		}

		/// <summary>
		/// Clears cached adapters of every target type before registration reopens, so lookups
		/// after the next Freeze do not return stale adapters.
		/// </summary>
		public IAdapterRegistry Defreeze()
		{
			// Iterates over a copy of the entries.
			foreach (var type in _adapters.ToArray())
			{
				type.Value.ClearCached();
			}

			_frozen = false;
			return this;
		}

		public IAdapterRegistry Freeze()
		{
			_frozen = true;
			return this;
		}

		public object Get(Type target, object adaptedObject)
		{
			this.CheckFrozen();
			if (adaptedObject == null)
			{
				return null;
			}

			// An object that already is the target type is returned as is, with no adapter.
			if (target.IsInstanceOfType(adaptedObject))
			{
				return adaptedObject;
			}

			lock (this._sync)
			{
				return this.FindAdapter(adaptedObject, target);
			}
		}

		/// <summary>Gets an adapter which provides the specified target or <c>null</c> if none is available.</summary>
		/// <remarks>
		/// <para>
		/// If the <paramref name="adaptedObject"/> parameter already has the same type as the <typeparamref name="TTarget" />
		/// it will be returned by the method (no adapter will be used). In all other cases the method will try to find 
		/// if there exists an adapter which provides <typeparamref name="TTarget"/> from the given <paramref name="adaptedObject"/>.
		/// </para>
		/// </remarks>
		/// <typeparam name="TTarget">Type of the interface or class to provide.</typeparam>
		/// <param name="adaptedObject">Object to adapt.</param>
		/// <returns>Adapter which provides <typeparamref name="TTarget" /> or <c>null</c>
		/// if none is available.
		/// </returns>
		public TTarget Get<TTarget>(object adaptedObject) where TTarget : class
		{
			return (TTarget)this.Get(typeof(TTarget), adaptedObject);
		}

		public bool Provides(object component, Type type)
		{
			this.CheckFrozen();
			if (component == null)
			{
				return false;
			}

			if (type.IsAssignableFrom(component.GetType()))
			{
				return true;
			}

			// Only the factory is looked up here; no adapter is created.
			lock (this._sync)
			{
				return FindAdapterFactory(component.GetType(), type) != null;
			}
		}

		public object Require(Type target, object adaptedObject)
		{
			this.CheckFrozen();
			if (adaptedObject == null)
			{
				return null;
			}

			// Get also returns null when no factory is registered; that case falls through to
			// building a factory from the target type itself.
			object adapter = this.Get(target, adaptedObject);
			if (adapter == null)
			{
				var sourceType = adaptedObject.GetType();

				IAdapterFactory from;
				try
				{
					// The target type serves as both target and adapter type, so it must be
					// constructible from the source.
					from = new FromTypeAdapterFactory(sourceType, target, target);
				}
				catch (InvalidAdapterTypeException)
				{
					throw new NoAvailableAdapterException(SR.AdapterRegistryNoAvailableAdapter(target.FullName));
				}

				TypeAdapters adapters;
				lock (this._sync)
				{
					if (!this._adapters.TryGetValue(target, out adapters))
					{
						adapters = TypeAdapters.ForType(target);
						this._adapters.Add(target, adapters);
					}
					// Registers the new factory, so the next request for the same source type finds it
					// without building it again.
					adapters.Add(sourceType, from, true);
				}

				adapter = from.CreateAdapter(adaptedObject);
			}

			// A factory may still return null, and that is reported as no adapter.
			if (adapter == null)
			{
				throw new NoAvailableAdapterException(SR.AdapterRegistryNoAvailableAdapter(target.FullName));
			}

			return adapter;
		}

		public TTarget Require<TTarget>(object adaptedObject) where TTarget : class
		{
			return (TTarget)this.Require(typeof(TTarget), adaptedObject);
		}

		/// <summary>
		/// Tries to obtain an adapter for the given object and perform an action with the adapter.
		/// Given object is not affected if no appropriate adapter is available.
		/// </summary>
		/// <typeparam name="TTarget">Type to adapt given object to.</typeparam>
		/// <param name="adaptedObject">Object to adapt.</param>
		/// <param name="action">Actions to be performed on the adapter if any is available.</param>
		/// <returns>The (maybe unchanged) <paramref name="adaptedObject"/>.
		/// If the <paramref name="adaptedObject"/> parameter already has the same type as <typeparamref name="TTarget" />
		/// this type will be modified!
		/// </returns>
		public object TryAs<TTarget>(object adaptedObject, Action<TTarget> action)
			where TTarget : class
		{
			this.CheckFrozen();
			TTarget adapter = this.Get<TTarget>(adaptedObject);
			if (adapter != null)
			{
				action.Invoke(adapter);
			}

			return adaptedObject;
		}

		/// <summary>
		/// Tries to obtain an adapter for the given object and perform a function with the adapter and return it's value.
		/// </summary>
		/// <typeparam name="TTarget">Type to adapt given object to.</typeparam>
		/// <typeparam name="TResult">Type of the <paramref name="function"/> result.</typeparam>
		/// <param name="adaptedObject">Object to adapt.</param>
		/// <param name="function">Funciton to be performed on the adapter if any is available.</param>
		/// <returns>Result of the <paramref name="function"/> or <c>null</c> if no appropriate adapter is available.
		/// </returns>
		public TResult TryAs<TTarget, TResult>(object adaptedObject, Func<TTarget, TResult> function)
			where TTarget : class
		{
			this.CheckFrozen();
			TTarget adapter = this.Get<TTarget>(adaptedObject);

			return adapter == null ? default(TResult) : function.Invoke(adapter);
		}

		#endregion // IAdapterRegistry

		#region InternalMemebers

		/// <summary>
		/// The lock guards both creation of the per-target entry and the add that follows.
		/// </summary>
		internal void InnerRegisterAdapter<TSource, TTargetType>(Type adaptedType, IAdapterFactory adapter)
		where TSource : class
		where TTargetType : class
		{
			CheckUnfrozen();
			TypeAdapters adapters;
			lock (this._sync)
			{
				if (!this._adapters.TryGetValue(typeof(TTargetType), out adapters))
				{
					adapters = TypeAdapters.ForType(typeof(TTargetType));
					this._adapters[typeof(TTargetType)] = adapters;
				}
				// The false argument marks an explicit registration, unlike the inferred entries added
				// with true during lookup.
				adapters.Add(adaptedType, adapter, false);
			}
		}

		#endregion //InternalMemebers

		#region Private Helpers

		private void CheckFrozen()
		{
			if (!this.Frozen)
			{
				throw new IllegalStateException(SR.AdapterRegistryMustBeFrozenBeforeAccessingAdapters);
			}
		}

		private void CheckUnfrozen()
		{
			if (this.Frozen)
			{
				throw new IllegalStateException(SR.AdapterRegistryMustBeUnfrozenBeforeAddingNewAdapter);
			}
		}

		/// <summary>
		/// Tries factories for the exact target first, then those registered for any subtype of it.
		/// A match is recorded under the requested target, so the next lookup takes the fast path.
		/// </summary>
		private object FindAdapter(object adaptedObject, Type targetType)
		{
			object adapter;
			TypeAdapters adapters;
			if (this._adapters.TryGetValue(targetType, out adapters))
			{
				if ((adapter = adapters.Create(adaptedObject)) != null)
				{
					return adapter;
				}
			}

			// The first matching subtype wins, so with several candidates the result depends on
			// dictionary order.
			foreach (var item in this._adapters)
			{
				if (targetType.IsAssignableFrom(item.Key))
				{
					if ((adapter = item.Value.Create(adaptedObject)) != null)
					{
						if (adapters != null)
						{
							adapters.Add(adaptedObject.GetType(), item.Value.Get(adaptedObject.GetType()), true);
						}
						else
						{
							// With no entry for the requested target, the subtype's whole
							// collection is stored under it.
							this._adapters[targetType] = item.Value;
						}

						return adapter;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same search as FindAdapter, but it returns the factory without creating an adapter.
		/// </summary>
		private IAdapterFactory FindAdapterFactory(Type sourceType, Type targetType)
		{
			IAdapterFactory factory;
			TypeAdapters adapters;
			if (this._adapters.TryGetValue(targetType, out adapters))
			{
				if ((factory = adapters.Get(sourceType)) != null)
				{
					return factory;
				}
			}

			foreach (var item in this._adapters)
			{
				var keyType = item.Key;
				var typeAdapters = item.Value;
				if (targetType.IsAssignableFrom(keyType))
				{
					if ((factory = typeAdapters.Get(sourceType)) != null)
					{
						if (adapters != null)
						{
							adapters.Add(sourceType, factory, true);
						}
						else
						{
							// This branch wraps the subtype's entries as inferred, unlike
							// FindAdapter, which stores them directly.
							this._adapters[targetType] = TypeAdapters.InferredFromSubtype(typeAdapters);
						}

						return factory;
					}
				}
			}

			return null;
		}

		#endregion //Private Helpers
	}
}
