/*
 * Exposes fixed label colours through read-only properties. Dialog and header text share one
 * opaque RGB value, but each is held in its own field, so either can be changed without affecting
 * the other.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using Microsoft.Xna.Framework;

    public static class GameColors
    {
        /// <summary>
        /// An alpha of 255 makes the colour fully opaque.
        /// </summary>
        private static readonly Color DialogTextColor = new Color(149, 79, 29, 255);
        private static readonly Color HeaderTextColor = new Color(149, 79, 29, 255);
        /// <summary>
        /// The highlight colour is the framework's built-in yellow.
        /// </summary>
        private static readonly Color selectedLabelColor = Color.Yellow;

        public static Color LabelOnDialogBackgroundColor
        {
            get
            {
                return DialogTextColor;
            }
        }

        public static Color HighlightLabelColor
        {
            get
            {
                return selectedLabelColor;
            }
        }

        public static Color HeaderLabelColor
        {
            get
            {
                return HeaderTextColor;
            }
        }
    }
}
