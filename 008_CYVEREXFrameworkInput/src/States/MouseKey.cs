namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// An enumeration representing the buttons on the mouse device
    /// </summary>
    public enum MouseKey
    {
        /// <summary>
        /// Represents the left button on the mouse
        /// </summary>
        LeftButton,

        /// <summary>
        /// Represents the middle button, or the scroll wheel on the mouse
        /// </summary>
        MiddleButton,

        /// <summary>
        /// Represents the right button on the mouse
        /// </summary>
        RightButton,

        /// <summary>
        /// The extra button 1 on the mouse
        /// </summary>
        XButton1,

        /// <summary>
        /// The extra button 2 on the mouse
        /// </summary>
        XButton2
    }
}
