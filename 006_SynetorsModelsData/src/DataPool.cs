namespace Synetors.Models.Data
{
    using System;
    using System.Threading;

    /// <summary>
    /// Maintains a pool of values that can be reused.
    /// </summary>
    public static class DataPool
    {
        #region Empty Arrays

        /// <summary>
        /// Each closed generic type holds its own static array, so there is one empty array per
        /// element type.
        /// </summary>
        private static class EmptyArray<T>
        {
            public static readonly T[] _Empty = new T[0];
        }

        /// <summary>
        /// Returns a shared zero-length array instance that should not be modified.
        /// </summary>
        public static T[] Empty<T>()
        {
            return EmptyArray<T>._Empty;
        }

        #endregion // Empty Arrays

        #region Get Instance By Type

        /// <summary>
        /// Per-type pool holding at most two instances; Release drops any instance beyond that.
        /// </summary>
        private static class DataPoolStore<T> where T : class, new()
        {
            private static T _Value1;
            private static T _Value2;

            public static T Get()
            {
                // Interlocked.Exchange takes the instance and clears the slot in one step, so two
                // threads never get the same pooled object.
                T value = Interlocked.Exchange(ref _Value1, null);
                if (value != null)
                    return value;

                value = Interlocked.Exchange(ref _Value2, null);
                if (value != null)
                    return value;

                // An empty pool falls back to a new instance, so Get never returns null.
                return new T();
            }

            public static void Release(T instance)
            {
                // Release uses plain writes, so two threads releasing at once can overwrite a slot
                // and drop one of the instances.
                if (_Value1 == null)
                {
                    _Value1 = instance;
                    return;
                } 
                
                if (_Value2 == null)
                {
                    _Value2 = instance;
                }
            }

        }

        /// <summary>
        /// Returns an instance of the specified type, either from the pool or newly created.
        /// </summary>
        public static T Get<T>() where T : class, new()
        {
            return DataPoolStore<T>.Get();
        }

        /// <summary>
        /// Gives a used instance of the given type back to the pool.
        /// </summary>
        public static void Release<T>(T instance) where T : class, new()
        {
            DataPoolStore<T>.Release(instance);
        }


        #endregion // Get Instance By Type
    }
}
