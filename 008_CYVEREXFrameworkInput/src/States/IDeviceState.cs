namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// The <see cref="IDeviceState{TState}"/> represents a state that the
    /// device current is in
    /// </summary>
    /// <typeparam name="TState">Represents the state type, and must be a value type</typeparam>
    public interface IDeviceState<TState>
    {
        /// <summary>
        /// Gets the device state
        /// </summary>
        TState CurrentState { get; }
    }
}
