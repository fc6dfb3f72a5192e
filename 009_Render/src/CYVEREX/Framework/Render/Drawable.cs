/*
 * Base class for anything drawn in response to the routed render command. The constructor records
 * the view state and graphics device handle, binds the visibility dependency property and
 * registers a handler for RenderCommands.RenderCommand. That handler drops the command while
 * IsVisible is false and otherwise passes the command's GameTime to the subclass's
 * RenderCommandExecuted.
 */
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Render
{
    public abstract class Drawable : Functionality
    {
        private readonly DependencyPropertyValue<bool> _visibility;

        /// <summary>
        /// The visibility binding and command handler are set up here, so subclasses have both
        /// before their own constructor body runs.
        /// </summary>
        internal Drawable([NotNull] ViewState viewState, [NotNull] GraphicsDeviceHandle graphicsDeviceHandle) {
            SetHierarchy(viewState);
            SetOwner(graphicsDeviceHandle);

            _visibility = GetDependencyPropertyValue(VisibilityProperty);
            SetCommandHandlers(RenderCommands.RenderCommand, null, OnRenderCommandExecuted);
        }

        private GraphicsDeviceHandle _graphicsDeviceHandle;
        private ViewState _viewState;

        /// <summary>
        /// Visibility defaults to true through the registration's default-value factory.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<bool> VisibilityProperty =
            DependencyProperty.Register<bool>(nameof(IsVisible), typeof(Drawable), () => true);

        public bool IsVisible
        {
            get => _visibility.Value;
            set => _visibility.Value = value;
        }

        internal GraphicsDeviceHandle GetOwner()
        {
            return _graphicsDeviceHandle;
        }

        private void SetOwner(GraphicsDeviceHandle graphicsDeviceHandle)
        {
            _graphicsDeviceHandle = graphicsDeviceHandle;
        }

        internal ViewState GetHierarchy()
        {
            return _viewState;
        }

        private void SetHierarchy(ViewState viewState)
        {
            _viewState = viewState;
        }

        protected abstract void RenderCommandExecuted(GameTime gameTime);

        [NotNull]
        private void OnRenderCommandExecuted(object sender, ExecutedEventArgs<GameTime> e) {
            // Hidden drawables skip the subclass work entirely, so nothing is queued or updated
            // for them on that frame.
            if (IsVisible == false)
                return;

            RenderCommandExecuted(e.Parameter);
        }
    }
}
