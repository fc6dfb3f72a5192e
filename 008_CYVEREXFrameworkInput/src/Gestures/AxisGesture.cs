using System;

using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Defines an interface for axis gestures.
    /// </summary>
    public abstract class AxisGesture : InputGesture
    {
        private object m_AxisId;
        private AxisGestureType m_GestureType;

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisGesture"/> class.
        /// </summary>
        /// <param name="deviceType"> The type of the device the axis belongs to. </param>
        /// <param name="axisId"> The id under which the device registers the axis state. </param>
        /// <param name="gestureType"> The axis gesture type. </param>
        protected AxisGesture([NotNull] Type deviceType, [NotNull] object axisId, AxisGestureType gestureType)
            : base(deviceType)
        {
            SetAxisId(axisId);
            SetGestureType(gestureType);
        }

        /// <summary>
        /// Gets the axis identifier.
        /// </summary>
        public object AxisId => this.m_AxisId;
        private void SetAxisId(object axisId)
        {
            this.m_AxisId = axisId;
        }
        /// <summary>
        /// Gets the axis gesture type.
        /// </summary>
        public AxisGestureType GestureType => this.m_GestureType;
        private void SetGestureType(AxisGestureType gestureType)
        {
            this.m_GestureType = gestureType;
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
            // The hash combines the axis id and gesture type with XOR; the base class then mixes
            // in the device type. AxisId must not be null, or hashing throws.
            Int32 hashCode = AxisId.GetHashCode();
            return hashCode ^ GestureType.GetHashCode();
        }

        /// <summary>
        /// Determines whether the current gesture equals the other gesture.
        /// </summary>
        /// <param name="other">The other gesture.</param>
        protected override bool IsEqualTo(InputGesture other)
        {
            // The cast is valid because the base Equals has already matched device and gesture
            // types.
            var otherAxisGesture = (AxisGesture)other;

            // The static Equals is used, so that two null axis ids also count as equal here.
            return Equals(otherAxisGesture.AxisId, AxisId) && otherAxisGesture.GestureType == GestureType;
        }

        #endregion
    }
}
