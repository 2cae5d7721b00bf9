using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;

namespace Synetors.Models.Data.Adapters
{
	/// <summary>
	/// Factory to create dependent component types.
	/// </summary>
	/// <remarks>
	/// 	<para>
    ///         A basic dependency injection(DI) container visit <see cref="http://martinfowler.com/articles/injection.html"/>. 
    ///         This class provides constructors resolution with unlimited number of constructor parameters.
    ///     </para>
    ///     <para>
    ///         Unlike in other DI frameworks, the constructor does not have to be attributed but it must be the <b>first</b> constructor in the order
    ///         of the source code. For instance the factory will proceed with creating the <see cref="PrimaryClass"/> class even if we will have in it another constructor
    ///         defined after the current one.
    ///         <code>
    /// 	public PrimaryClass(AuxiliaryClass auxiliary)
    /// 	{
    /// 	}
    /// 			
    /// 	public PrimaryClass(Stream input)
    /// 	{
    /// 	}
    ///         </code>
    ///     </para>
    /// 	<para>
    /// 		We are going to create three DI classes:
    /// 	</para>
    /// 	<code>
    /// 	public class A
    /// 	{
    /// 		public A(B parameter)
    /// 		{
    /// 		}
    /// 	}
    /// 	
    /// 	public class B
    /// 	{
    /// 		public B(C parameter)
    /// 		{
    /// 		}
    /// 	}
    /// 	
    /// 	public class C
    /// 	{
    /// 		public C()
    /// 		{
    /// 		}
    /// 	}
    /// 	</code>
    /// 	<para/>
    /// 	New instances of class A could be created thus:
    /// 	<code>
    /// 		var a = new DependenciesFactory().Create(typeof(A));
    /// 	</code>
    /// 	<para>
    /// 		If the constructor parameters have additional dependencies instances of them are created recursively.
    /// 	</para>
    /// </remarks>
	public class DependenciesFactory
    {
        /// <summary>
        /// Holds this factory as the single argument passed when a TypeFactory&lt;T&gt; is built by
        /// reflection in Create(Type).
        /// </summary>
        private readonly object[] _selfArray;
        /// <summary>
        /// Parameter signature used to find the TypeFactory&lt;T&gt;(DependenciesFactory)
        /// constructor through reflection.
        /// </summary>
        private static readonly Type[] _DependenciesFactoryTypeArray = new Type[] { typeof(DependenciesFactory) };

        // why? Reflection.GetConstructors() is slow, we cache Delegate for the constructor and type of its params
		private readonly IDictionary<Type, ConstructorEntry> _constructorCache = new Dictionary<Type, ConstructorEntry>();

		// why? factory might apply some lifestyle
		private readonly IDictionary<Type, IDependencyFactory<object>> _factories = new Dictionary<Type, IDependencyFactory<object>>();
        /// <summary>
        /// Named bindings live apart from type bindings, so a name and a type never collide.
        /// </summary>
        private readonly IDictionary<string, IDependencyFactory<object>> _namedFactories = new Dictionary<string, IDependencyFactory<object>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DependenciesFactory"/> class.
        /// </summary>
        public DependenciesFactory()
        {
            // Built once so each reflective TypeFactory construction reuses the same argument
            // array.
            this._selfArray = new object[] { this };
        }

        /// <summary>
        /// Gets all types for which a binding has been provided.
        /// </summary>
        public IEnumerable<Type> ExportedTypes
        {
            get
            {
                // Includes types auto-registered by Create(Type), not only explicit bindings.
                foreach (var type in this._factories.Keys)
                {
                    yield return type;
                }
            }
        }

        /// <summary>
        /// Provides a binding from a string name.
        /// </summary>
        /// <param name="name">The alias to bind.</param>
        public NamedBinding Bind(string name)
        {
            return new NamedBinding(this, name);
        }

        /// <summary>
        /// Sets the specified type as a singleton.
        /// </summary>
        /// <param name="type">The type to bind as singleton.</param>
        public void Bind(Type type)
        {
            // Add throws if the type is already bound, unlike the indexer assignments the Binding
            // classes use. The first Create builds the instance through CreateWith; later requests share it.
            this._factories.Add(type, new SingletonFactory(this, type));
        }

