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
        /// Initializes a new instance of the <see cref="Vector2AxisGesture"/> class.
        /// </summary>
        /// <param name="deviceType"> The type of the device the axis belongs to. </param>
        /// <param name="axisId"> The id under which the device registers the axis state. </param>
        /// <param name="gestureType"> The axis gesture type. </param>
        protected Vector2AxisGesture([NotNull] System.Type deviceType, [NotNull] object axisId, AxisGestureType gestureType)
            : base(deviceType, axisId, gestureType)
        {
        }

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
