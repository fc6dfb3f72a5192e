namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// The ids under which devices register their axis states.
    /// </summary>
    public enum InputAxis
    {
        /// <summary>
        /// The position of the mouse cursor.
        /// </summary>
        MousePosition,

        /// <summary>
        /// The value of the mouse scroll wheel.
        /// </summary>
        MouseScrollWheel,

        /// <summary>
        /// The location of the first touch on the touch panel.
        /// </summary>
        TouchLocation
    }
}
