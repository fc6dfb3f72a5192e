using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// A read-only list of meshes, in the order they were built.
    /// </summary>
    public sealed class MeshCollection : ReadOnlyCollection<Mesh>
    {
        internal MeshCollection([NotNull] IList<Mesh> list)
            : base(list)
        {
        }
    }
}
