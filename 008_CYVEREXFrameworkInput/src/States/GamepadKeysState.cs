using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Input;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// A gamepad keys state.
    /// </summary>
    public sealed class GamepadKeysState : KeysState<Buttons>
    {
        [NotNull]
        readonly GamepadDevice _gamePad;

        /// <summary>
        /// Internal; the gamepad device builds it and it reads that device's CurrentState on every
        /// query.
        /// </summary>
        internal GamepadKeysState([NotNull] GamepadDevice gamePad)
        {
            _gamePad = gamePad;
        }

        /// <summary>
        /// Determines whether the specified button key is down.
        /// </summary>
        /// <param name="key">
        /// The key to query.
        /// </param>
        /// <returns>
        /// True if the key is down, otherwise false.
        /// </returns>
        public override bool IsKeyDown(Buttons key)
        {
            // Reads the device state from its last update, so results change only once per frame.
            return _gamePad.CurrentState.IsButtonDown(key);
        }

        /// <summary>
        /// Determines whether the specified button key is up.
        /// </summary>
        /// <param name="key">
        /// The key to query.
        /// </param>
        /// <returns>
        /// True if the key is up, otherwise false.
        /// </returns>
        public override bool IsKeyUp(Buttons key)
        {
            // Both queries read the same snapshot, so for a given button exactly one returns true.
            return _gamePad.CurrentState.IsButtonUp(key);
        }
    }
}
