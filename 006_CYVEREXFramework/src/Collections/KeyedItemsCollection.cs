/*
 * Stores several values under each key by keeping a dictionary from key to a list of values, and
 * exposes the whole thing as one flat collection of key/value pairs. Add creates a key's list on
 * its first value, and Remove drops the key once its list is empty. Count, Values, CopyTo and the
 * nested enumerator all walk the same way: each key in dictionary order, then every value in that
 * key's list. A read-only flag set at construction makes Add, Clear and Remove throw, and is
 * handed on to each pair the class builds.
 */
namespace CYVEREX.Framework.Collections
{
    using System.Collections;
    using System.Collections.Generic;
    using CSLib.Net.Annotations;


    public class KeyedItemsCollection<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>,
                                                      ICollection<KeyValuePair<TKey, TValue>>
    {
        #region Fields

        /// <summary>
        /// Maps each key to the list of all values added under it, in insertion order; duplicates
        /// are kept because the lists are plain List instances.
        /// </summary>
        private readonly Dictionary<TKey, IList<TValue>> dictionary;
        private readonly bool isReadOnly;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies the key-to-list entries of another collection into a new dictionary and sets the
        /// read-only flag from the argument.
        /// </summary>
        public KeyedItemsCollection([NotNull] KeyedItemsCollection<TKey, TValue> itemsCollection, bool readOnly)
        {
            dictionary = new Dictionary<TKey, IList<TValue>>(itemsCollection.dictionary);
            isReadOnly = readOnly;
        }

        public KeyedItemsCollection()
        {
            dictionary = new Dictionary<TKey, IList<TValue>>();
        }

        #endregion

        #region Inheritance

        #region Interface:  ICollection<KeyValuePair<TKey,TValue>>

        /// <summary>
        /// Sums the length of every key's list rather than counting keys; for example key A holding
        /// two values and key B holding one give a Count of 3.
        /// </summary>
        public int Count
        {
            get
            {
                var count = 0;
                foreach (var key in dictionary.Keys)
                    count += dictionary[key].Count;
                return count;
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
        }
        #endregion

        #region Interface:  IEnumerable

        /// <summary>
        /// The non-generic enumerator goes through the generic one, so both yield the same pairs in
        /// the same order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }
        #endregion

        #region Interface:  IEnumerable<KeyValuePair<TKey,TValue>>

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            // ItemEnumerator is a struct, but it is returned as an interface, so it is boxed and
            // MoveNext changes the state of that one boxed copy.
            return new ItemEnumerator(this);
        }
        #endregion

        #endregion

        #region Properties

        public ICollection<TKey> Keys
        {
            get { return dictionary.Keys; }
        }

        /// <summary>
        /// Builds a new list on each read, flattening all keys' values in key order, so changes to
        /// the result do not reach the collection.
        /// </summary>
        public ICollection<TValue> Values
        {
            get
            {
                var values = new List<TValue>();
                foreach (var key in dictionary.Keys)
                    values.AddRange(dictionary[key]);
                return values;
            }
        }

        /// <summary>
        /// The getter returns a copy of the key's list; a key that was never added makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        [NotNull]
        public IList<TValue> this[TKey key]
        {
            get { return new List<TValue>(dictionary[key]); }
            // Derived classes can replace a key's whole list; a null value is ignored and leaves
            // any existing entry as it is.
            protected set
            {
                if (value != null)
                {
                    if (!dictionary.ContainsKey(key))
                        dictionary.Add(key, value);
                    else
                        dictionary[key] = value;
                }
            }
        }
        #endregion

        #region Public methods

        #region Interface:  ICollection<KeyValuePair<TKey,TValue>>

        /// <summary>
        /// Creates the key's list on the first value for that key, then appends, so the same value
        /// can be stored more than once under one key.
        /// </summary>
        public void Add([NotNull] KeyValuePair<TKey, TValue> item)
        {
            if (isReadOnly)
                throw new System.NotSupportedException();
            if (!dictionary.ContainsKey(item.Key))
                dictionary.Add(item.Key, new List<TValue>());
            dictionary[item.Key].Add(item.Value);
        }

        public void Clear()
        {
            if (isReadOnly)
                throw new System.NotSupportedException();
            dictionary.Clear();
        }

        /// <summary>
        /// True only when the key exists and its list holds the value by the list's default
        /// equality.
        /// </summary>
        public bool Contains([NotNull] KeyValuePair<TKey, TValue> item)
        {
            return dictionary.ContainsKey(item.Key) && dictionary[item.Key].Contains(item.Value);
        }

        /// <summary>
        /// Writes Count pairs starting at arrayIndex; the array must have that much room, or an
        /// IndexOutOfRangeException is thrown after the earlier slots have been written.
        /// </summary>
        public void CopyTo([NotNull] KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            var index = arrayIndex;
            foreach (var key in dictionary.Keys)
                foreach (var value in dictionary[key])
                {
                    array[index] = new KeyValuePair<TKey, TValue>(key, value, isReadOnly);
                    index++;
                }
        }

        /// <summary>
        /// Removes one occurrence of the value; when it was the last one the key is dropped as
        /// well, so ContainsKey and Keys only report keys that still have values.
        /// </summary>
        public bool Remove([NotNull] KeyValuePair<TKey, TValue> item)
        {
            if (isReadOnly)
                throw new System.NotSupportedException();
            if (dictionary.ContainsKey(item.Key) && dictionary[item.Key].Remove(item.Value))
            {
                if (dictionary[item.Key].Count == 0)
                    dictionary.Remove(item.Key);
                return true;
            }
            return false;
        }
        #endregion

        #endregion

        #region Public members

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Wraps the key and value in a pair carrying the read-only flag and goes through the
        /// pair-based Add, so the read-only check still applies.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            Add(new KeyValuePair<TKey, TValue>(key, value, isReadOnly));
        }

