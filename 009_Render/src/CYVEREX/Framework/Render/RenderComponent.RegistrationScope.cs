using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;

namespace CYVEREX.Framework.Render
{
    public sealed partial class RenderComponent
    {
        private sealed partial class RegistrationScope
        {
            /// <summary>
            /// Builds a sprite sheet from data made in code; it has no file, so nothing is released
            /// when it is disposed but the textures of its states.
            /// </summary>
            public SpriteSheet CreateSpriteSheet(IInstanceResolver resolver, SpriteSheetData data)
            {
                return Container.Resolve<SpriteSheetFactory>().CreateSpriteSheet(data, null, Container.Resolve<IContentManager>());
            }
        }
    }
}
