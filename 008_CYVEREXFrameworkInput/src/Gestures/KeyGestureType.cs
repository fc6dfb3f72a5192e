namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// The set of mouse gesture types which represent certain events that the
    /// mouse is undergoing.
    /// </summary>
    public enum KeyGestureType
    {
        /// <summary>
        /// Represents the event in which a mouse button is currently released
        /// </summary>
        KeyUp,

        /// <summary>
        /// Represents the event in which a mouse button is currently pressed
        /// </summary>
        KeyDown,

        /// <summary>
        /// Represents the event in which a mouse button has been pressed, and
        /// then released
        /// </summary>
        KeyPress
    }
}
