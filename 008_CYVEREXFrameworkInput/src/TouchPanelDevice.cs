using System;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// The touch panel device provides access to the touch screen device available on
    /// the Windows Phone 7 platform.
    /// </summary>
    public class TouchPanelDevice : InputDevice
    {
        #region Private Fields

        /// <summary>
        /// The current touch state
        /// </summary>
        private TouchCollection touchState;

        /// <summary>
        /// A gesture sample
        /// </summary>
        private GestureSample gestureSample;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchPanelDevice"/> class.
        /// </summary>
        /// <param name="playerIndex">The player index</param>
        public TouchPanelDevice(PlayerIndex playerIndex)
            : base("TouchPanel", playerIndex)
        {
            // Touch location and drag gestures find the state of the first touch under this id.
            this.AddAxisState(InputAxis.TouchLocation, new States.TouchLocationState(this, 0));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the current touch state
        /// </summary>
        public TouchCollection CurrentState
        {
            get { return this.touchState; }
        }

        /// <summary>
        /// Sets the touchstate
        /// </summary>
        /// <param name="value">The new touch state</param>
        private void SetTouchState(TouchCollection value)
        {
            this.touchState = value;
        }

        /// <summary>
        /// Gets a value indicating if the device is connected
        /// </summary>
        public override bool IsConnected
        {
            get { return this.CurrentState.IsConnected; }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// A utility method to obtain the win phone platforms enabled gestures
        /// </summary>
        /// <returns>All of the enabled gesture types</returns>
        internal static GestureType GetEnabledGestures()
        {
            return TouchPanel.EnabledGestures;
        }

        /// <summary>
        /// A utility method to set the win phone platforms enabled gestures
        /// </summary>
        /// <param name="enabledGestures">The new enabled gestures</param>
        internal static void SetEnabledGestures(GestureType enabledGestures)
        {
            TouchPanel.EnabledGestures = enabledGestures;
        }

        /// <summary>
        /// Gets the touch panels current gesture sample
        /// </summary>
        /// <returns>The touch panels current gesture sample</returns>
        internal GestureSample GetCurrentGesture()
        {
            return this.gestureSample;
        }

        /// <summary>
        /// Sets the current gesture sample
        /// </summary>
        /// <param name="value">The new gesture sample to set</param>
        private void SetGestureSample(GestureSample value)
        {
            this.gestureSample = value;
        }

        /// <summary>
        /// Creates a gesture monitor for the gesture
        /// </summary>
        /// <typeparam name="TInputGesture">The gesture type</typeparam>
        /// <param name="gesture">The gesture</param>
        /// <returns>A <see cref="InputGestureMonitor"/> operating on the gesture</returns>
        protected override InputGestureMonitor CreateGestureMonitor<TInputGesture>(
            TInputGesture gesture)
        {
            // Verify the gesture type;
            var touchLocationGesture = gesture as TouchLocationGesture;
            // Location and drag gestures reuse the axis state registered under their axis ID, and
            // the cast requires that state to be a TouchLocationState.
            if (touchLocationGesture != null)
            {
                var axisState = this.AxisStates[touchLocationGesture.AxisId];
                return new TouchLocationGestureMonitor(
                    touchLocationGesture,
                    (States.TouchLocationState)axisState);
            }

            var touchGesture = gesture as TouchGesture;
            if (touchGesture != null)
            {
                return new TouchGestureMonitor(touchGesture, this);
            }

            var dragGesture = gesture as TouchDragGesture;
            if (dragGesture != null)
            {
                var axisState = this.AxisStates[dragGesture.AxisId];
                return new TouchDragGestureMonitor(dragGesture, (States.TouchLocationState)axisState);
            }

            // Gesture types not matched above cannot be monitored by this device.
            throw new NotSupportedException("This gesture type is not supported or has not been mapped to a gesture monitor");
        }

        /// <summary>
        /// Updates the devices current state
        /// </summary>
        protected override void UpdateState()
        {
            // The touch collection is refreshed before the early return, so touch points update
            // even when no gestures are enabled.
            this.SetTouchState(TouchPanel.GetState());

            var gestureSample = new GestureSample();
            var isGestureSampleValid = false;
            var accumulatedDelta = new Vector2(0, 0);
            var accumulatedDelta2 = new Vector2(0, 0);

            // Don't poll if no gesture types are enabled
            if (TouchPanel.EnabledGestures == GestureType.None)
            {
                return;
            }

            // Every queued gesture is drained each update so none carry over into the next frame.
            while (TouchPanel.IsGestureAvailable)
            {
                gestureSample = TouchPanel.ReadGesture();
                // Deltas are summed across all samples read this update, while type, time and
                // positions come only from the last one; two drags of (3, 0) and (4, 1) give a
                // delta of (7, 1).
                accumulatedDelta += gestureSample.Delta;
                accumulatedDelta2 += gestureSample.Delta2;
                isGestureSampleValid = true;
            }

            // A default sample is stored when nothing was read, so a gesture from an earlier
            // update is not reported again.
            this.SetGestureSample(isGestureSampleValid
                    ? new GestureSample(
                          gestureSample.GestureType,
                          gestureSample.Timestamp,
                          gestureSample.Position,
                          gestureSample.Position2,
                          accumulatedDelta,
                          accumulatedDelta2)
                    : new GestureSample());
        }

        #endregion

    }
}