        /// <summary>
        /// Provides a binding from the given type.
        /// </summary>
        /// <typeparam name="TFrom">The type from which to bind.</typeparam>
        public Binding<TFrom> Bind<TFrom>() where TFrom : class
        {
            return new Binding<TFrom>(this);
        }

        /// <summary>
        /// Provides a singleton binding from the type to the instance.
        /// </summary>
        /// <typeparam name="TFrom">The type to bind from.</typeparam>
        /// <typeparam name="TInstance">The type to bind to.</typeparam>
        /// <param name="args">The arguments given to the constructor.</param>
        /// <exception cref="FactoryException">Could not find valid constructor for type.</exception>
        public void BindSingleton<TFrom, TInstance>(params object[] args)
            where TFrom : class
            where TInstance : class, TFrom
        {
            InitializeTypeFactory<TFrom, TInstance> initializableBinding = 
                new Binding<TFrom>(this).To<TInstance>();

            // With no arguments the constructor's parameters are all resolved from the container
            // on the first request.
            if (args != null && args.Length > 0)
            {
                // as init on creation
                initializableBinding
                    .CreateWith(args)
                    .AsSingleton();
            }
            else
            {
                // as initialized by request
                initializableBinding
                    .AsSingleton();
            }
        }

        /// <summary>
        /// Creates an instance of the of given 
        /// </summary>
        /// <typeparam name="T">The type of instance to create.</typeparam>
        /// <param name="throwExceptionIfNotFound">if set to <c>true</c> throws exception if no binding is found.</param>
        /// <exception cref="FactoryException"> No registrered factory for the type. </exception>
        /// <returns>An instance of the type.</returns>
        public T Create<T>(bool throwExceptionIfNotFound = true)
        {
            return (T)this.Create(typeof(T), throwExceptionIfNotFound);
        }

        /// <summary>
        /// Creates an instance of the type registrered with the given name by binding.
        /// </summary>
        /// <param name="name">Name of the factory.</param>
        /// <param name="throwExceptionIfNotFound">if set to <c>true</c> throws exception if no binding is found.</param>
        /// <exception cref="FactoryException">No registrered factory for name.</exception>
        /// <returns>An instance of the type.</returns>
        public object Create(string name, bool throwExceptionIfNotFound = true)
        {
            IDependencyFactory<object> factory;
            // Named lookup never falls back to type resolution; an unknown name yields null or a
            // FactoryException.
            if (this._namedFactories.TryGetValue(name, out factory))
            {
                return factory.Create();
            }

            if (!throwExceptionIfNotFound)
            {
                return null;
            }

            throw new FactoryException(SR.DependenciesFactoryNoRegisteredFactoryForTheName(name));
        }

        /// <summary>
        /// Creates the instance of the given type.
        /// </summary>
        /// <param name="type">The type of instance to create.</param>
        /// <param name="throwExceptionIfNotFound">if set to <c>true</c> throws exception if no binding is found.</param>
        /// <returns>An instance of the create type.</returns>
        /// <exception cref="FactoryException">No registrered factory for requested instance.</exception>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Throws FactoryException instead if the argument is null.")]
        public object Create(Type type, bool throwExceptionIfNotFound = true)
        {
            IDependencyFactory<object> factory;
            // A null type throws here from the dictionary lookup rather than a FactoryException.
            if (!this._factories.TryGetValue(type, out factory))
            {
                // Interfaces and abstract types cannot be constructed, so they need an explicit
                // binding.
                if (type.IsInterface || type.IsAbstract)
                {
                    if (!throwExceptionIfNotFound)
                    {
                        return null;
                    }
                    else
                    {
                        throw new FactoryException(SR.DependenciesFactoryNoRegisteredFactoryForTheType(type.FullName));
                    }
                }

                // Concrete unbound types are auto-registered with a TypeFactory, so later requests
                // reuse its cached first constructor.
                factory = (IDependencyFactory<object>)typeof(TypeFactory<>).MakeGenericType(type).GetConstructor(
 _DependenciesFactoryTypeArray).Invoke(this._selfArray);

                this._factories.Add(type, factory);
            }

            return factory.Create();
        }

