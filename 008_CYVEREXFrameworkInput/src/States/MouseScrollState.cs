using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// The <see cref="MouseScrollState"/> is a gesture state which determines the
    /// mouse scroll state of the <see cref="MouseDevice"/>.
    /// </summary>
    public sealed class MouseScrollState : AxisState<int>
    {
        /// <summary>
        /// The mouse device this state is monitoring
        /// </summary>
        private readonly MouseDevice mouseDevice;

        /// <summary>
        /// The current scroll wheel value
        /// </summary>
        private int currentScrollValue;

        /// <summary>
        /// The delta of the mouse wheel scroll value since the last update
        /// </summary>
        private int mouseScrollDelta;

        /// <summary>
        /// The previous scroll wheel value
        /// </summary>
        private int previousScrollValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseScrollState"/> class
        /// </summary>
        /// <param name="mouseDevice">The mouse device this state monitors</param>
        internal MouseScrollState([NotNull] MouseDevice mouseDevice)
        {
            this.mouseDevice = mouseDevice;
        }

        /// <summary>
        /// Gets the mouse scroll wheels change since the last update.
        /// </summary>
        public override int AxisDelta
        {
            get { return this.mouseScrollDelta; }
        }

        /// <summary>
        /// Gets the scroll wheels current value.
        /// </summary>
        public override int CurrentValue
        {
            get { return this.currentScrollValue; }
        }

        /// <summary>
        /// Gets the scroll wheels previous value.
        /// </summary>
        public override int PreviousValue
        {
            get { return this.previousScrollValue; }
        }

        /// <summary>
        /// Determines if the axis has changed since the last update cycle
        /// </summary>
        /// <returns>A value indicating if the axis state has changed since the last update cycle</returns>
        public override bool HasChanged()
        {
            return this.mouseScrollDelta != 0;
        }

        /// <summary>
        /// Updates the state of the axis
        /// </summary>
        /// <param name="gameTime">The game time used to query the axis for input information</param>
        public override void UpdateState([NotNull] GameTime gameTime)
        {
            this.previousScrollValue = this.currentScrollValue;

            // The device value is a running total, so only the difference between updates is a
            // scroll step; for example 240 after 120 gives a delta of 120.
            this.currentScrollValue = this.mouseDevice.CurrentState.ScrollWheelValue;

            // The first update compares against zero, so a wheel total already nonzero at start
            // shows up as one large delta.
            this.mouseScrollDelta = this.currentScrollValue - this.previousScrollValue;
        }
    }
}
