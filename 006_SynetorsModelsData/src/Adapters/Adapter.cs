using System;

namespace Synetors.Models.Data.Adapters
{
    /// <summary>
    /// Creates the adapter instances from the registers ones.
    /// </summary>
    public static class Adapter
    {
        /// <summary>
        /// The default Adapter instance.
        /// </summary>
        public static readonly AdapterRegistry Instance = new AdapterRegistry();

        /// <summary>
        /// Adapts the given type.
        /// </summary>
        /// <typeparam name="TSource">The type to adapt.</typeparam>
        /// <returns>the retval</returns>
        public static IAdapted<TSource> Adapt<TSource>()
            where TSource : class
        {
            // All static members forward to the one shared Instance registry, so registrations
            // made through Instance are visible here.
            return Instance.Adapt<TSource>();
        }

        /// <summary>
        /// Gets instance or null of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>
        /// An instance of the supplied type or null if type cannot be created from the given object.
        /// </returns>
        public static object As<TTargetType>(object adaptedObject, Action<TTargetType> action)
            where TTargetType : class
        {
            // Returns what the registry's As returns for the object and action.
            return Instance.As(adaptedObject, action);
        }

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
        public static TResult As<TTargetType, TResult>(object adaptedObject, Func<TTargetType, TResult> function)
            where TTargetType : class
        {
            // The function's result is passed back as returned by the registry.
            return Instance.As(adaptedObject, function);
        }

        /// <summary>
        /// Gets instance of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>An instance of the supplied type.</returns>
        public static TTargetType Get<TTargetType>(object adaptedObject)
            where TTargetType : class
        {
            // Get, Require and TryAs forward with the same arguments; their behaviour is that of
            // AdapterRegistry.
            return Instance.Get<TTargetType>(adaptedObject);
        }

        /// <summary>
        /// Determines whether the given component provides the interface.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <returns>
        /// 	<c>true</c> if the specified hub provides the interface; otherwise, <c>false</c>.
        /// </returns>
        public static bool Provides(object component, Type targetType)
        {
            // Asks the shared registry whether the component can yield the target type.
            return Instance.Provides(component, targetType);
        }

        /// <summary>
        /// Gets or creates instance of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>An instance of the supplied type.</returns>
        public static TTargetType Require<TTargetType>(object adaptedObject)
            where TTargetType : class
        {
            // Forwards to the shared registry's Require, which can create the adapter when none
            // exists.
            return Instance.Require<TTargetType>(adaptedObject);
        }

        /// <summary>
        /// Gets or creates instance or null of the supplied type.
        /// </summary>
        /// <typeparam name="TTargetType">The type of the target type.</typeparam>
        /// <param name="adaptedObject">The source object.</param>
        /// <returns>
        /// An instance of the supplied type or null if type cannot be created from the given object.
        /// </returns>
        public static object TryAs<TTargetType>(object adaptedObject, Action<TTargetType> action)
            where TTargetType : class
        {
            return Instance.TryAs(adaptedObject, action);
        }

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
        public static TResult TryAs<TTargetType, TResult>(object adaptedObject, Func<TTargetType, TResult> function)
            where TTargetType : class
        {
            return Instance.TryAs(adaptedObject, function);
        }
    }
}
