using Microsoft.Xna.Framework;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.UI.Controls
{
    /// <summary>
    /// Toggle-button, the value of which changes after clicking.
    /// </summary>
    public class Toggle : Button
    {
        private readonly DependencyPropertyValue<bool> _toggledValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="Toggle" /> class.
        /// </summary>
        public Toggle()
        {
            // The value holder is fetched once here so the Toggled accessors avoid a property
            // lookup on every read and write.
            _toggledValue = GetDependencyPropertyValue<bool>(ToggledProperty);
            // Clicks on a disabled toggle leave the state unchanged; the handler is attached once
            // per instance, so every enabled click flips the value exactly once.
            Click += (s, e) => { if (Enabled)Toggled = !Toggled; };
        }

        /// <summary>
        /// The toggled state.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<bool> ToggledProperty =
            DependencyProperty.Register<bool>(nameof(Toggled), typeof(Toggle));

        /// <summary>
        /// The toggle state.
        /// </summary>
        public bool Toggled
        {
            get => _toggledValue.Value;
            set => _toggledValue.Value = value;
        }
    }
}
