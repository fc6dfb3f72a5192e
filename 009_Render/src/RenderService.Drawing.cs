using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Render;
using Viewport = CYVEREX.Framework.Render.Viewport;

internal sealed partial class RenderService
{
    #region Instance Methods

    internal void SetRenderPassCollection([NotNull] RenderPassCollection value)
    {
        _renderPassCollection = value;
    }

    /// <summary>
    /// Draws one frame. Each enabled pass, in order, binds and clears its targets and lays out its
    /// viewports; in each viewport the render command runs down its scene, whose drawables queue
    /// themselves on the device handle, and the handle then draws the queue. The back buffer is
    /// bound again at the end, so the frame can be presented.
    /// </summary>
    internal void DrawFrame([NotNull] GameTime gameTime)
    {
        GraphicsDevice device = _graphicsDeviceManager.GraphicsDevice;

        foreach (RenderPass renderPass in _renderPassCollection)
        {
            if (!renderPass.Enabled)
            {
                continue;
            }

            // A full-screen pass has no bindings, which binds the back buffer.
            device.SetRenderTargets(renderPass.GetBindings());
            device.Clear(Color.Black);
            renderPass.ApplyViewportLayout();

            foreach (Viewport viewport in renderPass.ViewportLayout.GetViewportsCollection())
            {
                device.Viewport = viewport.GetXnaViewport();
                _viewState.SetViewport(viewport);
                _viewState.SetCamera(viewport.Camera);
                _viewState.UpdateMatrices();
                _deviceHandle.SetViewport(viewport);

                if (viewport.Scene != null)
                {
                    RenderCommands.RenderCommand.Execute(viewport.Scene, gameTime);
                }

                _deviceHandle.DrawQueued();
            }
        }

        device.SetRenderTargets(null);
    }

    #endregion
}
