using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.BoundingVolumes;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// Represents an asset which contains render-ready data.
    /// </summary>
    public sealed class ModelData : Asset<Model>
    {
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