        /// <summary>
        /// Creates an instance of the type with the given arguments.
        /// </summary>
        /// <typeparam name="T">The type of instance to create.</typeparam>
        /// <param name="firstArguments">The first arguments.</param>
        /// <returns>An instance of the type.</returns>
        /// <exception cref="FactoryException">No valid constructor for type type.FullName have been found. Exception.</exception>
        public T CreateWith<T>(params object[] firstArguments)
        {
            return (T)this.CreateWith(typeof(T), firstArguments);
        }

        /// <summary>
        /// Creates the instance of the given type.
        /// </summary>
        /// <param name="type">The type of instance to create.</param>
        /// <param name="firstArguments">The first arguments.</param>
        /// <returns>An instance of the create type.</returns>
        /// <exception cref="FactoryException">No valid constructor for type type.FullName have been found. Exception.</exception>
        public object CreateWith(Type type, params object[] firstArguments)
        {
            ConstructorEntry entry;
            // The cache is keyed by type only, so the first argument list seen fixes the
            // constructor for all later calls with that type.
            if (!this._constructorCache.TryGetValue(type, out entry))
            {
                // Picks the constructor with the most parameters whose leading parameters accept
                // the given arguments.
                ConstructorInfo constructor = FindConstructorForFirstArguments(type, firstArguments);

                if (constructor != null)
                {
                    entry = new ConstructorEntry(constructor);
                    this._constructorCache.Add(type, entry);
                }
                else
                {
                    throw new FactoryException(SR.DependenciesFactoryNoValidConstructorFound(type.FullName));
                }
            }

            return this.CreateWith(entry, firstArguments);
        }

        /// <summary>
        /// Creates an instance of the given type with the first arguments specified in the given constructor.
        /// </summary>
        /// <param name="entry">The constructor entry.</param>
        /// <returns>An instance of the constructed type.</returns>
        internal object Create(ConstructorEntry entry)
        {
            return this.CreateWith(entry);
        }

        /// <summary>
        /// Creates an instance of the given type with the first arguments specified in the given constructor.
        /// </summary>
        /// <param name="entry">The constructor entry.</param>
        /// <param name="firstArguments">The first arguments.</param>
        /// <returns>An instance of the constructed type.</returns>
        /// <exception cref="FactoryException">
        /// More firs arguments than actual arguments.
        /// or
        /// Missing arguments.
        /// </exception>
        internal object CreateWith(ConstructorEntry entry, params object[] firstArguments)
        {
            // Leading parameters come from firstArguments; the rest are resolved from the
            // container, in order.
            Type[] constructorParams = entry.Parameters;

            if (firstArguments.Length > constructorParams.Length)
            {
                throw new FactoryException(SR.DependenciesFactoryMoreFirstArgumentsThanActualArguments);
            }

            // The argument array is shared per ConstructorEntry, so this method is not reentrant
            // for the same entry across threads. Recursive resolution of a different type uses a
            // different entry.
            object[] arguments = entry.PreallocArguments;

            try
            {
                // enter first arguments
                int i;
                for (i = 0; i < firstArguments.Length; i++)
                {
                    arguments[i] = firstArguments[i];
                }

                IDependencyFactory<object> factory;
                // Each remaining parameter uses its registered factory when present, otherwise
                // Create(Type), which recurses into its own dependencies. A constructor cycle
                // therefore recurses until the stack overflows.
                for (; i < constructorParams.Length; i++)
                {
                    if (this._factories.TryGetValue(constructorParams[i], out factory))
                    {
                        arguments[i] = factory.Create();
                    }
                    else
                    {
                        arguments[i] = this.Create(constructorParams[i]);
                    }
                }

                return entry.Constructor.DynamicInvoke(arguments);
            }
            finally
            {
                // Cleared even on failure so the shared array holds no references to arguments or
                // created dependencies.
                Array.Clear(entry.PreallocArguments, 0, entry.PreallocArguments.Length);
            }
        }

