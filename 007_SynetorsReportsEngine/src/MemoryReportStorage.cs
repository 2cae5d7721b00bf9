/*
 * Keeps report data for one session in memory as a map from module to key to integer index to an
 * item descriptor, plus a set of named on/off flags. A save first creates any missing module and
 * key maps, then stores a descriptor built by Serialize. The descriptor holds either the value
 * itself or, when a serializer is given, its bytes. A restore reads the descriptor under the lock,
 * turns it back into a value outside the lock, and gives default(T) for a path that is not there.
 * Failures in either direction surface as ReportStorageException. Cleanup and Dispose dispose
 * stored IDisposable values and empty every map and the flags.
 */
#region using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Synetors.Reports;

#endregion // using Directives

namespace Synetors.Reports.Engine
{
    internal sealed class MemoryReportStorage : IReportStorage, IDisposable
    {
        internal readonly String SessionId;

        /// <summary>
        /// The one lock object for all three map levels, taken by saves, restores, PathCheck and
        /// cleanup.
        /// </summary>
        internal readonly SessionStorage Storage = new SessionStorage();

        /// <summary>
        /// A key that was never set reads as off.
        /// </summary>
        internal readonly IDictionary<String, Boolean> Flags = new Dictionary<String, Boolean>();

        public MemoryReportStorage(String sessionId)
        {
            SessionId = sessionId;
        }

        public void TurnOn(String key)
        {
            lock (Flags)
            {
                Flags[key] = true;
            }
        }

        public void Turnoff(String key)
        {
            lock (Flags)
            {
                Flags[key] = false;
            }
        }

        public Boolean IsTurnedOn(String key)
        {
            lock (Flags)
            {
                // The ContainsKey test lets an unknown key return false instead of throwing
                // KeyNotFoundException.
                return Flags.ContainsKey(key) && Flags[key];
            }
        }

        /// <summary>
        /// The overloads without an index use index 0, and those without a serializer pass null, so
        /// the value itself is stored.
        /// </summary>
        public void Save<T>(String moduleName, String key, T value)
        {
            this.Save(moduleName, key, 0, value, null);
        }

        public void Save<T>(String moduleName, String key, Int32 index, T value)
        {
            this.Save(moduleName, key, index, value, null);
        }

        public void Save<T>(String moduleName, String key, T value, ISerializer<T> serializer)
        {
            this.Save(moduleName, key, 0, value, serializer);
        }

