using System.Diagnostics.CodeAnalysis;

using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.UI
{
    /// <summary>
    /// Specify the alignment of a <see cref="UIControl" /> relative to a parent <see cref="UIControl" /> or <see cref="GameObject" />.
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// The control is aligned to the left.
        /// </summary>
        Left,

        /// <summary>
        /// The control is aligned to the top.
        /// </summary>
        Top = Left,

        /// <summary>
        /// The control is aligned to the center.
        /// </summary>
        Center,

        /// <summary>
        /// The control is aligned to the right.
        /// </summary>
        Right,

        /// <summary>
        /// The control is aligned to the bottom.
        /// </summary>
        Bottom = Right,

        /// <summary>
        /// The control is stretched to fill all available space.
        /// </summary>
        Stretch,

        /// <summary>Same as <see cref="Left"/>.</summary>
        Near = Left,

        /// <summary>Same as <see cref="Left"/>.</summary>
        Min = Left,

        /// <summary>Same as <see cref="Center"/>.</summary>
        Mid = Center,

        /// <summary>Same as <see cref="Center"/>.</summary>
        Middle = Center,

        /// <summary>Same as <see cref="Center"/>.</summary>
        Centre = Center,

        /// <summary>Same as <see cref="Right"/>.</summary>
        Far = Right,

        /// <summary>Same as <see cref="Right"/>.</summary>
        End = Right,

        /// <summary>Same as <see cref="Right"/>.</summary>
        Max = Right
    }
}
