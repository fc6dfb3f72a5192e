/*
 * Holds a graphics device service together with a sprite batch, a saved viewport and a list of
 * models, and follows the dispose pattern: the public Dispose and the finalizer both route to
 * Dispose(bool), passing true and false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework.Graphics;
using Model = CYVEREX.Framework.Render.Model;
using Viewport = CYVEREX.Framework.Render.Viewport;

internal sealed partial class GraphicsDeviceHandle : IDisposable
{
    #region Instance Fields

    private readonly IGraphicsDeviceService _graphicsDeviceService;

    private SpriteBatch _spriteBatch;

    private Viewport _previousViewport;

    private bool _disposed;

    private readonly List<Model> _trackedModels = new List<Model>();

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="GraphicsDeviceHandle"/>.
    /// </summary>
    /// <param name="graphicsDeviceService"></param>
    public GraphicsDeviceHandle([NotNull] IGraphicsDeviceService graphicsDeviceService)
    {
        _graphicsDeviceService = graphicsDeviceService;
    }

    ~GraphicsDeviceHandle()
    {
        // Passes false because, during finalization, other managed objects may already have been
        // finalized and must not be touched.
        Dispose(false);
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Releases the resources held by this instance.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Stops the finalizer from running a second release after an explicit Dispose.
        GC.SuppressFinalize(this);
    }

    #endregion
}
