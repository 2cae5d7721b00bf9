/*
 * Maps keys to values held only through WeakReference, so the table never keeps a value alive;
 * with weakKey set, keys are weak too. Each array slot stores its first entry inline as a struct,
 * and further entries hang off it through HashEntryReference boxes, with new keys added at the
 * head. Each public method checks _weakKey and calls one generic helper with the matching
 * entry-key type and key delegates. Add, lookups and enumeration unlink entries whose key or value
 * was collected as they pass, Remove does so for collected keys, and Clean covers every chain.
 */
namespace Synetors.Models.Data
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    #endregion // Using Directives

    /// <summary>
    /// A weak-reference hash-table.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "This name sounds clearer.")]
    public sealed class WeakHashtable<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
        where TValue : class
    {
        #region Member Variables

        /// <summary>
        /// Fixed at construction; decides which entry-key type _entries holds and which delegates
        /// every call uses.
        /// </summary>
        private readonly bool _weakKey;
        private readonly IEqualityComparer<TKey> _keyComparer;
        /// <summary>
        /// Counts stored entries, including ones whose key or value was collected but not yet
        /// unlinked; RemoveEntry decrements it and Expand recounts it.
        /// </summary>
        private int _count;
        /// <summary>
        /// Typed as object because its element type depends on _weakKey; stays null until the first
        /// Add unless a capacity was given.
        /// </summary>
        private object _entries;

        #endregion // Member Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WeakHashtable&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="weakKey">Indicate whether keys are weak references.</param>
        /// <param name="keyComparer">The key comparer; the default comparer is used when null.</param>
        /// <param name="initialCapacity">The initial capacity.</param>
        public WeakHashtable(bool weakKey, IEqualityComparer<TKey> keyComparer = null, int initialCapacity = 0)
        {
            _weakKey = weakKey;
            _keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;

            // A capacity of zero leaves the array unallocated; AddInternal creates it on first
            // use.
            if (initialCapacity != 0)
            {
                if (_weakKey)
                    _entries = CreateEntries<WeakReference>(initialCapacity);
                else
                    _entries = CreateEntries<TKey>(initialCapacity);
            }
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the number of entries in the <see cref="WeakHashtable&lt;TKey, TValue&gt;"/>.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get { return _count; } }

        #endregion // Properties

        #region Methods

        #region Members

        #region Add

        /// <summary>
        /// Adds the specified key and value to the <see cref="WeakHashtable&lt;TKey, TValue&gt;"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(TKey key, TValue value)
        {
            // The as cast yields null while _entries is unallocated, which AddInternal handles by
            // allocating.
            if (_weakKey)
                AddInternal<WeakReference>(key, value, _entries as HashEntry<WeakReference>[], CompareWeakKey, CreateWeakKey, TryGetWeakKey);
            else
                AddInternal<TKey>(key, value, _entries as HashEntry<TKey>[], CompareStrongKey, CreateStrongKey, TryGetStrongKey);
        }

        #endregion // Add

        #region Remove

        /// <summary>
        /// Removes the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True if the key was found and removed; otherwise false.</returns>
        public bool Remove(TKey key)
        {
            if (_weakKey)
                return RemoveInternal<WeakReference>(key, _entries as HashEntry<WeakReference>[], TryGetWeakKey);
            else
                return RemoveInternal<TKey>(key, _entries as HashEntry<TKey>[], TryGetStrongKey);
        }

        #endregion // Remove

        #region TryGetValue

        /// <summary>
        /// Gets the value for the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the key was found; otherwise false.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            // Lookups unlink dead entries they pass, so this call can lower Count.
            if (_weakKey)
                return TryGetValueInternal<WeakReference>(key, _entries as HashEntry<WeakReference>[], TryGetWeakKey, out value);
            else
                return TryGetValueInternal<TKey>(key, _entries as HashEntry<TKey>[], TryGetStrongKey, out value);
        }

        #endregion // TryGetValue

        #region Clean

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        public void Clean()
        {
            // Walks every bucket and unlinks entries whose value or weak key was collected, so
            // Count afterwards reflects only entries that were live during the scan.
            if (_weakKey)
                CleanInternal<WeakReference>(_entries as HashEntry<WeakReference>[], TryGetWeakKey);
            else
                CleanInternal<TKey>(_entries as HashEntry<TKey>[], TryGetStrongKey);
        }

        #endregion // Clean  

        #region Clear

        /// <summary>
        /// Removes all entries from this instance.
        /// </summary>
        /// <remarks>
        /// Unlike Clean, Clear removes all items, regardless if they are valid or not.
        /// </remarks>
        public void Clear()
        {
            // Only slot heads are marked empty; their chained references are dropped with them
            // because the head's successor link is cleared.
            if (_weakKey)
                ClearInternal<WeakReference>(_entries as HashEntry<WeakReference>[]);
            else
                ClearInternal<TKey>(_entries as HashEntry<TKey>[]);
        }

        #endregion // Clear  

        #region GetEnumerator

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="IEnumerator&lt;KeyValuePair&lt;TKey,TValue&gt;&gt;"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumeration is lazy and unlinks dead entries as it advances.
            if (_weakKey)
                return GetEnumeratorInternal<WeakReference>(_entries as HashEntry<WeakReference>[], TryGetWeakKey);
            else
                return GetEnumeratorInternal<TKey>(_entries as HashEntry<TKey>[], TryGetStrongKey);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion // GetEnumerator

        #region CheckIntegrity

        /// <summary>
        /// Checks the integrity of this instance.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown when there is an integrity violation.</exception>
        internal void CheckIntegrity()
        {
            // Meant for test checks; it forces garbage collections.
            if (_weakKey)
                CheckIntegrity<WeakReference>(_entries as HashEntry<WeakReference>[], TryGetWeakKey);
            else
                CheckIntegrity<TKey>(_entries as HashEntry<TKey>[], TryGetStrongKey);
        }

        #endregion // CheckIntegrity

        #endregion // Members

        #region Helpers

        #region CompareKeys

        /// <summary>
        /// Returns 1 for equal and 0 otherwise, matching the result codes of CompareWeakKey so
        /// AddInternal can use either.
        /// </summary>
        private int CompareStrongKey(TKey key1, TKey key2)
        {
            return _keyComparer.Equals(key1, key2) ? 1 : 0;
        }

        /// <summary>
        /// Returns 1 on a match, 0 on a mismatch and 2 when the weak key's target was collected,
        /// which tells AddInternal to unlink the entry. A null reference stands for a null key, so
        /// it matches only a null key2.
        /// </summary>
        private int CompareWeakKey(WeakReference key1, TKey key2)
        {
            if (key1 == null)
            {
                return key2 == null ? 1 : 0;
            }

            object target = key1.Target;

            if (target == null)
                return 2;

            return _keyComparer.Equals((TKey)target, key2) ? 1 : 0;
        }

        #endregion // CompareKeys

        #region CreateKeys

        private static TKey CreateStrongKey(TKey key)
        {
            return key;
        }

        /// <summary>
        /// A null key is stored as a null reference rather than a WeakReference to null, so it is
        /// never mistaken for a collected key.
        /// </summary>
        private static WeakReference CreateWeakKey(TKey key)
        {
            return key != null ? new WeakReference(key) : null;
        }

        #endregion // CreateKeys

        #region TryGetKeys

        /// <summary>
        /// Strong keys cannot be collected, so this always succeeds.
        /// </summary>
        private static bool TryGetStrongKey(TKey entryKey, out TKey key)
        {
            key = entryKey;
            return true;
        }

        /// <summary>
        /// Returns false only when the key's target was collected; a null reference is the stored
        /// null key and succeeds with default(TKey).
        /// </summary>
        private static bool TryGetWeakKey(WeakReference entryKey, out TKey key)
        {
            if (entryKey == null)
            {
                key = default(TKey);
                return true;
            }

            object target = entryKey.Target;

            if (target == null)
            {
                key = default(TKey);
                return false;
            }

            key = (TKey)target;
            return true;
        }

        #endregion // TryGetKeys

        #region CreateEntries

        private static HashEntry<T>[] CreateEntries<T>(int initialCapacity)
        {
            return new HashEntry<T>[initialCapacity];
        }

        #endregion // CreateEntries

        #region GetHashCode

        /// <summary>
        /// Null keys hash to 0. Masking with int.MaxValue clears the sign bit so the modulo used
        /// for bucket indexes is never negative; for example, -5 becomes 2147483643.
        /// </summary>
        private int GetHashCode(TKey key)
        {
            int hashcode = 0;

            if (key != null)
            {
                hashcode = _keyComparer.GetHashCode(key) & int.MaxValue;
            }

            return hashcode;
        }

        #endregion // GetHashCode

        #region CreateWeakValue

        /// <summary>
        /// A null value is stored as a null reference, which lookups treat as a live entry whose
        /// value is null, unlike a WeakReference whose target was collected.
        /// </summary>
        private static WeakReference CreateWeakValue(object value)
        {
            return value != null ? new WeakReference(value) : null;
        }

        #endregion // CreateWeakValue

        #region SelectNextEntryAfterRemove

        /// <summary>
        /// Chooses where a chain walk resumes after RemoveEntry. If the removed entry was the slot
        /// head, RemoveEntry copied its successor into the slot, so the walk continues at First
        /// with that entry; otherwise it continues at the successor's reference, and the caller's
        /// previous reference stays valid because it now links to that successor. Returns false
        /// when there was no successor, ending the walk.
        /// </summary>
        private static bool SelectNextEntryAfterRemove<TEntryKey>(
            HashEntryReference<TEntryKey> previousRef,
            HashEntryReference<TEntryKey> entryNext,
            out HashEntryReference<TEntryKey> entryRef,
            out HashEntry<TEntryKey> entry)
        {
            if (entryNext == null)
            {
                entryRef = null;
                entry = HashEntry<TEntryKey>.Empty;
                return false;
            }

            if (previousRef == null)
            {
                entryRef = HashEntryReference<TEntryKey>.First;
                entry = entryNext.Entry;
            }
            else
            {
                entryRef = entryNext;
                entry = entryRef.Entry;
            }

            return true;
        }

        #endregion // SelectNextEntryAfterRemove

        #region AddInternal

        /// <summary>
        /// Callers pass the delegate set matching the entry-key type, so one body serves weak and
        /// strong keys.
        /// </summary>
        private void AddInternal<TEntryKey>(
            TKey key,
            TValue value,
            HashEntry<TEntryKey>[] entries,
            Func<TEntryKey, TKey, int> compareKey,
            Func<TKey, TEntryKey> createKey,
            TryGetKeyHandler<TEntryKey> tryGetKey)
        {
            // Tests the field rather than the parameter and stores the new array in both.
            // Otherwise the table grows once Count reaches three quarters of the slots; with 17
            // slots that is 17 * 3 / 4 = 12 entries. Expand hands the new array back through ref.
            if (_entries == null)
            {
                entries = new HashEntry<TEntryKey>[DataHelpers.GetPrime(8)];
                _entries = entries;
            }
            else if (_count >= (entries.Length * 3 / 4))
                Expand(tryGetKey, ref entries);

            int hashcode = GetHashCode(key);
            int index = hashcode % entries.Length;
            HashEntry<TEntryKey> entry = entries[index];

            // An empty slot takes the entry inline; SetValue turns the null successor into the
            // end-of-chain marker so the slot reads as occupied.
            if (entry.IsEmpty)
            {
                entries[index].SetValue(createKey(key), CreateWeakValue(value), null);
                _count++;
                return;
            }

            HashEntryReference<TEntryKey> entryPrevious = null;
            var entryRef = HashEntryReference<TEntryKey>.First;

            // Walks the chain tracking the previous reference, which RemoveEntry needs to unlink
            // the current entry.
            while (true)
            {
                int compareResult = compareKey(entry.Key, key);

                if (compareResult == 1)
                {
                    // entry is a copy of the struct, so the new value is written through the slot
                    // when the match is the head and through the reference's field otherwise.
                    if (entryRef == HashEntryReference<TEntryKey>.First)
                        entries[index].ReplaceValue(CreateWeakValue(value));
                    else
                        entryRef.Entry.ReplaceValue(CreateWeakValue(value));
                    return;
                }
                else if ((compareResult == 2) || (entry.Value != null && !entry.Value.IsAlive))
                {
                    // A collected key (result 2) or a collected value makes the entry dead; it is
                    // unlinked and the walk resumes at its successor, or stops if there is none.
                    HashEntryReference<TEntryKey> entryNext = entry.GetNext();
                    RemoveEntry(entries, index, entryPrevious, entryNext);

                    if (SelectNextEntryAfterRemove(entryPrevious, entryNext, out entryRef, out entry))
                        continue;

                    break;
                }

                HashEntryReference<TEntryKey> entryRefNext = entry.GetNext();

                if (entryRefNext == null)
                    break;

                entryPrevious = entryRef;
                entryRef = entryRefNext;
                entry = entryRef.Entry;
            }

            // No match was found, so the new key goes to the head: the current head is copied into
            // a new reference that becomes the new entry's successor. If unlinking emptied the
            // slot, SetValue sees the empty copy and ends the chain instead.
            var entryRefReplacement = new HashEntryReference<TEntryKey>(entries[index]);

            entries[index].SetValue(createKey(key), CreateWeakValue(value), entryRefReplacement);
            _count++;
        }

        #endregion // AddInternal

        #region RemoveInternal

        /// <summary>
        /// Walks the key's chain, unlinking entries whose weak key was collected on the way, and
        /// removes the first entry whose key equals key.
        /// </summary>
        private bool RemoveInternal<TEntryKey>(
            TKey key,
            HashEntry<TEntryKey>[] entries,
            TryGetKeyHandler<TEntryKey> tryGetKey)
        {
            if (entries == null)
                return false;

            int hashcode = GetHashCode(key);
            int index = hashcode % entries.Length;

            HashEntryReference<TEntryKey> entryPrevious = null;
            var entryRef = HashEntryReference<TEntryKey>.First;
            var entry = entries[index];

            while (!entry.IsEmpty)
            {
                TKey entryKey;
                // The successor is read before removal because RemoveEntry relinks around the
                // current entry.
                HashEntryReference<TEntryKey> entryNext = entry.GetNext();

                if (!tryGetKey(entry.Key, out entryKey))
                {
                    RemoveEntry(entries, index, entryPrevious, entryNext);

                    if (SelectNextEntryAfterRemove(entryPrevious, entryNext, out entryRef, out entry))
                        continue;

                    break;
                }

                if (_keyComparer.Equals(entryKey, key))
                {
                    RemoveEntry(entries, index, entryPrevious, entryNext);
                    return true;
                }

                if (entryNext == null)
                    break;

                entryPrevious = entryRef;
                entryRef = entryNext;
                entry = entryRef.Entry;
            }

            return false;
        }

        #endregion // RemoveInternal

        #region TryGetValueInternal

        private bool TryGetValueInternal<TEntryKey>(
            TKey key,
            HashEntry<TEntryKey>[] entries,
            TryGetKeyHandler<TEntryKey> tryGetKey,
            out TValue value)
        {
            if (entries == null)
            {
                value = default(TValue);
                return false;
            }

            int hashcode = GetHashCode(key);
            int index = hashcode % entries.Length;

            HashEntryReference<TEntryKey> entryPrevious = null;
            var entryRef = HashEntryReference<TEntryKey>.First;
            var entry = entries[index];

            while (!entry.IsEmpty)
            {
                object entryTarget;

                // A null Value is a stored null and counts as live; a WeakReference with no target
                // means the value was collected, so the entry is unlinked and the walk moves on.
                if (entry.Value == null)
                {
                    entryTarget = null;
                }
                else
                {
                    entryTarget = entry.Value.Target;

                    if (entryTarget == null)
                    {
                        HashEntryReference<TEntryKey> entryNext = entry.GetNext();
                        RemoveEntry(entries, index, entryPrevious, entryNext);

                        if (SelectNextEntryAfterRemove(entryPrevious, entryNext, out entryRef, out entry))
                            continue;

                        break;
                    }
                }

                HashEntryReference<TEntryKey> entryRefNext = entry.GetNext();
                TKey entryKey;

                // The value is checked before the key, so an entry with a live key but a collected
                // value is unlinked too.
                if (!tryGetKey(entry.Key, out entryKey))
                {
                    RemoveEntry(entries, index, entryPrevious, entryRefNext);

                    if (SelectNextEntryAfterRemove(entryPrevious, entryRefNext, out entryRef, out entry))
                        continue;

                    break;
                }

                if (_keyComparer.Equals(entryKey, key))
                {
                    // entryTarget is a strong local reference, so the returned value cannot be
                    // collected between the check and the return.
                    value = entryTarget as TValue;
                    return true;
                }

                if (entryRefNext == null)
                    break;

                entryPrevious = entryRef;
                entryRef = entryRefNext;
                entry = entryRef.Entry;
            }

            value = default(TValue);
            return false;
        }

        #endregion // TryGetValueInternal

        #region CleanInternal

        private void CleanInternal<TEntryKey>(
            HashEntry<TEntryKey>[] entries,
            TryGetKeyHandler<TEntryKey> tryGetKey)
        {
            if (entries != null)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    // entry is a copy; chain changes go through RemoveEntry, which writes to the
                    // array slot or the previous reference.
                    HashEntry<TEntryKey> entry = entries[i];

                    if (entry.IsEmpty)
                        continue;

                    HashEntryReference<TEntryKey> entryPrevious = null;
                    HashEntryReference<TEntryKey> entryRef = HashEntryReference<TEntryKey>.First;

                    while (true)
                    {
                        HashEntryReference<TEntryKey> entryNext = entry.GetNext();
                        TKey entryKey;

                        // An entry is dead when its value or its weak key was collected; a stored
                        // null value is not dead.
                        if ((entry.Value != null && !entry.Value.IsAlive) || !tryGetKey(entry.Key, out entryKey))
                        {
                            RemoveEntry(entries, i, entryPrevious, entryNext);

                            if (SelectNextEntryAfterRemove(entryPrevious, entryNext, out entryRef, out entry))
                                continue;

                            break;
                        }

                        if (entryNext == null)
                            break;

                        entryPrevious = entryRef;
                        entryRef = entryNext;
                        entry = entryRef.Entry;
                    }
                }
            }
        }

        #endregion // CleanInternal

        #region GetEnumeratorInternal

        /// <summary>
        /// An iterator: nothing runs until MoveNext, and each step may unlink dead entries and
        /// lower Count. Values are checked before keys, in the same order as TryGetValueInternal.
        /// </summary>
        private IEnumerator<KeyValuePair<TKey, TValue>> GetEnumeratorInternal<TEntryKey>(
            HashEntry<TEntryKey>[] entries,
            TryGetKeyHandler<TEntryKey> tryGetKey)
        {
            if (entries != null)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    HashEntryReference<TEntryKey> previousRef = null;
                    HashEntryReference<TEntryKey> entryRef = HashEntryReference<TEntryKey>.First;
                    HashEntry<TEntryKey> entry = entries[i];

                    while (!entry.IsEmpty)
                    {
                        object entryTarget;

                        if (entry.Value == null)
                        {
                            entryTarget = null;
                        }
                        else
                        {
                            entryTarget = entry.Value.Target;

                            if (entryTarget == null)
                            {
                                HashEntryReference<TEntryKey> entryNext = entry.GetNext();

                                RemoveEntry(entries, i, previousRef, entryNext);

                                if (SelectNextEntryAfterRemove(previousRef, entryNext, out entryRef, out entry))
                                    continue;

                                break;
                            }
                        }

                        HashEntryReference<TEntryKey> entryNext2 = entry.GetNext();
                        TKey entryKey;

                        if (!tryGetKey(entry.Key, out entryKey))
                        {
                            RemoveEntry(entries, i, previousRef, entryNext2);

                            if (SelectNextEntryAfterRemove(previousRef, entryNext2, out entryRef, out entry))
                                continue;

                            break;
                        }

                        // A stored null value is yielded as null.
                        yield return new KeyValuePair<TKey, TValue>(entryKey, entryTarget as TValue);

                        if (entryNext2 == null)
                            break;

                        previousRef = entryRef;
                        entryRef = entryNext2;
                        entry = entryRef.Entry;
                    }
                }
            }
        }

        #endregion // GetEnumeratorInternal

        #region ClearInternal

        private void ClearInternal<TEntryKey>(
            HashEntry<TEntryKey>[] entries)
        {
            if (entries != null)
            {
                // MarkEmpty leaves the key and value fields in the struct but clears its successor
                // link, which is what IsEmpty tests.
                for (int index = 0; index < entries.Length; index++)
                    entries[index].MarkEmpty();

                _count = 0;
            }
        }

        #endregion // ClearInternal

        #region RemoveEntry

        /// <summary>
        /// Unlinks one entry and decrements _count, by where the entry sits: as the slot head
        /// (previousRef null) the slot becomes empty or takes a copy of the successor; right after
        /// the head (previousRef is First) the slot's own link changes; deeper in the chain the
        /// previous reference's field changes. The slot and the field are written directly because
        /// HashEntry is a struct and changing a copy would leave the table as it was.
        /// </summary>
        private void RemoveEntry<TEntryKey>(
            HashEntry<TEntryKey>[] entries,
            int index,
            HashEntryReference<TEntryKey> previousRef,
            HashEntryReference<TEntryKey> entryNext)
        {
            _count--;

            if (previousRef == null)
            {
                if (entryNext == null)
                {
                    entries[index].MarkEmpty();
                    return;
                }

                entries[index] = entryNext.Entry;
                return;
            }

            if (previousRef == HashEntryReference<TEntryKey>.First)
            {
                if (entryNext == null)
                {
                    // RemoveNext sets the end-of-chain marker, not null, so the slot stays
                    // occupied.
                    entries[index].RemoveNext();
                    return;
                }

                entries[index].ReplaceNext(entryNext);
                return;
            }

            if (entryNext == null)
            {
                previousRef.Entry.RemoveNext();
                return;
            }

            previousRef.Entry.ReplaceNext(entryNext);
        }

        #endregion // RemoveEntry

        #region Expand

        /// <summary>
        /// Unlinks dead entries first and grows only if Count is still at three quarters of the
        /// slots, so a table full of dead entries keeps its array. Growth takes
        /// DataHelpers.GetPrime of double the length, resets _count and re-adds each live entry at
        /// the head of its new bucket, reusing its key and WeakReference objects. The new array
        /// goes to both _entries and the ref parameter so AddInternal continues with it.
        /// </summary>
        private void Expand<TEntryKey>(TryGetKeyHandler<TEntryKey> tryGetKey, ref HashEntry<TEntryKey>[] entries)
        {
            CleanInternal(entries, tryGetKey);

            if (_count >= (entries.Length * 3 / 4))
            {
                HashEntry<TEntryKey>[] oldEntries = entries;
                entries = new HashEntry<TEntryKey>[DataHelpers.GetPrime(oldEntries.Length * 2)];
                _entries = entries;
                _count = 0;

                for (int i = 0; i < oldEntries.Length; i++)
                {
                    HashEntry<TEntryKey> entry = oldEntries[i];

                    if (entry.IsEmpty)
                        continue;

                    while (true)
                    {
                        TKey entryKey;

                        // Live means the value is a stored null or still alive and the key can
                        // still be read; dead entries are dropped by not copying them.
                        if ((entry.Value == null || (entry.Value != null && entry.Value.IsAlive)) &&
                            tryGetKey(entry.Key, out entryKey))
                        {
                            int hashcode = GetHashCode(entryKey);
                            int index = hashcode % entries.Length;
                            // A null successor for an empty slot makes SetValue mark the end of
                            // the chain.
                            HashEntryReference<TEntryKey> entryRef = entries[index].IsEmpty ? null : new HashEntryReference<TEntryKey>(entries[index]);
                            entries[index].SetValue(entry.Key, entry.Value, entryRef);
                            _count++;
                        }

                        HashEntryReference<TEntryKey> entryRefNext = entry.GetNext();

                        if (entryRefNext == null)
                            break;

                        entry = entryRefNext.Entry;
                    }

                }
            }
        }

        #endregion // Expand

        #region CheckIntegrity<TEntryKey>

        /// <summary>
        /// Runs up to ten passes: each forces a collection, counts the entries still live and
        /// checks that TryGetValue returns the same value for each; if the count differs from
        /// _count it calls Clean and tries again. A wrong value or a missing key throws at once,
        /// and a count still off after the last pass throws.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "This method is used only for test purposes and is required to make sure weak references get collected.")]
        private void CheckIntegrity<TEntryKey>(
            HashEntry<TEntryKey>[] entries,
            TryGetKeyHandler<TEntryKey> tryGetKey)
        {
            if (entries != null)
            {
                // Because entries is weak-referenced, it may be collected just after we constructed our temporary hash table. Let's
                // make sure our temporary hash table is stable.
                int count = 0;

                // .. But not forever, limit to 10 times
                for (int i = 0; i < 10; i++)
                {
                    GC.Collect();
                    count = 0;

                    for (int index = 0; index < entries.Length; index++)
                    {
                        HashEntry<TEntryKey> entry = entries[index];

                        if (entry.IsEmpty)
                            continue;

                        while (true)
                        {
                            TKey entryKey;
                            if ((entry.Value == null || (entry.Value != null && entry.Value.IsAlive)) &&
                                tryGetKey(entry.Key, out entryKey))
                            {
                                object entryTarget = entry.Value != null ? (TValue)entry.Value.Target : default(TValue);
                                TValue target;

                                if (this.TryGetValue(entryKey, out target))
                                {
                                    // Compares by reference: TryGetValue must return the very
                                    // object stored in this entry.
                                    if (target != entryTarget)
                                        throw new InvalidOperationException(SR.WeakHashTableCountConstraintViolatedExpectedValueEqualValue);

                                    count++;
                                }
                                else
                                {
                                    throw new InvalidOperationException(SR.WeakHashTableCountConstraintViolatedKeyDoesNotExist);
                                }

                            }

                            HashEntryReference<TEntryKey> entryNext = entry.GetNext();

                            if (entryNext == null)
                                break;

                            entry = entryNext.Entry;
                        }
                    }

                    if (_count != count)
                        this.Clean();
                    else
                        break;
                }

                if (_count != count)
                    throw new InvalidOperationException(SR.WeakHashTableCountConstraintViolatedExpectedCountGotCount(_count, count));
            }
        }

        #endregion // CheckIntegrity<TEntryKey>

        #endregion // Helpers

        #endregion // Methods

        #region Structures

        #region HashEntry

        /// <summary>
        /// A chain node stored by value. _next encodes its state: null means the slot is empty,
        /// _NullNext means occupied with no successor, and any other reference is the next node.
        /// </summary>
        private struct HashEntry<TEntryKey>
        {
            /// <summary>
            /// Its default _next is null, so Empty reports IsEmpty.
            /// </summary>
            public static readonly HashEntry<TEntryKey> Empty;

            /// <summary>
            /// Compared only by reference as the end-of-chain marker; GetNext hides it from
            /// callers.
            /// </summary>
            private static readonly HashEntryReference<TEntryKey> _NullNext = new HashEntryReference<TEntryKey>(default(HashEntry<TEntryKey>));

            private TEntryKey _key;
            private WeakReference _value;
            private HashEntryReference<TEntryKey> _next;

            public bool IsEmpty { get { return _next == null; } }
            public TEntryKey Key { get { return _key; } }
            public WeakReference Value { get { return _value; } }

            public void MarkEmpty()
            {
                _next = null;
            }

            public override string ToString()
            {
                return _key != null ?
                    _key.ToString() + " -> " + _value.Target + ", " + _next :
                    "null";
            }

            public void SetValue(TEntryKey key, WeakReference value, HashEntryReference<TEntryKey> nextEntry)
            {
                _key = key;
                _value = value;

                // A missing or empty successor is replaced by the end-of-chain marker, so this
                // entry never reads as empty once set.
                if (nextEntry == null || nextEntry.Entry.IsEmpty)
                    _next = _NullNext;
                else
                    _next = nextEntry;
            }

            public void ReplaceNext(HashEntryReference<TEntryKey> nextEntry)
            {
                _next = nextEntry;
            }

            public void ReplaceValue(WeakReference value)
            {
                _value = value;
            }

            /// <summary>
            /// Returns null both at the end of a chain and for an empty entry.
            /// </summary>
            public HashEntryReference<TEntryKey> GetNext()
            {
                if (_next == _NullNext || _next == null)
                    return null;

                return _next;
            }

            public void RemoveNext()
            {
                _next = _NullNext;
            }
        }

        #endregion // HashEntry

        #region HashEntryReference

        /// <summary>
        /// A heap box for a HashEntry, so chain links can point at a node and change it in place
        /// through the Entry field.
        /// </summary>
        private class HashEntryReference<TEntryKey>
        {
            /// <summary>
            /// Compared only by reference, marking that the current entry is the array slot itself
            /// rather than a boxed node.
            /// </summary>
            public static readonly HashEntryReference<TEntryKey> First = new HashEntryReference<TEntryKey>(default(HashEntry<TEntryKey>));

            [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "When a property is used, the struct is copied when returned from the get. Must use a field to avoid the copy. WeakHashtable should be rewritten to avoid using the struct.")]
            public HashEntry<TEntryKey> Entry;

            public HashEntryReference(HashEntry<TEntryKey> entry)
            {
                Entry = entry;
            }

            public override string ToString()
            {
                return Entry.ToString();
            }
        }

        #endregion // HashEntryReference

        #endregion // Structures

        #region Delegates

        #region TryGetKeyHandler

        /// <summary>
        /// Gives back the stored key as TKey; false means a weak key's target was collected and the
        /// entry should be unlinked.
        /// </summary>
        private delegate bool TryGetKeyHandler<in TEntryKey>(TEntryKey entry, out TKey key);

        #endregion // TryGetKeyHandler

        #endregion // Delegates
    }
}
