using System;

using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// Defines a capability of processing gestures,
    /// i.e. processing of defined input events.
    /// </summary>
    public abstract class InputGesture
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputGesture"/> class.
        /// </summary>
        /// <param name="deviceType"> The type of the device whose monitors track the gesture. </param>
        protected InputGesture([NotNull] Type deviceType)
        {
            SetDeviceType(deviceType);
        }

        /// <summary>
        /// Gets the type of the allowed device type.
        /// </summary>
        [NotNull] public Type DeviceType => this.m_DeviceType;
        private void SetDeviceType(Type deviceType)
        {
            this.m_DeviceType = deviceType;
        }

        /// <summary>
        /// Returns a hashcode for the gesture.
        /// </summary>
        public override int GetHashCode()
        {
            // The device type is XORed onto the subclass hash, so that equal key or axis values on
            // different devices usually hash differently.
            int hashCode = CalculateHashCode();

            hashCode = hashCode ^ DeviceType.GetHashCode();

            return hashCode;
        }

        /// <summary>
        /// Determines whether the gesture is equals to another instance.
        /// </summary>
        /// <param name="obj"> The gesture to determines whether the gesture is equals to another instance. </param>
        public override Boolean Equals([CanBeNull] Object obj)
        {
            return Equals(obj as InputGesture);
        }

        /// <summary>
        /// Determines whether the gesture is equals to another instance.
        /// </summary>
        /// <param name="other">The gesture to determines whether the gesture is equals to another instance.</param>
        public Boolean Equals([CanBeNull] InputGesture other)
        {
            // Checks for null first, then for the same instance, then compares device type before
            // calling IsEqualTo; subclasses may rely on that order and cast without checking.
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // IsEqualTo is only reached when the device types and the gesture types match, which is
            // what makes the casts in subclasses valid.
            return Equals(other.DeviceType, DeviceType) && other.GetType() == GetType() && IsEqualTo(other);
        }

        /// <summary>
        /// Calculates the hashcode of the current instance.
        /// </summary>
        /// <returns>
        /// The hashcode of the current instance.
        /// </returns>
        protected abstract int CalculateHashCode();

        /// <summary>
        /// Determines whether the current gesture equals the other gesture.
        /// </summary>
        /// <param name="other">The other gesture.</param>
        protected abstract Boolean IsEqualTo([NotNull] InputGesture other);

        /// <summary>
        /// Occurs when the gesture state changes.
        /// </summary>
        public event EventHandler StateChanged;

        internal void RaiseStateChanged()
        {
            // The handler is copied first, so that a subscriber removed on another thread between
            // the check and the call does not cause a null reference.
            var eventHandler = StateChanged;

            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        #region Fields

        private Type m_DeviceType;

        #endregion
    }
}
