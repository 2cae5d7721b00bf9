/*
 * Wraps an arbitrary object so that evaluation sources can depend on its members. Dependencies are
 * registered through DataDependencyManager. When the object implements INotifyPropertyChanged, the
 * observer subscribes to PropertyChanged and forwards each changed property name to the dependent
 * sources. GetObserver returns one observer per object from a shared cache, so all sources
 * watching the same object share its dependency list and subscription. The subscription is added
 * on the first successful RegisterDependency and removed once unregistering leaves no
 * dependencies.
 */
using System;
using System.ComponentModel;
using Synetors.Shared;

namespace Synetors.Models.Data.Bindings.Evaluation
{
    internal class ObserverObject : IEvaluationObserver, IEvaluationDependency, IDataUnbindable
    {
        /// <summary>
        /// Maps each observed object to its observer; lookups and additions take the cache's own
        /// lock.
        /// </summary>
        private static readonly WeakHashtable<object, ObserverObject> _ObserverCache = new WeakHashtable<object, ObserverObject>(true, null, 0);

        private readonly object _obj;
        private DataDependencyList _dependencies;
        private bool _propertyChangedRegistered;

        public ObserverObject(object obj)
        {
            _obj = obj;
        }

        public object Object
        {
            get
            {
                return _obj;
            }
        }

        internal DataDependencyList Dependencies
        {
            get
            {
                return _dependencies;
            }
        }

        /// <summary>
        /// Lookup and insert happen under one lock, so concurrent callers for the same object get
        /// the same observer.
        /// </summary>
        public static ObserverObject GetObserver(object obj)
        {
            lock (_ObserverCache)
            {
                ObserverObject observer;

                if (!_ObserverCache.TryGetValue(obj, out observer))
                    _ObserverCache.Add(obj, observer = new ObserverObject(obj));

                return observer;
            }
        }

        /// <summary>
        /// Returns false and registers nothing when the object does not implement
        /// INotifyPropertyChanged, because changes to it could then never be reported.
        /// </summary>
        public virtual bool RegisterDependency(object obj, Type extensionPropertyOwner, string memberName, IEvaluationSource source)
        {
            if (RegisterNotifyPropertyChanged())
            {
                RegisterSourceDependency(memberName, source);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Unlike RegisterDependency, this records bound properties whether or not the object
        /// raises PropertyChanged, and it returns true every time.
        /// </summary>
        public virtual bool RegisterBoundProperty(object obj, Type extensionPropertyOwner, string memberName, IEvaluationSource source)
        {
            RegisterSourceBoundProperty(extensionPropertyOwner, memberName, source);
            return true;
        }

        public virtual void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2)
        {
            DataDependencyManager.UnregisterDependencies(source1, source2, _dependencies);

            if (!DataDependency.HasDependencies(_dependencies))
                UnregisterNotifyPropertyChanged();
        }

        /// <summary>
        /// Removes every dependency, then drops the PropertyChanged subscription once the list is
        /// empty, so the observed object stops calling back into this observer.
        /// </summary>
        public void Unbind()
        {
            DataDependencyManager.UnregisterDependencies(_dependencies);

            if (!DataDependency.HasDependencies(_dependencies))
                UnregisterNotifyPropertyChanged();
        }

        /// <summary>
        /// Begin and End bracket the update in try/finally, so the array's in-use mark is removed
        /// even if a dependent source throws. Without End, later adds and removes on this list
        /// would keep treating the array as in use.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            int count;
            DataDependency[] array = DataDependencyManager.BeginUpdateDependencies(_dependencies, out count);

            try
            {
                DataDependencyManager.UpdateDependencies(array, count, propertyName);
            }
            finally
            {
                DataDependencyManager.EndUpdateDependencies(array);
            }
        }

        protected void RegisterSourceDependency(string memberName, IEvaluationSource source)
        {
            DataDependencyManager.RegisterDependency(memberName, source, ref _dependencies);
        }

        protected void RegisterSourceBoundProperty(Type extensionPropertyOwner, string propertyName, IEvaluationSource source)
        {
            DataDependencyManager.RegisterBoundProperty(extensionPropertyOwner, propertyName, source, ref _dependencies);
        }

        private bool RegisterNotifyPropertyChanged()
        {
            // The flag keeps repeated registrations from subscribing the handler more than once.
            if (_propertyChangedRegistered)
                return true;

            INotifyPropertyChanged notifier = _obj as INotifyPropertyChanged;

            if (notifier != null)
            {
                notifier.PropertyChanged += OnPropertyChanged;
                _propertyChangedRegistered = true;
                return true;
            }
            else
                return false;
        }

        private void UnregisterNotifyPropertyChanged()
        {
            if (_propertyChangedRegistered)
            {
                INotifyPropertyChanged notifier = _obj as INotifyPropertyChanged;

                if (notifier != null)
                {
                    notifier.PropertyChanged -= OnPropertyChanged;
                    _propertyChangedRegistered = false;
                }
            }
        }

        /// <summary>
        /// A null or empty PropertyName from the event is passed on unchanged to the sources.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            NotifyPropertyChanged(args.PropertyName);
        }
    }
}
