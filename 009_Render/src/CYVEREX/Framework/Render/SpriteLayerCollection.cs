/*
 * Keeps an id-to-layer dictionary in step with the ordered layer list by overriding each
 * Collection<T> mutation hook. Layers can then be looked up by id while keeping their order, and
 * layer ids act as unique keys.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
   public sealed class SpriteLayerCollection : Collection<SpriteLayer>

   {
      private readonly Dictionary<object, SpriteLayer> layersById = new Dictionary<object, SpriteLayer>();

      public SpriteLayerCollection()
      {
      }

      [CanBeNull]
      public SpriteLayer GetById(
         [NotNull] object id)
      {
         // TryGetValue leaves result null on a miss, so an unknown id returns null instead of
         // throwing.
         this.layersById.TryGetValue(id, out var result);
         return result;
      }

      protected override void InsertItem(
         int index,
         [NotNull] SpriteLayer layer)
      {
         var oldId = layer.Id;
         // Dictionary.Add throws on a duplicate id before base.InsertItem runs, so a rejected
         // layer never enters the list.
         this.layersById.Add(oldId, layer);
         base.InsertItem(index, layer);
      }

      protected override void RemoveItem(
         int index)
      {
         var layer = this[index];
         this.layersById.Remove(layer.Id);
         base.RemoveItem(index);
      }

      protected override void ClearItems()
      {
         this.layersById.Clear();
         base.ClearItems();
      }

      protected override void SetItem(
         int index,
         [NotNull] SpriteLayer layer)
      {
         var oldLayer = this[index];
         var oldId = layer.Id;
         // The old layer's id is removed first, so replacing a layer with another that has the
         // same id succeeds.
         this.layersById.Remove(oldLayer.Id);
         this.layersById.Add(oldId, layer);
         base.SetItem(index, layer);
      }
   }
}
