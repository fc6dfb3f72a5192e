/*
 * Keeps a gauge sprite's clip region in step with a progress bar. Four dependency properties
 * (position, value, maximum and orientation) each trigger a recomputation when they change, and
 * the clip reveals a part of the gauge's current frame that is proportional to value divided by
 * maximum. Horizontal bars grow from the left and vertical bars from the bottom. A value equal to
 * the maximum removes the clip so that the whole gauge shows.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;

namespace CYVEREX.Framework.UI.Templates
{
    /// <summary>
    /// Defines a <see cref="Functionality"/> that updates the <see cref="ClipRegion"/> of a <c>Gauge</c> corresponding to a progress bar.
    /// </summary>
    public class ProgressBarClipRegionUpdater : Functionality
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<bool> IsVerticalProgressBarProperty = DependencyProperty.Register<bool>("IsVerticalProgressBar", typeof(ProgressBarClipRegionUpdater));

        [UsedImplicitly]
        public static readonly DependencyProperty<int> MaximumProgressBarValueProperty = DependencyProperty.Register<int>("MaximumProgressBarValue", typeof(ProgressBarClipRegionUpdater));

        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> PositionProperty = DependencyProperty.Register<Vector2>("Position", typeof(ProgressBarClipRegionUpdater));

        [UsedImplicitly]
        public static readonly DependencyProperty<int> ProgressBarValueProperty = DependencyProperty.Register<int>("ProgressBarValue", typeof(ProgressBarClipRegionUpdater));

        private readonly ImageSprite _Gauge;
        private readonly DependencyPropertyValue<bool> _IsVerticalProgressBar;
        private readonly DependencyPropertyValue<int> _MaximumProgressBarValue;
        private readonly DependencyPropertyValue<Vector2> _Position;
        private readonly DependencyPropertyValue<int> _ProgressBarValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBarClipRegionUpdater"/> class.
        /// </summary>
        /// <param name="gauge">The corresponding <c>Gauge</c> <see cref="ImageSprite"/>.</param>
        public ProgressBarClipRegionUpdater([NotNull] ImageSprite gauge)
        {
            // Each property gets a change callback. The overloads of UpdateClipRegion differ only
            // in parameter type so that they match each property's callback signature, and all of
            // them end in the same recomputation.
            _Position = GetDependencyPropertyValue<Vector2>(PositionProperty);
            _Position.AddValueChangedCallback(UpdateClipRegion);

            _ProgressBarValue = GetDependencyPropertyValue<int>(ProgressBarValueProperty);
            _ProgressBarValue.AddValueChangedCallback(UpdateClipRegionOnProgressBarValueChanged);

            _MaximumProgressBarValue = GetDependencyPropertyValue<int>(MaximumProgressBarValueProperty);
            _MaximumProgressBarValue.AddValueChangedCallback(UpdateClipRegion);

            _IsVerticalProgressBar = GetDependencyPropertyValue<bool>(IsVerticalProgressBarProperty);
            _IsVerticalProgressBar.AddValueChangedCallback(UpdateClipRegion);

            // The gauge is the sprite whose ClipRegion is rewritten; this class never disposes it.
            _Gauge = gauge;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the corresponding progress bar is vertical (or horizontal).
        /// </summary>
        public bool IsVerticalProgressBar
        {
            get { return _IsVerticalProgressBar.Value; }
            set { _IsVerticalProgressBar.Value = value; }
        }

        /// <summary>
        /// Gets or sets the maximum value of the corresponding progress bar.
        /// </summary>
        public int MaximumProgressBarValue
        {
            get { return _MaximumProgressBarValue.Value; }
            set { _MaximumProgressBarValue.Value = value; }
        }

        /// <summary>
        /// Gets or sets the position of the corresponding progress bar.
        /// </summary>
        public Vector2 Position
        {
            get { return _Position.Value; }
            set { _Position.Value = value; }
        }

        /// <summary>
        /// Gets or sets the value of the corresponding progress bar.
        /// </summary>
        public int ProgressBarValue
        {
            get { return _ProgressBarValue.Value; }
            set { _ProgressBarValue.Value = value; }
        }

        private void UpdateClipRegion(bool oldValue, bool newValue)
        {
            this.UpdateClipRegion();
        }

        private void UpdateClipRegion(int oldValue, int newValue)
        {
            this.UpdateClipRegion();
        }

        private void UpdateClipRegion(Vector2 oldValue, Vector2 newValue)
        {
            this.UpdateClipRegion();
        }

        private void UpdateClipRegionOnProgressBarValueChanged(int oldValue, int newValue)
        {
            this.UpdateClipRegion();
        }

        private void UpdateClipRegion()
        {
            int progressBarValue = _ProgressBarValue.Value;

            // Equality, including 0 out of 0, clears the clip instead of computing a full-size
            // rectangle.
            if (progressBarValue == MaximumProgressBarValue)
            {
                _Gauge.ClipRegion = null;

                return;
            }

            // The clip rectangle is placed at the bound position, which ProgressBarTemplate binds
            // to the control's actual position.
            Vector2 position = _Position.Value;

            Rectangle clipBounds;

            if ((bool)_IsVerticalProgressBar)
            {
                int height = _Gauge.CurrentState.FrameHeight;
                // Example: frame height 100, maximum 50, value 20 gives 100 / 50 * 20 = 40. The
                // float division keeps fractions until the final cast truncates the result.
                int clippedHeight = (int)((float)height / MaximumProgressBarValue * progressBarValue);

                // The top is moved down by the hidden part (60 in the example), so the visible 40
                // pixels sit at the bottom and the fill rises as the value grows.
                position.Y += height - clippedHeight;
                height = clippedHeight;

                clipBounds = new Rectangle((int)position.X, (int)position.Y, _Gauge.CurrentState.FrameWidth, height);
            }
            else
            {
                // Example: frame width 200, maximum 100, value 25 gives a width of 50 from the
                // left edge, at the full frame height.
                int width = (int)((float)_Gauge.CurrentState.FrameWidth / MaximumProgressBarValue * progressBarValue);

                clipBounds = new Rectangle((int)position.X, (int)position.Y, width, _Gauge.CurrentState.FrameHeight);
            }

            _Gauge.ClipRegion = clipBounds;
        }
    }
}
