namespace CYVEREX.Framework.Events
{
    /// <summary>
    ///   Identifies the routing strategy used by an routed event.
    /// </summary>
    public enum EventRoutingStrategy
    {
        /// <summary>
        ///   Event handlers on the root of element tree are invoked first.
        /// </summary>
        Tunnel,

        /// <summary>
        ///   Event handlers on the event source are invoked first.
        /// </summary>
        Bubble,

        /// <summary>
        ///   Only event handlers on the event source are invoked.
        /// </summary>
        Direct
    }
}
