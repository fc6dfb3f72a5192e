/*
 * Groups sprites under an id, together with one set of SpriteBatch render states and an optional
 * transformation matrix. The render states come from SpriteRenderSettings.Acquire, which returns a
 * reference-counted instance shared by every layer that asks for the same combination. Dispose
 * gives that reference back. Sprites are kept in a list exposed internally through GetSprites.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CYVEREX.Framework.Render
{
   public sealed class SpriteLayer : IDisposable
   {
      private bool disposed;

      private SpriteRenderSettings renderSettings;

      /// <summary>
      /// Assigned only in the constructor, which keeps the key that SpriteLayerCollection stored
      /// for this layer valid.
      /// </summary>
      private object id;

      private Matrix? transformationMatrix;

      private readonly List<Sprite> sprites = new List<Sprite>();

      public SpriteLayer(
         [NotNull] object id,
         SpriteSortMode sortMode,
         [NotNull] BlendState blendState,
         [NotNull] SamplerState samplerState,
         [NotNull] DepthStencilState depthStencilState,
         [NotNull] RasterizerState rasterizerState)
      {
         // Settings are acquired before the id is stored. Acquiring raises the shared instance's
         // reference count, and Dispose later lowers it.
         this.InitializeRenderSettings(sortMode, blendState, samplerState, depthStencilState, rasterizerState);
         this.SetId(id);
      }

      /// <summary>
      /// Uses the sprite batch's default sampler, depth-stencil and rasterizer states.
      /// </summary>
      public SpriteLayer(
         [NotNull] object id,
         SpriteSortMode sortMode,
         [NotNull] BlendState blendState)
         : this(id, sortMode, blendState, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise)
      {
      }

      ~SpriteLayer()
      {
         this.Dispose(false);
      }

      public object Id => this.id;

      private void SetId(
         [NotNull] object value)
      {
         this.id = value;
      }

      [NotNull]
      public SpriteRenderSettings RenderSettings => this.renderSettings;

      private void SetRenderSettings(
         [NotNull] SpriteRenderSettings value)
      {
         // Releasing the previous instance keeps its reference count balanced when the settings
         // are replaced. On the first assignment the field is still null, so nothing is released.
         if (this.renderSettings != null)
         {
            this.renderSettings.Release();
         }

         this.renderSettings = value;
      }

      [CanBeNull]
      public Matrix? TransformationMatrix
      {
         get => this.transformationMatrix;
         set => this.transformationMatrix = value;
      }

      /// <summary>
      /// Returns the live list, not a copy, so callers add and remove sprites directly on the
      /// layer.
      /// </summary>
      internal List<Sprite> GetSprites() =>
         this.sprites;

      public void Dispose()

      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      private void Dispose(
         bool disposing)
      {
         // On the finalizer path nothing is released; the shared settings cache is changed only by
         // an explicit Dispose.
         if (!disposing)
         {
            return;
         }

         // The flag makes repeated Dispose calls release this layer's settings reference only
         // once, so the shared count is not lowered for other layers' holds.
         if (this.disposed)
         {
            return;
         }

         this.disposed = true;
         this.renderSettings.Release();
      }

      [NotNull]
      private void InitializeRenderSettings(
         SpriteSortMode sortMode,
         BlendState blendState,
         SamplerState samplerState,
         DepthStencilState depthStencilState,
         RasterizerState rasterizerState)
      {
         this.SetRenderSettings(
            SpriteRenderSettings.Acquire(
               sortMode,
               blendState,
               samplerState,
               depthStencilState,
               rasterizerState));
      }
   }
}
