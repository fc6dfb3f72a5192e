using System.Collections.ObjectModel;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render.Content
{
    /// <summary>
    /// The content of a sprite sheet file: its states and the name of the state shown first.
    /// </summary>
    public sealed class SpriteSheetData
    {
        private readonly Collection<SpriteStateData> states = new Collection<SpriteStateData>();

        /// <summary>
        /// Gets or sets the name of the state a new sprite sheet starts with.
        /// </summary>
        [CanBeNull]
        public string DefaultStateName { get; set; }

        /// <summary>
        /// Gets the states of this sprite sheet.
        /// </summary>
        [NotNull]
        public Collection<SpriteStateData> States
        {
            get { return states; }
        }
    }
}
