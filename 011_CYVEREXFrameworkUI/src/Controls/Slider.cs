using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Input.Gestures;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Class that implements slider UI element.
    /// </summary>
    public class Slider : Button
    {
        /// <summary>
        /// The is vertical dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<bool> IsVerticalProperty =
            DependencyProperty.Register<bool>(nameof(IsVertical), typeof(Slider));

        /// <summary>
        /// The maximum value property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<float> MaximumValueProperty =
            DependencyProperty.Register<float>(nameof(MaximumValue), typeof(Slider), () => 1);

        /// <summary>
        /// The button size dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> ButtonSizeProperty =
            DependencyProperty.Register<Vector2>(nameof(ButtonSize), typeof(Slider), () => Vector2.Zero);

        /// <summary>
        /// The shift dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<Thickness> ShiftProperty =
            DependencyProperty.Register<Thickness>(nameof(Shift), typeof(Slider), new PropertyMetadata<Thickness>((a, b) => a == b));

        /// <summary>
        /// The value dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<float> ValueProperty =
            DependencyProperty.Register<float>(nameof(Value), typeof(Slider), () => 0);

        /// <summary>
        /// The is vertical property value.
        /// </summary>
        private readonly DependencyPropertyValue<bool> isVerticalPropertyValue;

        /// <summary>
        /// The maximum value property value.
        /// </summary>
        private readonly DependencyPropertyValue<float> maximumValuePropertyValue;

        /// <summary>
        /// The shift property value.
        /// </summary>
        private readonly DependencyPropertyValue<Thickness> shiftPropertyValue;

        /// <summary>
        /// The size of the button property value.
        /// </summary>
        private readonly DependencyPropertyValue<Vector2> sizeOfButtonPropertyValue;

        /// <summary>
        /// The value property value.
        /// </summary>
        private readonly DependencyPropertyValue<float> valuePropertyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Slider"/> class.
        /// </summary>
        public Slider()
        {
            // These flags let a press and a drag keep updating the value while the button is held.
            this.AllowDragClick = true;
            this.AllowDownIfDown = true;
            maximumValuePropertyValue = GetDependencyPropertyValue(MaximumValueProperty);
            valuePropertyValue = GetDependencyPropertyValue(ValueProperty);
            shiftPropertyValue = GetDependencyPropertyValue(ShiftProperty);
            sizeOfButtonPropertyValue = GetDependencyPropertyValue(ButtonSizeProperty);
            isVerticalPropertyValue = GetDependencyPropertyValue(IsVerticalProperty);
            // Shift is recomputed only when Value changes, not when Size or MaximumValue change.
            valuePropertyValue.AddValueChangedCallback(this.HandleValueChanged);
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
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        [UsedImplicitly]
        public float MaximumValue
        {
            get
            {
                return maximumValuePropertyValue.Value;
            }

            set
            {
                maximumValuePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the shift.
        /// </summary>
        /// <value>The shift.</value>
        public Thickness Shift
        {
            get
            {
                return shiftPropertyValue.Value;
            }

            set
            {
                shiftPropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the button.
        /// </summary>
        /// <value>The size of the button.</value>
        public Vector2 ButtonSize
        {
            get
            {
                return sizeOfButtonPropertyValue.Value;
            }

            set
            {
                sizeOfButtonPropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [UsedImplicitly]
        public float Value
        {
            get
            {
                return valuePropertyValue.Value;
            }

            set
            {
                valuePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Values to.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public void ValueTo(float newValue)
        {
            // The value is clamped to the range 0 to MaximumValue. Example: with a maximum of 1,
            // 1.3 becomes 1 and -0.2 becomes 0.
            this.Value = Math.Max(Math.Min(newValue, MaximumValue), 0);
        }

        /// <summary>
        /// Internals the action on down.
        /// </summary>
        /// <param name="cursorPosition">The cursor position.</param>
        protected override void InternalActionOnDown(Vector2 cursorPosition)
        {
            // The multipliers select one axis, so only one of the two terms below contributes.
            var yMutliplier = this.IsVertical ? 1 : 0;
            var xMultiplier = 1 - yMutliplier;
            var position = this.ActualPosition;
            // Example, horizontal: Size.X 200, ActualPosition.X 50, cursor X 150, MaximumValue 1.
            // This gives 100 * 1 / 200 = 0.5.
            var newValue = ((cursorPosition.X - position.X) * this.MaximumValue / this.Size.X * xMultiplier) +
                           ((cursorPosition.Y - position.Y) * this.MaximumValue / this.Size.Y * yMutliplier);
            ValueTo(newValue);
        }

        /// <summary>
        /// Handles the value changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void HandleValueChanged(float oldValue, float newValue)
        {
            // Shift maps the value back to pixels along the active axis. The other sides are
            // preserved. Example: width 200, Value 0.5, MaximumValue 1 gives Left 100.
            if (IsVertical)
            {
                Shift = new Thickness(Shift.Left, this.Size.Y * Value / MaximumValue, Shift.Right, Shift.Bottom);
            }
            else
            {
                Shift = new Thickness(this.Size.X * Value / this.MaximumValue, Shift.Top, Shift.Right, Shift.Bottom);
            }
        }
    }
}
