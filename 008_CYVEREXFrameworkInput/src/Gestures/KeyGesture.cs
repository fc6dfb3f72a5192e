using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// A base class for key gestures.
    /// </summary>
    public abstract class KeyGesture<TKeys> : InputGesture
    {
        private KeyGestureType m_GestureType;
        private TKeys m_Key;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyGesture{TKeys}"/> class.
        /// </summary>
        /// <param name="deviceType"> The type of the device the key belongs to. </param>
        /// <param name="key"> The key. </param>
        /// <param name="gestureType"> The gesture type. </param>
        protected KeyGesture([NotNull] System.Type deviceType, TKeys key, KeyGestureType gestureType)
            : base(deviceType)
        {
            SetKey(key);
            SetGestureType(gestureType);
        }

        /// <summary>
        /// Gets the gesture type.
        /// </summary>
        public KeyGestureType GestureType => this.m_GestureType;
        private void SetGestureType(KeyGestureType gestureType)
        {
            this.m_GestureType = gestureType;
        }
        /// <summary>
        /// Gets the key.
        /// </summary>
        public TKeys Key => this.m_Key;
        private void SetKey(TKeys key)
        {
            this.m_Key = key;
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
            // The key and gesture type are combined with XOR; the device type is added by the base
            // class.
            return Key.GetHashCode() ^ GestureType.GetHashCode();
        }

        /// <summary>
        /// Determines whether the current gesture equals the other gesture.
        /// </summary>
        /// <param name="other">The other gesture.</param>
        protected override bool IsEqualTo(InputGesture other)
        {
            // The cast relies on the base Equals having matched device types first.
            var keyGesture = (KeyGesture<TKeys>)other;

            // Key.Equals is called on the stored key, so a key type that can hold null would throw
            // here.
            return keyGesture.Key.Equals(Key) && keyGesture.GestureType == GestureType;
        }

        #endregion
    }
}
