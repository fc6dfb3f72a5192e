/*
 * Helpers for layout math: they replace NaN (unset) components with zero, test for NaN sizes,
 * hit-test points against scaled rectangles, take component-wise maxima and map alignment to a
 * fraction.
 */
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.UI
{
    public static class Measurement
    {
        public static Vector2 NaNVector => new Vector2(float.NaN);

        public static Vector2 Fix(this Vector2 vector2)
        {
            return new Vector2(float.IsNaN(vector2.X) ? 0 : vector2.X,
                float.IsNaN(vector2.Y) ? 0 : vector2.Y);
        }

        /// <summary>
        /// Only pixel lengths have a usable value; auto and star lengths yield 0.
        /// </summary>
        public static float Fix(this Length length)
        {
            if (!length.IsPixel())
                return 0;
            return float.IsNaN(length.Value) ? 0 : length.Value;
        }

        public static Thickness Fix(this Thickness thickness)
        {
            return new Thickness(float.IsNaN(thickness.Left) ? 0 : thickness.Left,
                float.IsNaN(thickness.Top) ? 0 : thickness.Top,
                float.IsNaN(thickness.Right) ? 0 : thickness.Right,
                float.IsNaN(thickness.Bottom) ? 0 : thickness.Bottom);
        }

        public static bool IsInvalid(this Vector2 vector)
        {
            return float.IsNaN(vector.X) || float.IsNaN(vector.Y);
        }

        /// <summary>
        /// Bounds are inclusive at the start and exclusive at the end, with the extension margins
        /// scaled too. Example: position X 10, size 20, margins 2 and 3, scale 2 accepts X from 6
        /// up to but not including 56.
        /// </summary>
        public static bool IsInRectangle(Vector2 currentValue, Vector2 measuredPosition,
            Vector2 measuredSize, Thickness extensionArea, Vector2 scale)
        {
            return currentValue.X >= measuredPosition.X - extensionArea.Left * scale.X &&
                   currentValue.X < measuredPosition.X + (measuredSize.X + extensionArea.Right) * scale.X &&
                   currentValue.Y >= measuredPosition.Y - extensionArea.Top * scale.Y &&
                   currentValue.Y < measuredPosition.Y + (measuredSize.Y + extensionArea.Bottom) * scale.Y;
        }

        public static Vector2 Join(this Vector2 firstSource, Vector2 source)
        {
            return new Vector2(System.Math.Max(source.X, firstSource.X),
                System.Math.Max(source.Y, firstSource.Y));
        }

        /// <summary>
        /// Returns the fraction of free space placed before the element: 0 for Left, 0.5 for
        /// Center, 1 for Right; any other value falls back to 0.
        /// </summary>
        public static float CalculateAlign(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Left:
                    return 0;
                case Alignment.Center:
                    return 0.5f;
                case Alignment.Right:
                    return 1;
            }
            return 0;
        }
    }
}
