namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Annotations;

    /// <summary>
    ///     Provides extension methods to verify conditions in
    ///     the debug code that do not belong to BCL library.
    /// </summary>
    [DebuggerStepThrough]
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public static class CollectionAssertExtensions
    {
        /// <summary>
        ///     Verifies that each element in the specified collection is unique.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> contains elements that are not unique.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AllElementsAreUnique<T>(
            [NotNull] IEnumerable<T> collection,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // Because of Conditional("DEBUG"), the compiler removes every call to this method from
            // callers built without the DEBUG symbol, and with it the evaluation of the call's
            // arguments. The calling project's symbols decide this, not this library's. A side
            // effect written into the collection or messageArguments expressions at a call site
            // therefore happens only in debug builds. Unlike the other methods in this class,
            // collection is not declared with this, so this check is called as a plain static
            // method rather than on the collection. The arguments are forwarded unchanged.
            CollectionAssert.AllElementsAreUnique(
                collection,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Verifies that the specified collection contains the specified item.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="item">The item to assert.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> doesn't contain the <paramref name="item" />.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AssertContains<T>(
            [NotNull] this IEnumerable<T> collection,
            [NotNull] T item,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // A value of type T binds to this overload and a lambda binds to the predicate
            // overload below, because a lambda converts to Func<T, Boolean> but not to an ordinary
            // T. The NotNull marks on item and messageFormat only guide analysis tools; nothing in
            // this method rejects a null. When the caller writes no message arguments, C# passes
            // an empty array, not null; only an explicit null arrives here as null.
            CollectionAssert.Contains(
                collection,
                item,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Verifies that the specified collection contains an item that matches the specified predicate.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="predicate">
        ///     The delegate that defines the conditions of the item to assert.
        /// </param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="predicate" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> doesn't contain the <paramref name="predicate" />.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AssertContains<T>(
            [NotNull] this IEnumerable<T> collection,
            [NotNull] Func<T, Boolean> predicate,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // This call also disappears from callers built without DEBUG, so a predicate with side
            // effects makes debug and release builds behave differently. The arguments are
            // forwarded in the order received, with the predicate in place of the item.
            CollectionAssert.Contains(
                collection,
                predicate,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Determines whether the dictionary contains an element with the specified key.
        /// </summary>
        /// <typeparam name="TKey">The type of the dictionary keys.</typeparam>
        /// <typeparam name="TValue">The type of the dictionary values.</typeparam>
        /// <param name="dictionary">The dictionary to assert.</param>
        /// <param name="key">
        ///     The key to locate in the dictionary.
        /// </param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="dictionary" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="dictionary" /> doesn't contain element with the key <paramref name="key" />.
        /// </exception>
        [StringFormatMethod("detailMessageFormat")]
        [Conditional("DEBUG")]
        public static void AssertContainsKey<TKey, TValue>(
            [NotNull] this IDictionary<TKey, TValue> dictionary,
            [NotNull] TKey key,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // This and the other dictionary checks extend IDictionary<TKey, TValue> only, so a
            // dictionary type that does not implement that interface cannot call them. TKey and
            // TValue are inferred from the dictionary, so key must convert to the dictionary's own
            // key type for the call to compile.
            CollectionAssert.ContainsKey(
                dictionary,
                key,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Verifies that the specified collection is empty.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> is not empty.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AssertIsEmpty<T>(
            [NotNull] this IEnumerable<T> collection,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // Paired with AssertIsNotEmpty below. Both run only where the calling code defines
            // DEBUG, so release builds never pass the collection here.
            CollectionAssert.IsEmpty(
                collection,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Verifies that the specified collection is not empty.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> is empty.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AssertIsNotEmpty<T>(
            [NotNull] this IEnumerable<T> collection,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // DebuggerStepThrough on the class makes the debugger pass over this forwarding line
            // when stepping, instead of stopping inside this method.
            CollectionAssert.IsNotEmpty(
                collection,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Verifies that the specified collection doesn't contain the specified item.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="item">The item to assert.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> contains the unexpected <paramref name="item" />.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AssertNotContains<T>(
            [NotNull] this IEnumerable<T> collection,
            [NotNull] T item,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // A dictionary is also an IEnumerable of KeyValuePair. Calling this on a dictionary
            // with a single KeyValuePair binds here, while a separate key and value bind to the
            // dictionary overload further down.
            CollectionAssert.NotContains(
                collection,
                item,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Verifies that the specified collection doesn't contain an item that matches the specified predicate.
        /// </summary>
        /// <typeparam name="T">The type of the collection elements.</typeparam>
        /// <param name="collection">The collection to assert.</param>
        /// <param name="predicate">
        ///     The delegate that defines the conditions of the item to assert.
        /// </param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="collection" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="predicate" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> contains the item that matches the <paramref name="predicate" />.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [Conditional("DEBUG")]
        public static void AssertNotContains<T>(
            [NotNull] this IEnumerable<T> collection,
            [NotNull] Func<T, Boolean> predicate,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // Same forwarding as the item overload above, with the predicate passed in place of
            // the item; it is likewise absent from callers built without DEBUG.
            CollectionAssert.NotContains(
                collection,
                predicate,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Determines whether the dictionary contains an element with the specified key.
        /// </summary>
        /// <typeparam name="TKey">The type of the dictionary keys.</typeparam>
        /// <typeparam name="TValue">The type of the dictionary values.</typeparam>
        /// <param name="dictionary">The dictionary to assert.</param>
        /// <param name="key">
        ///     The key to locate in the dictionary.
        /// </param>
        /// <param name="value">
        ///     The value to locate in the dictionary.
        /// </param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="dictionary" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="dictionary" /> contains element with the key <paramref name="key" />
        ///     and value <paramref name="value" />.
        /// </exception>
        [StringFormatMethod("detailMessageFormat")]
        [Conditional("DEBUG")]
        public static void AssertNotContains<TKey, TValue>(
            [NotNull] this IDictionary<TKey, TValue> dictionary,
            [NotNull] TKey key,
            [NotNull] TValue value,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // TKey and TValue are inferred from the dictionary, so key and value must convert to
            // the dictionary's own key and value types for this overload to apply. Both are
            // forwarded together with the message.
            CollectionAssert.NotContains(
                dictionary,
                key,
                value,
                messageFormat,
                messageArguments);
        }

        /// <summary>
        ///     Determines whether the dictionary contains an element with the specified key.
        /// </summary>
        /// <typeparam name="TKey">The type of the dictionary keys.</typeparam>
        /// <typeparam name="TValue">The type of the dictionary values.</typeparam>
        /// <param name="dictionary">The dictionary to assert.</param>
        /// <param name="key">
        ///     The key to locate in the dictionary.
        /// </param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw, if the condition is not verified.</param>
        /// <param name="messageArguments">An object array containing zero or more objects to format.</param>
        /// <exception cref="NullReferenceException">
        ///     <paramref name="dictionary" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     The length of the string resulting by replacing the format items in the <paramref name="messageFormat" />
        ///     string with string representations of the corresponding objects in the <paramref name="messageArguments" /> array
        ///     is <see cref="String.Empty">empty</see>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="dictionary" /> contains element with the key <paramref name="key" />.
        /// </exception>
        [StringFormatMethod("detailMessageFormat")]
        [Conditional("DEBUG")]
        public static void AssertNotContainsKey<TKey, TValue>(
            [NotNull] this IDictionary<TKey, TValue> dictionary,
            [NotNull] TKey key,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // Mirror of AssertContainsKey: it forwards unchanged and vanishes from callers built
            // without DEBUG.
            CollectionAssert.NotContainsKey(
                dictionary,
                key,
                messageFormat,
                messageArguments);
        }
    }
}
