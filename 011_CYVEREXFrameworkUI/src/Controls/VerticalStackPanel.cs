/*
 * Stacks child controls downward in one column during each update-command preview, spacing them by
 * Gap and then resizing the panel to the column's extent.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Commands;

namespace CYVEREX.Framework.UI.Controls
{
    public class VerticalStackPanel : Control
    {
        private readonly DependencyPropertyValue<float> _gapValue;

        public VerticalStackPanel()
        {
            _gapValue = GetDependencyPropertyValue<float>(GapProperty);
        }

        public static readonly DependencyProperty<float> GapProperty =
            DependencyProperty.Register<float>(nameof(Gap), typeof(VerticalStackPanel));

        public float Gap
        {
            get => _gapValue.Value;
            set => _gapValue.Value = value;
        }

        protected override void UpdateCommandPreviewCore(object sender, PreviewExecutedEventArgs<GameTime> e)
        {
            // Example: top 100, scaled child heights 20 and 30, Gap 5 places children at 100 and
            // 125 and yields height 55; no gap follows the last child.
            var height = 0f;
            var nextY = ActualPosition.Y;
            // Width starts from the panel's own Size, which this method overwrites, so the result
            // is at least the previous width.
            var maxWidth = Measurement.Fix(Size).X;

            foreach (var child in Children.OfType<Control>().Where(control => !Measurement.IsInvalid(control.Size)))
            {
                var size = child.Size;
                var scale = child.Scale;
                var fixedSize = size * scale;

                if (!float.IsNaN(fixedSize.X))
                    maxWidth = System.Math.Max(fixedSize.X, maxWidth);

                child.Position = new Vector2(ActualPosition.X, nextY);
                height = nextY - ActualPosition.Y + fixedSize.Y;
                nextY = height + ActualPosition.Y + Gap;
            }

            ActualSize = Size = new Vector2(maxWidth, height);
        }
    }
}
