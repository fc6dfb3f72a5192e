using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Class that implements control to represent progress of something.
    /// </summary>
    public class ProgressBar : Control
    {
        /// <summary>
        /// The is vertical dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<bool> IsVerticalProperty = DependencyProperty.Register<bool>(nameof(IsVertical), typeof(ProgressBar));

        /// <summary>
        /// The <see cref="int"/> dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<int> MaximumProgressValueProperty =
            DependencyProperty.Register<int>(nameof(MaximumProgressValue), typeof(ProgressBar));

        /// <summary>
        /// The <see cref="int"/> dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<int> ProgressProperty =
            DependencyProperty.Register<int>(nameof(Progress), typeof(ProgressBar));

        /// <summary>
        /// The is vertical property value.
        /// </summary>
        private readonly DependencyPropertyValue<bool> isVerticalPropertyValue;

        /// <summary>
        /// The maximum property value.
        /// </summary>
        private readonly DependencyPropertyValue<int> maximumProgressValuePropertyValue;

        /// <summary>
        /// The progress property value.
        /// </summary>
        private readonly DependencyPropertyValue<int> progressPropertyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBar"/> class.
        /// </summary>
        public ProgressBar()
        {
            // This control only stores its three values. Nothing here keeps Progress within 0 to
            // MaximumProgressValue or keeps the maximum positive, so callers must hold that range.
            maximumProgressValuePropertyValue = GetDependencyPropertyValue(MaximumProgressValueProperty);
            progressPropertyValue = GetDependencyPropertyValue(ProgressProperty);
            isVerticalPropertyValue = GetDependencyPropertyValue(IsVerticalProperty);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is vertical.
        /// </summary>
        /// <value><c>true</c> if this instance is vertical; otherwise, <c>false</c>.</value>
        public bool IsVertical
        {
            get
            {
                return isVerticalPropertyValue.Value;
            }

            set
            {
                isVerticalPropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum progress value.
        /// </summary>
        /// <value>The maximum progress value.</value>
        [UsedImplicitly]
        public int MaximumProgressValue
        {
            get
            {
                return maximumProgressValuePropertyValue.Value;
            }

            set
            {
                // Any int is stored as given, including zero or a negative value. No check is made
                // against the current Progress.
                maximumProgressValuePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>The progress.</value>
        [UsedImplicitly]
        public int Progress
        {
            get
            {
                return progressPropertyValue.Value;
            }

            set
            {
                // Progress is stored without clamping, and no change callback is registered for it
                // here.
                progressPropertyValue.Value = value;
            }
        }
    }
}
