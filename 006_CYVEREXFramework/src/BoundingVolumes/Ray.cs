using System;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.BoundingVolumes
{
  /// <summary>
  ///   Represents a ray used for intersection tests.
  /// </summary>
  public class Ray : BoundingVolume
  {
    /// <summary>
    ///   Backing store for the <see cref="Direction" /> property.
    /// </summary>
    [NotNull]
    public static readonly DependencyProperty<Vector3> DirectionProperty = DependencyProperty.Register<Vector3>("Direction", typeof (Ray));

    /// <summary>
    ///   Backing store for the <see cref="Length" /> property.
    /// </summary>
    [NotNull]
    public static readonly DependencyProperty<float> LengthProperty = DependencyProperty.Register<float>("Length",
                                                                                                         typeof (Ray),
                                                                                                         () => 1.0f);

    /// <summary>
    ///   Backing store for the <see cref="Position" /> property.
    /// </summary>
    [NotNull]
    public static readonly DependencyProperty<Vector3> PositionProperty = DependencyProperty.Register<Vector3>("Position", typeof (Ray));

#pragma warning disable 0414
    [CanBeNull, UsedImplicitly] private DependencyPropertyValue<Vector3> _direction;
    [CanBeNull, UsedImplicitly] private DependencyPropertyValue<float> _length;
    [CanBeNull, UsedImplicitly] private DependencyPropertyValue<Vector3> _position;
    // ReSharper disable once InconsistentNaming
    [NotNull] private Microsoft.Xna.Framework.Ray _ray;
#pragma warning restore 0414

    /// <summary>
    /// The static constructor fills the per-pair dispatch tables of BoundingVolume. Each pair is
    /// registered once with Ray as the first operand, so a Ray-versus-X query reaches the delegates
    /// below.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
      Justification = "not only variables are being initialized here.")]
    static Ray()
    {
      // Every Contains delegate for a ray returns only Intersects or Disjoint, never Contains. A
      // ray has no interior, so it cannot enclose another volume.
      RegisterContainsDelegate<Ray, Box>(ContainsBox);
      RegisterContainsDelegate<Ray, Frustum>(ContainsFrustum);
      RegisterContainsDelegate<Ray, Sphere>(ContainsSphere);
      RegisterContainsDelegate<Ray, Ray>(ContainsRay);
      RegisterContainsDelegate<Ray, Plane>(ContainsPlane);

      // The Intersects delegates limit the XNA ray, which is infinite, to the segment of Length. A
      // hit counts only if its distance is below Length.
      RegisterIntersectsDelegate<Ray, Box>(IntersectsBox);
      RegisterIntersectsDelegate<Ray, Frustum>(IntersectsFrustum);
      RegisterIntersectsDelegate<Ray, Sphere>(IntersectsSphere);
      RegisterIntersectsDelegate<Ray, Ray>(IntersectsRay);
      RegisterIntersectsDelegate<Ray, Plane>(IntersectsPlane);

      // No Plane merge is registered here, so the order of these calls carries no meaning.
      RegisterMergeDelegate<Ray, Box>(MergeBox);
      RegisterMergeDelegate<Ray, Frustum>(MergeFrustum);
      RegisterMergeDelegate<Ray, Sphere>(MergeSphere);
      RegisterMergeDelegate<Ray, Ray>(MergeRay);
      RegisterMergeDelegate<Ray, Plane>(MergePlane);
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="Ray" /> class.
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="direction">The direction.</param>
    /// <param name="length">The length.</param>
    public Ray([NotNull] Vector3 position, [NotNull] Vector3 direction, float length)
    {
      // _ray must be built before Initialize, because Initialize copies its position and direction
      // into the bindable properties.
      _ray = new Microsoft.Xna.Framework.Ray(position, direction);
      // Length is assigned after Initialize. The length coerce callback is already attached by
      // then, so this assignment raises OnChanged.
      Initialize();
      Length = length;
    }

    /// <summary>
    ///   Gets or sets the direction.
    /// </summary>
    /// <value>The direction.</value>
    public Vector3 Direction
    {
      // _direction is null until Initialize runs. These accessors are therefore usable only once
      // construction has reached that point.
      get { return _direction.Value; }
      set { _direction.Value = value; }
    }

    /// <summary>
    ///   Gets or sets the length.
    /// </summary>
    /// <value>The length.</value>
    public float Length
    {
      get { return _length.Value; }
      set { _length.Value = value; }
    }

    /// <summary>
    ///   Gets or sets the position.
    /// </summary>
    /// <value>The position.</value>
    public Vector3 Position
    {
      get { return _position.Value; }
      set { _position.Value = value; }
    }

    /// <summary>
    ///   Gets the underlying XNA ray.
    /// </summary>
    /// <value>The XNA ray.</value>
    public Microsoft.Xna.Framework.Ray XnaRay
    {
      // XnaRay returns a copy of the struct. Changing the copy leaves this ray untouched; use
      // Position and Direction instead.
      get { return _ray; }
    }

    /// <summary>
    ///   Implements the operator ==.
    /// </summary>
    /// <param name="ray1">The ray1.</param>
    /// <param name="ray2">The ray2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==([NotNull] Ray ray1, [NotNull] Ray ray2)
    {
      // The object overload of Equals is used here, so two null operands compare equal and a
      // single null compares unequal.
      return Equals(ray1, ray2);
    }

    /// <summary>
    ///   Implements the operator !=.
    /// </summary>
    /// <param name="ray1">The ray1.</param>
    /// <param name="ray2">The ray2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=([NotNull] Ray ray1, [NotNull] Ray ray2)
    {
      return !Equals(ray1, ray2);
    }

    /// <summary>
    ///   Determines whether the specified <see cref="System.Object" /> is equal to this instance.
    /// </summary>
    /// <param name="other">The <see cref="System.Object" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals([CanBeNull] Ray other)
    {
      if (ReferenceEquals(this, other))
        return true;

      // Equality takes both the XNA ray (position and direction) and Length. GetHashCode combines
      // the same parts, so equal rays hash alike.
      if (other != null)
        return _ray.Equals(other._ray) && Length == other.Length;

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
      // A non-Ray object turns into null through the "as" cast, so the comparison returns false.
      return Equals(obj as Ray);
    }

    /// <summary>
    ///   Gets the corners of the ray.
    /// </summary>
    /// <returns><see cref="Vector3" />[2] containing the corners.</returns>
    public Vector3[] GetCorners()
    {
      // The second point is scaled to Length after normalizing. If the vector is zero, Normalize
      // leaves NaN components.
      var direction = _ray.Direction;
      direction.Normalize();

      // The array always holds exactly two points, and the merge methods build boxes and spheres
      // from them.
      var rayCorners = new Vector3[2];
      rayCorners[0] = _ray.Position;
      rayCorners[1] = _ray.Position + direction*Length;
      return rayCorners;
    }

    /// <summary>
    ///   Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    ///   A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    public override int GetHashCode()
    {
      // The two hashes are simply added. Overflow wraps in the default unchecked context.
      return _ray.GetHashCode() + Length.GetHashCode();
    }

    /// <summary>
    ///   Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    ///   A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      // The text shows only position and direction; Length does not appear in it.
      return _ray.ToString();
    }

    /// <summary>
    ///   Defines the box containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsBox([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // A miss makes XNA return null. The lifted "<" on a null value is false, so a miss yields
      // Disjoint.
      return ((Ray) a).XnaRay.Intersects(((Box) b).GetBounds()) < ((Ray) a).Length ? ContainmentType.Intersects : ContainmentType.Disjoint;
    }

    /// <summary>
    ///   Defines the frustum containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsFrustum([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return ((Frustum) b).XnaBoundingFrustum.Intersects(((Ray) a).XnaRay) < ((Ray) a).Length
               ? ContainmentType.Intersects
               : ContainmentType.Disjoint;
    }

    /// <summary>
    ///   Defines the plane containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsPlane([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return ((Ray) a).XnaRay.Intersects(((Plane) b).ToXnaPlane()) < ((Ray) a).Length ? ContainmentType.Intersects : ContainmentType.Disjoint;
    }

    /// <summary>
    ///   Defines the ray containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsRay([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // This delegates to IntersectsRay, so it behaves exactly as that method does.
      return IntersectsRay(a, b) ? ContainmentType.Intersects : ContainmentType.Disjoint;
    }

    /// <summary>
    ///   Defines the sphere containment test method.
    /// </summary>
    [NotNull]
    private static ContainmentType ContainsSphere([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return ((Ray) a).XnaRay.Intersects(((Sphere) b).GetBoundingSphere()) < ((Ray) a).Length ? ContainmentType.Intersects : ContainmentType.Disjoint;
    }

    /// <summary>
    /// Ray and Box merging is handed to the box by merging in reverse order, so the box decides the
    /// shape of the result.
    /// </summary>
    [NotNull]
    private static BoundingVolume MergeBox([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return b.Merge(a);
    }

    [NotNull]
    private static BoundingVolume MergeFrustum([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // The ray is first turned into a box around its two corner points, and that box is then
      // merged with the frustum.
      return Box.CreateFromPoints(((Ray) a).GetCorners()).Merge(b);
    }

    [NotNull]
    private static BoundingVolume MergePlane([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return Box.CreateFromPoints(((Ray) a).GetCorners()).Merge(b);
    }

    [NotNull]
    private static BoundingVolume MergeRay([NotNull] BoundingVolume a, BoundingVolume b)
    {
      return Box.CreateFromPoints(((Ray) a).GetCorners()).Merge(b);
    }

    [NotNull]
    private static BoundingVolume MergeSphere([NotNull] BoundingVolume a, BoundingVolume b)
    {
      // As with boxes, the sphere's own merge logic builds the result.
      return b.Merge(a);
    }

    [NotNull]
    private static bool IntersectsBox(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      var ray = (Ray) a;

      var intersection = ray.XnaRay.Intersects(((Box) b).GetBounds());
      float length = ray.Length;
      // The lifted comparison is already false for null, so a miss returns false. A hit at exactly
      // Length also counts as no intersection.
      return intersection < length && intersection != null;
    }

    [NotNull]
    private static bool IntersectsFrustum(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      var ray = (Ray) a;

      float? intersection = ((Frustum) b).XnaBoundingFrustum.Intersects(ray.XnaRay);
      float length = ray.Length;
      return intersection < length && intersection != null;
    }

    [NotNull]
    private static bool IntersectsPlane(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      var ray = (Ray) a;

      // XNA reports a hit only where the infinite ray meets the plane in front of its origin. That
      // distance is then tested against Length.
      float? intersection = ray.XnaRay.Intersects(((Plane) b).ToXnaPlane());
      float length = ray.Length;
      return intersection < length && intersection != null;
    }

    [NotNull]
    private static bool IntersectsRay(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      throw new NotImplementedException(ResourceStrings.GetString(-468150214));
    }

    [NotNull]
    private static bool IntersectsSphere(BoundingVolume a, [NotNull] BoundingVolume b)
    {
      var ray = (Ray) a;

      // A ray that starts inside the sphere gets a distance of 0 from XNA, which is below any
      // positive Length.
      float? intersection = ray.XnaRay.Intersects(((Sphere) b).GetBoundingSphere());
      float length = ray.Length;
      return intersection < length && intersection != null;
    }

    /// <summary>
    ///   Initializes this instance.
    /// </summary>
    private void Initialize()
    {
      // The property values are fetched first, because the setters below dereference them.
      _position = GetDependencyPropertyValue<Vector3>(PositionProperty);
      _direction = GetDependencyPropertyValue<Vector3>(DirectionProperty);
      _length = GetDependencyPropertyValue<float>(LengthProperty);

      // These assignments run before the coerce callbacks are attached. They mirror _ray into the
      // properties without triggering OnChanged.
      Position = _ray.Position;
      Direction = _ray.Direction;

      // From here on, each property write goes through a callback that copies the value into _ray.
      // This keeps the struct and the properties in sync.
      _position.AddCoerceCallback(OnPositionChanged);
      _direction.AddCoerceCallback(OnDirectionChanged);
      _length.AddCoerceCallback(OnLengthChanged);
    }

    /// <summary>
    ///   Handles a change of the <see cref="_position" /> value.
    /// </summary>
    private void OnPositionChanged([NotNull] ref Vector3 value)
    {
      // _ray is a struct field, so it is updated in place here. Any copy of it taken earlier keeps
      // the old value.
      _ray.Position = value;
      OnChanged();
    }

    /// <summary>
    ///   Handles a change of the <see cref="_direction" /> value.
    /// </summary>
    private void OnDirectionChanged([NotNull] ref Vector3 value)
    {
      _ray.Direction = value;
      OnChanged();
    }

    /// <summary>
    ///   Handles a change of the <see cref="_length" /> value.
    /// </summary>
    private void OnLengthChanged(ref float value)
    {
      // Length is stored only in the property and not in _ray, so this callback just raises the
      // change notification.
      OnChanged();
    }
  }
}
