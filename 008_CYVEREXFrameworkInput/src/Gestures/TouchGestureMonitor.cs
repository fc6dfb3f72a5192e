using CSLib.Net.Annotations;
using CSLib.Net.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// A <see cref="TouchGesture"/> monitor.
    /// </summary>
    public class TouchGestureMonitor : InputGestureMonitor
    {
        [NotNull]
        private readonly TouchPanelDevice _touchPanelDevice;

        [NotNull]
        private readonly TouchGesture _touchGesture;

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchGestureMonitor"/> class.
        /// </summary>
        /// <param name="gesture">
        /// The touch gesture.
        /// </param>
        /// <param name="device">
        /// The touch panel device.
        /// </param>
        public TouchGestureMonitor([NotNull] TouchGesture gesture, [NotNull] TouchPanelDevice device) : base(gesture)
        {
            _touchGesture = gesture;
            _touchPanelDevice = device;

            // The enabled set is global to the touch panel, so the gesture type is OR-ed in rather
            // than replacing it; gestures enabled by other monitors stay enabled, and nothing here
            // ever disables one.
            if (EnumExtensions.HasFlag(TouchPanelDevice.GetEnabledGestures(), gesture.GestureType) == false)
            {
                // Adds the specified gesture to the enabled gestures.
                TouchPanelDevice.SetEnabledGestures(TouchPanelDevice.GetEnabledGestures() | gesture.GestureType);
            }
        }

        /// <summary>
        /// Updates the state of the <see cref="TouchGestureMonitor"/>.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        /// <remarks>
        /// Updates the <see cref="InputGestureMonitor.IsExecuted"/> property.
        /// </remarks>
        public override void Update(GameTime gameTime)
        {
            // One sample is read per update, so a gesture of a different type queued this frame
            // leaves IsExecuted false for this monitor.
            GestureSample gestureSample = _touchPanelDevice.GetCurrentGesture();

            // Equality, not a flag test: the sample must carry exactly this gesture's type.
            IsExecuted = gestureSample.GestureType == _touchGesture.GestureType;

            // The sample is stored even when it does not match, so the gesture always holds the
            // last sample read.
            _touchGesture.SetGestureSample(gestureSample);
        }
    }
}
