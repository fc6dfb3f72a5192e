using System;
using System.Collections.Generic;
using System.Reflection;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;

/// <summary>
/// Builds materials from parameter files whose MaterialTypeName selects the concrete material
/// class.
/// </summary>
internal sealed class MaterialFactory : AssetFactory
{
    #region Instance Fields

    private readonly IContentManager _contentManager;

    private readonly IGraphicsDeviceService _graphicsDeviceService;

    /// <summary>
    /// Constructor lookups are cached by type name, so each material type is reflected on only
    /// once.
    /// </summary>
    private readonly Dictionary<string, ConstructorInfo> _constructors = new Dictionary<string, ConstructorInfo>();

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the MaterialFactory class.
    /// </summary>
    /// <param name="contentManager"></param>
    /// <param name="graphicsDeviceService"></param>
    public MaterialFactory([NotNull] IContentManager contentManager, [NotNull] IGraphicsDeviceService graphicsDeviceService)
    {
        _contentManager = contentManager;
        _graphicsDeviceService = graphicsDeviceService;
    }

    #endregion

    #region ContentFactory Members

    /// <summary>
    /// Gets the type of the asset managed by this factory.
    /// </summary>
    public override Type AssetType
    {
        get { return typeof(Material); }
    }

    /// <summary>
    /// Gets a material matching the given effect, or null if there is none.
    /// </summary>
    /// <param name="effect"></param>
    /// <returns></returns>
    [CanBeNull]
    [NotNull]
    internal Material MaterialFor(Effect effect)
    {
        // Only BasicEffect is mapped here; every other effect type gets null.
        if (effect is BasicEffect)
        {
            // Fresh default parameters are used, so every call returns a new, unshared material.
            return new BasicMaterial(_contentManager, new MaterialParameters(), _graphicsDeviceService);
        }

        return null;
    }

    /// <summary>
    /// Creates the asset.
    /// </summary>
    /// <returns>The created asset.</returns>
    protected override object CreateAsset(string name)
    {
        MaterialParameters parameters = _contentManager.Load<MaterialParameters>(name);
        // The type name comes from the content file, so any type with the expected constructor can
        // be created.
        ConstructorInfo constructor = GetMaterialConstructor(parameters.MaterialTypeName);

        // Argument order must match the parameter types array in GetMaterialConstructor.
        return constructor.Invoke(new object[] { _contentManager, parameters, _graphicsDeviceService });
    }

    #endregion

    [NotNull]
    private ConstructorInfo GetMaterialConstructor(string typeName)
    {
        // The lookup key is the exact type name string, so two spellings of the same type are
        // cached separately.
        if (_constructors.ContainsKey(typeName))
        {
            return _constructors[typeName];
        }

        // Type.GetType searches only the calling assembly and mscorlib unless the name is
        // assembly-qualified.
        Type type = Type.GetType(typeName);
        Type[] parameterTypes = new[] { typeof(IContentManager), typeof(MaterialParameters), typeof(IGraphicsDeviceService) };
        // GetConstructor matches public instance constructors only, with exactly these three
        // parameter types in this order.
        ConstructorInfo constructor = type.GetConstructor(parameterTypes);
        _constructors.Add(typeName, constructor);

        return constructor;
    }
}
