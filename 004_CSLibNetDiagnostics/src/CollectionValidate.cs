namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Annotations;

    /// <summary>
    ///     Provides methods to check if collection conditions and to throw an exception if the condition is <c>false</c>.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public static class CollectionValidate
    {
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> is not empty.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        public static void IsEmpty<TItem>(
            [NotNull] IEnumerable<TItem> collection,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // Any() reads at most one element, so a lazy sequence is started here and any later
            // enumeration starts it again. A null collection makes Any throw ArgumentNullException
            // before any message is built.
            if (!collection.Any())
            {
                return;
            }
            ThrowException(
                messageFormat,
                messageArguments);
        }

        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> contains item that matches the predicate.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        public static void NotContains<TItem>(
            [NotNull] IEnumerable<TItem> collection,
            [NotNull] Func<TItem, bool> predicate,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // Any(predicate) stops at the first match, so later elements are never passed to the
            // predicate, and an empty collection always passes. A null predicate makes Any throw
            // ArgumentNullException.
            if (!collection.Any(predicate))
            {
                return;
            }
            ThrowException(
                messageFormat,
                messageArguments);
        }

        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> does't contain item that matches the predicate.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        public static void Contains<TItem>(
            [NotNull] IEnumerable<TItem> collection,
            [NotNull] Func<TItem, bool> predicate,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // An empty collection always fails here, whatever the predicate.
            if (collection.Any(predicate))
            {
                return;
            }
            ThrowException(
                messageFormat,
                messageArguments);
        }

        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageFormat" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="messageArguments" /> parameter is <c>null</c>.
        /// </exception>
        /// <exception cref="FormatException">
        ///     Failure to parse the result of replacing the format items in the <paramref name="messageFormat" />.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        ///     The <paramref name="collection" /> is empty.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        public static void IsNotEmpty<TItem>(
            [NotNull] IEnumerable<TItem> collection,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // A single element is enough to pass.
            if (collection.Any())
            {
                return;
            }
            ThrowException(
                messageFormat,
                messageArguments);
        }

        /// <exception cref="InvalidOperationException">
        ///     Always thrown with the formatted message.
        /// </exception>
        private static void ThrowException(
            [NotNull] string messageFormat,
            [CanBeNull] object[] messageArguments)
        {
            // The message is formatted only on the failing path. A malformed messageFormat, such
            // as "{1}" with one argument, therefore raises FormatException only when a check
            // fails, never while checks pass. Invariant culture keeps numbers culture-independent:
            // 1.5 formats as "1.5", not "1,5".
            var message = String.Format(
                    CultureInfo.InvariantCulture,
                    messageFormat,
                    messageArguments);
            // Every failed check in this class surfaces as InvalidOperationException, never as an
            // argument exception.
            throw new InvalidOperationException(message);
        }
    }
}
