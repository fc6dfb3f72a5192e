/*
 * Shared helpers for the assertion classes: message formatting under the invariant culture, and a
 * whitespace test that accepts null and treats "" as whitespace.
 */
namespace CSLib.Net.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;

    using CSLib.Net.Annotations;

    [DebuggerStepThrough]
    internal static class AssertionHelper
    {
        internal static string GetDetailMessage([NotNull] string detailMessageFormat, [CanBeNull] object[] arguments)
        {
            return string.Format(CultureInfo.InvariantCulture, detailMessageFormat, arguments);
        }

        internal static bool IsNullOrWhiteSpace([CanBeNull] this string value)
        {
            // All is true on an empty sequence, so "" counts as whitespace.
            return value == null || value.All(char.IsWhiteSpace);
        }
    }
}
