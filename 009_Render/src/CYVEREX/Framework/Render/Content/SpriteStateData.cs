using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CYVEREX.Framework.Render.Content
{
    /// <summary>
    /// The content of one sprite state: where its frames lie in its image and how they animate.
    /// </summary>
    public sealed class SpriteStateData
    {
        /// <summary>
        /// The scale starts at one, so a state that sets none draws at its natural size.
        /// </summary>
        public SpriteStateData()
        {
            Scale = Vector2.One;
        }

        public float AnimationDuration { get; set; }

        /// <summary>
        /// Gets the number of frames from StartFrame to EndFrame, both included.
        /// </summary>
        public int AnimationFramesCount
        {
            get { return EndFrame - StartFrame + 1; }
        }

        public SpriteEffects Effects { get; set; }

        public int EndFrame { get; set; }

        public SpriteFrameLayout FrameLayout { get; set; }

        [CanBeNull]
        public string ImageFileName { get; set; }

        /// <summary>
        /// Gets a value indicating whether this state has more than one frame.
        /// </summary>
        public bool IsAnimated
        {
            get { return AnimationFramesCount > 1; }
        }

        public bool IsLooped { get; set; }

        [CanBeNull]
        public string Name { get; set; }

        public Rectangle NineGridRectangle { get; set; }

        public int NumberOfFramesPerRow { get; set; }

        public int NumberOfRows { get; set; }

        public Vector2 Origin { get; set; }

        public Vector2 Scale { get; set; }

        public Rectangle SourceRectangle { get; set; }

        public int StartFrame { get; set; }
    }
}
