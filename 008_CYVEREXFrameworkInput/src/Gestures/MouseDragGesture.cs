using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents setting of detection of the mouse dragging gesture.
    /// </summary>
    public class MouseDragGesture : InputGesture
    {
        /// <summary>
        /// The gesture object holds the live drag values (delta, starting point, last cursor
        /// position), which the monitor writes on each update.
        /// </summary>
        private Vector2 delta;
        private Int32 minimumOffset;
        private MouseKey mouseKey;
        private Vector2 m_PreviousCursorPosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseDragGesture"/> class.
        /// </summary>
        /// <param name="mouseKey"> The mouse key held during the drag. </param>
        /// <param name="minimumOffset"> The offset from the starting point a drag must surpass. </param>
        public MouseDragGesture(MouseKey mouseKey, Int32 minimumOffset)
            : base(typeof(MouseDevice))
        {
            SetMouseKey(mouseKey);
            SetMinimumOffset(minimumOffset);
        }

        /// <summary>
        /// Gets the mouse delta.
        /// </summary>
        public Vector2 Delta => this.delta;
        private void SetDelta(Vector2 value)
        {
            this.delta = value;
        }
        /// <summary>
        /// Gets a minimum offset which must be surpassed to detect a drag gesture.
        /// </summary>
        public Int32 MinimumOffset => this.minimumOffset;
        private void SetMinimumOffset(Int32 value)
        {
            this.minimumOffset = value;
        }
        /// <summary>
        /// Gets the mouse key used for drag gestures.
        /// </summary>
        public MouseKey MouseKey => this.mouseKey;
        private void SetMouseKey(MouseKey value)
        {
            this.mouseKey = value;
        }
        /// <summary>
        /// Gets the starting point of the mouse drag.
        /// </summary>
        public Vector2 StartingPoint { get; set; }

        /// <summary>
        /// Gets the previous cursor position.
        /// </summary>
        internal Vector2 GetCurrentOffset()
        {
            // This returns the cursor position stored by the last ApplyDrag, not an offset; the
            // monitor uses it to compute the per-update delta.
            return m_PreviousCursorPosition;
        }
        private void SetPreviousCursorPosition(Vector2 cursorPosition)
        {
            m_PreviousCursorPosition = cursorPosition;
        }
        /// <summary>
        /// The new position becomes the reference point for the next update's delta.
        /// </summary>
        internal void ApplyDrag(Vector2 cursorPosition, Vector2 dragDelta)
        {
            SetPreviousCursorPosition(cursorPosition);
            SetDelta(dragDelta);
        }
        #region Overrides of InputGesture

        /// <summary>
        /// Calculates the hashcode of the current instance.
        /// </summary>
        /// <returns>
        /// The hashcode of the current instance.
        /// </returns>
        protected override int CalculateHashCode()
        {
            // Only the minimum offset and mouse key are used for identity; the live drag values
            // are left out, so hash and equality stay fixed during a drag.
            return this.MinimumOffset ^ (Int32)MouseKey;
        }

        /// <summary>
        /// Determines whether the current gesture equals the other gesture.
        /// </summary>
        /// <param name="other">The other gesture.</param>
        protected override bool IsEqualTo(InputGesture other)
        {
            var otherMouseDragGesture = (MouseDragGesture)other;

            return otherMouseDragGesture.MinimumOffset == MinimumOffset &&
                    otherMouseDragGesture.MouseKey == MouseKey;
        }

        #endregion
    }

    /// <summary>
    /// Represents an input monitor for drag gestures done by
    /// the mouse.
    /// </summary>
    public class MouseDragGestureMonitor
        : InputGestureMonitor
    {
        /// <summary>
        /// Creates a new MouseDragGestureMonitor instance.
        /// </summary>
        /// <param name="mouseDragGesture"> The mouse drag gesture which should be tracked. </param>
        /// <param name="keysState"> The key state of the device. </param>
        /// <param name="cursorState"> The cursor state of the device. </param>
        public MouseDragGestureMonitor(
                    [NotNull] MouseDragGesture mouseDragGesture,
                    [NotNull] KeysState<MouseKey> keysState,
                    [NotNull] MouseCursorState cursorState)
        {
            SetInputGesture(mouseDragGesture);
            this.m_Gesture = mouseDragGesture;
            this.m_KeysState = keysState;
            this.m_CursorState = cursorState;
        }

        #region Overrides of InputGestureMonitor

        /// <summary>
        /// Updates and tracks the gesture.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // This local shadows nothing in this class; it only collects whether this update
            // belongs to an active drag.
            Boolean m_IsExecuted = false;
            
            // While the drag is active, a released key ends it and clears the threshold flag, so
            // the next drag has to pass MinimumOffset again.
            if (m_IsDragInProgress)
                if (this.m_KeysState.IsKeyUp(this.m_Gesture.MouseKey) == true)
                {
                     m_IsDragInProgress = false;
                     m_HasBeenMaxDistanceReached = false;
                }
                else
                {
                     var pos = this.m_Gesture.GetCurrentOffset();
                     // The delta is measured against the last update's position. Example: the
                     // cursor goes from (10,10) to (13,14), so the delta is (3,4).
                     this.m_Gesture.ApplyDrag(this.m_CursorState.CurrentValue, this.m_CursorState.CurrentValue - pos);
            
                     // The distance is measured from the starting point in a straight line. With
                     // MinimumOffset 5, the point (13,14) from (10,10) is exactly 5 away and does
                     // not count; it must be more than 5.
                     if (!m_HasBeenMaxDistanceReached)
                          if ((this.m_CursorState.CurrentValue - this.m_Gesture.StartingPoint).Length() > this.m_Gesture.MinimumOffset)
                               m_HasBeenMaxDistanceReached = true;
                          
                     // Reported as active while the key is held, but line 775 also requires the
                     // distance to have been passed.
                     m_IsExecuted = true;
                }
            else if (this.m_KeysState.IsKeyDown(this.m_Gesture.MouseKey))
                {
                     m_IsDragInProgress = true;
                     // The first update of a drag starts with a zero delta, and the start point is
                     // set to the press position.
                     this.m_Gesture.ApplyDrag(this.m_CursorState.CurrentValue, new Vector2(0, 0));
                     this.m_Gesture.StartingPoint = this.m_CursorState.CurrentValue;
                     m_IsExecuted = true;
                }

            // A drag fires only once the cursor has moved past MinimumOffset, and then on every
            // update until the key is released, even if the cursor comes back near the start.
            IsExecuted = m_IsExecuted && m_HasBeenMaxDistanceReached;
        }

        #endregion

        #region fields

        private readonly MouseCursorState m_CursorState;

        private readonly MouseDragGesture m_Gesture;
        private readonly KeysState<MouseKey> m_KeysState;
        private Boolean m_HasBeenMaxDistanceReached;
        private Boolean m_IsDragInProgress;

        #endregion
    }
}
