/*
 * Provides debug-only checks on sequences and dictionaries, each reducing the collection to one
 * bool through LINQ or IDictionary members and reporting a failure through Assert.IsTrue or
 * Assert.Fail with a message from AssertionHelper.GetDetailMessage. Item equality comes from
 * Enumerable.Contains or Distinct, and key or pair lookup from the dictionary itself. Every method
 * is Conditional("DEBUG"), so calls disappear from callers built without that symbol and the
 * collections are then not enumerated at all.
 */
namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using CSLib.Net.Annotations;

    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers),
     DebuggerStepThrough]
    public static class CollectionAssert
    {
        /// <summary>
        /// Compares the distinct count with the full count under the default equality for T, e.g.
        /// {1, 2, 2} gives 2 against 3 and fails. The collection is enumerated twice, so it must
        /// yield the same items both times; the message is formatted only on failure.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AllElementsAreUnique<T>([NotNull] IEnumerable<T> collection, [NotNull] string messageFormat,
                                                   [CanBeNull] params object[] messageArguments)
        {
            var distinctCollection = collection.Distinct();
            if (distinctCollection.Count() == collection.Count())
            {
                return;
            }

            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.Fail(detailMessage);
        }

        /// <summary>
        /// Uses Enumerable.Contains with the default equality for T; an empty collection always
        /// fails.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void Contains<T>([NotNull] IEnumerable<T> collection, [NotNull] T item, [NotNull] string messageFormat,
                                       [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(collection.Contains(item), detailMessage);
        }

        /// <summary>
        /// Where(...).Any() stops at the first item the predicate accepts, so later items are not
        /// evaluated; an empty collection fails.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void Contains<T>([NotNull] IEnumerable<T> collection, [NotNull] Func<T, bool> predicate,
                                       [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(collection.Where(predicate).Any(), detailMessage);
        }

        /// <summary>
        /// Lookup follows the dictionary's own key comparer, so a dictionary built with a
        /// case-insensitive comparer accepts "KEY" for a stored "key".
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("detailMessageFormat")]
        public static void ContainsKey<TKey, TValue>([NotNull] IDictionary<TKey, TValue> dictionary, [NotNull] TKey key, [NotNull] string messageFormat,
                                                     [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(dictionary.ContainsKey(key), detailMessage);
        }

        /// <summary>
        /// Any() reads at most one element, so a lazy sequence is not fully enumerated.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsEmpty<T>([NotNull] IEnumerable<T> collection, [NotNull] string messageFormat,
                                      [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(!collection.Any(), detailMessage);
        }

        /// <summary>
        /// Fails only for a collection that yields no elements.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsNotEmpty<T>([NotNull] IEnumerable<T> collection, [NotNull] string messageFormat,
                                         [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(collection.Any(), detailMessage);
        }

        /// <summary>
        /// An empty collection always passes.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void NotContains<T>([NotNull] IEnumerable<T> collection, [NotNull] T item, [NotNull] string messageFormat,
                                          [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(!collection.Contains(item), detailMessage);
        }

        /// <summary>
        /// Fails as soon as any item satisfies the predicate; items after the first match are not
        /// evaluated.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void NotContains<T>([NotNull] IEnumerable<T> collection, [NotNull] Func<T, bool> predicate,
                                          [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            var found = collection.Where(predicate).Any();
            Assert.IsTrue(!found, detailMessage);
        }

        /// <summary>
        /// Checks key and value together as one KeyValuePair, so the check passes when the key is
        /// present with a different value; NotContainsKey is the check that rejects the key
        /// whatever its value.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("detailMessageFormat")]
        public static void NotContains<TKey, TValue>([NotNull] IDictionary<TKey, TValue> dictionary, [NotNull] TKey key, [NotNull] TValue value,
                                                     [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var keyValuePair = new KeyValuePair<TKey, TValue>(key, value);
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(!dictionary.Contains(keyValuePair), detailMessage);
        }

        /// <summary>
        /// Passes when the key is absent under the dictionary's own key comparer.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("detailMessageFormat")]
        public static void NotContainsKey<TKey, TValue>([NotNull] IDictionary<TKey, TValue> dictionary, [NotNull] TKey key,
                                                        [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Assert.IsTrue(!dictionary.ContainsKey(key), detailMessage);
        }
    }
}
