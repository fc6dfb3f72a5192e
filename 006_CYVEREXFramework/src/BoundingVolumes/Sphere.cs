using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.BoundingVolumes
{
  /// <summary>
  ///   Represents a sphere.
  /// </summary>
  public class Sphere : BoundingVolume
  {
    /// <summary>
    ///   Backing store for the <see cref="Position" /> property.
    /// </summary>
    [NotNull]
    public static readonly DependencyProperty<Vector3> PositionProperty = DependencyProperty.Register<Vector3>("Position",
                                                                                                              typeof (Sphere),
                                                                                                              () => Vector3.Zero);

    /// <summary>
    ///   Backing store for the <see cref="Radius" /> property.
    /// </summary>
    [NotNull]
    public static readonly DependencyProperty<float> RadiusProperty = DependencyProperty.Register<float>("Radius",
                                                                                                         typeof (Sphere),
                                                                                                         () => 0.0f);

#pragma warning disable 0414
    [CanBeNull, UsedImplicitly] private DependencyPropertyValue<Vector3> _position;
    [CanBeNull, UsedImplicitly] private DependencyPropertyValue<float> _radius;
    // ReSharper disable once InconsistentNaming
    [NotNull] private BoundingSphere _sphere;
#pragma warning restore 0414

    /// <summary>
    /// The static constructor registers every pair with Sphere as the first operand. Plane appears
    /// in the Contains and Intersects tables but has no merge delegate.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
      Justification = "not only variables are being initialized here.")]
    static Sphere()
    {
      RegisterContainsDelegate<Sphere, Box>(ContainsBox);
      RegisterContainsDelegate<Sphere, Frustum>(ContainsFrustum);
      RegisterContainsDelegate<Sphere, Sphere>(ContainsSphere);
      RegisterContainsDelegate<Sphere, Ray>(ContainsRay);
      RegisterContainsDelegate<Sphere, Plane>(ContainsPlane);

      RegisterIntersectsDelegate<Sphere, Box>(IntersectsBox);
      RegisterIntersectsDelegate<Sphere, Frustum>(IntersectsFrustum);
      RegisterIntersectsDelegate<Sphere, Sphere>(IntersectsSphere);
      RegisterIntersectsDelegate<Sphere, Ray>(IntersectsRay);
      RegisterIntersectsDelegate<Sphere, Plane>(IntersectsPlane);

      RegisterMergeDelegate<Sphere, Box>(MergeBox);
      RegisterMergeDelegate<Sphere, Frustum>(MergeFrustum);
      RegisterMergeDelegate<Sphere, Sphere>(MergeSphere);
      RegisterMergeDelegate<Sphere, Ray>(MergeRay);
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="Sphere" /> class.
    /// </summary>
    /// <param name="center">The center of the sphere.</param>
    /// <param name="radius">The radius of the sphere.</param>
    public Sphere(Vector3 center, float radius)
    {
      // _sphere must be set before Initialize, which copies Center and Radius into the bindable
      // properties.
      _sphere = new BoundingSphere(center, radius);
      Initialize();
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="Sphere" /> class.
    /// </summary>
    /// <param name="sphere">The source.</param>
    private Sphere(BoundingSphere sphere)
    {
      // This constructor wraps an XNA sphere produced by the factory methods. Initialize then
      // mirrors it into the properties in the same way.
      _sphere = sphere;
      Initialize();
    }

    /// <summary>
    ///   Gets or sets the position.
    /// </summary>
    /// <value>The position.</value>
    public Vector3 Position
    {
      // These accessors read from the property values, which the coerce callbacks keep equal to
      // _sphere.
      get { return _position.Value; }
      set { _position.Value = value; }
    }

    /// <summary>
    ///   Gets or sets the radius.
    /// </summary>
    /// <value>The radius.</value>
    public float Radius
    {
      get { return _radius.Value; }
      set { _radius.Value = value; }
    }

    /// <summary>
    ///   Gets the XNA sphere.
    /// </summary>
    /// <returns>The XNA sphere.</returns>
    internal BoundingSphere GetBoundingSphere()
    {
      // The struct is returned by value, so callers cannot change this sphere through the result.
      return _sphere;
    }

    /// <summary>
    ///   Implements the operator ==.
    /// </summary>
    /// <param name="sphere1">The sphere1.</param>
    /// <param name="sphere2">The sphere2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==([NotNull] Sphere sphere1, [NotNull] Sphere sphere2)
    {
      // The object overload of Equals is used, so two null operands compare equal and a single
      // null compares unequal.
      return Equals(sphere1, sphere2);
    }

    /// <summary>
    ///   Implements the operator !=.
    /// </summary>
    /// <param name="sphere1">The sphere1.</param>
    /// <param name="sphere2">The sphere2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=([NotNull] Sphere sphere1, [NotNull] Sphere sphere2)
    {
      return !Equals(sphere1, sphere2);
    }

    /// <summary>
    ///   Creates a bounding sphere to contain the specified <see cref="Box" />.
    /// </summary>
    /// <param name="box">The box.</param>
    /// <param name="result">When the method completes, contains the newly constructed bounding sphere.</param>
    public static void CreateFromBoundingBox([NotNull] ref Box box, [NotNull] out Sphere result)
    {
      // The ref and out overloads only wrap the value-returning versions. They always allocate a
      // new Sphere.
      result = CreateFromBoundingBox(box);
    }

    /// <summary>
    ///   Creates a bounding sphere to contain the specified box.
    /// </summary>
    /// <param name="box">The box.</param>
    /// <returns>The newly constructed bounding sphere.</returns>
    [NotNull]
    public static Sphere CreateFromBoundingBox([NotNull] Box box)
    {
      // The result is the sphere that encloses the box's axis-aligned bounds, built by XNA.
      return new Sphere(BoundingSphere.CreateFromBoundingBox(box.GetBounds()));
    }

    /// <summary>
    ///   Creates a bounding sphere to contain the specified <see cref="Frustum" />.
    /// </summary>
    /// <param name="frustum">The frustum.</param>
    /// <returns>When the method completes, contains the newly constructed bounding sphere.</returns>
    [NotNull]
    public static Sphere CreateFromFrustum([NotNull] Frustum frustum)
    {
      return new Sphere(BoundingSphere.CreateFromFrustum(frustum.XnaBoundingFrustum));
    }

    /// <summary>
    ///   Creates a bounding sphere which contains the specified array of points.
    /// </summary>
    /// <param name="points">The points to be contained within the BoundingSphere.</param>
    /// <returns>The newly constructed bounding sphere.</returns>
    [NotNull]
    public static Sphere CreateFromPoints([NotNull] IEnumerable<Vector3> points)
    {
      // The points are handed straight to XNA, which rejects an empty sequence.
      return new Sphere(BoundingSphere.CreateFromPoints(points));
    }

    /// <summary>
    ///   Creates a new bounding sphere which contains the two specified spheres.
    /// </summary>
    /// <param name="original">The original bounding sphere.</param>
    /// <param name="additional">The additional bounding sphere.</param>
    /// <param name="result">The resulting bounding sphere.</param>
    public static void CreateMerged([NotNull] ref Sphere original, [NotNull] ref Sphere additional, [NotNull] out Sphere result)
    {
      result = CreateMerged(original, additional);
    }

    /// <summary>
    ///   Creates a new bounding sphere which contains the two specified spheres.
    /// </summary>
    /// <param name="original">The original bounding sphere.</param>
    /// <param name="additional">The additional bounding sphere.</param>
    /// <returns>The resulting bounding sphere.</returns>
    [NotNull]
    public static Sphere CreateMerged([NotNull] Sphere original, [NotNull] Sphere additional)
    {
      // Both inputs are read as copies and a new Sphere is returned, so neither operand is
      // changed.
      return new Sphere(BoundingSphere.CreateMerged(original.GetBoundingSphere(), additional.GetBoundingSphere()));
    }

    /// <summary>
    ///   Tests whether the point is contained by this instance.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <returns>The result of the test.</returns>
    public ContainmentType Contains(Vector3 point)
    {
      // The test runs against the XNA sphere. A point exactly on the surface counts as Intersects,
      // not Contains.
      return _sphere.Contains(point);
    }

    /// <summary>
    ///   Tests whether the point is contained by this instance.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="result">The result of the test.</param>
    public void Contains(ref Vector3 point, out ContainmentType result)
    {
      _sphere.Contains(ref point, out result);
    }

    /// <summary>
    ///   Determines whether the specified <see cref="System.Object" /> is equal to this instance.
    /// </summary>
    /// <param name="other">The <see cref="System.Object" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals([CanBeNull] Sphere other)
    {
      if (ReferenceEquals(this, other))
        return true;

      // Equality compares only the XNA sphere (center and radius), which matches GetHashCode.
      if (other != null)
        return _sphere.Equals(other.GetBoundingSphere());

      return false;
    }

    /// <summary>
    ///   Determines whether the specified <see cref="System.Object" /> is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals([NotNull] object obj)
    {
      // A non-Sphere object turns into null through the "as" cast, so the comparison returns
      // false.
      return Equals(obj as Sphere);
    }

    /// <summary>
    ///   Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    ///   A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    public override int GetHashCode()
    {
      return _sphere.GetHashCode();
    }

    /// <summary>
    ///   Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    ///   A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return _sphere.ToString();
    }

    /// <summary>
    ///   Returns a sphere which can contain a transformed instance.
    /// </summary>
    /// <param name="matrix">The transformation matrix.</param>
    /// <returns>A bounding sphere which can contain a transformed instance.</returns>
    public Sphere Transform(Matrix matrix)
    {
      // A new Sphere is returned and this instance is unchanged. With non-uniform scaling, XNA
      // grows the radius by the largest axis scale, so the result may be larger than the exact
      // shape.
      return new Sphere(_sphere.Transform(matrix));
    }

    /// <summary>
    ///   Returns a sphere which can contain a transformed instance.
    /// </summary>
    /// <param name="matrix">The transformation matrix.</param>
    /// <param name="result">When the method completes, contains a sphere which can contain a transformed instance.</param>
    public void Transform(ref Matrix matrix, [NotNull] out Sphere result)
    {
      result = Transform(matrix);
    }

    /// <summary>
    ///   Defines the box containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsBox([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // Unlike the ray, a sphere can report Contains, Intersects or Disjoint, because XNA performs
      // a full volume test here.
      return ((Sphere) a).GetBoundingSphere().Contains(((Box) b).GetBounds());
    }

    /// <summary>
    ///   Defines the frustum containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsFrustum([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return ((Sphere) a).GetBoundingSphere().Contains(((Frustum) b).XnaBoundingFrustum);
    }

    /// <summary>
    ///   Defines the plane containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsPlane([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // Only a true crossing counts. A sphere lying fully in front of or behind the plane is
      // reported as Disjoint.
      return IntersectsPlane(a, b) ? ContainmentType.Intersects : ContainmentType.Disjoint;
    }

    /// <summary>
    ///   Defines the ray containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsRay([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // This delegates to IntersectsRay, so the result ignores the ray's Length.
      return IntersectsRay(a, b) ? ContainmentType.Intersects : ContainmentType.Disjoint;
    }

    /// <summary>
    ///   Defines the sphere containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsSphere([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return ((Sphere) a).GetBoundingSphere().Contains(((Sphere) b).GetBoundingSphere());
    }

    /// <summary>
    ///   Defines the box intersection test method.
    /// </summary>
    [NotNull]
    private static bool IntersectsBox(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      return ((Sphere) a).GetBoundingSphere().Intersects(((Box) b).GetBounds());
    }

    /// <summary>
    ///   Defines the frustum intersection test method.
    /// </summary>
    [NotNull]
    private static bool IntersectsFrustum(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      return ((Frustum) b).XnaBoundingFrustum.Intersects(((Sphere) a).GetBoundingSphere());
    }

    /// <summary>
    ///   Defines the plane intersection test method.
    /// </summary>
    [NotNull]
    private static bool IntersectsPlane(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      // PlaneIntersectionType has three values, and both Front and Back map to false here.
      return ((Sphere) a).GetBoundingSphere().Intersects(((Plane) b).ToXnaPlane()) == PlaneIntersectionType.Intersecting;
    }

    /// <summary>
    ///   Defines the ray intersection test method.
    /// </summary>
    [NotNull]
    private static bool IntersectsRay(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      // This treats the ray as infinite: any hit along it counts, regardless of Length. That
      // differs from Ray.IntersectsSphere, which limits the hit to Length.
      return ((Sphere) a).GetBoundingSphere().Intersects(((Ray) b).XnaRay).HasValue;
    }

    /// <summary>
    ///   Defines the sphere intersection test method.
    /// </summary>
    [NotNull]
    private static bool IntersectsSphere(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      return ((Sphere) a).GetBoundingSphere().Intersects(((Sphere) b).GetBoundingSphere());
    }

    [NotNull]
    private static BoundingVolume MergeBox([NotNull] BoundingVolume a, [NotNull] BoundingVolume b)
    {
      // The box is first converted to its enclosing sphere, so the merged result is always a
      // Sphere.
      return CreateMerged(((Sphere) a), CreateFromBoundingBox((Box) b));
    }

    [NotNull]
    private static BoundingVolume MergeFrustum([NotNull] BoundingVolume a, [NotNull] BoundingVolume b)
    {
      return CreateMerged(((Sphere) a), CreateFromFrustum((Frustum) b));
    }

    [NotNull]
    private static BoundingVolume MergeRay([NotNull] BoundingVolume a, [NotNull] BoundingVolume b)
    {
      // The ray's two corner points become a sphere, which is then merged with this one.
      return CreateMerged(((Sphere) a), CreateFromPoints(((Ray) b).GetCorners()));
    }

    [NotNull]
    private static BoundingVolume MergeSphere([NotNull] BoundingVolume a, [NotNull] BoundingVolume b)
    {
      // Merging two spheres always produces a new Sphere, and both operands stay unchanged.
      return CreateMerged(((Sphere) a), ((Sphere) b));
    }

    /// <summary>
    ///   Initializes this instance.
    /// </summary>
    private void Initialize()
    {
      // The property values are fetched before the setters below, which dereference them.
      _position = GetDependencyPropertyValue<Vector3>(PositionProperty);
      _radius = GetDependencyPropertyValue<float>(RadiusProperty);

      // These assignments run before the callbacks are attached, so construction does not raise
      // OnChanged.
      Position = _sphere.Center;
      Radius = _sphere.Radius;

      // After this point, writes to Position and Radius are copied into _sphere. This keeps the
      // queries above consistent with the properties.
      _position.AddCoerceCallback(OnPositionChanged);
      _radius.AddCoerceCallback(OnRadiusChanged);
    }

    /// <summary>
    ///   Handles a change of the <see cref="_position" /> value.
    /// </summary>
    private void OnPositionChanged([NotNull] ref Vector3 value)
    {
      // _sphere is a struct field, so it is updated in place. Copies already returned by
      // GetBoundingSphere keep their old values.
      _sphere.Center = value;
      OnChanged();
    }

    /// <summary>
    ///   Handles a change of the <see cref="_radius" /> value.
    /// </summary>
    private void OnRadiusChanged(ref float value)
    {
      // No check is made on the value here, so a negative radius is stored as given.
      _sphere.Radius = value;
      OnChanged();
    }
  }
}
