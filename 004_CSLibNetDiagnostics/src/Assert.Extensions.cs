/*
 * Exposes the checks of Assert as extension methods, so a check can be written on the value
 * itself, as in name.AssertArgumentNotNullOrEmpty("name"). Each method passes its arguments
 * unchanged to the matching Assert method, which runs the test, formats the message and reports
 * any failure. Every method carries Conditional("DEBUG"), so the compiler drops the call, and the
 * evaluation of its arguments, wherever the calling code is built without the DEBUG symbol.
 */
namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Diagnostics;

    using CSLib.Net.Annotations;

    /// <summary>
    ///     Defines a set of assertions methods which enable verifications of specified conditions.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers),
     DebuggerStepThrough]
    public static class AssertExtensions
    {
        /// <summary>
        /// Extension methods can be called on a null receiver, so obj.AssertArgumentNotNull("obj")
        /// reaches Assert.ArgumentNotNull instead of throwing at the call site, and a null obj
        /// reports "obj is null."
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod]
        public static void AssertArgumentNotNull([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] this object argument, [InvokerParameterName, NotNull] string argumentName)
        {
            Assert.ArgumentNotNull(argument, argumentName);
        }

        /// <summary>
        /// An empty string fails as well as null, and the message names the parameter, e.g. "name
        /// is null or empty."
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod]
        public static void AssertArgumentNotNullOrEmpty([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] this string value, [InvokerParameterName, NotNull] string argumentName)
        {
            Assert.ArgumentNotNullOrEmpty(value, argumentName);
        }

        /// <summary>
        /// Whitespace means every character passes char.IsWhiteSpace, so null, "" and "   " all
        /// fail here.
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod]
        public static void AssertArgumentNotNullOrWhiteSpace([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] this string value, [InvokerParameterName, NotNull] string argumentName)
        {
            Assert.ArgumentNotNullOrWhiteSpace(value, argumentName);
        }

        /// <summary>
        /// Lets a condition be checked in place, as in (count &lt; 0).AssertIsFalse(...); a true
        /// condition is the failing case.
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod, StringFormatMethod("messageFormat")]
        public static void AssertIsFalse([AssertionCondition(AssertionConditionType.IS_FALSE)] this bool condition, [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsFalse(condition, messageFormat, messageArguments);
        }

        /// <summary>
        /// Unlike AssertArgumentNotNull, the caller supplies the whole message format and its
        /// arguments rather than just a parameter name.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AssertIsNotNull([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] this object value,
                                           [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsNotNull(value, messageFormat, messageArguments);
        }

        /// <summary>
        /// Null and "" fail; a string of spaces passes, unlike AssertIsNotNullOrWhiteSpace.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AssertIsNotNullOrEmpty([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] this string value,
                                                  [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsNotNullOrEmpty(value, messageFormat, messageArguments);
        }

        /// <summary>
        /// Null, "" and strings made only of whitespace characters such as " \t" fail.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AssertIsNotNullOrWhiteSpace([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] this string value,
                                                       [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsNotNullOrWhiteSpace(value, messageFormat, messageArguments);
        }

        /// <summary>
        /// Passes only when value is null; any non-null reference fails.
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod, StringFormatMethod("messageFormat")]
        public static void AssertIsNull([CanBeNull, AssertionCondition(AssertionConditionType.IS_NULL)] this object value,
                                        [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsNull(value, messageFormat, messageArguments);
        }

        /// <summary>
        /// Passes for null and ""; a string of spaces fails, unlike AssertIsNullOrWhiteSpace.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AssertIsNullOrEmpty([CanBeNull] this string value,
                                               [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsNullOrEmpty(value, messageFormat, messageArguments);
        }

        /// <summary>
        /// Passes for null, "" and strings made only of whitespace characters.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AssertIsNullOrWhiteSpace([CanBeNull] this string value,
                                                    [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            Assert.IsNullOrWhiteSpace(value, messageFormat, messageArguments);
        }

        /// <summary>
        /// Compares the exact runtime type, so an instance of a derived class fails, and a null
        /// instance fails without any type test.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void AssertIsOfType(this object instance, [NotNull] Type type, [NotNull] string messageFormat,
                                          [CanBeNull] params object[] messageArguments)
        {
            Assert.IsOfType(instance, type, messageFormat, messageArguments);
        }

        /// <summary>
        /// The message format and arguments reach Assert.IsTrue unchanged and are only turned into
        /// text inside the Assert checks.
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod, StringFormatMethod("messageFormat")]
        public static void AssertIsTrue([AssertionCondition(AssertionConditionType.IS_TRUE)] this bool condition, [NotNull] string messageFormat,
                                        [CanBeNull] params object[] messageArguments)
        {
            Assert.IsTrue(condition, messageFormat, messageArguments);
        }
    }
}
