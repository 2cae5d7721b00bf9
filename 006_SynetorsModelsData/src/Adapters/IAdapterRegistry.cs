using System;
using System.Linq;

namespace Synetors.Models.Data.Adapters
{
    /// <summary>
    /// Adapter registry interface
    /// </summary>
    public interface IAdapterRegistry
    {
        /// <summary>
        /// Adapts the given type.
        /// </summary>
        /// <typeparam name="TSource">The type to adapt.</typeparam>
        /// <returns>the type for adapter factory</returns>
        IAdapted<TSource> Adapt<TSource>()
            where TSource : class;

        /// <summary>
        /// Defreezes this instance.
        /// </summary>
        /// <returns>This instance.</returns>
        IAdapterRegistry Defreeze();

        /// <summary>
        /// Freezes this instance.
        /// </summary>
        /// <returns>This instance.</returns>
        IAdapterRegistry Freeze();

        /// <summary>
        /// Gets instance of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>An instance of the supplied type.</returns>
        TTargetType Get<TTargetType>(object adaptedObject)
            where TTargetType : class;

        /// <summary>
        /// Gets instance or null of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>
        /// An instance of the supplied type or null if type cannot be created from the given object.
        /// </returns>
        object As<TTargetType>(object adaptedObject, Action<TTargetType> action)
            where TTargetType : class;

        /// <summary>
        /// Get instance of the type target type
        /// </summary>
        /// <param name="target">the type of the target object</param>
        /// <param name="adaptedObject">the source object</param>
        /// <returns>instance or null of the supplied type</returns>
        object Get(Type target, object adaptedObject);

        /// <summary>
        /// Gets instance or null of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <param name="function">The function.</param>
        /// <returns>
        /// An instance of the supplied type or null if type cannot be created from the given object.
        /// </returns>
        TResult As<TTargetType, TResult>(object adaptedObject, Func<TTargetType, TResult> function)
            where TTargetType : class;

        /// <summary>
        /// Determines whether the given component provides the interface.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="type">The type.</param>
        /// <returns>
        /// 	<c>true</c> if the specified hub provides the interface; otherwise, <c>false</c>.
        /// </returns>
        bool Provides(object component, Type type);

        /// <summary>
        /// Gets or creates instance of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>An instance of the supplied type.</returns>
        TTargetType Require<TTargetType>(object adaptedObject)
            where TTargetType : class;

        /// <summary>
        /// Get instance of the type target type and create it if needed
        /// </summary>
        /// <param name="target">the type of the target object</param>
        /// <param name="adaptedObject">the source object</param>
        /// <returns>instance or null of the supplied type</returns>
        object Require(Type target, object adaptedObject);

        /// <summary>
        /// Gets or creates instance or null of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>
        /// An instance of the supplied type or null if type cannot be created from the given object.
        /// </returns>
        object TryAs<TTargetType>(object adaptedObject, Action<TTargetType> action)
            where TTargetType : class;

        /// <summary>
        /// Gets or creates instance or null of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <typeparam name="TResult">The type of the result.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <param name="function">The function.</param>
        /// <returns>
        /// An instance of the supplied type or null if type cannot be created from the given object.
        /// </returns>
        TResult TryAs<TTargetType, TResult>(object adaptedObject, Func<TTargetType, TResult> function)
            where TTargetType : class;
    }
}
