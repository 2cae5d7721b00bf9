using System;
using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data
{
    /// <summary>
    /// Keeps the handlers and commands attached to the events of each data object in its
    /// <see cref="DataObject.EventHandlers"/> array. Live entries are packed from index 0 and the
    /// free slots after them are null; an object without entries holds no array. Arrays that are
    /// being raised are tracked, so subscribing or unsubscribing during a raise writes to a fresh
    /// array instead of changing the one being read.
    /// </summary>
    internal static class DataEventManager
    {
        private static readonly object _RaisingEventsSync = new object();

        /// <summary>
        /// Head holds the first array being raised without taking the lock; later, nested or
        /// concurrent raises go to the tail list.
        /// </summary>
        private static object _RaisingEventsHead;
        private static int _RaisingEventsTailCount;
        /// <summary>
        /// Starts with 12 slots and doubles when full.
        /// </summary>
        private static DataEventHandler[][] _RaisingEventsTail = new DataEventHandler[12][];

        #region Raise

        /// <summary>
        /// Returns the handlers of the object as they are now, marked as being raised. The caller
        /// must pass the result to <see cref="EndRaiseEvent"/>, even when it is null.
        /// </summary>
        public static DataEventHandler[] BeginRaiseEvent(DataObject obj)
        {
            if (obj.EventHandlers == null)
                return null;

            lock (obj)
            {
                DataEventHandler[] array = obj.EventHandlers;

                if (array != null)
                {
                    // Fast path: claims the head slot without locking when no other raise is in
                    // progress.
                    if (System.Threading.Interlocked.CompareExchange(ref _RaisingEventsHead, array, null) != null)
                    {
                        lock (_RaisingEventsSync)
                        {
                            if (System.Threading.Interlocked.CompareExchange(ref _RaisingEventsHead, array, null) != null)
                            {
                                if (_RaisingEventsTailCount >= _RaisingEventsTail.Length)
                                    ExpandRaisingEventsTail();

                                _RaisingEventsTail[_RaisingEventsTailCount] = array;
                                _RaisingEventsTailCount++;
                            }
                        }
                    }
                }

                return array;
            }
        }

        public static void EndRaiseEvent(DataEventHandler[] array)
        {
            if (array != null && System.Threading.Interlocked.CompareExchange(ref _RaisingEventsHead, null, array) != array)
            {
                lock (_RaisingEventsSync)
                {
                    if (System.Threading.Interlocked.CompareExchange(ref _RaisingEventsHead, null, array) != array)
                    {
                        // Removes the array by moving the last tail entry into its slot; tail order
                        // does not matter.
                        for (int i = _RaisingEventsTailCount - 1; i >= 0; i--)
                        {
                            if (_RaisingEventsTail[i] == array)
                            {
                                int lastIndex = _RaisingEventsTailCount - 1;
                                _RaisingEventsTail[i] = _RaisingEventsTail[lastIndex];
                                _RaisingEventsTail[lastIndex] = null;
                                _RaisingEventsTailCount--;
                                return;
                            }
                        }

                        throw new InvalidOperationException(SR.EventHandlersNotMarkedToRaiseEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Calls, in the order they were attached, the handlers and commands of <paramref name="evnt"/>
        /// found in an array returned by <see cref="BeginRaiseEvent"/>.
        /// </summary>
        public static void Raise<TArgs>(DataEventHandler[] handlers, DataObject obj, DataEvent evnt, TArgs args) where TArgs : EventArgs
        {
            if (handlers == null)
                return;

            for (int i = 0; i < handlers.Length; i++)
            {
                DataEventHandler entry = handlers[i];

                if (entry == null)
                    break;

                if (entry.Event != evnt)
                    continue;

                if (entry.Command != null)
                {
                    entry.Command.Invoke(obj, args);
                    continue;
                }

                // Typed events subscribe EventHandler<TArgs>; any other delegate taking
                // (sender, args) is called late bound.
                EventHandler<TArgs> handler = entry.Handler as EventHandler<TArgs>;
                if (handler != null)
                    handler(obj, args);
                else
                    entry.Handler.DynamicInvoke(obj, args);
            }
        }

        /// <summary>
        /// Returns whether a handler or a command is attached to the event on the object.
        /// </summary>
        public static bool HasHandler(DataObject obj, DataEvent evnt)
        {
            DataEventHandler[] array = obj.EventHandlers;

            if (array != null)
            {
                for (int i = 0; i < array.Length && array[i] != null; i++)
                {
                    if (array[i].Event == evnt)
                        return true;
                }
            }

            return false;
        }

        #endregion // Raise

        #region Subscribe

        public static void Subscribe(DataObject obj, DataEvent evnt, object handler)
        {
            if (handler == null)
                return;

            Delegate d = handler as Delegate;
            if (d == null)
                throw new ArgumentException(SR.TypeIsNotAValidEventDelegate(handler.GetType()), "handler");

            lock (obj)
            {
                Add(obj, new DataEventHandler(evnt, d));
            }

            obj.NotifyEventSubscribed(evnt);
        }

        /// <summary>
        /// Removes the last subscription of the delegate, whichever event it was subscribed to.
        /// </summary>
        public static void Unsubscribe(DataObject obj, object handler)
        {
            if (handler == null)
                return;

            lock (obj)
            {
                DataEventHandler[] array = obj.EventHandlers;

                if (array == null)
                    return;

                int count = GetCount(array);

                for (int i = count - 1; i >= 0; i--)
                {
                    if (array[i].Handler != null && array[i].Handler.Equals(handler))
                    {
                        RemoveAt(obj, array, count, i);
                        return;
                    }
                }
            }
        }

        #endregion // Subscribe

        #region Commands

        public static DataEventCommand GetCommand(DataObject obj, DataEventCommandProperty property)
        {
            lock (obj)
            {
                DataEventHandler[] array = obj.EventHandlers;
                int index = IndexOfCommand(array, property.Event);

                return index < 0 ? null : array[index].Command;
            }
        }

        /// <summary>
        /// Attaches the command to the event of the property, replacing the command attached
        /// before. A null command removes it.
        /// </summary>
        public static void SetCommand(DataObject obj, DataEventCommandProperty property, DataEventCommand command)
        {
            if (command == null)
            {
                RemoveCommand(obj, property);
                return;
            }

            lock (obj)
            {
                DataEventHandler[] array = obj.EventHandlers;
                int index = IndexOfCommand(array, property.Event);

                if (index < 0)
                {
                    Add(obj, new DataEventHandler(property.Event, command));
                }
                else
                {
                    if (array[index].Command == command)
                        return;

                    if (IsRaising(array))
                    {
                        array = (DataEventHandler[])array.Clone();
                        obj.EventHandlers = array;
                    }

                    array[index] = new DataEventHandler(property.Event, command);
                }
            }

            obj.NotifyEventSubscribed(property.Event);
        }

        public static void RemoveCommand(DataObject obj, DataEventCommandProperty property)
        {
            lock (obj)
            {
                DataEventHandler[] array = obj.EventHandlers;
                int index = IndexOfCommand(array, property.Event);

                if (index >= 0)
                    RemoveAt(obj, array, GetCount(array), index);
            }
        }

        /// <summary>
        /// Writes each attached command as the value of its event's command property.
        /// </summary>
        public static void WriteCommandValues(DataEventHandler[] handlers, IDataPropertyWriter writer)
        {
            for (int i = 0; i < handlers.Length && handlers[i] != null; i++)
            {
                DataEventHandler entry = handlers[i];

                if (entry.Command != null)
                    writer.WriteDataObject(entry.Event.CommandProperty, entry.Command);
            }
        }

        #endregion // Commands

        #region Private Methods

        private static int GetCount(DataEventHandler[] array)
        {
            int count = 0;

            while (count < array.Length && array[count] != null)
                count++;

            return count;
        }

        private static int IndexOfCommand(DataEventHandler[] array, DataEvent evnt)
        {
            if (array != null)
            {
                for (int i = 0; i < array.Length && array[i] != null; i++)
                {
                    if (array[i].Command != null && array[i].Event == evnt)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Called with the object locked. Appends the entry, in place when the array has a free slot
        /// and is not being raised.
        /// </summary>
        private static void Add(DataObject obj, DataEventHandler entry)
        {
            DataEventHandler[] array = obj.EventHandlers;

            if (array == null)
            {
                obj.EventHandlers = new DataEventHandler[] { entry };
                return;
            }

            int count = GetCount(array);

            if (count < array.Length && !IsRaising(array))
            {
                array[count] = entry;
                return;
            }

            DataEventHandler[] newArray = new DataEventHandler[count * 2];
            Array.Copy(array, newArray, count);
            newArray[count] = entry;
            obj.EventHandlers = newArray;
        }

        /// <summary>
        /// Called with the object locked. Removes the entry keeping the order of the others; the
        /// array is dropped when it was the last one.
        /// </summary>
        private static void RemoveAt(DataObject obj, DataEventHandler[] array, int count, int index)
        {
            if (count == 1)
            {
                obj.EventHandlers = null;
            }
            else if (IsRaising(array))
            {
                DataEventHandler[] newArray = new DataEventHandler[count - 1];
                Array.Copy(array, 0, newArray, 0, index);
                Array.Copy(array, index + 1, newArray, index, count - index - 1);
                obj.EventHandlers = newArray;
            }
            else
            {
                Array.Copy(array, index + 1, array, index, count - index - 1);
                array[count - 1] = null;
            }
        }

        private static bool IsRaising(DataEventHandler[] array)
        {
            // Lock-free early exit for the common case with no raise running.
            if (_RaisingEventsHead == null && _RaisingEventsTailCount == 0)
                return false;

            lock (_RaisingEventsSync)
            {
                if (_RaisingEventsHead == array)
                    return true;

                for (int index = 0; index < _RaisingEventsTailCount; index++)
                {
                    if (_RaisingEventsTail[index] == array)
                        return true;
                }

                return false;
            }
        }

        private static void ExpandRaisingEventsTail()
        {
            DataEventHandler[][] destinationArray = new DataEventHandler[_RaisingEventsTail.Length * 2][];
            _RaisingEventsTail.CopyTo(destinationArray, 0);
            _RaisingEventsTail = destinationArray;
        }

        #endregion // Private Methods
    }
}
