using System;

using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents an input monitor for key gestures.
    /// </summary>
    public class KeyGestureMonitor<TKeys> : InputGestureMonitor
    {
        #region Constructors

        /// <summary>
        /// Creates a new KeyGestureMonitor instance.
        /// </summary>
        /// <param name="gesture"> The key gesture to track. </param>
        /// <param name="keysState"> The key state of the device. </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="gesture"/> is null.
        /// <para>- or -</para>
        /// <paramref name="keysState"/> is null.
        /// </exception>
        public KeyGestureMonitor([NotNull] KeyGesture<TKeys> gesture, [NotNull] KeysState<TKeys> keysState)
        {
            // MouseKeyGestureMonitor relies on these checks, because it passes its gesture and
            // keys state straight through.
            Validate.ArgumentNotNull(gesture, nameof(gesture));
            Validate.ArgumentNotNull(keysState, nameof(keysState));

            SetInputGesture(gesture);

            this.m_KeysState = keysState;
            this.m_Gesture = gesture;
        }

        #endregion

        #region Properties

        [NotNull]
        protected KeysState<TKeys> KeysState => this.m_KeysState;
        #endregion

        #region public methods

        /// <summary>
        /// Updates and tracks the gesture.
        /// </summary>
        public override void Update([NotNull] GameTime gameTime)
        {
            var isGestureExecuted = false;

            // KeyDown fires once when the key goes down, KeyUp once when it is released, and
            // KeyPress on every update while the key is held.
            switch (this.m_Gesture.GestureType)
            {
                case KeyGestureType.KeyUp:
                    // The flag starts true, so a key that is already up at the first update
                    // raises no KeyUp before it was ever pressed.
                    if (m_KeysState.IsKeyUp(m_Gesture.Key) && !m_IsKeyWasUpOnLastUpdate)
                    {
                        m_IsKeyWasUpOnLastUpdate = true;
                        isGestureExecuted = true;
                    }

                    // The flag is reset only when the key is seen down, so the next release counts
                    // as a new KeyUp.
                    if (m_KeysState.IsKeyDown(m_Gesture.Key))
                        m_IsKeyWasUpOnLastUpdate = false;

                    break;

                case KeyGestureType.KeyPress:
                    if (m_KeysState.IsKeyDown(m_Gesture.Key))
                        isGestureExecuted = true;

                    break;
                
                case KeyGestureType.KeyDown:

                    // Example: down, down, up, down over four updates fires in updates 1 and 4
                    // only.
                    if (m_KeysState.IsKeyDown(m_Gesture.Key) && !m_IsKeyWasDownOnLastUpdate)
                    {
                        m_IsKeyWasDownOnLastUpdate = true;
                        isGestureExecuted = true;
                    }

                    if (m_KeysState.IsKeyUp(m_Gesture.Key))
                        m_IsKeyWasDownOnLastUpdate = false;

                    break;
            }

            // Assigned on every update so that the base setter can report the change back to
            // false.
            IsExecuted = isGestureExecuted;
        }

        #endregion

        #region fields

        private readonly KeyGesture<TKeys> m_Gesture;
        private readonly KeysState<TKeys> m_KeysState;
        private Boolean m_IsKeyWasDownOnLastUpdate;

        private Boolean m_IsKeyWasUpOnLastUpdate = true;

        #endregion
    }
}
