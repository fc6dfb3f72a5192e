namespace CYVEREX.Framework.Hierarchy
{
    /// <summary>
    ///   Represents set of actions possible to take while collection is being modified.
    /// </summary>
    public enum CollectionAction
    {
        /// <summary>
        ///   Add item to end of collection.
        /// </summary>
        AddToEnd,

        /// <summary>
        ///   Add item to beginning of collection.
        /// </summary>
        AddToBeginning,

        /// <summary>
        ///   Remove item from collection.
        /// </summary>
        Remove
    }
}
