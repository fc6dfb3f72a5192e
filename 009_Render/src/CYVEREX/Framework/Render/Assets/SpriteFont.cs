using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.ObjectModel;
using System.Text;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// Represents an asset which contains the font data.
    /// </summary>
    public class SpriteFont : Asset<Microsoft.Xna.Framework.Graphics.SpriteFont>
    {
        internal SpriteFont([NotNull] Microsoft.Xna.Framework.Graphics.SpriteFont font, [CanBeNull] string fileName, [CanBeNull] IContentManager contentManager)
            : base(font, fileName, contentManager)
        {
        }

        /// <summary>
        /// Gets the collection of characters in this <see cref="SpriteFont"/>.
        /// </summary>
        [NotNull]
        public ReadOnlyCollection<char> Characters
        {
            // Every member of this class forwards to the wrapped XNA font held in Resource, so
            // each value is read live rather than cached.
            get { return Resource.Characters; }
        }

        /// <summary>
        /// Gets the default character that will be displayed if the symbol is not found.
        /// </summary>
        public char? DefaultCharacter
        {
            // Null when no fallback character is set; this value is returned directly from the XNA
            // font.
            get { return Resource.DefaultCharacter; }
        }

        /// <summary>
        /// Gets the line spacing of this sprite font.
        /// </summary>
        public int LineSpacing
        {
            // The vertical distance in pixels between consecutive lines of text, as reported by
            // the XNA font.
            get { return Resource.LineSpacing; }
        }

        /// <summary>
        /// Gets the spacing of this sprite font.
        /// </summary>
        public float Spacing
        {
            // The extra horizontal space added between characters, as reported by the XNA font.
            get { return Resource.Spacing; }
        }

        /// <summary>
        /// Returns the underlaying XNA <see cref="Microsoft.Xna.Framework.Graphics.SpriteFont"/>.
        /// </summary>
        /// <returns>
        /// The underlaying XNA <see cref="Microsoft.Xna.Framework.Graphics.SpriteFont"/>.
        /// </returns>
        internal Microsoft.Xna.Framework.Graphics.SpriteFont GetResource()
        {
            // Exposes the raw XNA font to the engine's own drawing code, which needs that type to
            // render text.
            return Resource;
        }

        /// <summary>
        /// Measures the specified string, returning the width and height of a rectangle
        /// that would contain the string if drawn with the current font.
        /// </summary>
        /// <param name="text">The <see cref="System.String"/> whose size to measure.</param>
        /// <returns>
        /// A 2D vector containing the width and height of a rectangle that would contain 
        /// the string if it was drawn with the current font.
        /// </returns>
        public Vector2 MeasureString([CanBeNull] string text)
        {
            // The result is whatever the XNA font's MeasureString returns for this text.
            return Resource.MeasureString(text);
        }

        /// <summary>
        /// Measures the specified text, returning the width and height of a rectangle
        /// that would contain the string if drawn with the current font.
        /// </summary>
        /// <param name="text">The <see cref="StringBuilder"/> whose size to measure.</param>
        /// <returns>
        /// A 2D vector containing the width and height of a rectangle that would contain 
        /// the texts if it was drawn with the current font.
        /// </returns>
        public Vector2 MeasureString([NotNull] StringBuilder text)
        {
            // This overload measures a StringBuilder directly, so the caller does not have to
            // build a string first.
            return Resource.MeasureString(text);
        }
    }
}