        public void Save<T>(String moduleName, String key, Int32 index, T value, ISerializer<T> serializer)
        {
            try
            {
                // Module and key maps must exist before the indexer below, which would otherwise
                // throw on a missing key.
                PathCheck(moduleName, key);
                // Serialization runs before the lock is taken.
                var descriptor = Serialize(serializer, value);
                lock (Storage)
                {
                    // Assigning by index replaces any item already stored at that index.
                    Storage[moduleName][key][index] = descriptor;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from the serializer, is rethrown with the original
                // kept as the inner exception.
                throw new ReportStorageException(ex.Message, ex);
            }
        }

        public T Restore<T>(String moduleName, String key)
        {
            return this.Restore<T>(moduleName, key, 0, null);
        }

        public T Restore<T>(String moduleName, String key, Int32 index)
        {
            return this.Restore<T>(moduleName, key, index, null);
        }

        public T Restore<T>(String moduleName, String key, ISerializer<T> serializer)
        {
            return this.Restore<T>(moduleName, key, 0, serializer);
        }

        public T Restore<T>(String moduleName, String key, Int32 index, ISerializer<T> serializer)
        {
            try
            {
                ItemDescriptor descriptor;
                lock (Storage)
                {
                    // A missing module, key or index yields default(T) instead of an error. The
                    // check runs under the lock, as a save's insertions do.
                    if (!this.PathExists(moduleName, key, index))
                        return default(T);
                    descriptor = Storage[moduleName][key][index];
                }
                // Deserialization runs outside the lock. An item saved with a serializer but
                // restored without one has a null Value, so this gives null.
                var result = (T)Deserialize(serializer, descriptor);
                return result;
            }
            catch (Exception ex)
            {
                throw new ReportStorageException(ex.Message, ex);
            }
        }

        public void CleanupCurrentSession()
        {
            lock (Storage)
            {
                foreach (var moduleStorage in Storage.Values)
                {
                    foreach (var itemStorage in moduleStorage.Values)
                    {
                        // Only values kept as objects can be disposed; a serialized item's Value
                        // is null, and OfType skips it.
                        foreach (var item in itemStorage.Values.Select(descriptor => descriptor.Value).OfType<IDisposable>())
                        {
                            item.Dispose();
                        }
                        itemStorage.Clear();
                    }
                    moduleStorage.Clear();
                }
                Storage.Clear();
            }
            lock (Flags)
            {
                Flags.Clear();
            }
        }

        public Action CleanupExpiredSessionsAction
        {
            // Null here means there is no expired-session work for this storage.
            get { return null; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Repeat calls only clear maps that are already empty.
            this.CleanupCurrentSession();
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Top level of the map, keyed by module name; ModuleStorage and EntryStorage below it add
        /// key and index levels with the same kind of existence test.
        /// </summary>
        internal class SessionStorage : Dictionary<String, ModuleStorage>
        {
            public Boolean ModuleExists(string module)
            {
                return this.ContainsKey(module);
            }
        }
        internal class ModuleStorage : Dictionary<String, EntryStorage>
        {
            public Boolean EntryExists(string entry)
            {
                return this.ContainsKey(entry);
            }
        }
        internal class EntryStorage : Dictionary<Int32, ItemDescriptor>
        {
            public Boolean ItemExists(Int32 index)
            {
                return this.ContainsKey(index);
            }
        }
        /// <summary>
        /// Either Value or Data carries the item: Serialize clears Value once Data is filled.
        /// </summary>
        internal class ItemDescriptor
        {
            public Object Value { get; set; }

            public Byte[] Data { get; set; }

            /// <summary>
            /// Local time of the save, set by Serialize.
            /// </summary>
            public DateTime LoadedAt { get; set; }
        }

        #endregion // Nested types

        #region Internal methods

        /// <summary>
        /// Without a serializer the value is kept by reference, so later changes to a mutable value
        /// show up on restore.
        /// </summary>
        internal static MemoryReportStorage.ItemDescriptor Serialize<T>(
            ISerializer<T> serializer,
            T value
        )
        {
            var descriptor = new MemoryReportStorage.ItemDescriptor
            {
                Value = value,
                LoadedAt = DateTime.Now
            };
            if (serializer != null)
            {
                using (var output = new MemoryStream())
                {
                    serializer.Serialize(output, value);
                    descriptor.Data = output.GetBuffer();
                    // Only the bytes stay, so a restore needs a serializer to get the value back.
                    descriptor.Value = null;
                }
            }
            return descriptor;
        }

        internal static Object Deserialize<T>(
            ISerializer<T> serializer,
            MemoryReportStorage.ItemDescriptor descriptor
        )
        {
            // Null for a missing descriptor.
            if (descriptor == null)
                return null;
            // With no serializer or no bytes, the stored object is returned as it is.
            if (serializer == null || descriptor.Data == null)
                return descriptor.Value;
            using (var input = new MemoryStream(descriptor.Data))
            {
                // The bytes are read back through the serializer on each restore.
                return serializer.Deserialize(input);
            }
        }

        internal Boolean PathExists(
            String module,
            String key,
            Int32 index
        )
        {
            // The && chain stops early, so each inner indexer runs only once the outer key is
            // known to exist.
            return
                Storage.ModuleExists(module) &&
                Storage[module].EntryExists(key) &&
                Storage[module][key].ItemExists(index);
        }

        internal void PathCheck(
            String module,
            String key
        )
        {
            // The checks and insertions run under the storage lock, as one step, so two saves to
            // a new module or key do not each put in a map of their own.
            lock (Storage)
            {
                // An existing module or key map is left as it is, with its items.
                if (!Storage.ModuleExists(module))
                {
                    Storage[module] = new ModuleStorage();
                }
                if (!Storage[module].EntryExists(key))
                {
                    Storage[module][key] = new EntryStorage();
                }
            }
        }

        #endregion // Internal methods
    }
}
