/*
 * Wraps an XNA BoundingFrustum built from a matrix as a BoundingVolume and exposes its six planes
 * as Plane wrappers. The static constructor registers Frustum-first contains, intersects and merge
 * handlers with BoundingVolume. Contains and intersects forward to the XNA frustum. Merges either
 * turn the frustum into the axis-aligned Box around its eight corners or hand the pair to the
 * other volume's Merge. Equality and hashing follow the wrapped XNA frustum.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.BoundingVolumes
{
	/// <summary>
	/// Represents a frustum shaped bounding volume.
	/// </summary>
	public class Frustum : BoundingVolume
	{
		#region Methods

		/// <summary>
		/// Registers a contains, an intersects and a merge handler for each pairing with Box,
		/// Frustum, Sphere, Plane and Ray.
		/// </summary>
		static Frustum()
		{
			BoundingVolume.RegisterContainsDelegate<Frustum, Box>(ContainsFrustumBox);
			BoundingVolume.RegisterContainsDelegate<Frustum, Frustum>(ContainsFrustumFrustum);
			BoundingVolume.RegisterContainsDelegate<Frustum, Sphere>(ContainsFrustumSphere);
			BoundingVolume.RegisterContainsDelegate<Frustum, Plane>(ContainsFrustumPlane);
			BoundingVolume.RegisterContainsDelegate<Frustum, Ray>(ContainsFrustumRay);

			BoundingVolume.RegisterIntersectsDelegate<Frustum, Box>(IntersectsFrustumBox);
			BoundingVolume.RegisterIntersectsDelegate<Frustum, Frustum>(IntersectsFrustumFrustum);
			BoundingVolume.RegisterIntersectsDelegate<Frustum, Sphere>(IntersectsFrustumSphere);
			BoundingVolume.RegisterIntersectsDelegate<Frustum, Plane>(IntersectsFrustumPlane);
			BoundingVolume.RegisterIntersectsDelegate<Frustum, Ray>(IntersectsFrustumRay);

			BoundingVolume.RegisterMergeDelegate<Frustum, Box>(MergeFrustumBox);
			BoundingVolume.RegisterMergeDelegate<Frustum, Frustum>(MergeFrustumFrustum);
			BoundingVolume.RegisterMergeDelegate<Frustum, Sphere>(MergeFrustumSphere);
			BoundingVolume.RegisterMergeDelegate<Frustum, Plane>(MergeFrustumPlane);
			BoundingVolume.RegisterMergeDelegate<Frustum, Ray>(MergeFrustumRay);
		}

		/// <summary>
		/// The matrix defines the frustum; XNA derives the six planes and eight corners from it.
		/// </summary>
		public Frustum(Matrix value)
		{
			this.boundingFrustum = new BoundingFrustum(value);
		}

		#endregion

		#region Properties

		public static int CornerCount
		{
			get { return 8; }
		}

		public Plane Bottom
		{
			// Each call wraps the current XNA plane, a struct, in a new Plane, so setting Matrix
			// later leaves Plane objects already returned unchanged.
			get { return new Plane(this.boundingFrustum.Bottom); }
		}

		public Plane Far
		{
			get { return new Plane(this.boundingFrustum.Far); }
		}

		public Plane Left
		{
			get { return new Plane(this.boundingFrustum.Left); }
		}

		public Matrix Matrix
		{
			get { return this.boundingFrustum.Matrix; }
			// Assigning a new matrix makes XNA recompute the planes and corners of the same
			// frustum object.
			set { this.boundingFrustum.Matrix = value; }
		}

		public Plane Near
		{
			get { return new Plane(this.boundingFrustum.Near); }
		}

		public Plane Right
		{
			get { return new Plane(this.boundingFrustum.Right); }
		}

		public Plane Top
		{
			get { return new Plane(this.boundingFrustum.Top); }
		}

		/// <summary>
		/// Exposes the wrapped XNA object itself, so Box and the handlers can pass it straight to
		/// XNA calls.
		/// </summary>
		public BoundingFrustum XnaBoundingFrustum
		{
			get { return this.boundingFrustum; }
		}

		#endregion

		#region Operators

		/// <summary>
		/// Through the static object.Equals, a null operand yields false instead of throwing, and
		/// two nulls compare equal.
		/// </summary>
		public static bool operator ==([NotNull] Frustum frustum1, [NotNull] Frustum frustum2)
		{
			return Equals(frustum1, frustum2);
		}

		public static bool operator !=([NotNull] Frustum frustum1, [NotNull] Frustum frustum2)
		{
			return !Equals(frustum1, frustum2);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Compares the wrapped XNA frustums; a null argument gives false.
		/// </summary>
		public bool Equals([CanBeNull] Frustum other)
		{
			if(ReferenceEquals(this, other))
			{
				return true;
			}

			if(other != null)
			{
				return this.boundingFrustum.Equals(other.XnaBoundingFrustum);
			}

			return false;
		}

		public override bool Equals([NotNull] object obj)
		{
			return this.Equals(obj as Frustum);
		}

		public Vector3[] GetCorners()
		{
			return this.boundingFrustum.GetCorners();
		}

		/// <summary>
		/// Fills the caller's array with the eight corners instead of allocating a new one.
		/// </summary>
		public void GetCorners([NotNull] Vector3[] corners)
		{
			this.boundingFrustum.GetCorners(corners);
		}

		public override int GetHashCode()
		{
			return this.boundingFrustum.GetHashCode();
		}

		public override string ToString()
		{
			return this.boundingFrustum.ToString();
		}

		[NotNull]
		private static ContainmentType ContainsFrustumBox(BoundingVolume frustum, BoundingVolume box)
		{
			return ((Frustum)frustum).XnaBoundingFrustum.Contains(((Box)box).GetBounds());
		}

		[NotNull]
		private static ContainmentType ContainsFrustumFrustum(BoundingVolume frustum1, BoundingVolume frustum2)
		{
			return ((Frustum)frustum1).XnaBoundingFrustum.Contains(((Frustum)frustum2).XnaBoundingFrustum);
		}

		/// <summary>
		/// Reports only Intersects or Disjoint, taken from IntersectsFrustumPlane, and never
		/// Contains.
		/// </summary>
		[NotNull]
		private static ContainmentType ContainsFrustumPlane(BoundingVolume frustum, BoundingVolume plane)
		{
			return IntersectsFrustumPlane(frustum, plane) ? ContainmentType.Intersects : ContainmentType.Disjoint;
		}

		/// <summary>
		/// Like the plane case, this yields only Intersects or Disjoint, based on whether the ray
		/// hits the frustum.
		/// </summary>
		[NotNull]
		private static ContainmentType ContainsFrustumRay(BoundingVolume frustum, BoundingVolume ray)
		{
			return IntersectsFrustumRay(frustum, ray) ? ContainmentType.Intersects : ContainmentType.Disjoint;
		}

		[NotNull]
		private static ContainmentType ContainsFrustumSphere(BoundingVolume frustum, BoundingVolume sphere)
		{
			return ((Frustum)frustum).XnaBoundingFrustum.Contains(((Sphere)sphere).GetBoundingSphere());
		}

		[NotNull]
		private static bool IntersectsFrustumBox(BoundingVolume frustum, BoundingVolume box)
		{
			return ((Frustum)frustum).XnaBoundingFrustum.Intersects(((Box)box).GetBounds());
		}

		[NotNull]
		private static bool IntersectsFrustumFrustum(BoundingVolume frustum1, BoundingVolume frustum2)
		{
			return ((Frustum)frustum1).XnaBoundingFrustum.Intersects(((Frustum)frustum2).XnaBoundingFrustum);
		}

		/// <summary>
		/// Only a plane that cuts through the frustum counts; a frustum wholly on one side of the
		/// plane gives false.
		/// </summary>
		[NotNull]
		private static bool IntersectsFrustumPlane(BoundingVolume frustum, BoundingVolume plane)
		{
			return ((Frustum)frustum).XnaBoundingFrustum.Intersects(((Plane)plane).ToXnaPlane()) == PlaneIntersectionType.Intersecting;
		}

		/// <summary>
		/// XNA yields a hit distance, or null when the ray misses, so any non-null value counts as
		/// a hit.
		/// </summary>
		[NotNull]
		private static bool IntersectsFrustumRay(BoundingVolume frustum, BoundingVolume ray)
		{
			return ((Frustum)frustum).XnaBoundingFrustum.Intersects(((Ray)ray).XnaRay) != null;
		}

		[NotNull]
		private static bool IntersectsFrustumSphere(BoundingVolume frustum, BoundingVolume sphere)
		{
			return ((Frustum)frustum).XnaBoundingFrustum.Intersects(((Sphere)sphere).GetBoundingSphere());
		}

		/// <summary>
		/// Swaps the operands so that the box's own Merge handles the pair.
		/// </summary>
		[NotNull]
		private static BoundingVolume MergeFrustumBox(BoundingVolume frustum, BoundingVolume box)
		{
			return box.Merge(frustum);
		}

		/// <summary>
		/// Approximates the first frustum by the box around its eight corners, then merges that box
		/// with the second volume.
		/// </summary>
		[NotNull]
		private static BoundingVolume MergeFrustumFrustum(BoundingVolume frustum1, BoundingVolume frustum2)
		{
			return Box.CreateFromPoints(((Frustum)frustum1).GetCorners()).Merge(frustum2);
		}

		[NotNull]
		private static BoundingVolume MergeFrustumPlane(BoundingVolume frustum, BoundingVolume plane)
		{
			return Box.CreateFromPoints(((Frustum)frustum).GetCorners()).Merge(plane);
		}

		[NotNull]
		private static BoundingVolume MergeFrustumRay(BoundingVolume frustum, BoundingVolume ray)
		{
			return Box.CreateFromPoints(((Frustum)frustum).GetCorners()).Merge(ray);
		}

		/// <summary>
		/// Leaves the pair to the sphere's Merge, with the sphere first.
		/// </summary>
		[NotNull]
		private static BoundingVolume MergeFrustumSphere(BoundingVolume frustum, BoundingVolume sphere)
		{
			return sphere.Merge(frustum);
		}

		#endregion

		#region Fields

		/// <summary>
		/// The reference is readonly, but the frustum object itself still changes whenever Matrix
		/// is set.
		/// </summary>
		private readonly BoundingFrustum boundingFrustum;

		#endregion
	}
}
