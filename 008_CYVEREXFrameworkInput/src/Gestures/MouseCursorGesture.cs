using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents a gesture of the mouse cursor position.
    /// </summary>
    public sealed class MouseCursorGesture : Vector2AxisGesture
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MouseCursorGesture"/> class.
        /// </summary>
        /// <param name="gestureType"> The cursor movement that executes the gesture. </param>
        public MouseCursorGesture(AxisGestureType gestureType)
            : base(typeof(MouseDevice), InputAxis.MousePosition, gestureType)
        {
        }
    }
}
