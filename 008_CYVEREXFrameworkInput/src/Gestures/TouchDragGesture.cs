/*
 * Detects a touch drag of a set length, either in one direction or in any direction.
 * TouchDragGesture holds the direction, the threshold and the touch state last seen. On each
 * update, TouchDragGestureMonitor copies the device's touch state and the frame's delta into the
 * gesture, then sums squared movement until the sum reaches the squared threshold. Once it fires,
 * it stays quiet until a Released state is seen.
 */
using System;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents a drag gesture done by the touch panel.
    /// </summary>
    [UsedImplicitly]
    public class TouchDragGesture : Vector2AxisGesture
    {
        private Int32 m_Threshold;
        private TouchLocationState m_TouchLocationState;

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchDragGesture"/> class with no threshold.
        /// </summary>
        /// <param name="gestureType"> The drag direction. </param>
        public TouchDragGesture(AxisGestureType gestureType)
            : this(gestureType, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchDragGesture"/> class.
        /// </summary>
        /// <param name="gestureType"> The drag direction. </param>
        /// <param name="threshold"> The distance the touch must move in that direction. </param>
        public TouchDragGesture(AxisGestureType gestureType, Int32 threshold)
            : base(typeof(TouchPanelDevice), InputAxis.TouchLocation, gestureType)
        {
            SetThreshold(threshold);
        }

        /// <summary>
        /// Gets the threshold for drag gesture.
        /// </summary>
        [UsedImplicitly]
        public Int32 Threshold => this.m_Threshold;
        private void SetThreshold(Int32 threshold)
        {
            this.m_Threshold = threshold;
        }
        /// <summary>
        /// Gets the state of the touch location translated by the gesture.
        /// </summary>
        [UsedImplicitly]
        public TouchLocationState TouchLocationState => this.m_TouchLocationState;
        /// <summary>
        /// Called by the monitor at the start of each of its updates, so the stored state is always
        /// the one from the latest update.
        /// </summary>
        internal void SetTouchState(TouchLocationState touchLocationState)
        {
            this.m_TouchLocationState = touchLocationState;
        }
        #region Overrides of InputGesture

        /// <summary>
        /// Determines whether the current gesture equals the other gesture.
        /// </summary>
        /// <param name="other">The other gesture.</param>
        protected override bool IsEqualTo(InputGesture other)
        {
            // No Threshold check is added here; the comparison is left to the base class.
            if (!(other is TouchDragGesture myTouchDragGesture))
                return false;

            return base.IsEqualTo(other);
        }

        #endregion
    }

    /// <summary>
    /// Represents an input monitor for drag gestures done with the touch panel.
    /// </summary>
    public class TouchDragGestureMonitor
        : Vector2AxisGestureMonitor
    {
        private readonly TouchDragGesture m_Gesture;
        private readonly Int32 m_Threshold;
        private readonly States.TouchLocationState m_TouchLocationState;

        /// <summary>
        /// Running sum of squared movement for the current touch. It is cleared on firing, on a
        /// frame that moves against the gesture's direction, and on release.
        /// </summary>
        private Single m_DragDelta;

        /// <summary>
        /// Set when the gesture fires, so later moves of the same touch do not fire again. It is
        /// cleared only when a Released state is seen.
        /// </summary>
        private Boolean m_IsGestureExecuted;

        /// <summary>
        /// Creates a new <see cref="TouchDragGestureMonitor"/> instance.
        /// </summary>
        public TouchDragGestureMonitor(
                    [NotNull] TouchDragGesture gesture,
                    [NotNull] States.TouchLocationState touchLocationState)
            : base(gesture, touchLocationState)
        {
            this.m_Gesture = gesture;
            this.m_TouchLocationState = touchLocationState;
            // Squared once here so that Update can compare against squared lengths without a
            // square root: a threshold of 10 becomes 100.
            this.m_Threshold = this.m_Gesture.Threshold * this.m_Gesture.Threshold;
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Copied before any check, so the gesture shows the current touch state whether or not
            // it fires.
            this.m_Gesture.SetTouchState(m_TouchLocationState.State);
            
            if (this.m_TouchLocationState.State == TouchLocationState.Moved && !m_IsGestureExecuted)
            {
                var delta = this.m_TouchLocationState.AxisDelta;
                this.m_Gesture.AxisDelta = delta;

                        // Each component is squared and then truncated toward zero, so small steps
                        // along an axis add little or nothing: a Y delta of -2.5 gives 6, and 0.8
                        // gives 0.
                        Int32 squaredY = (Int32)(delta.Y * delta.Y);
                        Int32 squaredX = (Int32)(delta.X * delta.X);
                        
                switch (this.m_Gesture.GestureType)
                {
                    case AxisGestureType.Change:
                        // Adds the squared length of each frame's delta, not of the whole path.
                        // With threshold 10 (squared 100) and a delta of (3, 4) every frame, each
                        // frame adds 25, so the gesture fires on the fourth frame after 20 units
                        // of travel.
                        this.m_DragDelta += (delta.LengthSquared());
                        IsExecuted = this.m_DragDelta >= this.m_Threshold;
                        break;

                    case AxisGestureType.MoveUp:
                        // A frame counts only if vertical movement is at least as large as
                        // horizontal and Y does not increase; any other frame drops the progress
                        // so far. A diagonal such as (3, -3) still counts.
                        if (squaredX > squaredY || delta.Y > 0)
                        {
                            this.m_DragDelta = 0;
                            IsExecuted = false;
                        }
                        else
                        {
                            this.m_DragDelta += squaredY;
                            IsExecuted = this.m_DragDelta >= this.m_Threshold;
                        }
                        break;

                    case AxisGestureType.MoveDown:
                        // Same as MoveUp with the sign of Y reversed.
                        if (squaredX > squaredY || delta.Y < 0)
                        {
                            this.m_DragDelta = 0;
                            IsExecuted = false;
                        }
                        else
                        {
                            this.m_DragDelta += squaredY;
                            IsExecuted = this.m_DragDelta >= this.m_Threshold;
                        }
                        break;

                    case AxisGestureType.MoveLeft:
                        // Same rule on the X axis: horizontal movement must be at least as large
                        // as vertical, and X must not increase.
                        if (squaredY > squaredX || delta.X > 0)
                        {
                            this.m_DragDelta = 0;
                            IsExecuted = false;
                        }
                        else
                        {
                            this.m_DragDelta += squaredX;
                            IsExecuted = this.m_DragDelta >= this.m_Threshold;
                        }
                        break;

                    case AxisGestureType.MoveRight:
                        if (squaredY > squaredX || delta.X < 0)
                        {
                            this.m_DragDelta = 0;
                            IsExecuted = false;
                        }
                        else
                        {
                            this.m_DragDelta += squaredX;
                            IsExecuted = this.m_DragDelta >= this.m_Threshold;
                        }
                        break;
                }

                // Firing sets the flag and clears the sum, so later Moved frames of the same touch
                // take the else branch and report nothing.
                if (IsExecuted)
                {
                    this.m_IsGestureExecuted = true;
                    this.m_DragDelta = 0;
                }
            }
            else
            {
                // Only Released ends the touch; Pressed or any other state keeps both the flag and
                // the partial sum.
                if (this.m_TouchLocationState.State == TouchLocationState.Released)
                {
                    m_IsGestureExecuted = false;
                    this.m_DragDelta = 0;
                }

                this.m_Gesture.AxisDelta = Vector2.Zero;
                IsExecuted = false;
            }
        }
    }
}
