using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// A <see cref="Vector2"/> axis gesture.
    /// </summary>
    public abstract class Vector2AxisGesture : AxisGesture
    {
        /// <summary>
        /// Gets or sets the change in the <see cref="Vector2"/> value.
        /// </summary>
        public Vector2 AxisDelta { get; set; }

        /// <summary>
        /// Gets or sets the current <see cref="Vector2"/> value.
        /// </summary>
        public Vector2 CurrentAxisValue { get; set; }

        /// <summary>
        /// Gets or sets the previous <see cref="Vector2"/> value.
        /// </summary>
        public Vector2 PreviousAxisValue { get; set; }
    }
}
