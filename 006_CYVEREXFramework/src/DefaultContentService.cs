/*
 * Loads assets through factories keyed by asset type, passing any type without a matching factory
 * on to a parent content manager. Initialize must run first: it fills the type map from every
 * AssetFactory the resolver returns, and until then each Load falls back to the parent. Lookups
 * try an exact type match, then a cache of earlier subtype matches, then a scan of the registered
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;

[UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
internal sealed partial class DefaultContentService : IContentService
{
    #region Fields

    private readonly Dictionary<Type, AssetFactory> _typeMap = new Dictionary<Type, AssetFactory>();

    private readonly Dictionary<Type, AssetFactory> _cache = new Dictionary<Type, AssetFactory>();

    private readonly IInstanceResolver _resolver;

    private IContentManager _parent;

    private bool _isPopulated;

    #endregion

    #region .ctor and finalizer

    public DefaultContentService([NotNull] IContentManager parent, [NotNull] IInstanceResolver resolver)
    {
        _resolver = resolver;
        _parent = parent;
    }

    #endregion

    #region Private methods

    private bool _GetIsPopulated()
    {
        return _isPopulated;
    }

    private void _SetIsPopulated(bool value)
    {
        _isPopulated = value;
    }

    #endregion

    #region Implementation of IContentService

    public void Initialize()
    {
        foreach (var factory in _resolver.ResolveAll<AssetFactory>())
        {
            // Two factories reporting the same AssetType make Dictionary.Add throw
            // ArgumentException, which stops the rest of the fill.
            _typeMap.Add(factory.AssetType, factory);
        }
        _SetIsPopulated(true);
    }

    [NotNull]
    public T Load<T>([NotNull] string assetName) where T : class
    {
        var assetType = typeof(T);
        var factory = _TryResolveAssetFactory(assetType);

        if (factory == null)
            return _parent.Load<T>(assetName);

        var asset = factory.CreateAsset(assetName);
        // A factory that returns some other type makes this cast throw InvalidCastException.
        return (T)asset;
    }

    [CanBeNull]
    [NotNull]
    private AssetFactory _TryResolveAssetFactory([NotNull] Type assetType)
    {
        AssetFactory factory;

        if (_typeMap.ContainsKey(assetType))
            return _typeMap[assetType];

        if (_cache.ContainsKey(assetType))
            return _cache[assetType];

        // The first registered type that _IsSubclassOf accepts, in dictionary enumeration order,
        // supplies the factory; only hits are cached, so a type with no factory is scanned again
        // on every Load.
        factory = _typeMap.Keys
            .Where(type => _IsSubclassOf(source: assetType, test: type))
            .Select(_GetAssetFactoryByType).FirstOrDefault();

        if (factory == null)
            return null;

        _cache.Add(assetType, factory);

        return factory;
    }

    private AssetFactory _GetAssetFactoryByType(Type type)
    {
        return _typeMap[type];
    }

    #endregion
}
