/*
 * Adapter factory that ignores the object being adapted and returns one stored target instance
 * from both overloads, so every caller shares that one adapter.
 */
namespace Synetors.Models.Data.Adapters
{
    class FromSingletonAdapterFactory<TSource, TTarget> : IAdapterFactory<TSource, TTarget>
        where TSource : class
        where TTarget : class
    {
        readonly TTarget _singleton;

        public FromSingletonAdapterFactory(TTarget singleton)
        {
            this._singleton = singleton;
        }

        public object CreateAdapter(object adaptedObject)
        {
            return _singleton;
        }

        public TTarget CreateAdapter(TSource adaptedObject)
        {
            return _singleton;
        }
    }
}
