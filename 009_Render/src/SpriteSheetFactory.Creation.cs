using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;

internal sealed partial class SpriteSheetFactory
{
    /// <summary>
    /// Loads the image of each state through the content service and builds the sheet over them;
    /// the sheet disposes the textures with itself.
    /// </summary>
    [NotNull]
    internal SpriteSheet CreateSpriteSheet([NotNull] SpriteSheetData data, [CanBeNull] string name, [CanBeNull] IContentManager contentManager)
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        foreach (SpriteStateData state in data.States)
        {
            textures.Add(state.Name, _contentService.Load<Texture>(state.ImageFileName));
        }

        return new SpriteSheet(data, textures, new ResourceDisposeManager(textures.Values.ToArray()), name, contentManager);
    }
}