        /// <summary>
        /// Finds the constructor with arguments which could be assigned from firstArguments and 
        /// with the bigges number of arguments
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="firstArguments">The first arguments.</param>
        private static ConstructorInfo FindConstructorForFirstArguments(Type type, object[] firstArguments)
        {
            ConstructorInfo result = null;
            // Starts at -1 so a parameterless constructor still qualifies when firstArguments is
            // empty.
            int biggestNumberOfArguments = -1;

            foreach (var constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();

                // Only a strictly larger parameter count replaces the current choice, so among
                // equal counts the earlier constructor wins.
                if (parameters.Length >= firstArguments.Length &&
                    biggestNumberOfArguments < parameters.Length)
                {
                    bool isValid = true;

                    for (int i = 0; i < firstArguments.Length; i++)
                    {
                        // A null argument matches any parameter type, because its type cannot be
                        // checked.
                        if (firstArguments[i] != null && !parameters[i].ParameterType.IsAssignableFrom(firstArguments[i].GetType()))
                        {
                            isValid = false;
                            break;
                        }
                    }

                    if (isValid)
                    {
                        biggestNumberOfArguments = parameters.Length;
                        result = constructor;
                    }
                }
            }

            return result;
        }

        #region Factory Class Implementations
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "This class is accessed but not created directly, the api is more cleaner without exposing this class as part of the namespace's classes.")]
        public class Binding<T> where T : class
        {
            readonly DependenciesFactory _factory;
            internal Binding(DependenciesFactory factory)
            {
                this._factory = factory;
            }

            public void To(T instance)
            {
                // Replaces any earlier binding for T; every request returns this same instance.
                this._factory._factories[typeof(T)] = new SingletonFactory<T>(instance);
            }

            public Initialize<T, TInstance> To<TInstance>(Func<TInstance> factory)
                where TInstance : class, T
            {
                DelegateFactory<TInstance> delegateFactory = new DelegateFactory<TInstance>(factory);

                // The indexer overwrites any earlier binding for T instead of throwing.
                this._factory._factories[typeof(T)] = delegateFactory;

                return new Initialize<T, TInstance>(this._factory, delegateFactory);
            }

            public InitializeTypeFactory<T, TInstance> To<TInstance>()
                where TInstance : class, T
            {

                TypeFactory<TInstance> typeFactory = new TypeFactory<TInstance>(this._factory);

                this._factory._factories[typeof(T)] = typeFactory;

                return new InitializeTypeFactory<T, TInstance>(this._factory, typeFactory);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "This class is accessed but not created directly, the api is more cleaner without exposing this class as part of the namespace's classes.")]
        public class Initialize<T, TInstance> where TInstance : class, T
        {
            readonly DependenciesFactory _dependenciesFactory;
            readonly IInitializableFactory<TInstance> _factory;

            internal Initialize(DependenciesFactory dependenciesFactory, IInitializableFactory<TInstance> factory)
            {
                this._dependenciesFactory = dependenciesFactory;
                this._factory = factory;
            }

            internal IInitializableFactory<TInstance> Factory
            {
                get
                {
                    return this._factory;
                }
            }

            /// <summary>
            /// The first Create replaces the binding with a SingletonFactory holding that instance,
            /// so later requests skip the delegate or constructor and its initializers.
            /// </summary>
            public void AsSingleton()
            {
                this._factory.Initialized += (sender, args) =>
                {
                    this._dependenciesFactory._factories[typeof(T)] = new SingletonFactory<TInstance>(
                                                                        args.Instance);
                };
            }

            public Initialize<T, TInstance> InitWith(Action<TInstance> initializer)
            {
                // Initializers run in the order added, on every instance created before any
                // singleton replacement.
                this._factory.Initializers.Add(initializer);
                return this;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "This class is accessed but not created directly, the api is more cleaner without exposing this class as part of the namespace's classes.")]
        public class InitializeTypeFactory<T, TInstance> : Initialize<T, TInstance> where TInstance : class, T
        {
            internal InitializeTypeFactory(DependenciesFactory dependenciesFactory, TypeFactory<TInstance> factory) : base(dependenciesFactory, factory) { }

            public Initialize<T, TInstance> CreateWith(params object[] args)
            {
                ((TypeFactory<TInstance>)(object)Factory).CreateWithArguments = args;
                return this;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "This class is accessed but not created directly, the api is more cleaner without exposing this class as part of the namespace's classes.")]
        public class NamedBinding
        {
            readonly DependenciesFactory _factory;
            readonly string _name;

            internal NamedBinding(DependenciesFactory factory, string name)
            {
                this._factory = factory;
                this._name = name;
            }

            public void To<TInstance>(TInstance instance)
                where TInstance : class
            {
                this._factory._namedFactories[this._name] = new SingletonFactory<TInstance>(instance);
            }
            
            public NamedInitialize<TInstance> To<TInstance>(Func<TInstance> factory)
                where TInstance : class
            {
                DelegateFactory<TInstance> delegateFactory = new DelegateFactory<TInstance>(factory);

                this._factory._namedFactories[this._name] = delegateFactory;

                return new NamedInitialize<TInstance>(this._factory, this._name, delegateFactory);
            }

            public NamedInitialize<TInstance> To<TInstance>()
                where TInstance : class
            {
                TypeFactory<TInstance> typeFactory = new TypeFactory<TInstance>(this._factory);

                this._factory._namedFactories[this._name] = typeFactory;

                return new NamedInitialize<TInstance>(this._factory, this._name, typeFactory);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "This class is accessed but not created directly, the api is more cleaner without exposing this class as part of the namespace's classes.")]        
        public class NamedInitialize<TInstance> where TInstance : class
        {
            readonly DependenciesFactory _dependenciesFactory;
            readonly IInitializableFactory<TInstance> _factory;

            readonly string _name;

            internal NamedInitialize(DependenciesFactory dependenciesFactory, string name, IInitializableFactory<TInstance> factory)
            {
                this._dependenciesFactory = dependenciesFactory;
                this._factory = factory;
                this._name = name;
            }

            public void AsSingleton()
            {
                this._factory.Initialized += (sender, args) =>
                {
                    // The name is rebound to the first created instance, as in
                    // Initialize.AsSingleton.
                    this._dependenciesFactory._namedFactories[this._name] = new SingletonFactory<TInstance>(
                                                                        args.Instance);
                };
            }

            public NamedInitialize<TInstance> InitWith(Action<TInstance> initializer)
            {
                this._factory.Initializers.Add(initializer);
                return this;
            }
        }

        internal class InitializedEventArgs<T> : EventArgs
        {
            internal InitializedEventArgs(T instance)
            {
                this.Instance = instance;
            }

            public T Instance
            {
                get;
                private set;
            }
        }

        internal class DelegateFactory<T> : IInitializableFactory<T>, IDependencyFactory<T>
        {
            readonly Func<T> _factory;
            IList<Action<T>> _initializers;

            public DelegateFactory(Func<T> factory)
            {
                this._factory = factory;
            }

            public IList<Action<T>> Initializers
            {
                get
                {
                    if (this._initializers == null)
                    {
                        // CompareExchange keeps only one list when two threads read null at once;
                        // a losing thread's list is discarded.
                        Interlocked.CompareExchange(ref this._initializers, new List<Action<T>>(), null);
                    }

                    return this._initializers;
                }
            }

            public T Create()
            {
                // Initializers run before Initialized fires, so a singleton handler stores an
                // already initialized instance.
                var instance = this._factory.Invoke();

                if (this._initializers != null)
                {
                    foreach (var initializer in this._initializers)
                    {
                        initializer.Invoke(instance);
                    }
                }

                if (this._Initialized != null)
                {
                    this._Initialized.Invoke(this, new InitializedEventArgs<T>(instance));
                }

                return instance;
            }

            event EventHandler<InitializedEventArgs<T>> _Initialized;
            public event EventHandler<InitializedEventArgs<T>> Initialized
            {
                add
                {
                    var oldValue = this._Initialized;
                    EventHandler<InitializedEventArgs<T>> expected;
                    do
                    {
                        expected = oldValue;
                        var newValue = (EventHandler<InitializedEventArgs<T>>)Delegate.Combine(expected, value);
                        // Retries until no other thread has changed the handler list between the
                        // read and the swap.
                        oldValue = Interlocked.CompareExchange(ref _Initialized, newValue, expected);
                    } while (oldValue != expected);
                }
                remove
                {
                    var oldValue = this._Initialized;
                    EventHandler<InitializedEventArgs<T>> expected;
                    do
                    {
                        expected = oldValue;
                        var newValue = (EventHandler<InitializedEventArgs<T>>)Delegate.Remove(expected, value);
                        oldValue = Interlocked.CompareExchange(ref this._Initialized, newValue, expected);
                    } while (oldValue != expected);
                }
            }
        }

        internal class SingletonFactory : IDependencyFactory<object>
        {
            readonly DependenciesFactory _factory;
            readonly Type _type;
            object _instance;

            public SingletonFactory(DependenciesFactory factory, Type type)
            {
                this._factory = factory;
                this._type = type;
            }

            public object Create()
            {
                // No parameters are passed, so all constructor arguments are resolved from the
                // container.
                if (this._instance == null)
                {
                    this._instance = this._factory.CreateWith(this._type);
                }

                return this._instance;
            }
        }

        internal class SingletonFactory<T> : IDependencyFactory<T>
        {
            readonly T _singleton;

            public SingletonFactory(T singleton)
            {
                this._singleton = singleton;
            }

            public T Create()
            {
                return this._singleton;
            }
        }

        internal class TypeFactory<T> : IInitializableFactory<T>, IDependencyFactory<T>
        {
            readonly ConstructorEntry _constructorEntry;
            readonly DependenciesFactory _factory;
            IList<Action<T>> _initializers;
            static readonly object[] _EmptyArgumentArray = new object[] { };

            public TypeFactory(DependenciesFactory factory)
            {
                this._factory = factory;
                // Always the first public constructor as reflection returns it; a type with no
                // public constructor throws IndexOutOfRangeException here.
                this._constructorEntry = new ConstructorEntry(typeof(T).GetConstructors()[0]);
            }

            public IList<Action<T>> Initializers
            {
                get
                {
                    if (this._initializers == null)
                    {
                        Interlocked.CompareExchange(ref this._initializers, new List<Action<T>>(), null);
                    }

                    return this._initializers;
                }
            }

            public object[] CreateWithArguments
            {
                get;
                set;
            }

            public T Create()
            {
                // A null CreateWithArguments means no leading arguments; all parameters are
                // resolved from the container.
                var instance = (T)this._factory.CreateWith(this._constructorEntry, this.CreateWithArguments ?? _EmptyArgumentArray);

                if (this._initializers != null)
                {
                    foreach (var initializer in this._initializers)
                    {
                        initializer.Invoke(instance);
                    }
                }

                if (this._Initialized != null)
                {
                    this._Initialized.Invoke(this, new InitializedEventArgs<T>(instance));
                }

                return instance;
            }

            event EventHandler<InitializedEventArgs<T>> _Initialized;
            public event EventHandler<InitializedEventArgs<T>> Initialized
            {
                add
                {
                    var oldValue = this._Initialized;
                    EventHandler<InitializedEventArgs<T>> expected;
                    do
                    {
                        expected = oldValue;
                        var newValue = (EventHandler<InitializedEventArgs<T>>)Delegate.Combine(expected, value);
                        oldValue = Interlocked.CompareExchange(ref _Initialized, newValue, expected);
                    } while (oldValue != expected);

                }
                remove
                {
                    var oldValue = this._Initialized;
                    EventHandler<InitializedEventArgs<T>> expected;
                    do
                    {
                        expected = oldValue;
                        var newValue = (EventHandler<InitializedEventArgs<T>>)Delegate.Remove(expected, value);
                        oldValue = Interlocked.CompareExchange(ref this._Initialized, newValue, expected);
                    } while (oldValue != expected);
                }
            }
        }
        #endregion

        #region Factory Class Interfaces
        /// <summary>
        /// Covariant, so a factory of any reference type can be stored as
        /// IDependencyFactory&lt;object&gt;.
        /// </summary>
        internal interface IDependencyFactory<out T>
        {
            T Create();
        }

        internal interface IInitializableFactory<T> : IDependencyFactory<T>
        {
            IList<Action<T>> Initializers { get; }

            event EventHandler<InitializedEventArgs<T>> Initialized;
        }
        #endregion
    }

    /// <summary>
    /// Excepion fired when factory cannot create an instance of the requested type.
    /// <seealso cref="DependenciesFactory"/>
    /// </summary>
    public class FactoryException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FactoryException"/> class.
        /// </summary>
        /// <param name="message">A message detailing what happened.</param>
        public FactoryException(string message)
            : base(message)
        {
        }
    }
}
