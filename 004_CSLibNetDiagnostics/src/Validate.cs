namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Annotations;

    /// <summary>
    ///     The <see langword="class" /> provides methods to check conditions and to throw an exception if
    ///     the condition is <c>false</c>.
    /// </summary>
    [DebuggerStepThrough]
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    public static class Validate
    {
        /// <summary>
        ///     Throws <see cref="ArgumentNullException" />
        ///     if the specified argument is <c>null</c>.
        /// </summary>
        /// <param name="argument">The argument to check.</param>
        /// <param name="argumentName">The name of the parameter to report in the thrown exception.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="argument" /> is <c>null</c>.
        /// </exception>
        [AssertionMethod]
        public static void ArgumentNotNull(
            [AssertionCondition(AssertionConditionType.IS_NOT_NULL)] object argument,
            [InvokerParameterName, NotNull] string argumentName)
        {
            // This is a reference comparison on object. A boxed value type is never null, but a
            // Nullable<T> with no value boxes to null and fails.
            if (argument != null)
            {
                return;
            }
            // For example, argumentName "path" gives "path is null.". A null argumentName is
            // formatted as an empty string, giving " is null.".
            var message = String.Format(
                  CultureInfo.InvariantCulture,
                  "{0} is null.",
                  argumentName);
            // The name also goes into ParamName, so handlers can read it without parsing the
            // message.
            throw new ArgumentNullException(
                  argumentName,
                  message);
        }

        /// <summary>
        ///     Throws <see cref="ArgumentNullException" />
        ///     if the specified argument is <c>null</c> or empty.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="argumentName">The name of the parameter to report in the thrown exception.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="value" /> is <c>null</c> or <see cref="String.Empty">empty</see>.
        /// </exception>
        [AssertionMethod]
        public static void ArgumentNotNullOrEmpty(
            [AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value,
            [InvokerParameterName, NotNull] string argumentName)
        {
            // Only null and "" fail; a string of spaces passes. Both failures raise
            // ArgumentNullException, not ArgumentException.
            if (!String.IsNullOrEmpty(value))
            {
                return;
            }
            var message = String.Format(
                  CultureInfo.InvariantCulture,
                  "{0} is null or empty.",
                  argumentName);
            throw new ArgumentNullException(
                  argumentName,
                  message);
        }

        /// <summary>
        ///     Throws <see cref="ArgumentNullException" />
        ///     if the specified string is <c>null</c> or consists only of white-space characters.
        /// </summary>
        /// <param name="value">The string to check.</param>
        /// <param name="argumentName">The name of the parameter to report in the thrown exception.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="value" /> is <c>null</c> or consists only of white-space characters.
        /// </exception>
        [AssertionMethod]
        public static void ArgumentNotNullOrWhiteSpace(
            [AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value,
            [InvokerParameterName, NotNull] string argumentName)
        {
            // A failure here is reported as ArgumentNullException even when the string is not
            // null, the same type as for null.
            if (!AssertionHelper.IsNullOrWhiteSpace(value))
            {
                return;
            }
            var message = String.Format(
                  CultureInfo.InvariantCulture,
                  "{0} is null or whitespace.",
                  argumentName);
            throw new ArgumentNullException(
                  argumentName,
                  message);
        }

        /// <summary>
        ///     Verifies that a specified value is not null.
        /// </summary>
        /// <param name="value">The value to be check.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw.</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format.</param>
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
        ///     <paramref name="value" /> is <c>null</c>.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [AssertionMethod]
        public static void IsNotNull(
            [AssertionCondition(AssertionConditionType.IS_NOT_NULL)] object value,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // This is the same null rule as ArgumentNotNull, but the failure is an
            // InvalidOperationException carrying the caller's formatted message instead of the
            // argument name.
            if (value != null)
            {
                return;
            }
            ThrowException(messageFormat, messageArguments);
        }

        /// <summary>
        ///     Verifies that a specified string is <see cref="String.IsNullOrEmpty(string)">not null or empty</see>.
        /// </summary>
        /// <param name="value">The value to be check.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw.</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format.</param>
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
        ///     <paramref name="value" /> is <c>null</c> or empty.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [AssertionMethod]
        public static void IsNotNullOrEmpty(
            [AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // As in ArgumentNotNullOrEmpty, " " passes and only null or "" fail.
            if (!String.IsNullOrEmpty(value))
            {
                return;
            }
            ThrowException(messageFormat, messageArguments);
        }

        /// <summary>
        ///     Verifies that a specified string is not <c>null</c> and
        ///     does not consist only of white-space characters.
        /// </summary>
        /// <param name="value">The string to be check.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw.</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format.</param>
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
        ///     <paramref name="value" /> is <c>null</c> or consists only of white-space characters.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        [AssertionMethod]
        public static void IsNotNullOrWhiteSpace(
            [AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            if (!AssertionHelper.IsNullOrWhiteSpace(value))
            {
                return;
            }
            ThrowException(messageFormat, messageArguments);
        }

        /// <summary>
        ///     Verifies that a condition is <c>false</c>.
        /// </summary>
        /// <param name="value">The condition to be check.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw.</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format.</param>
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
        ///     <paramref name="value" /> is <c>true</c>.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        public static void IsFalse(
            bool value,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // The caller builds the messageArguments array on every call, even when the check
            // passes; only the formatting waits until a failure.
            if (!value)
            {
                return;
            }
            ThrowException(messageFormat, messageArguments);
        }

        /// <summary>
        ///     Verifies that a condition is <c>true</c>.
        /// </summary>
        /// <param name="value">The condition to be check.</param>
        /// <param name="messageFormat">A composite format string explaining the reason for the throw.</param>
        /// <param name="messageArguments">An object array that contains zero or more objects to format.</param>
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
        ///     <paramref name="value" /> is <c>false</c>.
        /// </exception>
        [StringFormatMethod("messageFormat")]
        public static void IsTrue(
            bool value,
            [NotNull] string messageFormat,
            [CanBeNull] params object[] messageArguments)
        {
            // IsTrue(x) fails exactly where IsFalse(x) passes, and both share ThrowException.
            if (value)
            {
                return;
            }
            ThrowException(messageFormat, messageArguments);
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
        ///     Always thrown with the formatted message.
        /// </exception>
        private static void ThrowException(
            [NotNull] string messageFormat,
            [CanBeNull] object[] messageArguments)
        {
            // A format error such as "{2}" with two arguments surfaces only when a check fails.
            // The FormatException then takes the place of the intended InvalidOperationException.
            var message = String.Format(
                CultureInfo.InvariantCulture,
                messageFormat,
                messageArguments);
            // Apart from the Argument methods, every failed check in this class ends here with
            // InvalidOperationException.
            throw new InvalidOperationException(message);
        }
    }
}
