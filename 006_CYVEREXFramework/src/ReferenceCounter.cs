using System;

/// <summary>
/// Start raises the depth by one and each Dispose lowers it again.
/// </summary>
internal sealed class ReferenceCounter : IDisposable
{
    #region Fields

    private int _depth;

    #endregion

    public void Start()
    {
        _depth++;
    }

    /// <summary>
    /// Throws while a block is open, i.e. when a collection is changed from inside its own
    /// CollectionChanged handler.
    /// </summary>
    public void CheckReentrancy()
    {
        if (_depth > 0)
            throw new InvalidOperationException("The collection cannot be changed during a CollectionChanged event.");
    }

    #region Implementation of IDisposable

    public void Dispose()
    {
        _depth--;
    }

    #endregion
}