        public void Remove(TKey key, TValue value)
        {
            Remove(new KeyValuePair<TKey, TValue>(key, value, isReadOnly));
        }
        #endregion

        #region Protected members

        protected virtual void ClearItems()
        {
            Clear();
        }

        /// <summary>
        /// Drops the key together with all of its values in one step.
        /// </summary>
        protected virtual void RemoveItem(TKey key)
        {
            dictionary.Remove(key);
        }
        #endregion

        #region Nested types

        /// <summary>
        /// Walks two levels: an enumerator over the keys, and for the current key an enumerator
        /// over its value list.
        /// </summary>
        private struct ItemEnumerator : IEnumerator<KeyValuePair<TKey, TValue>>
        {
            #region Fields

            private readonly KeyedItemsCollection<TKey, TValue> dictionary;
            private KeyValuePair<TKey, TValue> current;
            private IEnumerator<TKey> dictionaryKeysEnumerator;
            /// <summary>
            /// Null until the first MoveNext and after Reset, which is what makes the non-generic
            /// Current throw before enumeration starts.
            /// </summary>
            private IEnumerator<TValue> dictionaryValuesEnumerator;

            #endregion

            #region Constructors

            internal ItemEnumerator([NotNull] KeyedItemsCollection<TKey, TValue> itemsCollection)
            {
                dictionary = itemsCollection;
                dictionaryKeysEnumerator = dictionary.dictionary.Keys.GetEnumerator();
                dictionaryValuesEnumerator = null;
                current = new KeyValuePair<TKey, TValue>(default(TKey), default(TValue), false);
            }
            #endregion

            #region Properties

            #region Interface:  IEnumerator

            object IEnumerator.Current
            {
                get
                {
                    if (dictionaryValuesEnumerator == null)
                        throw new System.InvalidOperationException();
                    return Current;
                }
            }
            #endregion

            public KeyValuePair<TKey, TValue> Current
            {
                get { return current; }
            }
            #endregion

            #region Public methods

            #region Interface:  IEnumerator

            /// <summary>
            /// Moves on within the current key's list; when that list is used up or none was opened
            /// yet, it advances to the next key and opens that key's list. Once the keys run out it
            /// sets Current to a default pair and returns false.
            /// </summary>
            public bool MoveNext()
            {
                if (dictionaryValuesEnumerator == null || !dictionaryValuesEnumerator.MoveNext())
                {
                    if (!dictionaryKeysEnumerator.MoveNext())
                    {
                        current = new KeyValuePair<TKey, TValue>(default(TKey), default(TValue), false);
                        return false;
                    }
                    dictionaryValuesEnumerator = dictionary.dictionary[dictionaryKeysEnumerator.Current].GetEnumerator();
                    dictionaryValuesEnumerator.MoveNext();
                }
                // Each yielded pair carries the collection's read-only flag.
                current = new KeyValuePair<TKey, TValue>(dictionaryKeysEnumerator.Current,
                    dictionaryValuesEnumerator.Current, dictionary.IsReadOnly);
                return true;
            }

            /// <summary>
            /// Replaces the key enumerator with a fresh one and clears the value enumerator, so the
            /// next MoveNext starts again from the first key.
            /// </summary>
            public void Reset()
            {
                dictionaryKeysEnumerator.Reset();
                dictionaryKeysEnumerator = dictionary.dictionary.Keys.GetEnumerator();
                dictionaryValuesEnumerator = null;
                current = new KeyValuePair<TKey, TValue>(default(TKey), default(TValue), false);
            }

            public void Dispose()
            {
            }
            #endregion

            #endregion
        }
        #endregion
    }
}
