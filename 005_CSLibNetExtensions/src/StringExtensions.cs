/*
 * Treats null, empty and all-whitespace strings alike, since All is true for an empty sequence.
 */
using System.Linq;
using CSLib.Net.Annotations;

namespace CSLib.Net.Extensions {
    public static class StringExtensions {
        public static bool IsNullOrWhiteSpace([CanBeNull] this string value) {
            return value == null || value.All(t => char.IsWhiteSpace(t));
        }
    }
}
