using System;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.MainMenu
{
    /// <summary>
    /// Implements the main menu game state: Start or Continue goes on to the map, or to the level
    /// the player left unfinished; Back leaves the game.
    /// </summary>
    public sealed class MainMenuGameScreen : GameScreen
    {
        #region -- Constructors --

        /// <summary>
        /// Initializes a new instance of the <see cref="MainMenuGameScreen"/> class.
        /// </summary>
        /// <param name="instanceContainer">The instance container.</param>
        public MainMenuGameScreen([NotNull] InstanceContainer instanceContainer)
            : base(instanceContainer)
        {
        }

        #endregion


        #region -- GameScreen Members --

        public override event EventHandler Ended;

        /// <summary>
        /// Gets the scene object in the current state.
        /// </summary>
        public override GameObject Scene
        {
            get { return _scene; }
        }

        /// <summary>
        /// Gets the state to start after this one has ended, once; null leaves the game.
        /// </summary>
        public override GameScreen GetNextGameState()
        {
            var nextGameState = _nextGameScreen;
            _nextGameScreen = null;

            return nextGameState;
        }

        public override void Initialize()
        {
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Background, SpriteSortMode.FrontToBack, BlendState.Opaque));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.LevelObjects, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.UI, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Dialog, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
        }

        /// <summary>
        /// Builds the menu over the game data.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public override void LoadContent()
        {
            _backgroundMusicPlayer = InstanceContainer.Resolve<BackgroundMusicPlayer>();
            _backgroundMusicPlayer.LoadSong(BackgroundMusicTrackId.MainMenu);

            _host = new GameDataModel(GameDataManager, InstanceContainer);
            _host.AddFinishedHandler(HandleMenuFinished);
            _host.AddUpdatedHandler(HandleMenuBack);

            var menuTemplate = new MainMenuTemplate();
            menuTemplate.Host(_host);
            _scene = menuTemplate.Build(InstanceContainer);
            Viewport.Scene = _scene;
        }

        /// <summary>
        /// Starts taking input and plays the menu music.
        /// </summary>
        public override void Start()
        {
            var inputManager = InstanceContainer.Resolve<IInputManager>();
            inputManager.AddInputListener(PlayerIndex.One, PlayerIndex.One, _scene);

            _backgroundMusicPlayer.PlaySong(BackgroundMusicTrackId.MainMenu, true);
        }

        /// <summary>
        /// Nothing to do: the menu's controls are updated with the scene.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_nextGameScreen", Justification = "It will be disposed later.")]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            var inputManager = InstanceContainer.Resolve<IInputManager>();
            inputManager.RemoveInputListener(PlayerIndex.One, PlayerIndex.One, _scene);

            Ended = null;

            _host.RemoveFinishedHandler(HandleMenuFinished);
            _host.RemoveUpdatedHandler(HandleMenuBack);
            _host.Dispose();
            _host = null;

            ((IDisposable)_scene).Dispose();
            _scene = null;
        }

        #endregion


        #region -- Private Methods --

        /// <summary>
        /// Start or Continue: a level left unfinished is played on, otherwise the map is shown.
        /// </summary>
        private void HandleMenuFinished([NotNull] object sender, [NotNull] EventArgs e)
        {
            if (GameDataManager.CurrentPlayerGameStateExists())
            {
                _nextGameScreen = new GameLevelScreen(InstanceContainer, null);
            }
            else
            {
                _nextGameScreen = new MapGameScreen(InstanceContainer);
            }

            RaiseEnded();
        }

        /// <summary>
        /// Back: no next screen, so the game ends.
        /// </summary>
        private void HandleMenuBack([NotNull] object sender, [NotNull] EventArgs e)
        {
            _nextGameScreen = null;

            RaiseEnded();
        }

        private void RaiseEnded()
        {
            if (Ended != null)
            {
                Ended(this, EventArgs.Empty);
            }
        }

        #endregion


        #region -- Data --

        private GameScreen _nextGameScreen;

        private BackgroundMusicPlayer _backgroundMusicPlayer;
        private GameDataModel _host;

        private TemplatedGameObject _scene;

        #endregion
    }
}
