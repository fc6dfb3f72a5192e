/*
 * Holds a closed polygon as an ordered point array and tests points against its edges. Translate
 * and Scale move the points, then refresh the cached last point and the bounds that the other
 * members read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

using global::CYVEREX.Framework.Extensions;

internal sealed class Polygon
{
    private Vector2[] m_Points;
    private Vector2 m_LastPoint;
    private Rectangle m_Bounds;

    /// <summary>
    /// Copies the points into a new array. An empty sequence makes Last() throw
    /// InvalidOperationException.
    /// </summary>
    public Polygon([NotNull] IEnumerable<Vector2> points)
    {
        this.m_Points = points.ToArray();
        this.m_LastPoint = this.m_Points.Last();
        this.ResetBounds();
    }

    /// <summary>
    /// The wrapper views the current array. Later Translate edits show through it, but Scale
    /// replaces the array, so a wrapper taken earlier keeps the unscaled points.
    /// </summary>
    [NotNull]
    public ReadOnlyCollection<Vector2> GetPoints()
    {
        return new ReadOnlyCollection<Vector2>(this.m_Points);
    }

    public Rectangle GetBounds()
    {
        return this.m_Bounds;
    }

    private void SetLocalSpaceBounds(Rectangle rectangle)
    {
        this.m_Bounds = rectangle;
    }

    /// <summary>
    /// Checks the closing edge (last to first) first, then stops at the first edge where
    /// GetPointLocation is negative and writes that edge's endpoints into the refs. The refs stay
    /// unchanged when true is returned.
    /// </summary>
    public bool IsInsidePolygon(Vector2 point, ref Vector2 edgePointA, ref Vector2 edgePointB)
    {
        if (point.GetPointLocation(this.m_LastPoint, this.m_Points[0]) < 0) // Last->first
        {
            edgePointA = this.m_LastPoint;
            edgePointB = this.m_Points[0];
            return false;
        }

        for (int index = 0; index < this.m_Points.Length - 1; index++)
        {
            if (point.GetPointLocation(this.m_Points[index], this.m_Points[index + 1]) < 0)
            {
                edgePointA = this.m_Points[index];
                edgePointB = this.m_Points[index + 1];
                return false;
            }
        }

        return true;
    }

    public void Translate(float x, float y)
    {
        Vector2 center = new Vector2(x, y);
        for (int i = 0; i < this.m_Points.Length; i++)
        {
            this.m_Points[i] += center;
        }

        this.m_LastPoint = this.m_Points.Last();
        this.ResetBounds();
    }

    public void ScaleUniform(float scale)
    {
        this.Scale(scale, scale);
    }
    
    /// <summary>
    /// Scales about the fixed point (400, 240): with scale 2, (500, 240) becomes (100, 0), then
    /// (200, 0), then (600, 240).
    /// </summary>
    public void Scale(float scaleX, float scaleY)
    {
        Matrix scaleMatrix = Matrix.CreateScale(scaleX, scaleY, 1);
        List<Vector2> transformedPoints = this.m_Points.ToList();
        Vector2 screenCenter = new Vector2(400f, 240f);
        for (int i = 0; i < transformedPoints.Count; i++)
        {
            Vector2 transformed = transformedPoints[i];
            transformed = transformed - screenCenter;
            transformed = Vector2.Transform(transformed, scaleMatrix);
            transformed += screenCenter;
            transformedPoints[i] = transformed;
        }

        this.m_Points = transformedPoints.ToArray();
        this.m_LastPoint = this.m_Points.Last();
        this.ResetBounds();
    }

    /// <summary>
    /// Casts truncate toward zero: X from 1.5 to 4.2 gives X = 1 and width (int)2.7 = 2, so the
    /// rectangle stops at 3.
    /// </summary>
    private void ResetBounds()
    {
        float x = this.m_Points.Min(p => p.X);
        float maxX = this.m_Points.Max(p => p.X);
        float y = this.m_Points.Min(p => p.Y);
        float maxY = this.m_Points.Max(p => p.Y);
        this.SetLocalSpaceBounds(new Rectangle((int)x, (int)y, (int)(maxX - x), (int)(maxY - y)));
    }
}
