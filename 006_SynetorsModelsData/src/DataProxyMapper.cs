namespace Synetors.Models.Data
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    
    /// <summary>Maps object values to data proxies.</summary>
    /// <remarks><para>This static class exposes functionality to get or create data proxies for particular object 
    /// values in the unified data model. Specifically, the <see cref="GetProxy{T}(T)"/> method can be used to 
    /// build data proxies by taking any object and mapping it to the appropriate <see cref="DataObjectProxy{T}"/> 
    /// type based on its <see cref="DataType"/>. Additionally the <see cref="ProxyCacheProperty"/> dependency
    /// property can be used to enable caching of the proxies to get better performance.</para>
    /// <para>Once the proxy has been instantiated, you can retrieve the original object wrapped by it by using
    /// static class' methods <see cref="GetTarget"/> to retrieve the object in its original type if the proxy 
    /// object is strongly typed or the <see cref="DataObjectProxy.TargetObject"/> property if the type of the 
    /// proxy is a non-generic one.</para></remarks>
    /// <example title="Using DataProxyMapper">
    /// <para>The following example shows basic functionality of the <see cref="DataProxyMapper"/> class.</para>
    /// <code language="cs">
    /// // ---- Assume we have this object model -----
    ///
    /// [DataProxy]
    /// public class MyDataItem
    /// {
    ///    public string Name { get; set; }
    /// }
    ///
    /// // ---- Create some data proxies -----
    ///
    /// // wraps an MyDataItem object instance
    /// DataObjectProxy<MyDataItem> proxy;
    /// proxy = DataProxyMapper.GetProxy<MyDataItem>(new MyDataItem());
    ///
    /// // assume we have some other object created without the proxy
    /// object dataObject;
    ///
    /// // wraps the objectValue instance
    /// IDataProxy proxy2 = DataProxyMapper.GetProxy(dataObject);
    ///
    /// // ---- Accessing the original object -----
    ///
    /// // gets the object instance in its original type
    /// MyDataItem item = DataProxyMapper.GetTarget(proxy);
    ///
    /// // gets the object instance, also in its original type but not through the type safe interface
    /// object item2 = DataProxyMapper.GetTarget(proxy);
    /// </code>
    /// </example>
    public static class DataProxyMapper
    {
        #region Fields

        /// <summary>Identifies the ProxyCache attached dependency property.</summary>
        /// <remarks><para>Set this property to any <see cref="DependencyObject"/> to store the last used proxy in it.</para></remarks>
        public static readonly DependencyProperty ProxyCacheProperty = DependencyProperty.RegisterAttached("ProxyCache", typeof(object), typeof(IDataProxy), null);

        /// <summary>
        /// Cache for proxies of targets that are not DependencyObjects; those keep their proxy in
        /// the ProxyCache attached property instead. All reads and writes in GetProxy happen under
        /// a lock on this instance.
        /// </summary>
        private static readonly Synetors.Models.Data.WeakHashtable<object, IDataProxy> _ProxyCache = new Synetors.Models.Data.WeakHashtable<object, IDataProxy>(true);

        #endregion Fields

        #region Methods

        #region Public Methods

        /// <summary>Gets a proxy for the specified value.</summary>
        /// <param name="value">Value to wrap in a proxy.</param>
        /// <returns>Proxy instance that wraps the specified value, or null if no proxy can be created.</returns>
        /// <remarks><para>This method takes the <paramref name="value"/> and creates an <see cref="IDataProxy{T}"/> 
        /// implementation that wraps it and allows you to call any proxied members or add further hooks by registering 
        /// <see cref="DependencyProperty"/>s.</para></remarks>
        public static IDataProxy<T> GetProxy<T>(T value)
        {
            return DataProxyMapper.GetProxy<T>(value, null);
        }

        /// <summary>Gets a proxy for the specified value and format.</summary>
        /// <param name="value">Value to wrap in a proxy.</param>
        /// <param name="proxyType">The type of the proxy to use, can be null.</param>
        /// <returns>Proxy instance that wraps the specified value, or null if no proxy can be created.</returns>
        /// <remarks><para>This method takes the <paramref name="value"/> and creates an <see cref="IDataProxy{T}"/> 
        /// implementation that wraps it and allows you to call any proxied members or add further hooks by registering 
        /// <see cref="DependencyProperty"/>s.</para></remarks>
        public static IDataProxy<T> GetProxy<T>(T value, DataProxyType proxyType)
        {
            // A null value never gets a proxy and never reaches the cache or the exception below.
            if (value == null)
                return null;

            // try to get it from cache first
            lock (_ProxyCache)
            {
                // DependencyObjects are looked up only through their attached property, never in
                // the hashtable, mirroring how RegisterProxyInCache stores them.
                DependencyObject dependencyObject = value as DependencyObject;
                if (dependencyObject != null)
                {
                    object cacheObject = dependencyObject.GetValue(ProxyCacheProperty);
                    if (cacheObject != null)
                    {
                        // A cached proxy whose generic type differs from T yields null here rather
                        // than a new proxy, so asking for the same object under another T does not
                        // rebuild it.
                        return cacheObject as IDataProxy<T>;
                    }
                }
                else
                {
                    IDataProxy proxy;
                    if (_ProxyCache.TryGetValue(value, out proxy))
                    {
                        return proxy as IDataProxy<T>;
                    }
                }

                // The runtime type, not T, picks the proxy type, so a value passed as a base type
                // or object is still described by its own type.
                Type objectType = value.GetType();

                // if the proxy type isn't passed in, look it up and make sure it is the right one
                if (proxyType == null)
                {
                    // A data type that exists but is not a DataProxyType leaves proxyType null and
                    // ends in the exception below.
                    proxyType = DataTypeCatalog.GetProxyDataType(objectType) as DataProxyType;
                }

                // now create the proxy and return it
                if (proxyType != null)
                {
                    // value types need to be wrapped in their own proxy since you can't intercept their members
                    if (proxyType.IsProxyValueType)
                    {
                        // only create the proxy generically if the type used as a type parmater is the same as the value
                        // is the exact same type because otherwise we may run into casting issues when calling method impls
                        // defined on the generic DataObjectProxy.
                        if (objectType == typeof(T))
                            return new DataObjectProxy<T>(proxyType, value, false);
                        else
                        {
                            // When T is a base type or object, the type's own factory builds the
                            // proxy; the result is null if that proxy does not implement
                            // IDataProxy<T>.
                            IDataProxy proxy = proxyType.CreateProxy(value);
                            return proxy as IDataProxy<T>;
                        }
                    }
                    else
                    {
                        // other proxies should be cached...
                        IDataProxy proxy = proxyType.CreateProxy(value);
                        // Only reference-type proxies are cached; value-type proxies are rebuilt
                        // on every call because a boxed copy has no stable identity to key on.
                        RegisterProxyInCache(proxy, proxyType);
                        return proxy as IDataProxy<T>;
                    }
                }

                // Reached only when no proxy type could be found for the runtime type of the
                // value.
                throw new InvalidOperationException(SR.ValueDoesntNeedProxy(value.GetType().FullName));
            }
        }

        /// <summary>
        /// Gets the target object being proxied by the specified proxy object.
        /// </summary>
        /// <typeparam name="T">The expected type of the object being proxy.</typeparam>
        /// <param name="proxy">Proxy instance to get the target object of.</param>
        /// <returns>Proxied object for the specified proxy instance.</returns>
        /// <remarks>You can use this method to get at the original object being wrapped by the proxy.</remarks>
        /// <seealso cref="DataObjectProxy.TargetObject"/>
        public static T GetTarget<T>(IDataProxy proxy)
        {
            // Throws InvalidCastException if the wrapped object is not a T; a null proxy throws
            // NullReferenceException.
            return (T)proxy.TargetObject;
        }

        /// <summary>
        /// Gets the target object being proxied by the specified proxy object.
        /// </summary>
        /// <typeparam name="T">The expected type of the object being proxy.</typeparam>
        /// <param name="proxy">Proxy instance to get the target object of.</param>
        /// <returns>Proxied object for the specified proxy instance.</returns>
        /// <remarks>You can use this method to get at the original object being wrapped by the proxy.</remarks>
        public static T GetTarget<T>(IDataProxy<T> proxy)
        {
            return proxy.Target;
        }

        /// <summary>
        /// Storing here lets later GetProxy calls on the same target return this exact instance.
        /// Value-type proxies are skipped, matching GetProxy.
        /// </summary>
        internal static void RegisterProxyInCache(IDataProxy value, DataProxyType proxyType)
        {
            if (!proxyType.IsProxyValueType)
            {
                object targetObject = value.TargetObject;
                DependencyObject depObj = targetObject as DependencyObject;
                if (depObj != null)
                {
                    depObj.SetValue(ProxyCacheProperty, value);
                }
                else
                {
                    // Add rather than an indexer set; whether a second proxy for the same target
                    // is tolerated depends on WeakHashtable.
                    _ProxyCache.Add(targetObject, value);
                }
            }
        }
        #endregion Public Methods
        #endregion Methods
    }
}
