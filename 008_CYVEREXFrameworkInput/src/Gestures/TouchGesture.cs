using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Represents a touch panel static gesture.
    /// </summary>
    public sealed class TouchGesture : InputGesture
    {
        /// <summary>
        /// The gesture type is fixed at construction and is the only value used for identity; the
        /// sample is per-update data.
        /// </summary>
        private readonly GestureType m_GestureType;
        private GestureSample m_GestureSample;

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchGesture"/> class.
        /// </summary>
        /// <param name="gestureType"> Specifies the touch gesture type. </param>
        public TouchGesture(GestureType gestureType)
            : base(typeof(TouchPanelDevice))
        {
            this.m_GestureType = gestureType;
        }

        /// <summary>
        /// Gets the change in position of the current touch point from the 'previous' touch point.
        /// The value is (0, 0) if the gesture type is FreeDrag.
        /// </summary>
        public Vector2 Delta => m_GestureSample.Delta;
        
        /// <summary>
        /// Gets the change in position of the current second touch point from the 'previous' second touch point.
        /// </summary>
        public Vector2 Delta2 => m_GestureSample.Delta2;
        
        /// <summary>
        /// Gets the <see cref="GestureType"/> gestures which can be detected.
        /// This is a combination of the GestureType enum flags.
        /// </summary>
        public GestureType GestureType => this.m_GestureType;
        
        /// <summary>
        /// Gets the position of the current touch point.
        /// This touch point here is the current sample from TouchPanelCapabilities.
        /// </summary>
        public Vector2 Position => m_GestureSample.Position;

        /// <summary>
        /// Gets the position of the second touch point.
        /// This touch point here is the current sample from TouchPanelCapabilities.
        /// </summary>
        public Vector2 Position2 => m_GestureSample.Position2;

        internal void SetGestureSample(GestureSample gestureSample)
        {
            this.m_GestureSample = gestureSample;
        }

        #region Overrides of InputGesture

        /// <summary>
        /// Calculates the hashcode of the current instance.
        /// </summary>
        /// <returns>
        /// The hashcode of the current instance.
        /// </returns>
        protected override int CalculateHashCode()
        {
            // Only the gesture type is hashed, so that sample data changing over time does not
            // change the hash while the gesture is used as a key.
            return GestureType.GetHashCode();
        }

        /// <summary>
        /// Determines whether the current gesture equals the other gesture.
        /// </summary>
        /// <param name="other">The other gesture.</param>
        protected override bool IsEqualTo(InputGesture other)
        {
            var otherTouchGesture = (TouchGesture)other;

            return otherTouchGesture.GestureType == GestureType;
        }

        #endregion
    }
}
