using System;
using CSLib.Net.Annotations;

internal sealed partial class DefaultContentService
{
    #region Private methods

    /// <summary>
    /// True for the type itself as well as for strict subclasses.
    /// </summary>
    private static bool _IsSubclassOf([NotNull] Type source, [NotNull] Type test)
    {
        return source == test || source.IsSubclassOf(test);
    }

    #endregion
}
