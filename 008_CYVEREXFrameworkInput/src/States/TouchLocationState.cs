using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// The touch location gesture state represents the state of a touch panels touch
    /// location gesture.
    /// </summary>
    public sealed class TouchLocationState : AxisState<Vector2>
    {
        /// <summary>
        /// The touch panel device
        /// </summary>
        private readonly TouchPanelDevice touchPanelDevice;

        /// <summary>
        /// The index of the touch to track
        /// </summary>
        private readonly int touchState;

        /// <summary>
        /// The current touch location representation
        /// </summary>
        private Vector2 currentTouchLocation;

        /// <summary>
        /// The tracked touch location
        /// </summary>
        private TouchLocation touchLocation;

        /// <summary>
        /// The touch location delta change since the previous update
        /// </summary>
        private Vector2 touchLocationDelta;

        /// <summary>
        /// The previous touch location representation
        /// </summary>
        private Vector2 previousTouchLocationValue;

        /// <summary>
        /// The state of the tracked touch before the last update
        /// </summary>
        private Microsoft.Xna.Framework.Input.Touch.TouchLocationState touchPreviousState;

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchLocationState"/> class
        /// </summary>
        /// <param name="touchPanelDevice">The touch panel device</param>
        /// <param name="touchState">The ID of the touch to track</param>
        internal TouchLocationState([NotNull] TouchPanelDevice touchPanelDevice, int touchState)
        {
            this.touchPanelDevice = touchPanelDevice;
            this.touchState = touchState;
        }

        /// <summary>
        /// Gets the current touch change in location from previous to current state
        /// </summary>
        public override Vector2 AxisDelta
        {
            get { return this.touchLocationDelta; }
        }

        /// <summary>
        /// Gets the current touch location translated into a generic representation
        /// </summary>
        public override Vector2 CurrentValue
        {
            get { return this.currentTouchLocation; }
        }

        /// <summary>
        /// Gets the previous touch location translated into a generic representation
        /// </summary>
        public override Vector2 PreviousValue
        {
            get { return this.previousTouchLocationValue; }
        }

        /// <summary>
        /// Gets the state of the tracked touch
        /// </summary>
        public Microsoft.Xna.Framework.Input.Touch.TouchLocationState State
        {
            get { return this.touchLocation.State; }
        }

        /// <summary>
        /// Provides a mechanism for determining if the touch gesture has changed
        /// or is moving.
        /// </summary>
        /// <returns>A value indicating if the touch has changed since the last update</returns>
        public override bool HasChanged()
        {
            return this.touchLocation.State != this.touchPreviousState ||
                this.touchLocation.State == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Moved;
        }

        /// <summary>
        /// Updates the touch location gesture axis state
        /// </summary>
        /// <param name="gameTime">The game time</param>
        public override void UpdateState(GameTime gameTime)
        {
            var currentTouchState = this.touchPanelDevice.CurrentState;
            // The state is recorded before any early return, so HasChanged compares against the
            // state seen by the last update even when no new touch is read.
            this.touchPreviousState = this.touchLocation.State;

            // Fewer touches than the tracked index keeps the last location, delta and state from
            // the previous update.
            if (this.touchState >= currentTouchState.Count)
            {
                return;
            }

            // The index is a position in the current collection, not a persistent touch ID, so a
            // different finger can land at this index when touches change.
            this.touchLocation = currentTouchState[this.touchState];
            // An invalid touch keeps the earlier location and delta, so a stale delta can still be
            // read.
            if (this.touchLocation.State == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Invalid)
            {
                return;
            }
            
            this.previousTouchLocationValue = this.currentTouchLocation;
            this.currentTouchLocation = new Vector2(
                this.touchLocation.Position.X,
                this.touchLocation.Position.Y);

            // At the very first tick there is no real earlier location, so the delta is forced to
            // zero.
            if (gameTime.TotalGameTime.Ticks == 0)
            {
                this.previousTouchLocationValue = this.currentTouchLocation;
            }

            this.touchLocationDelta = this.currentTouchLocation - this.previousTouchLocationValue;
        }
    }
}
