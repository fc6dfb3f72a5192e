using System;
using System.Collections.Generic;
using System.Globalization;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;

internal sealed partial class ResolverScope
{
    #region Child scopes

    /// <summary>
    /// Gets the child scope kept for <typeparamref name="T"/>, creating it on first use.
    /// </summary>
    [NotNull]
    public ResolverScope GetOrAddChildScope<T>()
    {
        ResolverScope scope;
        if (!_children.TryGetValue(typeof(T), out scope))
        {
            scope = new ResolverScope(typeof(T), this);
            _children.Add(typeof(T), scope);
        }

        return scope;
    }

    [NotNull]
    public IEnumerable<ResolverScope> GetChildScopes()
    {
        return _children.Values;
    }

    /// <summary>
    /// Tries to get the child scope kept for <typeparamref name="T"/>; nothing is created on a miss.
    /// </summary>
    public bool TryGetChildScope<T>(out ResolverScope scope, out InvalidOperationException exception)
    {
        exception = null;
        if (_children.TryGetValue(typeof(T), out scope))
            return true;

        exception = new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
            "No registration exists for the type '{0}'{1}.", typeof(T).FullName, _DescribeOwner()));
        return false;
    }

    #endregion

    #region Registrations

    /// <summary>
    /// Registers a factory under a name (empty for the default); a singleton keeps its first
    /// instance, any other registration creates a new one per call. A name given again replaces
    /// the earlier registration.
    /// </summary>
    public void Register<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate, [NotNull] string name, bool singleton)
    {
        _registrations[name ?? string.Empty] = singleton
            ? new CachedFactory(createInstanceDelegate)
            : new DelegateFactory(createInstanceDelegate);
    }

    /// <summary>
    /// Registers the default factory of a scope kept for an argument type.
    /// </summary>
    public void Register<TArgument, TEntity>([NotNull] Func<IInstanceResolver, TArgument, TEntity> createInstanceDelegate)
    {
        _registrations[string.Empty] = new DelegateFactory(createInstanceDelegate);
    }

    [NotNull]
    public IEnumerable<DelegateFactory> GetRegistrations()
    {
        return _registrations.Values;
    }

    /// <summary>
    /// Looks a registration up by name; a null name means the default registration.
    /// </summary>
    public bool TryGetRegistration([CanBeNull] string name, out DelegateFactory entry, out InvalidOperationException exception)
    {
        exception = null;
        if (_registrations.TryGetValue(name ?? string.Empty, out entry))
            return true;

        exception = new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
            "No registration named '{0}' exists{1}.", name ?? string.Empty, _DescribeOwner()));
        return false;
    }

    #endregion

    #region Private methods

    private string _DescribeOwner()
    {
        if (_ownerType == null)
            return string.Empty;

        return _parent != null && _parent._ownerType != null
            ? string.Format(CultureInfo.InvariantCulture, " for '{0}' with argument '{1}'", _parent._ownerType.FullName, _ownerType.FullName)
            : string.Format(CultureInfo.InvariantCulture, " for '{0}'", _ownerType.FullName);
    }

    /// <summary>
    /// Disposes the child scopes and forgets every registration; the instances that singletons
    /// hold are disposed by the container that owns this scope.
    /// </summary>
    private void _Dispose(bool disposing)
    {
        if (_isDisposed)
            return;

        _isDisposed = true;

        if (!disposing)
            return;

        foreach (var child in _children.Values)
            child.Dispose();

        _children.Clear();
        _registrations.Clear();
    }

    #endregion
}
