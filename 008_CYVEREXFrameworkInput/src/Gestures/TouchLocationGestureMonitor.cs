using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Input.States;
using XnaTouchLocationState = Microsoft.Xna.Framework.Input.Touch.TouchLocationState;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// A <see cref="TouchLocationGesture"/>> monitor.
    /// </summary>
    public class TouchLocationGestureMonitor : Vector2AxisGestureMonitor
    {
        [NotNull]
        private readonly TouchLocationGesture _touchLocationGesture;
        
        [NotNull]
        private readonly TouchLocationState _touchLocationState;

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchLocationGestureMonitor"/> class.
        /// </summary>
        /// <param name="gesture">
        /// The touch location gesture.
        /// </param>
        /// <param name="touchLocationState">
        /// The touch location state.
        /// </param>
        public TouchLocationGestureMonitor([NotNull] TouchLocationGesture gesture, [NotNull] TouchLocationState touchLocationState) : base(gesture, touchLocationState)
        {
            _touchLocationGesture = gesture;
            _touchLocationState = touchLocationState;
        }

        /// <summary>
        /// Updates the state of the <see cref="TouchLocationGestureMonitor"/>.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        /// <remarks>
        /// Updates the <see cref="InputGestureMonitor.IsExecuted"/> property.
        /// </remarks>
        public override void Update(GameTime gameTime)
        {
            // The base update runs first and copies the axis delta into the gesture; the step
            // below may then overwrite it.
            base.Update(gameTime);

            // Stored every update, so command handlers see Pressed, Moved or Released for the
            // current frame.
            _touchLocationGesture.SetTouchLocationState(_touchLocationState.State);

            // Remove the axis value if the touch is not moving.
            if (_touchLocationState.State != XnaTouchLocationState.Moved)
            {
                // Zeroing only the gesture's copy; the touch state's own delta and IsExecuted from
                // the base update are left as computed. A touch that is pressed or released
                // therefore reports no movement.
                _touchLocationGesture.AxisDelta = Vector2.Zero;
            }
        }
    }
}
