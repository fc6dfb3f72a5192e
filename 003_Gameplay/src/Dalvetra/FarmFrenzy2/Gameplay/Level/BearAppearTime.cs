namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    using System;
    using System.Globalization;
    using System.Xml.Serialization;
    using Dalvetra.FarmFrenzy2.Gameplay.Animals;
    using CYVEREX.Framework.Serialization;

    /// <summary>
    /// Represent bear appear time.
    /// </summary>
    [Serializer("BearAppearTimeSerializer")]
    public class BearAppearTime
    {
        #region Constants and Fields
        /// <summary>
        /// Bear type.
        /// </summary>
        private AnimalType bearType;

        /// <summary>
        /// Seconds.
        /// </summary>
        private float seconds;

        /// <summary>
        /// Time.
        /// </summary>
        private TimeSpan time;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets bear animal type.
        /// </summary>
        [XmlAttribute]
        public AnimalType BearType
        {
            get
            {
                return this.bearType;
            }

            set
            {
                // Only bear types are accepted. Any other AnimalType throws before the field
                // changes, so a bad XML value fails on load.
                if (!value.IsBearType())
                {
                    string message = string.Format(
                        CultureInfo.InvariantCulture, 
                        "The value '{0}' is not allowed for this parameter.", 
                        value);
                    throw new ArgumentOutOfRangeException("value", message);
                }

                this.bearType = value;
            }
        }

        /// <summary>
        /// Gets or sets process time (time for single brown bear).
        /// </summary>
        [XmlAttribute("Time")]
        public float TimeInSeconds
        {
            get
            {
                return this.seconds;
            }

            // The seconds and the cached TimeSpan are always set together here, so GetAppearTime
            // stays in step with TimeInSeconds.
            set
            {
                this.seconds = value;
                // TimeSpan.FromSeconds throws for NaN or out-of-range values, and that happens
                // after seconds has already been stored.
                this.SetAppearTime(TimeSpan.FromSeconds(this.TimeInSeconds));
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Gets appear time.
        /// </summary>
        /// <returns>Appear time.</returns>
        internal TimeSpan GetAppearTime()
        {
            // This stays TimeSpan.Zero until TimeInSeconds has been set.
            return this.time;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets appear time.
        /// </summary>
        /// <param name="value">Appear time.</param>
        private void SetAppearTime(TimeSpan value)
        {
            this.time = value;
        }
        #endregion
    }
}
