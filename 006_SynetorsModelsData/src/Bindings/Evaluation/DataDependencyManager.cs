/*
 * Tracks which evaluation sources depend on which members of an observed object, and keeps those
 * lists usable while change notifications run through them. BeginUpdateDependencies marks the
 * list's current array as in use, UpdateDependencies passes the member name to the sources in it,
 * and EndUpdateDependencies removes the mark. Callers pair Begin and End, as ObserverObject does
 * in try/finally. While an array is marked, PrepareToAdd and PrepareToRemove have the list call
 * CreateNewArray before it is changed. Marks live in static state shared by all lists: one head
 * slot plus a growable tail array.
 */
using System;

namespace Synetors.Models.Data.Bindings.Evaluation
{
    /// <summary>
    /// One (member name, source) pair as stored in a DataDependencyList array. Empty and Clear use
    /// null for both fields, and ToString reports any entry with a null Source as Empty.
    /// </summary>
    internal struct DataDependency
    {
        public static DataDependency Empty = new DataDependency(null, null);

        public string MemberName;
        public object Source;

        public DataDependency(string memberName, object source)
        {
            MemberName = memberName;
            Source = source;
        }

        /// <summary>
        /// True only for a non-null list with at least one entry; callers use false as the signal
        /// to drop their PropertyChanged subscription.
        /// </summary>
        public static bool HasDependencies(DataDependencyList dependencies)
        {
            return dependencies != null && dependencies.Count > 0;
        }

        public override string ToString()
        {
            return Source != null ? MemberName + ", " + Source : "Empty";
        }

        public void Clear()
        {
            MemberName = null;
            Source = null;
        }
    }

    internal class DataDependencyManager
    {
        /// <summary>
        /// Guards the tail and the slow paths; the head slot alone is claimed and released with
        /// Interlocked.CompareExchange, without this lock.
        /// </summary>
        private static readonly object _UpdatingDependenciesSync = new object();

        /// <summary>
        /// Holds the marked array in the common case of one update at a time. Further marks go to
        /// the tail, including a second mark for the same array during a nested update.
        /// </summary>
        private static object _UpdatingDependenciesHead;
        private static int _UpdatingDependenciesTailCount;
        /// <summary>
        /// Overflow marks, of which the first _UpdatingDependenciesTailCount slots are in use;
        /// starts with 12 slots and doubles when full.
        /// </summary>
        private static DataDependency[][] _UpdatingDependenciesTail = new DataDependency[12][];

        public static void RegisterDependency(string memberName, IEvaluationSource source, ref DataDependencyList dependencies)
        {
            // Creates the list on first use, which is why the list is passed by ref.
            PrepareToAdd(ref dependencies);
            dependencies.Add(memberName, source);
        }

        public static void UnregisterDependencies(DataDependencyList dependencies)
        {
            if (dependencies != null)
            {
                PrepareToRemove(dependencies);
                dependencies.RemoveDependencies();
            }
        }

        /// <summary>
        /// Unregisters all dependecies between two sources.
        /// </summary>
        /// <param name="source1">The first source part in the dependency.</param>
        /// <param name="source2">The second source part in the dependency.</param>
        /// <param name="dependencies">Collection of dependencies.</param>
        public static void UnregisterDependencies(IEvaluationSource source1, IEvaluationSource source2, DataDependencyList dependencies)
        {
            if (dependencies != null)
            {
                PrepareToRemove(dependencies);
                dependencies.RemoveDependenciesWithSource(source1, source2);
            }
        }

        public static void RegisterBoundProperty(Type extensionPropertyOwner, string propertyName, IEvaluationSource source, ref DataDependencyList dependencies)
        {
            PrepareToAdd(ref dependencies);
            // Adding passes true here, while readers pass false and treat a null result as having
            // no bound properties.
            DataBoundPropertyList boundPropertyList = dependencies.GetBoundPropertyList(true);
            boundPropertyList.Add(extensionPropertyOwner, propertyName, source);
        }

        public static bool HasBindingValue(DataProperty property, DataDependencyList dependencies)
        {
            if (dependencies != null)
            {
                var boundPropertyList = dependencies.GetBoundPropertyList(false);

                if (boundPropertyList != null)
                    return boundPropertyList.HasBindingValue(property);
            }

            return false;
        }

        public static bool HasCollectionDependencies(DataDependencyList dependencies)
        {
            return dependencies != null && dependencies.HasCollectionDependencies();
        }

        public static void NotifyValueWritten(DataProperty property, DataDependencyList dependencies)
        {
            // Writes to calculated properties are not forwarded to the bound-property list.
            if (dependencies != null && !property.IsCalculated)
            {
                DataBoundPropertyList propertyList = dependencies.GetBoundPropertyList(false);

                if (propertyList != null)
                    propertyList.NotifyValueWritten(property);
            }
        }

        public static void RegisterCollectionDependency(DataCollectionDependencyHandler handler, ref DataDependencyList dependencies)
        {
            PrepareToAdd(ref dependencies);
            dependencies.AddCollectionDependency(handler);
        }

