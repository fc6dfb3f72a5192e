using System;

/// <summary>
/// Each Dispose lowers the depth by one; nothing shown raises it.
/// </summary>
internal sealed class ReferenceCounter : IDisposable
{
    #region Fields

    private int _depth;

    #endregion

    #region Implementation of IDisposable

    public void Dispose()
    {
        _depth--;
    }

    #endregion
}
