using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using Model = CYVEREX.Framework.Render.Model;
using Viewport = CYVEREX.Framework.Render.Viewport;

internal sealed partial class GraphicsDeviceHandle
{
    #region Instance Fields

    /// <summary>
    /// Sprites whose layer id names no layer of the viewport; they are drawn after the layers, in
    /// one batch with the default settings.
    /// </summary>
    private readonly List<Sprite> _unlayeredSprites = new List<Sprite>();

    #endregion

    #region Instance Methods

    /// <summary>
    /// Creates the sprite batch; the graphics device must exist by now.
    /// </summary>
    internal void CreateSpriteBatch()
    {
        _spriteBatch = new SpriteBatch(_graphicsDeviceService.GraphicsDevice);
    }

    /// <summary>
    /// Queues a sprite on the layer of the current viewport that its layer id names.
    /// </summary>
    internal void QueueSprite([NotNull] Sprite sprite)
    {
        SpriteLayer layer = sprite.LayerId == null ? null : _previousViewport.SpriteLayers.GetById(sprite.LayerId);

        if (layer == null)
        {
            _unlayeredSprites.Add(sprite);
            return;
        }

        layer.GetSprites().Add(sprite);
    }

    /// <summary>
    /// Queues a model, whose matrices are already set, for drawing in the current viewport.
    /// </summary>
    internal void QueueCommand([NotNull] Model model)
    {
        _trackedModels.Add(model);
    }

    /// <summary>
    /// Makes the viewport the one whose layers receive the sprites queued from now on.
    /// </summary>
    internal void SetViewport([NotNull] Viewport viewport)
    {
        _previousViewport = viewport;
    }

    /// <summary>
    /// Draws what was queued for the current viewport, models first, then each sprite layer in the
    /// order of the viewport's layers, then the sprites of no layer; the queues are emptied.
    /// </summary>
    internal void DrawQueued()
    {
        DrawModels();

        foreach (SpriteLayer layer in _previousViewport.SpriteLayers)
        {
            List<Sprite> sprites = layer.GetSprites();
            if (sprites.Count == 0)
            {
                continue;
            }

            SpriteRenderSettings settings = layer.RenderSettings;
            _spriteBatch.Begin(settings.SortMode, settings.BlendState, settings.SamplerState, settings.DepthStencilState,
                settings.RasterizerState, null, layer.TransformationMatrix ?? Matrix.Identity);
            DrawSprites(sprites);
        }

        if (_unlayeredSprites.Count == 0)
        {
            return;
        }

        _spriteBatch.Begin();
        DrawSprites(_unlayeredSprites);
    }

    private void DrawSprites([NotNull] List<Sprite> sprites)
    {
        foreach (Sprite sprite in sprites)
        {
            sprite.Draw(_spriteBatch);
        }

        _spriteBatch.End();
        sprites.Clear();
    }

    /// <summary>
    /// Draws every part of the queued models that has a material, with its material's effect.
    /// </summary>
    private void DrawModels()
    {
        if (_trackedModels.Count == 0)
        {
            return;
        }

        GraphicsDevice device = _graphicsDeviceService.GraphicsDevice;
        device.BlendState = BlendState.Opaque;
        device.DepthStencilState = DepthStencilState.Default;

        foreach (Model model in _trackedModels)
        {
            foreach (Mesh mesh in model.ModelData.MeshCollection)
            {
                foreach (MeshPart part in mesh.PartCollection)
                {
                    // The material factory gives no material for effects other than BasicEffect.
                    if (part.Material == null)
                    {
                        continue;
                    }

                    part.Material.Apply();
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    foreach (EffectPass pass in part.Material.Effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        _trackedModels.Clear();
    }

    /// <summary>
    /// Managed members are released only on an explicit Dispose, and only once.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposing || _disposed)
        {
            return;
        }

        _disposed = true;

        if (_spriteBatch != null)
        {
            _spriteBatch.Dispose();
        }

        _trackedModels.Clear();
        _unlayeredSprites.Clear();
    }

    #endregion
}