        public static bool UnregisterCollectionDependency(DataCollectionDependencyHandler handler, DataDependencyList dependencies)
        {
            if (dependencies != null)
            {
                PrepareToRemove(dependencies);
                return dependencies.RemoveCollectionDependency(handler);
            }

            return false;
        }

        /// <summary>
        /// Marks the list's current array as being read and returns it, together with the entry
        /// count taken at the same moment, so the caller iterates a fixed length. For a null list
        /// it returns null with a count of zero, and EndUpdateDependencies ignores a null array.
        /// </summary>
        public static DataDependency[] BeginUpdateDependencies(DataDependencyList dependencies, out int count)
        {
            if (dependencies != null)
            {
                DataDependency[] array = dependencies.Array;
                count = dependencies.Count;

                // The fast path claims the empty head slot without locking. If another array holds
                // it, the claim is retried under the lock, because the head may have been released
                // in the meantime, and only if that also fails is the array pushed onto the tail.
                if (System.Threading.Interlocked.CompareExchange(ref _UpdatingDependenciesHead, array, null) != null)
                {
                    lock (_UpdatingDependenciesSync)
                    {
                        if (System.Threading.Interlocked.CompareExchange(ref _UpdatingDependenciesHead, array, null) != null)
                        {
                            if (_UpdatingDependenciesTailCount >= _UpdatingDependenciesTail.Length)
                                ExpandUpdatingDependenciesTail();

                            _UpdatingDependenciesTail[_UpdatingDependenciesTailCount] = array;
                            _UpdatingDependenciesTailCount++;
                        }
                    }
                }

                return array;
            }

            count = 0;
            return null;
        }

        /// <summary>
        /// Removes one mark for the array, first from the head slot and then from the tail. A tail
        /// mark is removed by moving the last tail entry into its place, so tail order is not kept:
        /// with the tail holding A, B, C, ending B leaves A, C. An array without any mark throws
        /// InvalidOperationException.
        /// </summary>
        public static void EndUpdateDependencies(DataDependency[] array)
        {
            if (array != null && System.Threading.Interlocked.CompareExchange(ref _UpdatingDependenciesHead, null, array) != array)
            {
                lock (_UpdatingDependenciesSync)
                {
                    if (System.Threading.Interlocked.CompareExchange(ref _UpdatingDependenciesHead, null, array) != array)
                    {
                        var lastIndex = _UpdatingDependenciesTailCount - 1;
                        var obj = _UpdatingDependenciesTail[lastIndex];
                        _UpdatingDependenciesTail[lastIndex] = null;

                        if (obj == array)
                        {
                            _UpdatingDependenciesTailCount--;
                            return;
                        }

                        for (int i = _UpdatingDependenciesTailCount - 1; i >= 0; i--)
                        {
                            if (_UpdatingDependenciesTail[i] == array)
                            {
                                _UpdatingDependenciesTail[i] = obj;
                                _UpdatingDependenciesTailCount--;
                                return;
                            }
                        }

                        throw new InvalidOperationException(SR.DependencyListNotMarkedToUpdate);
                    }
                }
            }
        }

        public static void UpdateDependencies(DataDependency[] array, int count, string memberName)
        {
            DataDependencyList.UpdateEvaluationSources(array, count, memberName);
        }

        private static void PrepareToAdd(ref DataDependencyList dependencies)
        {
            if (dependencies == null)
                dependencies = new DataDependencyList(4);
            else
            {
                DataDependency[] array = dependencies.Array;

                // If a running update holds this array, CreateNewArray is called with one slot
                // more than that array before the add reaches the list.
                if (IsUpdating(array))
                    dependencies.CreateNewArray(array.Length + 1);
            }
        }

        private static void PrepareToRemove(DataDependencyList dependencies)
        {
            DataDependency[] array = dependencies.Array;

            if (IsUpdating(array))
                dependencies.CreateNewArray(dependencies.Array.Length + 1);
        }

        private static bool IsUpdating(DataDependency[] array)
        {
            // This unlocked check skips the lock in the usual case, where nothing is being
            // updated.
            if (_UpdatingDependenciesHead == null && _UpdatingDependenciesTailCount == 0)
                return false;

            lock (_UpdatingDependenciesSync)
            {
                // Arrays are compared by reference, so only the exact array that a running update
                // holds counts as in use.
                if (_UpdatingDependenciesHead == array)
                    return true;

                for (int index = 0; index < _UpdatingDependenciesTailCount; index++)
                {
                    if (_UpdatingDependenciesTail[index] == array)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Copies every slot into an array twice the size; it is called under
        /// _UpdatingDependenciesSync, and only when the tail is full.
        /// </summary>
        private static void ExpandUpdatingDependenciesTail()
        {
            DataDependency[][] destinationArray = new DataDependency[_UpdatingDependenciesTail.Length * 2][];
            _UpdatingDependenciesTail.CopyTo(destinationArray, 0);
            _UpdatingDependenciesTail = destinationArray;
        }
    }
}
