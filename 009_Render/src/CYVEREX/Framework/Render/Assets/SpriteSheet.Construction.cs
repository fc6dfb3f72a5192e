using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.Render.Content;

namespace CYVEREX.Framework.Render.Assets
{
    public sealed partial class SpriteSheet
    {
        /// <summary>
        /// Makes one sprite state per state of the data, in its order, and starts at the default
        /// state. The textures are keyed by state name and the dispose manager owns them.
        /// </summary>
        internal SpriteSheet([NotNull] SpriteSheetData data, [NotNull] Dictionary<string, Texture> textures,
            [NotNull] ResourceDisposeManager disposeManager, [CanBeNull] string fileName, [CanBeNull] IContentManager contentManager)
            : base(data, fileName, contentManager)
        {
            this.textures = textures;
            this.disposeManager = disposeManager;
            states = new Collection<SpriteState>(data.States.Select(stateData => new SpriteState(stateData)).ToList());
            spriteStates = new ReadOnlyCollection<SpriteState>(states);

            SetCurrentState(states.Single(state => state.Name == data.DefaultStateName));
        }
    }
}
