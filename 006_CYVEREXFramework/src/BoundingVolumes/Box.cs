/*
 * Wraps an XNA BoundingBox as a BoundingVolume that can also be moved and resized through Position
 * and Size dependency properties. The static constructor registers the Box-first contains,
 * intersects and merge handlers with BoundingVolume. Each handler casts its arguments and forwards
 * to the XNA box. Min/Max and Position/Size are two views of the same box, kept in step: writing
 * Min or Max recomputes Position and Size, and a coerce callback on Position or Size rebuilds Min
 * and Max. The isUpdatingProperties flag keeps these two directions from feeding back into each
 * other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.BoundingVolumes
{
	/// <summary>
	/// Represents an orthogonal, three-dimensional box.
	/// </summary>
	public class Box : BoundingVolume
	{
		#region Dependency properties

		/// <summary>
		/// Centre of the box, kept equal to the midpoint of Min and Max.
		/// </summary>
		public static readonly DependencyProperty<Vector3> PositionProperty;

		/// <summary>
		/// Extent along each axis, kept equal to Max minus Min.
		/// </summary>
		public static readonly DependencyProperty<Vector3> SizeProperty;

		#endregion

		#region Methods

		/// <summary>
		/// Registers the two dependency properties and the Box-first handlers for Box, Frustum,
		/// Sphere, Plane and Ray; the Box and Plane pair gets no merge handler here.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "not only variables are being initialized here.")]
		static Box()
		{
			PositionProperty = DependencyProperty.Register<Vector3>("Position", typeof(Box));
			SizeProperty = DependencyProperty.Register<Vector3>("Size", typeof(Box));

			BoundingVolume.RegisterContainsDelegate<Box, Box>(ContainsBoxBox);
			BoundingVolume.RegisterContainsDelegate<Box, Frustum>(ContainsBoxFrustum);
			BoundingVolume.RegisterContainsDelegate<Box, Sphere>(ContainsBoxSphere);
			BoundingVolume.RegisterContainsDelegate<Box, Plane>(ContainsBoxPlane);
			BoundingVolume.RegisterContainsDelegate<Box, Ray>(ContainsBoxRay);

			BoundingVolume.RegisterIntersectsDelegate<Box, Box>(IntersectsBoxBox);
			BoundingVolume.RegisterIntersectsDelegate<Box, Frustum>(IntersectsBoxFrustum);
			BoundingVolume.RegisterIntersectsDelegate<Box, Sphere>(IntersectsBoxSphere);
			BoundingVolume.RegisterIntersectsDelegate<Box, Plane>(IntersectsBoxPlane);
			BoundingVolume.RegisterIntersectsDelegate<Box, Ray>(IntersectsBoxRay);

			BoundingVolume.RegisterMergeDelegate<Box, Box>(MergeBoxBox);
			BoundingVolume.RegisterMergeDelegate<Box, Frustum>(MergeBoxFrustum);
			BoundingVolume.RegisterMergeDelegate<Box, Sphere>(MergeBoxSphere);
			BoundingVolume.RegisterMergeDelegate<Box, Ray>(MergeBoxRay);
		}

		/// <summary>
		/// Builds the XNA box from the given corners, then wires up the property values so that
		/// Position and Size start out matching them.
		/// </summary>
		public Box(Vector3 min, Vector3 max)
		{
			this.boundingBox = new BoundingBox(min, max);

			this.InitialiseDependencyProperties();
		}

		/// <summary>
		/// Wraps an XNA box produced by the static factory methods.
		/// </summary>
		private Box(BoundingBox value)
		{
			this.boundingBox = value;

			this.InitialiseDependencyProperties();
		}

		#endregion

		#region Properties

		public static int CornerCount
		{
			get { return 8; }
		}

		public Vector3 Max
		{
			get
			{
				return this.boundingBox.Max;
			}

			// Writing a corner refreshes Position and Size; for example, Min (0,0,0) with a new
			// Max (4,2,2) gives Position (2,1,1) and Size (4,2,2).
			set
			{
				this.boundingBox.Max = value;

				this.UpdateDependencyProperties();
			}
		}

		public Vector3 Min
		{
			get
			{
				return this.boundingBox.Min;
			}

			set
			{
				this.boundingBox.Min = value;

				this.UpdateDependencyProperties();
			}
		}

		public Vector3 Position
		{
			get
			{
				return this.positionPropertyValue.Value;
			}

			// Assigning goes through the property value, whose coerce callback moves Min and Max
			// to match.
			set
			{
				this.positionPropertyValue.Value = value;
			}
		}

		public Vector3 Size
		{
			get
			{
				return this.sizePropertyValue.Value;
			}

			set
			{
				this.sizePropertyValue.Value = value;
			}
		}

		/// <summary>
		/// Returns a copy of the XNA box, since BoundingBox is a struct; the pairwise handlers use
		/// it to reach XNA.
		/// </summary>
		internal BoundingBox GetBounds()
		{
			return this.boundingBox;
		}

		#endregion

		#region Operators

		/// <summary>
		/// The static object.Equals checks for the same reference and for nulls before calling the
		/// Equals override, so a null operand yields false rather than an exception, and two nulls
		/// compare equal.
		/// </summary>
		public static bool operator ==([NotNull] Box box1, [NotNull] Box box2)
		{
			return Equals(box1, box2);
		}

		public static bool operator !=([NotNull] Box box1, [NotNull] Box box2)
		{
			return !Equals(box1, box2);
		}

		#endregion

		#region Methods

		public static Box CreateFromPoints([NotNull] IEnumerable<Vector3> points)
		{
			return new Box(BoundingBox.CreateFromPoints(points));
		}

		/// <summary>
		/// Forwards to the value-returning overload; the sphere is passed by reference but not
		/// changed.
		/// </summary>
		public static void CreateFromSphere([NotNull] ref Sphere sphere, [NotNull] out Box result)
		{
			result = Box.CreateFromSphere(sphere);
		}

		public static Box CreateFromSphere([NotNull] Sphere sphere)
		{
			return new Box(BoundingBox.CreateFromSphere(sphere.GetBoundingSphere()));
		}

		public static void CreateMerged([NotNull] ref Box original, [NotNull] ref Box additional, [NotNull] out Box result)
		{
			result = CreateMerged(original, additional);
		}

		public static Box CreateMerged([NotNull] Box original, [NotNull] Box additional)
		{
			return new Box(BoundingBox.CreateMerged(original.GetBounds(), additional.GetBounds()));
		}

		public void Contains(ref Vector3 point, out ContainmentType result)
		{
			this.boundingBox.Contains(ref point, out result);
		}

		public ContainmentType Contains(Vector3 point)
		{
			return this.boundingBox.Contains(point);
		}

		public override bool Equals([NotNull] object obj)
		{
			return this.Equals(obj as Box);
		}

		/// <summary>
		/// Two boxes are equal when the XNA boxes report equal, that is, when their Min and Max
		/// corners match.
		/// </summary>
		public bool Equals([CanBeNull] Box box)
		{
			if(ReferenceEquals(this, box))
			{
				return true;
			}

			if(box == null)
			{
				return false;
			}

			return this.boundingBox.Equals(box.boundingBox);
		}

		/// <summary>
		/// Fills the caller's array with the eight corners instead of allocating a new one.
		/// </summary>
		public void GetCorners([NotNull] Vector3[] corners)
		{
			this.boundingBox.GetCorners(corners);
		}

		public Vector3[] GetCorners()
		{
			return this.boundingBox.GetCorners();
		}

		public override int GetHashCode()
		{
			return this.boundingBox.GetHashCode();
		}

		public override string ToString()
		{
			return this.boundingBox.ToString();
		}

		[NotNull]
		private static ContainmentType ContainsBoxBox(BoundingVolume box1, BoundingVolume box2)
		{
			return ((Box)box1).GetBounds().Contains(((Box)box2).GetBounds());
		}

		[NotNull]
		private static ContainmentType ContainsBoxFrustum(BoundingVolume box, BoundingVolume frustum)
		{
			return ((Box)box).GetBounds().Contains(((Frustum)frustum).XnaBoundingFrustum);
		}

		/// <summary>
		/// Reports only Intersects or Disjoint, taken from IntersectsBoxPlane, and never Contains.
		/// </summary>
		[NotNull]
		private static ContainmentType ContainsBoxPlane(BoundingVolume box, BoundingVolume plane)
		{
			return IntersectsBoxPlane(box, plane) ? ContainmentType.Intersects : ContainmentType.Disjoint;
		}

		/// <summary>
		/// Like the plane case, this yields only Intersects or Disjoint, based on whether the ray
		/// hits the box.
		/// </summary>
		[NotNull]
		private static ContainmentType ContainsBoxRay(BoundingVolume box, BoundingVolume ray)
		{
			return IntersectsBoxRay(box, ray) ? ContainmentType.Intersects : ContainmentType.Disjoint;
		}

		[NotNull]
		private static ContainmentType ContainsBoxSphere(BoundingVolume box, BoundingVolume sphere)
		{
			return ((Box)box).GetBounds().Contains(((Sphere)sphere).GetBoundingSphere());
		}

		[NotNull]
		private static bool IntersectsBoxBox(BoundingVolume box1, BoundingVolume box2)
		{
			return ((Box)box1).GetBounds().Intersects(((Box)box2).GetBounds());
		}

		[NotNull]
		private static bool IntersectsBoxFrustum(BoundingVolume box, BoundingVolume frustum)
		{
			return ((Box)box).GetBounds().Intersects(((Frustum)frustum).XnaBoundingFrustum);
		}

		/// <summary>
		/// Only a plane that cuts through the box counts; a box wholly in front of or behind the
		/// plane gives false.
		/// </summary>
		[NotNull]
		private static bool IntersectsBoxPlane(BoundingVolume box, BoundingVolume plane)
		{
			return ((Box)box).GetBounds().Intersects(((Plane)plane).ToXnaPlane()) == PlaneIntersectionType.Intersecting;
		}

		/// <summary>
		/// XNA returns the distance along the ray to the hit, or null when the ray misses, so any
		/// non-null value counts as a hit.
		/// </summary>
		[NotNull]
		private static bool IntersectsBoxRay(BoundingVolume box, BoundingVolume ray)
		{
			return ((Box)box).GetBounds().Intersects(((Ray)ray).XnaRay) != null;
		}

		[NotNull]
		private static bool IntersectsBoxSphere(BoundingVolume box, BoundingVolume sphere)
		{
			return ((Box)box).GetBounds().Intersects(((Sphere)sphere).GetBoundingSphere());
		}

		[NotNull]
		private static BoundingVolume MergeBoxBox(BoundingVolume ba, BoundingVolume bb)
		{
			return CreateMerged((Box)ba, (Box)bb);
		}

		/// <summary>
		/// Replaces the frustum with the axis-aligned box around its eight corners, then merges
		/// that box with this one through Merge.
		/// </summary>
		[NotNull]
		private static BoundingVolume MergeBoxFrustum(BoundingVolume box, BoundingVolume frustum)
		{
			return box.Merge(CreateFromPoints(((Frustum)frustum).GetCorners()));
		}

		/// <summary>
		/// Uses the same approach for a ray, building a box from the points that GetCorners returns
		/// for it.
		/// </summary>
		[NotNull]
		private static BoundingVolume MergeBoxRay(BoundingVolume box, BoundingVolume ray)
		{
			return box.Merge(CreateFromPoints(((Ray)ray).GetCorners()));
		}

		[NotNull]
		private static BoundingVolume MergeBoxSphere(BoundingVolume box, BoundingVolume sphere)
		{
			return box.Merge(CreateFromSphere((Sphere)sphere));
		}

		/// <summary>
		/// Runs as the coerce callback for both Position and Size. It ignores the incoming value
		/// and rebuilds the box from the current Position and Size. For example, Position (0,0,0)
		/// and Size (2,4,6) give Min (-1,-2,-3) and Max (1,2,3).
		/// </summary>
		private void PositionOrSizePropertyChanged(ref Vector3 value)
		{
			// Returns early while UpdateDependencyProperties is writing Position and Size;
			// otherwise Min and Max would be recomputed from a half-updated pair.
			if(this.isUpdatingProperties)
			{
				return;
			}

			Vector3 size = this.Size;
			Vector3 position = this.Position;

			position.X -= 0.5f * size.X;
			position.Y -= 0.5f * size.Y;
			position.Z -= 0.5f * size.Z;

			// Setting Min and Max calls UpdateDependencyProperties, which raises the flag so that
			// this callback is not re-entered.
			this.Min = position;

			position.X += size.X;
			position.Y += size.Y;
			position.Z += size.Z;

			this.Max = position;

			// Raises the change notification once, after both corners are set.
			OnChanged();
		}

		/// <summary>
		/// Fetches the property values before attaching callbacks and syncing, because the Position
		/// and Size setters write through these fields.
		/// </summary>
		private void InitialiseDependencyProperties()
		{
			this.positionPropertyValue = this.GetDependencyPropertyValue(Box.PositionProperty);
			this.sizePropertyValue = this.GetDependencyPropertyValue(Box.SizeProperty);

			this.positionPropertyValue.AddCoerceCallback(this.PositionOrSizePropertyChanged);
			this.sizePropertyValue.AddCoerceCallback(this.PositionOrSizePropertyChanged);

			this.UpdateDependencyProperties();
		}

		/// <summary>
		/// Derives Position and Size from the corners while the flag is raised. The finally block
		/// clears the flag even if a setter throws; without it, every later coerce callback would
		/// be skipped.
		/// </summary>
		private void UpdateDependencyProperties()
		{
			this.isUpdatingProperties = true;

			Vector3 min = this.boundingBox.Min;
			Vector3 max = this.boundingBox.Max;

			try
			{
				this.Position = new Vector3((min.X + max.X) / 2.0f, (min.Y + max.Y) / 2.0f, (min.Z + max.Z) / 2.0f);
				this.Size = max - min;
			}
			finally
			{
				this.isUpdatingProperties = false;
			}
		}

		#endregion

		#region Fields

		private BoundingBox boundingBox;
		private bool isUpdatingProperties;
		private DependencyPropertyValue<Vector3> positionPropertyValue;
		private DependencyPropertyValue<Vector3> sizePropertyValue;

		#endregion
	}
}
