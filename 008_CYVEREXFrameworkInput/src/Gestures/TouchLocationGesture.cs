using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Input.Touch;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// A <see cref="TouchLocationState"/> gesture.
    /// </summary>
    public class TouchLocationGesture : Vector2AxisGesture
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TouchLocationGesture"/> class that reports
        /// every change of the tracked touch.
        /// </summary>
        public TouchLocationGesture()
            : base(typeof(TouchPanelDevice), InputAxis.TouchLocation, AxisGestureType.Change)
        {
        }

        /// <summary>
        /// Gets the touch location state.
        /// </summary>
        public TouchLocationState TouchLocationState { get; private set; }

        /// <summary>
        /// Internal so only the monitor writes the state, once per update.
        /// </summary>
        internal void SetTouchLocationState(TouchLocationState touchLocationState)
        {
            TouchLocationState = touchLocationState;
        }
    }
}
