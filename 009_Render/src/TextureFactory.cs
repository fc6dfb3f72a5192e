using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;

/// <summary>
/// Wraps an XNA Texture2D loaded by name in the framework Texture asset.
/// </summary>
internal sealed class TextureFactory : AssetFactory
{
    #region Instance Fields

    private readonly IContentManager _contentManager;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the TextureFactory class.
    /// </summary>
    /// <param name="contentManager"></param>
    public TextureFactory([NotNull] IContentManager contentManager)
    {
        _contentManager = contentManager;
    }

    #endregion

    #region ContentFactory Members

    /// <summary>
    /// Gets the type of the asset managed by this factory.
    /// </summary>
    public override Type AssetType
    {
        get { return typeof(Texture); }
    }

    /// <summary>
    /// Creates the asset.
    /// </summary>
    /// <returns>The created asset.</returns>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed by the returned asset.")]
    protected override object CreateAsset([NotNull] string name)
    {
        Microsoft.Xna.Framework.Graphics.Texture2D texture = _contentManager.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(name);

        // The wrapper keeps the content manager and the name, and its created resources are
        // released through the returned asset.
        return new Texture(texture, name, _contentManager);
    }

    #endregion
}
