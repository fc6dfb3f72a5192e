using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Input.Gestures;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Class that implements scroll for UI.
    /// </summary>
    public class Scroll : Control
    {
        /// <summary>
        /// Represent size of all controls.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> ContentSizeProperty = DependencyProperty.Register<Vector2>(nameof(ContentSize), typeof(Scroll), () => Measurement.NaNVector);

        /// <summary>
        /// The content size property value.
        /// </summary>
        private readonly DependencyPropertyValue<Vector2> contentSizePropertyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scroll"/> class.
        /// </summary>
        public Scroll()
        {
            contentSizePropertyValue = GetDependencyPropertyValue(ContentSizeProperty);
            // Both a preview handler and an execute handler are registered for the input command.
            SetCommandHandlers<InputGesture>(UICommands.InputCommand, this.HandlePreviewInputCommand, this.HandleInputCommand);
        }

        /// <summary>
        /// Represent size of all controls.
        /// </summary>
        public Vector2 ContentSize
        {
            get
            {
                return contentSizePropertyValue.Value;
            }

            [UsedImplicitly]
            set
            {
                contentSizePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Scrolls the specified left and top padding.
        /// </summary>
        /// <param name="leftPadding">The left padding.</param>
        /// <param name="topPadding">The top padding.</param>
        public void ScrollTo(int leftPadding, int topPadding)
        {
            this.ScrollTo(new Thickness(leftPadding, topPadding, 0, 0));
        }

        /// <summary>
        /// Scrolls the specified new padding.
        /// </summary>
        /// <param name="newPadding">The new padding.</param>
        public void ScrollTo(Thickness newPadding)
        {
            // Padding acts as the content offset, and negative Left and Top scroll further.
            // ContentSize defaults to NaN, and any comparison with NaN is false, so the lower
            // clamps do nothing until ContentSize is set.
            var size = ContentSize;
            var padding = Padding;
            // The lower bound is Size minus ContentSize. Example: Size.X 300 and content 500 limit
            // Left to no less than -200.
            if (newPadding.Left < (Size.X - size.X))
            {
                newPadding = new Thickness(Size.X - size.X, newPadding.Top, 0, 0);
            }

            if (newPadding.Top < Size.Y - size.Y)
            {
                newPadding = new Thickness(newPadding.Left, Size.Y - size.Y, 0, 0);
            }

            // A positive offset is clamped to 0. Example:
            // Left -10 with a drag of +30 gives 20, so Left becomes 0.
            if (newPadding.Left > 0)
            {
                newPadding = new Thickness(0, newPadding.Top, 0, 0);
            }

            if (newPadding.Top > 0)
            {
                newPadding = new Thickness(newPadding.Left, 0, 0, 0);
            }

            // Right and Bottom always end up 0.
            Padding = newPadding;
        }

        /// <summary>
        /// Handles the preview.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PreviewExecutedEventArgs{InputGesture}" /> instance containing the event data.</param>
        [NotNull]
        private void HandlePreviewInputCommand(object sender, PreviewExecutedEventArgs<InputGesture> e)
        {
            if (!ActualVisibility)
            {
                // A hidden scroll stops routing during preview.
                e.ContinueRouting = false;
            }
        }

        /// <summary>
        /// Handles the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedEventArgs{InputGesture}" /> instance containing the event data.</param>
        [NotNull]
        private void HandleInputCommand(object sender, ExecutedEventArgs<InputGesture> e)
        {
            if (!ActualVisibility || !Enabled)
            {
                // Leaving the command unhandled lets other controls process it.
                e.Handled = false;
                return;
            }

            var touchLocationGesture = e.Parameter as TouchLocationGesture;
            var mouseDragGesture = e.Parameter as MouseDragGesture;
            if (touchLocationGesture == null && mouseDragGesture == null)
            {
                e.Handled = false;
                return;
            }

            // Touch scrolls only when the touch point lies inside the scroll's bounds. A mouse
            // drag scrolls wherever the pointer is.
            if (touchLocationGesture != null
                && Measurement.IsInRectangle(touchLocationGesture.CurrentAxisValue, this.ActualPosition, this.ActualSize, new Thickness(0, 0, 0, 0), this.Scale))
            {
                var padding = Padding;
                var newPadding = new Thickness(padding.Left + touchLocationGesture.AxisDelta.X, padding.Top + touchLocationGesture.AxisDelta.Y, 0, 0);
                ScrollTo(newPadding);
                e.Handled = true;
            }

            if (mouseDragGesture != null)
            {
                var padding = Padding;
                var newPadding = new Thickness(padding.Left + mouseDragGesture.Delta.X, padding.Top + mouseDragGesture.Delta.Y, 0, 0);
                ScrollTo(newPadding);
                e.Handled = true;
            }
        }
    }
}
