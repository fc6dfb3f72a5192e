using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents an input monitor for mouse key gestures.
    /// </summary>
    public sealed class MouseKeyGestureMonitor : KeyGestureMonitor<MouseKey>
    {
        /// <summary>
        /// Creates a new MouseKeyGestureMonitor instance.
        /// </summary>
        /// <param name="gesture"> The mouse key gesture to track. </param>
        /// <param name="keysState"> The key state of the device. </param>
        /// <param name="cursorState"> The cursor state of the device. </param>
        internal MouseKeyGestureMonitor([NotNull] MouseKeyGesture gesture, [NotNull] KeysState<MouseKey> keysState, [NotNull] MouseCursorState cursorState)
            : base(gesture, keysState)
        {
            // The gesture and keys state are checked by the base constructor; only the cursor
            // state is checked here.
            Validate.ArgumentNotNull(cursorState, nameof(cursorState));

            this.m_MouseKeyGesture = gesture;
            this.m_CursorState = cursorState;
        }

        #region Fields

        private readonly MouseKeyGesture m_MouseKeyGesture;
        private readonly MouseCursorState m_CursorState;

        #endregion

        #region Overrides of KeyGestureMonitor<MouseKey>

        /// <summary>
        /// Updates and tracks the gesture.
        /// </summary>
        public override void Update([NotNull] GameTime gameTime)
        {
            // The base update runs first, so listeners notified from StateChanged see the cursor
            // position from the previous update.
            base.Update(gameTime);

            this.m_MouseKeyGesture.CursorPosition = this.m_CursorState.CurrentValue;
        }

        #endregion
    }
}
