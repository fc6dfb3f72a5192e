using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents setting of detection a mouse key gesture.
    /// </summary>
    public sealed class MouseKeyGesture : KeyGesture<MouseKey>
    {
        /// <summary>
        /// Updated by MouseKeyGestureMonitor on every update, not only when the key is pressed.
        /// </summary>
        private Vector2 m_CursorPosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseKeyGesture"/> class.
        /// </summary>
        /// <param name="mouseKey"> The mouse key. </param>
        /// <param name="gestureType"> The gesture type. </param>
        public MouseKeyGesture(MouseKey mouseKey, KeyGestureType gestureType)
            : base(typeof(MouseDevice), mouseKey, gestureType)
        {
        }

        /// <summary>
        /// Gets the mouse cursor position the mouse key was pressed.
        /// </summary>
        public Vector2 CursorPosition
        {
            get { return this.m_CursorPosition; }
            set { this.m_CursorPosition = value; }
        }
    }
}
