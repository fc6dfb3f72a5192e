using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// A read-only list of mesh parts, in the order they were built.
    /// </summary>
    public sealed class MeshPartCollection : ReadOnlyCollection<MeshPart>
    {
        internal MeshPartCollection([NotNull] IList<MeshPart> list)
            : base(list)
        {
        }
    }
}
