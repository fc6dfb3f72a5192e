namespace CYVEREX.Framework
{
    /// <summary>
    /// Plain texts of the framework's messages.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Format string; {0} is the full name of the converter's output type.
        /// </summary>
        public static string EX_ValueConverterBase_InvalidOutputValueEqualityComprarer
        {
            get { return "There is no default equality comparer for the output type '{0}'. Please specify one using the \"outputValueEqualityComparer\" parameter."; }
        }
    }
}
