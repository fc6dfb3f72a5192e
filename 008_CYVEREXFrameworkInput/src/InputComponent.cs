using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.DependencyInjection;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// An input component.
    /// </summary>
    public sealed class InputComponent : GameComponent
    {
        [NotNull]
        private readonly InputManager _inputManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputComponent"/> class.
        /// </summary>
        /// <param name="game">
        /// The game.
        /// </param>
        /// <param name="instanceContainer">
        /// The instance container that is used to resolve input manager instances.
        /// </param>
        public InputComponent([NotNull] Game game, [NotNull] IInstanceContainer instanceContainer) : base(game)
        {
            Validate.ArgumentNotNull(game, nameof(game));
            Validate.ArgumentNotNull(instanceContainer, nameof(instanceContainer));

            // The manager is created here and owned by this component; the container only hands
            // out this one instance.
            _inputManager = new InputManager();
            
            // The factory ignores its argument and always returns the same manager, so every
            // resolve of IInputManager shares it.
            instanceContainer.RegisterType<IInputManager>(
                _ => _inputManager, true);
        }

        /// <summary>
        /// Gets the input manager.
        /// </summary>
        [NotNull]
        public IInputManager InputManager => _inputManager;

        /// <summary>
        /// Adds an input device.
        /// </summary>
        /// <param name="inputDevice">
        /// The input device to add.
        /// </param>
        public void AddDevice([NotNull] InputDevice inputDevice)
        {
            _inputManager.AddDevice(inputDevice);
        }

        /// <summary>
        /// Removes an input device.
        /// </summary>
        /// <param name="inputDevice">
        /// The input device to remove.
        /// </param>
        public void RemoveDevice([NotNull] InputDevice inputDevice)
        {
            _inputManager.RemoveDevice(inputDevice);
        }

        /// <summary>
        /// Updates the state of the input manager.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        public override void Update([NotNull] GameTime gameTime)
        {
            // The base update runs before input is read, keeping the GameComponent behaviour
            // intact.
            base.Update(gameTime);

            // Devices and mappings are updated once per frame through the manager.
            _inputManager.Update(gameTime);
        }
    }
}
