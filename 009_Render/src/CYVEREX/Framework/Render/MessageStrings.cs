namespace CYVEREX.Framework.Render
{
    /// <summary>
    /// Plain texts of the render messages.
    /// </summary>
    internal static class MessageStrings
    {
        /// <summary>
        /// Format string; {0} is the value that found nothing.
        /// </summary>
        public static string NullReferenceNotSupported
        {
            get { return "A null reference is not supported for '{0}'."; }
        }

        public static string OutOfRangePropertyValue
        {
            get { return "The property value is out of range."; }
        }
    }
}
