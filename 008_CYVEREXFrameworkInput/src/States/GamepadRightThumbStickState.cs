using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// A gamepad right thumb stick state.
    /// </summary>
    public sealed class GamepadRightThumbStickState : AxisState<Vector2>
    {
        [NotNull]
        readonly GamepadDevice _gamePad;

        private Vector2 _rightThumbStick;
        private Vector2 _previousRightThumbStick;

        /// <summary>
        /// Both stick values start at zero, so if the stick is already deflected the first update
        /// reports a change.
        /// </summary>
        internal GamepadRightThumbStickState([NotNull] GamepadDevice gamePad)
        {
            _gamePad = gamePad;
        }

        /// <summary>
        /// Gets the thumb stick axis value delta.
        /// </summary>
        public override Vector2 AxisDelta => _rightThumbStick - _previousRightThumbStick;

        /// <summary>
        /// Gets the current thumb stick axis value.
        /// </summary>
        public override Vector2 CurrentValue => _rightThumbStick;

        /// <summary>
        /// Gets the previous thumb stick axis value.
        /// </summary>
        public override Vector2 PreviousValue => _previousRightThumbStick;

        /// <summary>
        /// Determines whether the thumb stick axis value has changed during the update state.
        /// </summary>
        /// <returns>
        /// True if the value has changed, otherwise false.
        /// </returns>
        public override bool HasChanged()
        {
            // Exact float comparison, so even a tiny stick drift counts as a change.
            return _rightThumbStick != _previousRightThumbStick;
        }

        /// <summary>
        /// Updates the state of the device.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        public override void UpdateState(GameTime gameTime)
        {
            // Previous must be saved before reading the new value; swapping the lines would make
            // the delta always zero.
            _previousRightThumbStick = _rightThumbStick;
            // Delta is current minus previous; for example a move from (0.4, 0) to (0.1, 0) gives
            // (-0.3, 0).
            _rightThumbStick = _gamePad.CurrentState.ThumbSticks.Right;
        }
    }
}
