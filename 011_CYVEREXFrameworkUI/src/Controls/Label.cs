using System;
using System.Linq;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Class that implements control to display text.
    /// </summary>
    public class Label : Control
    {
        /// <summary>
        /// The auto size dependency property.
        /// </summary>
        public static readonly DependencyProperty<bool> AutoSizeProperty = DependencyProperty.Register(nameof(AutoSize), typeof(Label), () => true);

        /// <summary>
        /// The maximum size dependency property.
        /// </summary>
        public static readonly DependencyProperty<Vector2> MaxSizeProperty = DependencyProperty.Register(nameof(MaxSize), typeof(Label), () => Measurement.NaNVector);
        
        /// <summary>
        /// The color of the text.
        /// </summary>
        public static readonly DependencyProperty<Color> ColorProperty = DependencyProperty.Register<Color>(nameof(Color), typeof(Label));

        /// <summary>
        /// The text dependency property.
        /// </summary>
        public static readonly DependencyProperty<ObservableStringBuilder> TextProperty = DependencyProperty.Register<ObservableStringBuilder>(nameof(Text), typeof(Label), () => new ObservableStringBuilder());

        /// <summary>
        /// The text size dependency property.
        /// </summary>
        public static readonly DependencyProperty<Vector2> TextSizeProperty = DependencyProperty.Register(nameof(TextSize), typeof(Label), () => Vector2.Zero);

        /// <summary>
        /// The auto size property value.
        /// </summary>
        private readonly DependencyPropertyValue<bool> autoSizePropertyValue;

        /// <summary>
        /// The text color property value.
        /// </summary>
        private readonly DependencyPropertyValue<Color> colorPropertyValue;

        /// <summary>
        /// The text property value.
        /// </summary>
        private readonly DependencyPropertyValue<ObservableStringBuilder> textPropertyValue;

        /// <summary>
        /// The text size property value
        /// </summary>
        private readonly DependencyPropertyValue<Vector2> textSizePropertyValue;

        /// <summary>
        /// The maximum size property value.
        /// </summary>
        private readonly DependencyPropertyValue<Vector2> maxSizePropertyValue;

        /// <summary>
        /// The disposed value.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Determines whether this instance has builder assigned.
        /// </summary>
        private bool hasBuilderAssigned = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Label"/> class.
        /// </summary>
        public Label()
        {
            colorPropertyValue = GetDependencyPropertyValue(ColorProperty);
            textPropertyValue = GetDependencyPropertyValue(TextProperty);
            // Any later assignment to Text marks the builder as supplied from outside, so dispose
            // leaves it to the caller.
            textPropertyValue.AddValueChangedCallback(this.HandleBuilderChange);
            textSizePropertyValue = GetDependencyPropertyValue(TextSizeProperty);
            autoSizePropertyValue = GetDependencyPropertyValue(AutoSizeProperty);
            maxSizePropertyValue = GetDependencyPropertyValue(MaxSizeProperty);
            // TextSize changes go to the Vector2 overload, which copies the new text size into
            // Size when AutoSize is on.
            textSizePropertyValue.AddValueChangedCallback(this.HandleBuilderChange);
        }

        /// <summary>
        /// Gets or sets a value indicating whether control must auto resize to fit text.
        /// </summary>
        /// <value><c>true</c> if auto size; otherwise, <c>false</c>.</value>
        [CanBeNull]
        public bool AutoSize
        {
            get
            {
                return autoSizePropertyValue.Value;
            }

            set
            {
                autoSizePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get
            {
                return colorPropertyValue.Value;
            }

            set
            {
                colorPropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        [NotNull]
        public ObservableStringBuilder Text
        {
            get
            {
                return textPropertyValue.Value;
            }

            set
            {
                Validate.ArgumentNotNull(value, nameof(value));

                textPropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the text size.
        /// </summary>
        /// <value>The text size.</value>
        [CanBeNull]
        public Vector2 TextSize
        {
            get
            {
                return textSizePropertyValue.Value;
            }

            set
            {
                textSizePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of maximum.
        /// </summary>
        /// <value>The size of maximum.</value>
        [CanBeNull]
        public Vector2 MaxSize
        {
            get
            {
                return maxSizePropertyValue.Value;
            }

            set
            {
                maxSizePropertyValue.Value = value;
            }
        }

        /// <summary>
        /// Called when component is disposed.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> this instance is being disposed.</param>
        protected override void OnDisposed(bool disposing)
        {
            // The disposed flag ensures the builder is disposed at most once.
            if (disposing && !this.disposed)
            {
                // Only the builder the label created through the property default is disposed
                // here.
                if (this.hasBuilderAssigned && textPropertyValue.Value != null)
                {
                    textPropertyValue.Value.Dispose();
                }

                this.disposed = true;
            }

            // The base cleanup runs after the label's own cleanup.
            base.OnDisposed(disposing);
        }

        /// <summary>
        /// Updates the command in preview.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PreviewExecutedEventArgs{GameTime}" /> instance containing the event data.</param>
        protected override void UpdateCommandPreviewCore(object sender, PreviewExecutedEventArgs<GameTime> e)
        {
            // MaxSize defaults to NaN on both axes, which means no limit. The update then returns
            // without touching Scale.
            var maximumSize = this.MaxSize;
            var currentSize = this.Size * this.Scale;
            if (float.IsNaN(maximumSize.X) && float.IsNaN(maximumSize.Y))
            {
                return;
            }

            var scaleX = 1f;
            var scaleY = 1f;
            // A NaN axis is unlimited, and an axis that already fits keeps the factor 1.
            if (!float.IsNaN(maximumSize.X) && currentSize.X > maximumSize.X)
            {
                scaleX = maximumSize.X / currentSize.X;
            }

            if (!float.IsNaN(maximumSize.Y) && currentSize.Y > maximumSize.Y)
            {
                scaleY = maximumSize.Y / currentSize.Y;
            }

            // The smaller factor is applied to both axes, so the aspect ratio is kept. Example:
            // Size 200x50, Scale 1, MaxSize 100xNaN gives scaleX 0.5, so Scale becomes 0.5. On the
            // next update, 100 no longer exceeds the maximum, so Scale stays the same. This method
            // only shrinks Scale and never enlarges it.
            var scale = Math.Min(scaleX, scaleY);
            this.Scale *= new Vector2(scale, scale);
        }

        /// <summary>
        /// Handles the builder change.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        [NotNull]
        private void HandleBuilderChange(ObservableStringBuilder oldValue, ObservableStringBuilder newValue)
        {
            this.hasBuilderAssigned = false;
        }

        /// <summary>
        /// Handles the text size changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void HandleBuilderChange(Vector2 oldValue, Vector2 newValue)
        {
            // With AutoSize off, a new text size leaves Size as it is.
            if (!this.AutoSize)
            {
                return;
            }

            this.Size = newValue;
        }
    }
}
