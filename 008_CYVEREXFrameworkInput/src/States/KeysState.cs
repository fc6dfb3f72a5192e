using System;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// A keys state.
    /// </summary>
    public abstract class KeysState<TKeys> : IKeysState
    {
        /// <summary>
        /// Gets the key state to query.
        /// </summary>
        [NotNull]
        public Type KeysType => typeof(TKeys);

        /// <summary>
        /// Determines whether the specified key is down.
        /// </summary>
        /// <param name="key">
        /// The key to query.
        /// </param>
        /// <returns>
        /// True if the key is down, otherwise false.
        /// </returns>
        public abstract bool IsKeyDown(TKeys key);

        /// <summary>
        /// Determines whether the specified key is up.
        /// </summary>
        /// <param name="key">
        /// The key to query.
        /// </param>
        /// <returns>
        /// True if the key is up, otherwise false.
        /// </returns>
        public abstract bool IsKeyUp(TKeys key);
    }
}
