/*
 * Sets up the render service: the constructor registers the render command with the command
 * manager, installs an empty render pass collection, then stores the device manager, device handle
 * and view state it is given.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Render;

internal sealed partial class RenderService : IRenderService
{
    #region Instance Fields

    private readonly GraphicsDeviceManager _graphicsDeviceManager;

    private readonly GraphicsDeviceHandle _deviceHandle;

    private readonly ViewState _viewState;

    /// <summary>
    /// Not readonly, unlike the other fields, so the collection can be replaced after construction.
    /// </summary>
    private RenderPassCollection _renderPassCollection;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="RenderService"/>.
    /// </summary>
    /// <param name="graphicsDeviceManager"></param>
    /// <param name="deviceHandle"></param>
    /// <param name="viewState"></param>
    public RenderService([NotNull] GraphicsDeviceManager graphicsDeviceManager, [NotNull] GraphicsDeviceHandle deviceHandle, [NotNull] ViewState viewState)
    {
        // Registration touches only static state, so it can run before the injected fields are
        // assigned.
        CommandManager.RegisteredCommands.Add(RenderCommands.RenderCommand);
        SetRenderPassCollection(new RenderPassCollection());
        _graphicsDeviceManager = graphicsDeviceManager;
        _viewState = viewState;
        _deviceHandle = deviceHandle;
    }

    #endregion

    #region Instance Properties

    /// <summary>
    /// Gets the render pass collection.
    /// </summary>
    [NotNull]
    public RenderPassCollection RenderPassCollection
    {
        get { return _renderPassCollection; }
    }

    #endregion
}
