using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;

/// <summary>
/// Loads an XNA Model and wraps it together with the material factory, which the model data uses
/// for its materials.
/// </summary>
internal sealed class ModelDataFactory : AssetFactory
{
    #region Instance Fields

    private readonly IContentManager _contentManager;

    private readonly MaterialFactory _materialFactory;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the ModelDataFactory class.
    /// </summary>
    /// <param name="contentManager"></param>
    /// <param name="materialFactory"></param>
    public ModelDataFactory([NotNull] IContentManager contentManager, [NotNull] MaterialFactory materialFactory)
    {
        _contentManager = contentManager;
        _materialFactory = materialFactory;
    }

    #endregion

    #region ContentFactory Members

    /// <summary>
    /// Gets the type of the asset managed by this factory.
    /// </summary>
    public override Type AssetType
    {
        get { return typeof(ModelData); }
    }

    /// <summary>
    /// Creates the asset.
    /// </summary>
    /// <returns>The created asset.</returns>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed by the returned asset.")]
    protected override object CreateAsset(string name)
    {
        Microsoft.Xna.Framework.Graphics.Model model = _contentManager.Load<Microsoft.Xna.Framework.Graphics.Model>(name);

        // The material factory is passed through so that model effects can be turned into
        // materials.
        return new ModelData(model, name, _contentManager, _materialFactory);
    }

    #endregion
}
