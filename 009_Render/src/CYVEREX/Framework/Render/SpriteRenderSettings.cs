/*
 * Interns SpriteBatch render-state combinations. Acquire computes a hash from the sort mode and
 * the four state objects, returns the cached instance with that hash or creates and caches one on
 * a miss, and raises its reference count. Each Acquire is meant to be balanced by one Release,
 * which lowers the count and removes the instance from the static cache when it reaches zero. The
 * stored hash serves both as the cache key and as GetHashCode's result, so Release removes the
 * same entry Acquire added.
 */
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;

namespace CYVEREX.Framework.Render
{
   public sealed class SpriteRenderSettings

   {
      private readonly int hashCode;

      private BlendState blendState;

      private DepthStencilState depthStencilState;

      private RasterizerState rasterizerState;

      private SamplerState samplerState;
      private SpriteSortMode sortMode;

      /// <summary>
      /// Counts Acquire calls not yet matched by Release; it starts at 0, and the first Acquire
      /// raises it to 1.
      /// </summary>
      private int referenceCount;

      private SpriteRenderSettings(
         int hashCode,
         SpriteSortMode sortMode,
         [NotNull] BlendState blendState,
         [NotNull] SamplerState samplerState,
         [NotNull] DepthStencilState depthStencilState,
         [NotNull] RasterizerState rasterizerState)
      {
         this.hashCode = hashCode;
         this.SetBlendState(blendState);
         this.SetSamplerState(samplerState);
         this.SetDepthStencilState(depthStencilState);
         this.SetRasterizerState(rasterizerState);
         this.SetSortMode(sortMode);
      }
      /// <summary>
      /// Static and keyed by the combined hash, so one cache is shared by all layers. An entry
      /// stays only while its reference count is above zero.
      /// </summary>
      private static readonly Dictionary<int, SpriteRenderSettings> cache = new Dictionary<int, SpriteRenderSettings>();

      [NotNull]
      public BlendState BlendState => this.blendState;

      private void SetBlendState(
         [NotNull] BlendState value)
      {
         this.blendState = value;
      }

      [NotNull]
      public DepthStencilState DepthStencilState => this.depthStencilState;
      private void SetDepthStencilState(
         [NotNull] DepthStencilState value)
      {
         this.depthStencilState = value;
      }

      [NotNull]
      public RasterizerState RasterizerState => this.rasterizerState;

      private void SetRasterizerState(
         [NotNull] RasterizerState value)
      {
         this.rasterizerState = value;
      }

      [NotNull]
      public SamplerState SamplerState => this.samplerState;

      private void SetSamplerState(
         [NotNull] SamplerState value)
      {
         this.samplerState = value;
      }

      public SpriteSortMode SortMode
         => this.sortMode;

      private void SetSortMode(
         SpriteSortMode value)
      {
         this.sortMode = value;
      }

      private int GetReferenceCount() => this.referenceCount;

      private void SetReferenceCount(
         int value)
      {
         this.referenceCount = value;
      }

      public override int GetHashCode() => this.hashCode;

      [NotNull]
      internal static SpriteRenderSettings Acquire(
         SpriteSortMode sortMode,
         BlendState blendState,
         SamplerState samplerState,
         DepthStencilState depthStencilState,
         RasterizerState rasterizerState)

      {
         // Example: two layers asking for the same states get the same hash. The first Acquire
         // creates the instance with count 1, and the second finds it and raises the count to 2.
         var hashCode = SpriteRenderSettings.ComputeHashCode(
            sortMode,
            blendState,
            samplerState,
            depthStencilState,
            rasterizerState);
         SpriteRenderSettings result;
         if (SpriteRenderSettings.cache.ContainsKey(hashCode))
         {
            result = SpriteRenderSettings.cache[hashCode];
         }
         else
         {
            result = new SpriteRenderSettings(hashCode, sortMode, blendState, samplerState, depthStencilState, rasterizerState);
            SpriteRenderSettings.cache.Add(hashCode, result);
         }

         // The count is raised on both paths, so a newly created instance leaves here with a count
         // of 1.
         result.SetReferenceCount(result.GetReferenceCount() + 1);
         return result;
      }

      internal void Release()
      {
         this.SetReferenceCount(this.GetReferenceCount() - 1);
         // Continuing the example: releasing one of the two holders leaves 1 and keeps the entry.
         // The last Release reaches 0 and removes it, so a later Acquire builds a fresh instance.
         if (this.GetReferenceCount() == 0)
         {
            SpriteRenderSettings.cache.Remove(this.GetHashCode());
         }
      }

      [NotNull]
      private static int ComputeHashCode(
         SpriteSortMode sortMode,
         [NotNull] BlendState blendState,
         [NotNull] SamplerState samplerState,
         [NotNull] DepthStencilState depthStencilState,
         [NotNull] RasterizerState rasterizerState)
      {
         // Each step multiplies the running hash by 397 before XOR-ing in the next state's hash,
         // so argument order matters. For example, a sort-mode hash of 1 becomes 397 before the
         // blend state's hash is mixed in.
         var hashCode = sortMode.GetHashCode();
         hashCode = (hashCode * 397) ^ blendState.GetHashCode();
         hashCode = (hashCode * 397) ^ samplerState.GetHashCode();
         hashCode = (hashCode * 397) ^ depthStencilState.GetHashCode();
         hashCode = (hashCode * 397) ^ rasterizerState.GetHashCode();
         return hashCode;
      }
   }
}
