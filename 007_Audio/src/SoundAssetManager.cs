using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Content;

/// <summary>
/// Provides methods to manage FX asset resources.
/// </summary>
internal sealed class SoundAssetFactory : AssetFactory
{
    /// <summary>
    /// Initializes a new instance of the SoundAssetFactory class.
    /// </summary>
    /// <param name="contentManager">Required. The content manager to use.</param>
    public SoundAssetFactory([NotNull] IContentManager contentManager)
    {
        // Only this factory checks its argument; the sibling factory stores a null content service
        // unchecked.
        Validate.ArgumentNotNull(contentManager, "contentManager");
        this.contentManager = contentManager;
    }
    /// <summary>
    /// Gets the type of assets this manager can create.
    /// </summary>
    public override Type AssetType
    {
        // The asset type is the framework Sound, not the XNA SoundEffect it wraps.
        get { return typeof(Sound); }
    }
    /// <summary>
    /// Creates an asset and returns it.
    /// </summary>
    /// <param name="assetName">Required. The name of the asset to create.</param>
    /// <returns>The created asset.</returns>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed by the returned asset.")]
    protected override object CreateAsset(string assetName)
    {
        // The resource is handed to the new Sound along with the content manager, so the Sound
        // owns its disposal.
        var resource = contentManager.Load<Microsoft.Xna.Framework.Audio.SoundEffect>(assetName);
        return new Sound(resource, assetName, contentManager);
    }
    private readonly IContentManager contentManager;
}
/// <summary>
/// Provides methods to manage fx asset resources.
/// </summary>
internal sealed class SoundEffectAssetFactory : AssetFactory
{
    /// <summary>
    /// Initializes a new instance of the SoundEffectAssetFactory class.
    /// </summary>
    /// <param name="contentService">Required. The content service to use.</param>
    public SoundEffectAssetFactory([NotNull] IContentService contentService)
    {
        this.contentService = contentService;
    }
    /// <summary>
    /// Gets the type of assets this manager can create.
    /// </summary>
    public override Type AssetType
    {
        // This resolves to the framework SoundEffect in this namespace, not the XNA type.
        get { return typeof(SoundEffect); }
    }
    /// <summary>
    /// Creates an asset and returns it.
    /// </summary>
    /// <param name="assetName">Required. The name of the asset to create.</param>
    /// <returns>The created asset.</returns>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The sound effect instance will be disposed later.")]
    protected override object CreateAsset(string assetName)
    {
        // Loading through the content service reuses the Sound asset factory rather than reading
        // the file again.
        var sound = contentService.Load<Sound>(assetName);
        // Each call builds a new SoundEffect around the loaded Sound.
        return new SoundEffect(sound);
    }
    private readonly IContentService contentService;
}
