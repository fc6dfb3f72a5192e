/*
 * Implements the fluent resolve chain: a FluentResolver resolves T0 plainly, or by key after
 * Named, and With hands off to an ArgumentResolver that passes one argument to the underlying
 * resolver. Nothing is resolved until Resolve is called. The two attributes here only store their
 * constructor values in private fields.
 */
using System;
using System.Runtime.InteropServices;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.DependencyInjection.Fluent;

/// <summary>
/// Allowed once per assembly and not inherited; _valueGiven records that the constructor set
/// _value.
/// </summary>
[ComVisible(true)]
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
internal sealed class AssemblyScopeAttribute : Attribute
{
    private bool _value;
    private bool _valueGiven;

    public AssemblyScopeAttribute(bool value)
    {
        _value = value;
        _valueGiven = true;
    }
}

/// <summary>
/// The parameterless constructor enables the entry, marks it removable and member-inclusive, and
/// clears its category.
/// </summary>
[ComVisible(true)]
[AttributeUsage(
    AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
    AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
    AllowMultiple = true, Inherited = false)]
internal sealed class MetadataAttribute : Attribute
{
    private bool _isEnabled;
    private bool _isRemovable;
    private string _category;
    private bool _includesMembers;

    public MetadataAttribute()
    {
        _isEnabled = true;
        _isRemovable = true;
        _category = "";
        _includesMembers = true;
    }
}

internal sealed class FluentResolver<T0> : IFluentGenericResolver<T0>, IFluentResolver<T0> where T0 : class
{
    #region Fields

    private readonly IInstanceResolver _resolver;

    /// <summary>
    /// Holds the resolve strategy chosen so far; it starts as the unkeyed resolve, and _SetKey
    /// swaps it for the keyed one.
    /// </summary>
    private ResolveDelegate _resolveDelegate;

    private string _key;

    #endregion

    #region .ctor and finalizer

    public FluentResolver([NotNull] IInstanceResolver resolver)
    {
        _resolver = resolver;
        _resolveDelegate = _ResolverInit;
    }

    #endregion

    #region Private methods

    private string _GetKey()
    {
        return _key;
    }

    private void _SetKey(string value)
    {
        // The check runs before any state changes, so if it throws, the earlier key and strategy
        // stay in place.
        Validate.ArgumentNotNullOrWhiteSpace(value, "value");

        _key = value;
        _resolveDelegate = _ResolverWithKeyInit;
    }

    #endregion

    #region Delegates

    private delegate T0 ResolveDelegate();

    #endregion

    #region Implementation of IFluentResolver<T0>

    /// <summary>
    /// Named changes this same instance and returns it, so a second Named call replaces the first
    /// key.
    /// </summary>
    IFluentResolver<T0> IFluentGenericResolver<T0>.Named(string key)
    {
        _SetKey(key);
        return this;
    }

    T0 IFluentResolver<T0>.Resolve()
    {
        return _resolveDelegate.Invoke();
    }

    [NotNull]
    private T0 _ResolverInit()
    {
        return _resolver.Resolve<T0>();
    }

    [NotNull]
    private T0 _ResolverWithKeyInit()
    {
        return _resolver.Resolve<T0>(_GetKey());
    }

    #endregion

    #region Implementation of IFluentGenericResolver<T0>

    /// <summary>
    /// Returns a new resolver built only from the underlying resolver and the argument, so a key
    /// set earlier by Named does not reach it.
    /// </summary>
    [NotNull]
    IFluentResolver<T0> IFluentGenericResolver<T0>.With<TArgument>(TArgument argument)
    {
        return new ArgumentResolver<T0, TArgument>(_resolver, argument);
    }

    #endregion
}

internal sealed class ArgumentResolver<T0, T1> : IFluentResolver<T0> where T0 : class where T1 : class
{
    #region Fields

    private readonly IInstanceResolver _resolver;

    private readonly T1 _argument;

    #endregion

    #region .ctor and finalizer

    public ArgumentResolver([NotNull] IInstanceResolver resolver, [NotNull] T1 argument)
    {
        _resolver = resolver;
        _argument = argument;
    }

    #endregion

    #region Implementation of IFluentResolver<T0>

    public T0 Resolve()
    {
        return _resolver.Resolve<T0, T1>(_argument);
    }

    #endregion
}
