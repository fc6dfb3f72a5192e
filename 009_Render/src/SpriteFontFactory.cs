using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;

/// <summary>
/// Wraps the XNA sprite font loaded by the content manager in the framework's own SpriteFont asset
/// type.
/// </summary>
internal sealed class SpriteFontFactory : AssetFactory
{
    #region Instance Fields

    private readonly IContentManager _contentManager;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the SpriteFontFactory class.
    /// </summary>
    /// <param name="contentManager"></param>
    public SpriteFontFactory([NotNull] IContentManager contentManager)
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
        get { return typeof(SpriteFont); }
    }

    /// <summary>
    /// Creates the asset.
    /// </summary>
    /// <returns>The created asset.</returns>
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed by the returned asset.")]
    protected override object CreateAsset(string name)
    {
        Microsoft.Xna.Framework.Graphics.SpriteFont font = _contentManager.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>(name);

        // The wrapper takes the content manager along with the font, so the created resources are
        // disposed through the returned asset.
        return new SpriteFont(font, name, _contentManager);
    }

    #endregion
}
