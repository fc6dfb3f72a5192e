using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// An interface representing the axis state which operates on a device in some
    /// capacity.
    /// </summary>
    public interface IAxisState
    {
        /// <summary>
        /// Gets the axis state current type
        /// </summary>
        System.Type AxisType { get; }

        /// <summary>
        /// Updates the state of the axis
        /// </summary>
        /// <param name="gameTime">The game time used to query the axis for input information</param>
        void UpdateState([NotNull]GameTime gameTime);
    }
}
