using System.Collections.Generic;
using System.Linq;
using CYVEREX.Framework.Bindings;

using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render.Assets
{
	/// <summary>
	/// A node in a skeleton tree built from an XNA ModelBone, holding a local transform and an
	/// absolute transform derived from it.
	/// </summary>
	public class Bone : DependencyObject
	{
		#region Fields (persistent)

		public static readonly DependencyProperty<Microsoft.Xna.Framework.Matrix> AbsoluteTransformProperty;

		public static readonly DependencyProperty<Microsoft.Xna.Framework.Matrix> TransformProperty;

		#endregion
		#region Fields

		private readonly DependencyPropertyValue<Microsoft.Xna.Framework.Matrix> absoluteTransform;

		private readonly DependencyPropertyValue<Microsoft.Xna.Framework.Matrix> transform;

		#endregion
		#region Constructors

		static Bone()
		{
			// Both transforms start as identity, so a bone whose absolute transform has not been
			// updated yet leaves vertices where they are.
			AbsoluteTransformProperty = DependencyProperty.Register<Microsoft.Xna.Framework.Matrix>(nameof(AbsoluteTransform), typeof(Bone),
				() => Microsoft.Xna.Framework.Matrix.Identity);

			TransformProperty = DependencyProperty.Register<Microsoft.Xna.Framework.Matrix>(nameof(Transform), typeof(Bone),
				() => Microsoft.Xna.Framework.Matrix.Identity);
		}

		#endregion
		#region Constructors (internal)

		/// <summary>
		/// Builds the whole subtree recursively, passing itself as the parent of each child. The
		/// absolute transform is not computed here; it stays identity until
		/// UpdateAbsoluteTransforms runs on an ancestor.
		/// </summary>
		internal Bone([NotNull] Microsoft.Xna.Framework.Graphics.ModelBone modelBone, [CanBeNull] Bone parent)
		{
			transform = GetDependencyPropertyValue(TransformProperty);
			// Takes the model's transform once; later changes to the ModelBone are not followed.
			transform.Value = modelBone.Transform;

			absoluteTransform = GetDependencyPropertyValue(AbsoluteTransformProperty);

			Index = modelBone.Index;
			Name = modelBone.Name;
			Parent = parent;

			// The child list is materialized with ToList so each child Bone is built exactly once.
			Children = new BoneCollection(modelBone.Children.Select(o => new Bone(o, this)).ToList());
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets bone's absolute transformation matrix.
		/// </summary>
		public Microsoft.Xna.Framework.Matrix AbsoluteTransform
		{
			get { return absoluteTransform.Value; }
		}

		/// <summary>
		/// Gets bone's children bones.
		/// </summary>
		public BoneCollection Children { get; private set; }

		/// <summary>
		/// Gets bone's index.
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// Gets bone's name.
		/// </summary>
		[NotNull]
		public string Name { get; private set; }

		/// <summary>
		/// Gets bone's parent or null if bone has no parent.
		/// </summary>
		[CanBeNull]
		public Bone Parent { get; private set; }

		/// <summary>
		/// Gets bone's relative transformation matrix, which is used to transform bone from parent's space to own space.
		/// </summary>
		public Microsoft.Xna.Framework.Matrix Transform
		{
			get { return transform.Value; }

			set { transform.Value = value; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Updates bone's absolute transformation matrix and bone's <see cref="Children"/>'s  absolute transformation matrix..
		/// </summary>
		public void UpdateAbsoluteTransforms()
		{
			if (Parent != null)
			{
				// XNA uses row vectors, so the local transform comes first and the parent's
				// absolute transform second. For example, a local translation of (1,0,0) under a
				// parent translated by (0,2,0) gives (1,2,0).
				absoluteTransform.Value = transform.Value * Parent.absoluteTransform.Value;
			}
			else
			{
				absoluteTransform.Value = transform.Value;
			}

			foreach (var bone in Children)
			{
				bone.UpdateAbsoluteTransforms();
			}
		}

		/// <summary>
		/// Returns the bones depth-first in pre-order, parent before children. A single bone gives
		/// a list of one.
		/// </summary>
		internal List<Bone> FlattenHierarchy()
		{
			var result = new List<Bone>();

			result.Add(this);

			foreach (var bone in Children)
			{
				result.AddRange(bone.FlattenHierarchy());
			}

			return result;
		}

		#endregion
	}
}
