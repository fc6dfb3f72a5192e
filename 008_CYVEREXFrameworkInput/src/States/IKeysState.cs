using System;

using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// An interface to the keys state which determines the state of a set of keys
    /// that operate within a device.
    /// </summary>
    public interface IKeysState
    {
        /// <summary>
        /// Gets the keys type
        /// </summary>
        Type KeysType { get; }
    }
}
