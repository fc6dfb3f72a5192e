using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;

internal sealed partial class SpriteSheetFactory : AssetFactory
{
    #region Instance Fields

    private readonly IContentManager _contentManager;

    private readonly IContentService _contentService;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the SpriteSheetFactory class.
    /// </summary>
    /// <param name="contentManager"></param>
    /// <param name="contentService"></param>
    public SpriteSheetFactory([NotNull] IContentManager contentManager, [NotNull] IContentService contentService)
    {
        _contentManager = contentManager;
        _contentService = contentService;
    }

    #endregion

    #region ContentFactory Members

    /// <summary>
    /// Gets the type of the asset managed by this factory.
    /// </summary>
    public override Type AssetType
    {
        get { return typeof(SpriteSheet); }
    }

    /// <summary>
    /// Creates the asset.
    /// </summary>
    /// <returns>The created asset.</returns>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed by the returned asset.")]
    protected override object CreateAsset(string name)
    {
        // The content manager deserializes the sheet description; CreateSpriteSheet then builds
        // the asset and its resources from it under the same name.
        SpriteSheetData data = _contentManager.Load<SpriteSheetData>(name);

        // The returned sheet keeps the content manager, so the resources it creates are disposed
        // through the asset, not here.
        return CreateSpriteSheet(data, name, _contentManager);
    }

    #endregion
}
