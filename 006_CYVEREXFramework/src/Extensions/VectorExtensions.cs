using CYVEREX.Framework.Extensions;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Extensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Sign tells the side of the line: for start (0,0), end (1,0), point (0,1) this gives 1;
        /// zero means the point is on the line.
        /// </summary>
        public static float GetPointLocation(this Vector2 point, Vector2 lineStart, Vector2 lineEnd)
        {
            return
                (point.Y - lineStart.Y) * (lineEnd.X - lineStart.X) -
                (point.X - lineStart.X) * (lineEnd.Y - lineStart.Y);
        }


        /// <summary>
        /// Checks that the point lies on the inner side of every edge, seen along the triangle's
        /// normal; the test is strict, so points on an edge count as outside.
        /// </summary>
        public static bool IsInsideTriangle(this Vector3 point, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3)
        {
            return IsInsideEdges(point, vertex1, vertex2, vertex3);
        }

        private static bool IsInsideEdges(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            return Vector3.Dot(Vector3.Cross(b - a, p - a), n) > 0 &&
                   Vector3.Dot(Vector3.Cross(c - b, p - b), n) > 0 &&
                   Vector3.Dot(Vector3.Cross(a - c, p - c), n) > 0;
        }

        /// <summary>
        /// Same test as above, also returning the perimeter and the point's distances to the vertices.
        /// </summary>
        public static bool IsInsideTriangle(this Vector3 point, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3,
            out double perimeter, out double pointToV1Distance, out double pointToV2Distance, out double pointToV3Distance)
        {
            perimeter = Perimeter(vertex1, vertex2, vertex3);
            pointToV1Distance = Vector3.Distance(point, vertex1);
            pointToV2Distance = Vector3.Distance(point, vertex2);
            pointToV3Distance = Vector3.Distance(point, vertex3);

            return IsInsideEdges(point, vertex1, vertex2, vertex3);
        }

        public static double Perimeter(Vector3 vertex1, Vector3 vertex2, Vector3 vertex3)
        {
            return Vector3.Distance(vertex1, vertex2) + Vector3.Distance(vertex1, vertex3) + Vector3.Distance(vertex2, vertex3);
        }

        public static Point ToPoint(this Vector2 vector)
        {
            // The casts cut toward zero, so (-0.5, 1.9) becomes (0, 1), not a floored or rounded
            // value.
            return new Point((int)vector.X, (int)vector.Y);
        }
    }
}
