/*
 * Converts an integer Point to a Vector2 with the same X and Y.
 */
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Extensions
{
    public static class PointExtensions
    {
        public static Vector2 ToVector(this Point point)
        {
            return new Vector2(point.X, point.Y);
        }
    }
}
