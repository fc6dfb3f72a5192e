namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// An enumeration representing the directions of the mouse where movement is
    /// occurring.
    /// </summary>
    public enum AxisGestureType
    {
        /// <summary>
        /// Represents a change in the axis gesture
        /// </summary>
        Change,

        /// <summary>
        /// Represents the movement of the cursor in the upwards direction
        /// </summary>
        MoveUp,

        /// <summary>
        /// Represents the movement of the cursor in the downwards direction
        /// </summary>
        MoveDown,

        /// <summary>
        /// Represents the movement of the mouse in the left direction
        /// </summary>
        MoveLeft,

        /// <summary>
        /// Represents the movement of the mouse in the right direction
        /// </summary>
        MoveRight
    }
}
