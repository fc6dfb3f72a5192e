using System.Diagnostics.CodeAnalysis;

namespace CYVEREX.Framework.UI.Managers
{
    /// <summary>
    /// The visual states a control can be in; SliderTemplate registers playbacks only for Normal
    /// and Down.
    /// </summary>
    public enum CommonVisualState
    {
        /// <summary>
        /// Control is in its normal state.
        /// </summary>
        Normal,

        /// <summary>
        /// Mouse is hovering over control.
        /// </summary>
        Hover,

        /// <summary>
        /// Down mouse click.
        /// </summary>
        Down,

        /// <summary>
        /// Control is disabled.
        /// </summary>
        Disabled
    }
}
