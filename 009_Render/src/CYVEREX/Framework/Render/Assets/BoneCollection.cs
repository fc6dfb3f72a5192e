using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// A read-only list of bones, in the order they were built.
    /// </summary>
    public sealed class BoneCollection : ReadOnlyCollection<Bone>
    {
        internal BoneCollection([NotNull] IList<Bone> list)
            : base(list)
        {
        }
    }
}
