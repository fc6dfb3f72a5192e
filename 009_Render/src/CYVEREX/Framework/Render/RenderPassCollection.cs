using CYVEREX.Framework.Collections;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    /// <summary>
    /// Provides a collection of render passes.
    /// </summary>
    public sealed class RenderPassCollection : ObservableCollection<RenderPass>
    {
        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which should insert the item.</param>
        /// <param name="item">The object to insert.</param>
        public override void Insert(int index, [NotNull] RenderPass item)
        {
            // This override only forwards to the base, and the NotNull annotation states the
            // contract that no null pass is inserted.
            base.Insert(index, item);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index.</param>
        protected override void SetItem(int index, [NotNull] RenderPass item)
        {
            // Replacing an element carries the same non-null contract as inserting one.
            base.SetItem(index, item);
        }
    }
}
