using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// A gamepad left thumb stick state.
    /// </summary>
    public sealed class GamepadLeftThumbStickState : AxisState<Vector2>
    {
        [NotNull]
        readonly GamepadDevice _gamePad;

        private Vector2 _leftThumbStick;
        private Vector2 _previousLeftThumbStick;

        /// <summary>
        /// Both stick values start at zero, so if the stick is already deflected the first update
        /// reports a change.
        /// </summary>
        internal GamepadLeftThumbStickState([NotNull] GamepadDevice gamePad)
        {
            _gamePad = gamePad;
        }

        /// <summary>
        /// Gets the thumb stick axis value delta.
        /// </summary>
        public override Vector2 AxisDelta => _leftThumbStick - _previousLeftThumbStick;

        /// <summary>
        /// Gets the current thumb stick axis value.
        /// </summary>
        public override Vector2 CurrentValue => _leftThumbStick;

        /// <summary>
        /// Gets the previous thumb stick axis value.
        /// </summary>
        public override Vector2 PreviousValue => _previousLeftThumbStick;

        /// <summary>
        /// Determines whether the thumb stick axis value has changed during the update state.
        /// </summary>
        /// <returns>
        /// True if the value has changed, otherwise false.
        /// </returns>
        public override bool HasChanged()
        {
            // Exact float comparison, so even a tiny stick drift counts as a change.
            return _leftThumbStick != _previousLeftThumbStick;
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
            _previousLeftThumbStick = _leftThumbStick;
            // Delta is current minus previous; for example a move from (0, 0.2) to (0, 0.5) gives
            // (0, 0.3).
            _leftThumbStick = _gamePad.CurrentState.ThumbSticks.Left;
        }
    }
}
