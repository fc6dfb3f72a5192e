/*
 * Implements debug-only checks that report failures through Debug.Assert. Most checks build their
 * message with AssertionHelper.GetDetailMessage, reduce their test to a single bool and pass both
 * to IsTrue, which returns at once on true and otherwise hands the message to Fail, the one method
 * here that calls Debug.Assert. The Argument* methods build their message from a fixed format and
 * the parameter name. All public methods are Conditional("DEBUG"), so calls vanish from callers
 * built without that symbol, and CalledFromStaticContext reads the call stack to tell whether a
 * static constructor of a given type is on it.
 */
namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    using CSLib.Net.Annotations;


    /// <summary>
    ///     Defines a set of assertions methods which enable verifications of specified conditions.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers),
     DebuggerStepThrough]
    public static class Assert
    {
        /// <summary>
        /// The fixed format "{0} is null." is filled with argumentName, so "path" gives "path is
        /// null."
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod]
        public static void ArgumentNotNull([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] object argument, [InvokerParameterName, NotNull] string argumentName)
        {
            IsNotNull(argument, "{0} is null.", argumentName);
        }

        /// <summary>
        /// The message is formatted before the check, so it is built even when value passes.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG")]
        public static void ArgumentNotNullOrEmpty([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value, [InvokerParameterName, NotNull] string argumentName)
        {
            var message = string.Format(CultureInfo.InvariantCulture, "{0} is null or empty.", argumentName);
            IsNotNullOrEmpty(value, message);
        }

        /// <summary>
        /// Whitespace is judged by AssertionHelper.IsNullOrWhiteSpace, so null, "" and "\t" all
        /// fail with "&lt;argumentName&gt; is null or whitespace."
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod]
        public static void ArgumentNotNullOrWhiteSpace([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value, [InvokerParameterName, NotNull] string argumentName)
        {
            var message = string.Format(CultureInfo.InvariantCulture, "{0} is null or whitespace.", argumentName);
            IsNotNullOrWhiteSpace(value, message);
        }

        /// <summary>
        /// Fails unless a static constructor of ownerType appears further up the call stack; the
        /// message names the method in the frame IsCalledFromStaticContext hands back.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CalledFromStaticContext([NotNull] Type ownerType)
        {
            StackFrame frame;
            var calledFromStaticContext = IsCalledFromStaticContext(ownerType, out frame);
            var message = string.Format(CultureInfo.InvariantCulture,
                "Method {0} can be called only in static constructor and for type itself.", frame.GetMethod());
            IsTrue(calledFromStaticContext, message);
        }

        /// <summary>
        /// Frame 0 of the new stack trace is this method and frame 1 its direct caller, which is
        /// returned in methodFrame; the search for a static constructor starts at frame 2. Returns
        /// false when no frame matches, including when the stack has fewer than three frames.
        /// </summary>
        internal static bool IsCalledFromStaticContext(Type ownerType, out StackFrame methodFrame)
        {
            var stackTrace = new StackTrace();
            methodFrame = stackTrace.GetFrame(1);
            var type = ownerType;
            // The static constructors of ownerType, public or not, are collected as MethodBase so
            // they can be compared with each frame's GetMethod().
            var constructors = type.GetConstructors(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)
                                   .Cast<MethodBase>().ToList();

            var calledFromStaticContext = false;

            for (int i = 2; i < stackTrace.FrameCount; i++)
            {
                var frame = stackTrace.GetFrame(i);

                // The first matching frame is enough; frames above it are not inspected.
                if (constructors.Contains(frame.GetMethod()))
                {
                    calledFromStaticContext = true;
                    break;
                }
            }

            return calledFromStaticContext;
        }

        /// <summary>
        /// Debug.Assert(false, ...) always fails; what follows, such as a dialog or a logged
        /// message, depends on the trace listeners configured for Debug.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void Fail([NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Debug.Assert(false, detailMessage);
        }

        [Conditional("DEBUG"), AssertionMethod, StringFormatMethod("messageFormat")]
        public static void IsFalse([AssertionCondition(AssertionConditionType.IS_FALSE)] bool condition, [NotNull] string messageFormat,
                                   [CanBeNull] params object[] messageArguments)
        {
            // Negates the condition and delegates to IsTrue, so a true condition is the failure
            // case.
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(!condition, detailMessage);
        }

        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsNotNull([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] object value,
                                     [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            // A null value gives false here and so reaches Fail with the formatted message.
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(value != null, detailMessage);
        }

        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsNotNullOrEmpty([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value,
                                            [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(!String.IsNullOrEmpty(value), detailMessage);
        }

        /// <summary>
        /// IsNullOrWhiteSpace is the AssertionHelper extension, which accepts a null receiver, so a
        /// null value fails the check instead of throwing.
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsNotNullOrWhiteSpace([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] string value,
                                                 [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(!value.IsNullOrWhiteSpace(), detailMessage);
        }

        /// <summary>
        /// Passes only for a null reference; any object fails.
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod, StringFormatMethod("messageFormat")]
        public static void IsNull([CanBeNull, AssertionCondition(AssertionConditionType.IS_NULL)] object value, [NotNull] string messageFormat,
                                  [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(value == null, detailMessage);
        }

        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsNullOrEmpty([CanBeNull] string value, [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(String.IsNullOrEmpty(value), detailMessage);
        }

        /// <summary>
        /// Passes for null, "" and all-whitespace strings such as " \n".
        /// </summary>
        [AssertionMethod, Conditional("DEBUG"), StringFormatMethod("messageFormat")]
        public static void IsNullOrWhiteSpace([CanBeNull] string value, [NotNull] string messageFormat, [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            IsTrue(value.IsNullOrWhiteSpace(), detailMessage);
        }

        /// <summary>
        /// A null instance goes straight to Fail because GetType cannot be called on it; otherwise
        /// the test is exact type equality, so a string checked against typeof(object) fails.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("detailMessageFormat")]
        public static void IsOfType(object instance, [NotNull] Type type, [NotNull] string messageFormat,
                                    [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            if (instance == null)
            {
                Fail(detailMessage);
                return;
            }

            var isOfType = instance.GetType() == type;
            IsTrue(isOfType, detailMessage);
        }

        /// <summary>
        /// Returns before any formatting when the condition holds, so a passing check costs only
        /// the bool test here.
        /// </summary>
        [Conditional("DEBUG"), AssertionMethod, StringFormatMethod("messageFormat")]
        public static void IsTrue([AssertionCondition(AssertionConditionType.IS_TRUE)] bool condition, [NotNull] string messageFormat,
                                  [CanBeNull] params object[] messageArguments)
        {
            if (condition)
            {
                return;
            }
            var detailMessage = AssertionHelper.GetDetailMessage(messageFormat, messageArguments);
            Fail(detailMessage);
        }

        /// <summary>
        /// Runs four separate checks for a space, '.', '\' and '/', each reporting the same
        /// message, so "a.b c" fails two of them. identifier must not be null, since Contains is
        /// called on it directly.
        /// </summary>
        [Conditional("DEBUG"), StringFormatMethod("detailMessageFormat")]
        public static void ValidIdentifier([NotNull] string identifier, [NotNull] string detailMessageFormat,
                                           [CanBeNull] params object[] messageArguments)
        {
            var detailMessage = AssertionHelper.GetDetailMessage(detailMessageFormat, messageArguments);
            IsTrue(!identifier.Contains(" "), detailMessage);
            IsTrue(!identifier.Contains("."), detailMessage);
            IsTrue(!identifier.Contains("\\"), detailMessage);
            IsTrue(!identifier.Contains("/"), detailMessage);
        }
    }
}
