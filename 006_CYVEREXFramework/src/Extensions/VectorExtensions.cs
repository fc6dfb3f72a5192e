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
        /// Compares the sum of the point's distances to the vertices with the perimeter; the test
        /// is strict, so equal totals count as outside.
        /// </summary>
        public static bool IsInsideTriangle(this Vector3 point, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3)
        {
            return (Vector3.Distance(point, vertex1) +
                Vector3.Distance(point, vertex2) +
                   Vector3.Distance(point, vertex3)) < Perimeter(vertex1, vertex2, vertex3);
        }

        /// <summary>
        /// Same test as above, also returning the distances it used.
        /// </summary>
        public static bool IsInsideTriangle(this Vector3 point, Vector3 vertex1, Vector3 vertex2, Vector3 vertex3,
            out double perimeter, out double pointToV1Distance, out double pointToV2Distance, out double pointToV3Distance)
        {
            perimeter = Perimeter(vertex1, vertex2, vertex3);
            pointToV1Distance = Vector3.Distance(point, vertex1);
            pointToV2Distance = Vector3.Distance(point, vertex2);
            pointToV3Distance = Vector3.Distance(point, vertex3);

            return pointToV1Distance + pointToV2Distance + pointToV3Distance < perimeter;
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
