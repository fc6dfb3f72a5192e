using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Extensions
{
    public static class RectangleExtensions
    {
        /// <summary>
        /// The corner with the smallest coordinates, i.e. the top-left one.
        /// </summary>
        public static Point GetMinimumPoint(this Rectangle rectangle)
        {
            return new Point(rectangle.Left, rectangle.Top);
        }
    }
}
