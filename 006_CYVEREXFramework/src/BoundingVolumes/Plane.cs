/*
 * Wraps an XNA plane as a bounding volume whose Normal, Distance and Size are dependency
 * properties kept in step with the wrapped plane. The static constructor registers per-type
 * handlers so containment, intersection and merge queries against boxes, frustums, spheres, rays
 * and planes dispatch here. Setting Normal or Distance writes through coerce callbacks into the
 * XNA plane, while operations that change the XNA plane directly copy its values back into the
 * properties with a flag set so the write does not loop. Size is stored only as a property; it
 * takes part in equality and hashing but not in any geometric test.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.BoundingVolumes {
	public class Plane : BoundingVolume {
		public static readonly DependencyProperty<float> DistanceProperty = DependencyProperty.Register<float>("Distance", typeof (Plane));
		public static readonly DependencyProperty<Vector3> NormalProperty = DependencyProperty.Register<Vector3>("Normal", typeof (Plane));
		public static readonly DependencyProperty<float> SizeProperty = DependencyProperty.Register<float>("Size", typeof (Plane), () => 1.0f);
		private DependencyPropertyValue<float> distance;
		/// <summary>
		/// True while the XNA plane's values are being copied into the properties, telling the
		/// coerce callbacks not to write them back.
		/// </summary>
		private bool inChanging;
		private DependencyPropertyValue<Vector3> normal;
		/// <summary>
		/// The geometry itself; every test, dot product and transform reads this, not the
		/// dependency properties.
		/// </summary>
		private Microsoft.Xna.Framework.Plane plane;
		private DependencyPropertyValue<float> size;

		/// <summary>
		/// Runs once per type, so the handlers exist before any query on a Plane; plane–plane and
		/// plane–ray containment route through the intersection handlers below.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "not only variables are being initialized here.")]
		static Plane() {
			RegisterContainsDelegate<Plane, Box>(ContainsBox);
			RegisterContainsDelegate<Plane, Frustum>(ContainsFrustum);
			RegisterContainsDelegate<Plane, Sphere>(ContainsSphere);
			RegisterContainsDelegate<Plane, Ray>(ContainsRay);
			RegisterContainsDelegate<Plane, Plane>(ContainsPlane);
			RegisterIntersectsDelegate<Plane, Box>(IntersectsBox);
			RegisterIntersectsDelegate<Plane, Frustum>(IntersectsFrustum);
			RegisterIntersectsDelegate<Plane, Sphere>(IntersectsSphere);
			RegisterIntersectsDelegate<Plane, Ray>(IntersectsRay);
			RegisterIntersectsDelegate<Plane, Plane>(IntersectsPlane);
			RegisterMergeDelegate<Plane, Box>(MergeBox);
			RegisterMergeDelegate<Plane, Sphere>(MergeSphere);
		}

		public Plane() {
			inChanging = false;
			plane = new Microsoft.Xna.Framework.Plane();
			// BindProperties must follow the plane assignment because it copies the plane's normal
			// and distance into the properties.
			BindProperties();
		}

		public Plane(Vector3 point1, Vector3 point2, Vector3 point3, float size) {
			inChanging = false;
			plane = new Microsoft.Xna.Framework.Plane(point1, point2, point3);
			BindProperties();
			// Size is set only after BindProperties, which is what fetches the size property value
			// this setter writes to.
			Size = size;
		}

		public Plane(Vector4 value, float size) {
			inChanging = false;
			plane = new Microsoft.Xna.Framework.Plane(value);
			BindProperties();
			Size = size;
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "d", Justification = "It's OK here.")]
		public Plane(Vector3 normal, float d, float size) {
			inChanging = false;
			plane = new Microsoft.Xna.Framework.Plane(normal, d);
			BindProperties();
			Size = size;
		}

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "b", Justification = "It's OK here.")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "c", Justification = "It's OK here.")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "d", Justification = "It's OK here.")]
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "a", Justification = "It's OK here.")]
		public Plane(float a, float b, float c, float d, float size) {
			inChanging = false;
			plane = new Microsoft.Xna.Framework.Plane(a, b, c, d);
			BindProperties();
			Size = size;
		}

		/// <summary>
		/// Used by the static helpers to wrap an XNA result; Size is not set here, so it stays at
		/// the property's starting value.
		/// </summary>
		internal Plane(Microsoft.Xna.Framework.Plane a) {
			inChanging = false;
			plane = a;
			BindProperties();
		}

		public float Distance {
			get { return distance.Value; }
			set { distance.Value = value; }
		}

		public Vector3 Normal {
			get { return normal.Value; }
			set { normal.Value = value; }
		}

		public float Size {
			get { return size.Value; }
			set { size.Value = value; }
		}

		internal Microsoft.Xna.Framework.Plane ToXnaPlane() {
			return plane;
		}

		public static bool operator ==([NotNull] Plane plane1, [NotNull] Plane plane2) {
			return Equals(plane1, plane2);
		}

		public static bool operator !=([NotNull] Plane plane1, [NotNull] Plane plane2) {
			return !Equals(plane1, plane2);
		}

		public static void Normalize([NotNull] ref Plane value, [NotNull] out Plane result) {
			result = Normalize(value);
		}

		public static Plane Normalize([NotNull] Plane value) {
			// Returns a new Plane built from the XNA result, so the input is left as is and the
			// result does not carry over its Size.
			return new Plane(Microsoft.Xna.Framework.Plane.Normalize(value.ToXnaPlane()));
		}

		public static void Transform([NotNull] ref Plane plane, ref Quaternion rotation, [NotNull] out Plane result) {
			result = Transform(plane, rotation);
		}

		public static Plane Transform([NotNull] Plane plane, Quaternion rotation) {
			return new Plane(Microsoft.Xna.Framework.Plane.Transform(plane.ToXnaPlane(), rotation));
		}

		public static void Transform([NotNull] ref Plane plane, ref Matrix matrix, [NotNull] out Plane result) {
			result = Transform(plane, matrix);
		}

		public static Plane Transform([NotNull] Plane plane, Matrix matrix) {
			return new Plane(Microsoft.Xna.Framework.Plane.Transform(plane.ToXnaPlane(), matrix));
		}

		public float Dot(Vector4 value) {
			return plane.Dot(value);
		}

		public void Dot(ref Vector4 value, out float result) {
			plane.Dot(ref value, out result);
		}

		public float DotCoordinate(Vector3 value) {
			return plane.DotCoordinate(value);
		}

		public void DotCoordinate(ref Vector3 value, out float result) {
			plane.DotCoordinate(ref value, out result);
		}

		public float DotNormal(Vector3 value) {
			return plane.DotNormal(value);
		}

		public void DotNormal(ref Vector3 value, out float result) {
			plane.DotNormal(ref value, out result);
		}

		/// <summary>
		/// Equal when the XNA plane components and Size both match; a null argument gives false.
		/// </summary>
		public bool Equals([CanBeNull] Plane other) {
			if (ReferenceEquals(this, other)) {
				return true;
			}

			if (other != null) {
				if (plane.Equals(other.plane)) {
					return Size.Equals(other.Size);
				}
				return false;
			}

			return false;
		}

		public override bool Equals([NotNull] object obj) {
			return Equals(obj as Plane);
		}

		public override int GetHashCode() {
			// Sum of both hash codes, consistent with Equals comparing exactly these two parts.
			return plane.GetHashCode() + Size.GetHashCode();
		}

		public void Normalize() {
			// Changes the XNA plane in place, so its new normal and distance must be copied back
			// into the properties.
			plane.Normalize();
			OnPropertiesChanged();
		}

		public override string ToString() {
			return plane.ToString();
		}

		[NotNull]
		private static ContainmentType ContainsBox([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return Convert(((Plane)volume).ToXnaPlane().Intersects(((Box)other).GetBounds()));
		}

		[NotNull]
		private static ContainmentType ContainsFrustum([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return Convert(((Plane)volume).ToXnaPlane().Intersects(((Frustum)other).XnaBoundingFrustum));
		}

		[NotNull]
		private static ContainmentType ContainsPlane([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return IntersectsPlane(volume, other) ? ContainmentType.Intersects : ContainmentType.Disjoint;
		}

		[NotNull]
		private static ContainmentType ContainsRay([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return IntersectsRay(volume, other) ? ContainmentType.Intersects : ContainmentType.Disjoint;
		}

		[NotNull]
		private static ContainmentType ContainsSphere([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return Convert(((Plane)volume).ToXnaPlane().Intersects(((Sphere)other).GetBoundingSphere()));
		}

		/// <summary>
		/// Maps a plane test to containment with the back half-space as the inside. For example,
		/// normal (0,1,0) and D 0 against a sphere at (0,-5,0) with radius 1 gives a signed
		/// distance of -5, below -1, so Back and thus Contains; at (0,5,0) it is Front and
		/// Disjoint.
		/// </summary>
		private static ContainmentType Convert(PlaneIntersectionType value) {
			switch (value) {
				case PlaneIntersectionType.Back:
					return ContainmentType.Contains;
				case PlaneIntersectionType.Front:
					return ContainmentType.Disjoint;
				default:
					return ContainmentType.Intersects;
			}
		}

		/// <summary>
		/// Only a straddling result counts; a box wholly on either side is not an intersection.
		/// </summary>
		[NotNull]
		private static bool IntersectsBox([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return ((Plane)volume).ToXnaPlane().Intersects(((Box)other).GetBounds()) == PlaneIntersectionType.Intersecting;
		}

		[NotNull]
		private static bool IntersectsFrustum([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return ((Plane)volume).ToXnaPlane().Intersects(((Frustum)other).XnaBoundingFrustum) == PlaneIntersectionType.Intersecting;
		}

		[NotNull]
		private static bool IntersectsPlane([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			throw new NotImplementedException("No support for the type of bounding volume given.");
		}

		/// <summary>
		/// Swaps the arguments and asks the ray, so the answer comes from the ray's own handler for
		/// a plane.
		/// </summary>
		[NotNull]
		private static bool IntersectsRay([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return other.Intersects(volume);
		}

		[NotNull]
		private static bool IntersectsSphere([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return ((Plane)volume).ToXnaPlane().Intersects(((Sphere)other).GetBoundingSphere()) == PlaneIntersectionType.Intersecting;
		}

		/// <summary>
		/// Merging is left to the box, with the arguments swapped; the result is whatever the box's
		/// merge with a plane returns.
		/// </summary>
		[NotNull]
		private static BoundingVolume MergeBox([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return other.Merge(volume);
		}

		[NotNull]
		private static BoundingVolume MergeSphere([NotNull] BoundingVolume volume, [NotNull] BoundingVolume other) {
			return other.Merge(volume);
		}

		/// <summary>
		/// Fetches the three property values, hooks coerce callbacks so writes reach the XNA plane,
		/// then seeds Normal and Distance from the plane already built by the constructor.
		/// </summary>
		private void BindProperties() {
			normal = this.GetDependencyPropertyValue(NormalProperty);
			distance = this.GetDependencyPropertyValue(DistanceProperty);
			size = this.GetDependencyPropertyValue(SizeProperty);
			normal.AddCoerceCallback(OnNormalChange);
			distance.AddCoerceCallback(OnDistanceChange);
			size.AddCoerceCallback(OnSizeChange);
			OnPropertiesChanged();
		}

		private void OnDistanceChange(ref float newValue) {
			// Skipped during OnPropertiesChanged, when the value already came from the plane;
			// OnChanged still runs either way so listeners see every update.
			if (!inChanging) {
				plane.D = newValue;
			}

			OnChanged();
		}

		private void OnNormalChange(ref Vector3 newValue) {
			if (!inChanging) {
				plane.Normal = newValue;
			}

			OnChanged();
		}

		private void OnSizeChange(ref float newValue) {
			// Size has no counterpart in the XNA plane, so only the change notification is raised.
			OnChanged();
		}

		private void OnPropertiesChanged() {
			// The flag is cleared in finally so a throwing setter cannot leave later property
			// writes cut off from the plane.
			inChanging = true;
			try {
				Normal = plane.Normal;
				Distance = plane.D;
			} finally {
				inChanging = false;
			}
		}
	}
}
