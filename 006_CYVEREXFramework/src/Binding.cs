/*
 * Builds entities from a stored delegate that takes the resolver and optionally one argument;
 * CachedFactory reuses that build but keeps the first result for later calls.
 */
using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;

internal class DelegateFactory
{
    #region Fields

    private readonly Delegate _initializer;

    #endregion

    #region .ctor and finalizer

    public DelegateFactory([NotNull] Delegate initializer)
    {
        _initializer = initializer;
    }

    #endregion

    #region Public methods

    [NotNull]
    [CanBeNull]
    public virtual TEntity Create<TEntity, TArgument>([NotNull] IInstanceResolver resolver, [CanBeNull] TArgument argument)
        where TArgument : class
    {
        // A null argument selects the resolver-only delegate shape and any other argument the
        // two-parameter shape; a stored delegate of the other shape makes the cast throw
        // InvalidCastException.
        if (argument == null)
            return ((Func<IInstanceResolver, TEntity>)_initializer).Invoke(resolver);

        return ((Func<IInstanceResolver, TArgument, TEntity>)_initializer).Invoke(resolver, argument);
    }

    #endregion
}

internal sealed class CachedFactory : DelegateFactory
{
    #region Fields

    private object _value;

    #endregion

    public CachedFactory([NotNull] Delegate initializer)
        : base(initializer)
    {
    }

    public object GetCachedValue()
    {
        return _value;
    }

    #region Overrides of DelegateFactory

    public override TEntity Create<TEntity, TArgument>(IInstanceResolver resolver, TArgument argument)
    {
        // Only a non-null result is kept; later calls ignore their argument, and a null result
        // makes the delegate run again next time.
        if (_value == null)
            _value = base.Create<TEntity, TArgument>(resolver, argument);

        return (TEntity)_value;
    }

    #endregion
}
