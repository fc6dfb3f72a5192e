using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.BoundingVolumes;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// Represents an asset which contains render-ready data.
    /// </summary>
    public sealed class ModelData : Asset<Microsoft.Xna.Framework.Graphics.Model>
    {
        /// <summary>
        /// Builds the bone tree from the model's root, then one mesh per model mesh, attached to
        /// the bone of the same index.
        /// </summary>
        internal ModelData([NotNull] Microsoft.Xna.Framework.Graphics.Model model, [CanBeNull] string fileName,
            [NotNull] IContentManager contentManager, [NotNull] MaterialFactory materialFactory)
            : base(model, fileName, contentManager)
        {
            RootBone = new Bone(model.Root, null);
            List<Bone> bones = RootBone.FlattenHierarchy();
            Bones = new BoneCollection(bones);
            MeshCollection = new MeshCollection(model.Meshes
                .Select(modelMesh => new Mesh(contentManager, materialFactory, modelMesh, bones.Single(bone => bone.Index == modelMesh.ParentBone.Index)))
                .ToList());
        }

        /// <summary>
        /// Gets a collection of bones used to compone this model.
        /// </summary>
        [NotNull]
        public BoneCollection Bones { get; private set; }

        /// <summary>
        /// Gets a collection of meshes projecting this model.
        /// </summary>
        public MeshCollection MeshCollection { get; private set; }

        /// <summary>
        /// Gets the root bone in this mdoel.
        /// </summary>
        public Bone RootBone { get; private set; }
    }
}
