using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    /// <summary>
    /// Gives the layer depth of an object on the meadow from its position: the lower on the screen,
    /// the nearer, so objects further down are drawn over those above them.
    /// </summary>
    public sealed class PositionToLayerDepthConverter : ValueConverterBase<Vector2, float>
    {
        /// <summary>
        /// The height of the screen the positions are given in.
        /// </summary>
        private const float ScreenHeight = 480f;

        /// <summary>
        /// The converted depths keep below this, leaving room over each object for the things drawn
        /// in front of it (a bear's cage adds 0.01 to the full depth).
        /// </summary>
        private const float DepthRange = 0.9f;

        public PositionToLayerDepthConverter()
            : base(null, true)
        {
        }

        public override BindingMode BindingMode
        {
            get { return BindingMode.OneWay; }
        }

        /// <summary>
        /// Gets the layer depth of an object at the position. Example: y 240 gives 0.45.
        /// </summary>
        public static float ConvertLayer(Vector2 position)
        {
            return TransformValueForFullDepth(position) * DepthRange;
        }

        /// <summary>
        /// Gets the position's place from the top of the screen (0) to its bottom (1), kept inside
        /// that range. Example: y 240 gives 0.5.
        /// </summary>
        public static float TransformValueForFullDepth(Vector2 position)
        {
            return MathHelper.Clamp(position.Y / ScreenHeight, 0f, 1f);
        }

        protected override void ConvertInputValue(Vector2 oldValue, Vector2 newValue)
        {
            OutputValue = ConvertLayer(newValue);
        }

        /// <summary>
        /// Nothing to do: the conversion is one way.
        /// </summary>
        protected override void ConvertOutputValue(float oldValue, float newValue)
        {
        }
    }
}
