using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// An axis state.
    /// </summary>
    public abstract class AxisState<TAxis> : IAxisState
    {
        /// <summary>
        /// Gets the axis type.
        /// </summary>
        [NotNull]
        public Type AxisType => typeof(TAxis);

        /// <summary>
        /// Gets the axis delta value.
        /// </summary>
        public abstract TAxis AxisDelta { get; }

        /// <summary>
        /// Gets the current axis value.
        /// </summary>
        public abstract TAxis CurrentValue { get; }

        /// <summary>
        /// Gets the previous axis value.
        /// </summary>
        public abstract TAxis PreviousValue { get; }

        /// <summary>
        /// Determines whether the axis value has changed during the update state.
        /// </summary>
        /// <returns>
        /// True if the value has changed, otherwise false.
        /// </returns>
        public abstract bool HasChanged();

        /// <summary>
        /// Updates the state of the device.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        public abstract void UpdateState([NotNull] GameTime gameTime);
    }
}
