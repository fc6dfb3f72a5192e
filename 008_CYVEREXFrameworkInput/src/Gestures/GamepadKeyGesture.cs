using CSLib.Net.Annotations;

using Microsoft.Xna.Framework.Input;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents setting of detection a gamepad button gesture.
    /// </summary>
    public sealed class GamepadKeyGesture : KeyGesture<Buttons>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GamepadKeyGesture"/> class that fires
        /// while the button is pressed.
        /// </summary>
        /// <param name="button"> The gamepad button. </param>
        public GamepadKeyGesture(Buttons button)
            : this(button, KeyGestureType.KeyPress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GamepadKeyGesture"/> class.
        /// </summary>
        /// <param name="button"> The gamepad button. </param>
        /// <param name="gestureType"> The gesture type. </param>
        public GamepadKeyGesture(Buttons button, KeyGestureType gestureType)
            : base(typeof(GamepadDevice), button, gestureType)
        {
        }
    }
}
