using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.BoundingVolumes;
using CYVEREX.Framework.Content;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// Represents a group of mesh parts that gets rendered
    /// in one render call.
    /// </summary>
    public class Mesh
    {
        /// <summary>
        /// Gets the bounding volume for this mash.
        /// </summary>
        [NotNull]
        public BoundingVolume BoundingVolume { get; private set; }

        /// <summary>
        /// Gets the name of this mesh.
        /// </summary>
        [NotNull]
        public string Name { get; private set; }

        /// <summary>
        /// Gets/Sets the parent bone that this mesh has to be attached to.
        /// </summary>
        [NotNull]
        public Bone ParentBone { get; set; }

        /// <summary>
        /// Gets the part collection of this mesh.
        /// </summary>
        [NotNull]
        public MeshPartCollection PartCollection { get; private set; }

        /// <summary>
        /// Builds a Mesh from an XNA ModelMesh, creating one MeshPart per source part in the same
        /// order as ModelMesh.MeshParts.
        /// </summary>
        internal Mesh([NotNull] IContentManager contentManager, [NotNull] MaterialFactory materialFactory,
            [NotNull] ModelMesh modelMesh, [NotNull] Bone parentBone)
        {
            // Bounding volumes
            var boundingSphere = modelMesh.BoundingSphere;
            // Copies the XNA bounding sphere's center and radius into the engine's own Sphere
            // volume, so later code does not depend on the XNA type.
            BoundingVolume = new Sphere(boundingSphere.Center, boundingSphere.Radius);

            // Name
            Name = modelMesh.Name;

            // MeshParts
            var meshPartCollection = modelMesh.MeshParts;
            // Every part gets its Material from the same factory, which maps each part's XNA
            // Effect to an engine Material.
            List<MeshPart> parts = meshPartCollection.Select(mp => new MeshPart(contentManager, materialFactory, mp)).ToList();
            PartCollection = new MeshPartCollection(parts);

            // Parent
            ParentBone = parentBone;
        }
    }

    /// <summary>
    /// Wraps one XNA ModelMeshPart: the buffer and range properties read straight through to it,
    /// while Material is held separately.
    /// </summary>
    public class MeshPart
    {
        /// <summary>
        /// The XNA part owns the vertex and index buffers, and the draw-range properties below read
        /// them from it on every access.
        /// </summary>
        private readonly ModelMeshPart meshPart;

        internal MeshPart([NotNull] IContentManager contentManager, [NotNull] MaterialFactory materialFactory,
            [NotNull] ModelMeshPart modelMeshPart)
        {
            this.meshPart = modelMeshPart;
            // The material is resolved once here. Assigning Material later replaces it without
            // touching the wrapped part's Effect.
            this.Material = materialFactory.MaterialFor(modelMeshPart.Effect);
        }

        [NotNull]
        public IndexBuffer IndexBuffer { get { return meshPart.IndexBuffer; } }

        [NotNull]
        public Material Material { get; set; }
        public int NumberOfVertices { get { return meshPart.NumVertices; } }
        public int PrimitiveCount { get { return meshPart.PrimitiveCount; } }
        public int StartIndex { get { return meshPart.StartIndex; } }

        [NotNull]
        public VertexBuffer VertexBuffer { get { return meshPart.VertexBuffer; } }
        public int VertexOffset { get { return meshPart.VertexOffset; } }
    }
}
