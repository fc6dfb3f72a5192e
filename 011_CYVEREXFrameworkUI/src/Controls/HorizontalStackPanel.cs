using System;
using System.Linq;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Commands;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Control to set object in horizontal orientation.
    /// </summary>
    public class HorizontalStackPanel : Control
    {
        /// <summary>
        /// The gap property value.
        /// </summary>
        private readonly DependencyPropertyValue<float> gapPropertyValue;

        /// <summary>
        /// The <see cref="float"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty<float> GapProperty =
            DependencyProperty.Register<float>(nameof(Gap), typeof(HorizontalStackPanel));

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalStackPanel"/> class.
        /// </summary>
        public HorizontalStackPanel()
        {
            gapPropertyValue = GetDependencyPropertyValue(GapProperty);
        }

        /// <summary>
        /// Gets or sets the gap.
        /// </summary>
        /// <value>The gap.</value>
        public float Gap
        {
            get
            {
                return gapPropertyValue.Value;
            }

            set
            {
                gapPropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Updates the command in preview.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArguments">The <see cref="PreviewExecutedEventArgs{GameTime}" /> instance containing the event data.</param>
        protected override void UpdateCommandPreviewCore(object sender, PreviewExecutedEventArgs<GameTime> eventArguments)
        {
            var maximumWidth = 0f;
            var nextX = ActualPosition.X;
            var maximumHeight = 0f;

            // Children whose Size Measurement reports as invalid are skipped. They are not
            // positioned and take no width.
            var controlsWithoutNaN = Children.OfType<Control>().Where(e => !Measurement.IsInvalid(e.Size));
            foreach (var control in controlsWithoutNaN)
            {
                // A NaN height does not count toward the row height.
                if (!float.IsNaN(control.Size.Y))
                {
                    maximumHeight = Math.Max(control.Size.Y, maximumHeight);
                }

                // Example: ActualPosition.X 10, Gap 5, widths 20 and 30. The first child is placed
                // at 10 and the second at 35, and the width becomes 55. No gap is added after the
                // last child.
                control.Position = new Microsoft.Xna.Framework.Vector2(nextX, ActualPosition.Y);
                maximumWidth = nextX - ActualPosition.X + control.Size.X;
                nextX = maximumWidth + ActualPosition.X + Gap;
            }

            // The panel takes the size of its content. With no measurable children, that size is 0
            // by 0.
            ActualSize = Size = new Microsoft.Xna.Framework.Vector2(maximumWidth, maximumHeight);
        }
    }
}
