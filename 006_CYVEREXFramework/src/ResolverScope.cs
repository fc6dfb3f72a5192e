/*
 * Keeps named delegate factories and child scopes keyed by owner type, forming a tree: the public
 * constructor makes a root with no parent or owner, and the private one makes a child that records
 * both.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;

internal sealed partial class ResolverScope : IDisposable
{
    #region Fields

    private readonly ResolverScope _parent;

    private readonly Type _ownerType;

    private readonly Dictionary<string, DelegateFactory> _registrations = new Dictionary<string, DelegateFactory>();

    private readonly Dictionary<Type, ResolverScope> _children = new Dictionary<Type, ResolverScope>();

    private bool _isDisposed;

    #endregion

    #region .ctor and finalizer

    public ResolverScope()
    {
    }

    private ResolverScope([NotNull] Type ownerType, [NotNull] ResolverScope parent)
    {
        _parent = parent;
        _ownerType = ownerType;
    }

    ~ResolverScope()
    {
        _Dispose(false);
    }

    #endregion

    #region Implementation of IDisposable

    /// <inheritdoc />
    public void Dispose()
    {
        _Dispose(true);
        // Suppressing finalization stops the finalizer from later calling _Dispose(false) on an
        // already disposed scope.
        GC.SuppressFinalize(this);
    }

    #endregion
}
