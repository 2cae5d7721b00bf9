/*
 * Declares every IAdapterRegistry member as abstract and holds no state or logic, so a concrete
 * registry derived from it must supply each operation itself.
 */
using System;

namespace Synetors.Models.Data.Adapters
{
    /// <summary>
    /// Being abstract with no members of its own, it cannot be created directly; the generic and
    /// Type-based forms of Get and Require are separate members and each needs its own override.
    /// </summary>
    abstract class AdapterRegistryContract : IAdapterRegistry
    {
        public abstract IAdapted<TSource> Adapt<TSource>() where TSource : class;

        public abstract object As<TTarget>(object adaptedObject, Action<TTarget> action) where TTarget : class;

        public abstract TResult As<TTarget, TResult>(object adaptedObject, Func<TTarget, TResult> func) where TTarget : class;

        public abstract IAdapterRegistry Defreeze();

        public abstract IAdapterRegistry Freeze();

        public abstract object Get(Type target, object adaptedObject);

        public abstract TTarget Get<TTarget>(object adaptedObject) where TTarget : class;

        public abstract bool Provides(object component, Type type);

        public abstract object Require(Type target, object adaptedObject);

        public abstract TTarget Require<TTarget>(object adaptedObject) where TTarget : class;

        public abstract object TryAs<TTarget>(object adaptedObject, Action<TTarget> action) where TTarget : class;

        public abstract TResult TryAs<TTarget, TResult>(object adaptedObject, Func<TTarget, TResult> func) where TTarget : class;
    }
}
