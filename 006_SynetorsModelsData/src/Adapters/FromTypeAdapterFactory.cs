using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace Synetors.Models.Data.Adapters
{
    public class FromTypeAdapterFactory : IAdapterFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FromTypeAdapterFactory"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="adapterType">Type of the adapter.</param>
        /// <exception cref="InvalidAdapterTypeException">Adaptor type must be sub type of the target type.
        /// or
        /// Adapter type must have a single or with dependencies constructor. - If it has a dependencies constructor, DI will be used.
        /// or
        /// Adapter type must receive the adapted type as the first argument of the constructor.</exception>
        public FromTypeAdapterFactory(Type source, Type target, Type adapterType)
            : this(source, target, adapterType, null)
        {
        }

        public FromTypeAdapterFactory(Type source, Type target, Type adapterType, DependenciesFactory factory)
        {
            // The adapter must be usable as the target type.
            if (!target.IsAssignableFrom(adapterType))
            {
                throw new InvalidAdapterTypeException(SR.AdapterRegistryAdapterTypeMustBeSubtypeofTargetType);
            }

            // found the constructor with the biggest number of arguments
            ConstructorInfo[] constructors = adapterType.GetConstructors();
            int biggestNumberOfArguments = -1;
            ConstructorInfo constructor = null;

            for (int i = 0; i < constructors.Length; i++)
            {
                int numberOfArgumentsInConstructor = constructors[i].GetParameters().Length;

                // Strictly larger counts win, so among constructors with equal counts the first
                // one found is kept.
                if (biggestNumberOfArguments < numberOfArgumentsInConstructor)
                {
                    constructor = constructors[i];
                    biggestNumberOfArguments = numberOfArgumentsInConstructor;
                }
            }

            // Null only when the adapter type has no public constructor.
            if (constructor == null)
            {
                throw new InvalidAdapterTypeException(SR.AdapterRegistryAdapterTypeMustHaveASingleConstructor);
            }

            this._constructor = new ConstructorEntry(constructor);
            // The adapted object is always passed as the first constructor argument, so that
            // parameter must accept the source type.
            if (!this._constructor.Parameters[0].IsAssignableFrom(source))
            {
                throw new InvalidAdapterTypeException(SR.AdapterRegistryAdapterTypeMustReceiveTheAdaptedTypeAsFirstArgumentuctor);
            }

            // Without a DependenciesFactory the adapted object is the only argument that can be
            // supplied.
            if (factory == null && this._constructor.Parameters.Length > 1)
            {
                throw new InvalidAdapterTypeException(SR.AdapterRegistryAdapterTypeMustHaveASingleArgumentConstructorOrProvideADependenciesFactory);
            }

            this._factory = factory;
        }

        readonly ConstructorEntry _constructor;
        readonly DependenciesFactory _factory;

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "If adaptedObject is null, throws exception when invoke, with using of DI.")]
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", Justification = "This method doesn't have an index parameter name.")]
        public object CreateAdapter(object adaptedObject)
        {
            object result;
            if (this._factory == null)
            {
                // Direct invocation with exactly one argument, the adapted object.
                result = this._constructor.Constructor.DynamicInvoke(adaptedObject);
            }
            else
            {
                // The adapted object fills the first parameter; the container resolves the rest.
                result = this._factory.CreateWith(this._constructor, adaptedObject);
            }

            return result;
        }
    }

    /// <summary>
    /// Typed form that checks the adapter type against TSource and TTarget when it is built.
    /// </summary>
    public class FromTypeAdapterFactory<TSource, TTarget> : FromTypeAdapterFactory, IAdapterFactory<TSource, TTarget>
        where TSource : class
        where TTarget : class
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FromTypeAdapterFactory&lt;TSource, TTarget&gt;"/> class.
        /// </summary>
        /// <param name="adapterType">Type of the adapter.</param>
        public FromTypeAdapterFactory(Type adapterType)
            : this(adapterType, null)
        {
        }

        public FromTypeAdapterFactory(Type adapterType, DependenciesFactory factory)
            : base(typeof(TSource), typeof(TTarget), adapterType, factory)
        {
        }

        public TTarget CreateAdapter(TSource adaptedObject)
        {
            // The cast cannot fail for a built adapter, since the constructor checked that
            // adapterType is assignable to TTarget.
            return (TTarget)base.CreateAdapter(adaptedObject);
        }
    }
}
