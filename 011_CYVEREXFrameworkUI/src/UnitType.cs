using System.Diagnostics.CodeAnalysis;

using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.UI
{
    /// <summary>
    /// The type of unit of a value.
    /// Used by <see cref="GameObject.Size"/> and <see cref="GameObject.Position"/>.
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// Star means the weight (<see cref="FloatRange"/>) type.
        /// </summary>
        Star,

        /// <summary>
        /// The auto means the size is set proper size.
        /// </summary>
        Auto,

        /// <summary>
        /// Pixel (<see cref="FloatRange"/>) type.
        /// </summary>
        Pixel
    }
}
