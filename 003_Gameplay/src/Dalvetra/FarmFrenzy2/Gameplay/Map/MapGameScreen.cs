using System;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.MainMenu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
    /// <summary>
    /// Implements the map game state: the levels the player has reached, the shop, and the menu
    /// bar. A started level goes on to the level screen; the menu button or Back goes to the main
    /// menu.
    /// </summary>
    public sealed class MapGameScreen : GameScreen
    {
        #region -- Constructors --

        /// <summary>
        /// Initializes a new instance of the <see cref="MapGameScreen"/> class.
        /// </summary>
        /// <param name="instanceContainer">The instance container.</param>
        public MapGameScreen([NotNull] InstanceContainer instanceContainer)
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
        /// Gets the state to start after this one has ended, once.
        /// </summary>
        public override GameScreen GetNextGameState()
        {
            var nextGameState = _nextGameScreen;
            _nextGameScreen = null;

            return nextGameState;
        }

        /// <summary>
        /// The map's own layers are drawn moved by the map's scrolling.
        /// </summary>
        public override void Initialize()
        {
            _mapLayer = new SpriteLayer(SpriteLayerId.LevelObjects, SpriteSortMode.FrontToBack, BlendState.AlphaBlend);

            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Background, SpriteSortMode.FrontToBack, BlendState.Opaque));
            Viewport.SpriteLayers.Add(_mapLayer);
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.UI, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Dialog, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
        }

        /// <summary>
        /// Builds the map over the game data.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public override void LoadContent()
        {
            _backgroundMusicPlayer = InstanceContainer.Resolve<BackgroundMusicPlayer>();
            _backgroundMusicPlayer.LoadSong(BackgroundMusicTrackId.MainMenu);

            var levelManager = new LevelManager(InstanceContainer.Resolve<IGuideHelper>(), InstanceContainer.Resolve<IBusinessIntelligence>());
            _mapModel = new MapModel(GameDataManager.MapData, GameData, levelManager);
            _mapModel.LevelStarted += HandleLevelStarted;
            _mapModel.QuitToMainMenu += HandleQuitToMainMenu;

            var mapTemplate = new MapScreenTemplate();
            mapTemplate.SetGameData(GameData);
            mapTemplate.SetMapModel(_mapModel);
            _scene = mapTemplate.Build(InstanceContainer);
            Viewport.Scene = _scene;
            _mapLayer.TransformationMatrix = _mapModel.TranslationMatrix;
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
        /// Moves the map's layer with the scrolling and counts the fail arrow's time down.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            _mapLayer.TransformationMatrix = _mapModel.TranslationMatrix;
            _mapModel.FailArrow.Update(gameTime);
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

            ((IDisposable)_scene).Dispose();
            _scene = null;

            _mapModel.Dispose();
            _mapModel = null;
        }

        #endregion


        #region -- Private Methods --

        private void HandleLevelStarted([NotNull] LevelDescription level, [NotNull] EventArgs e)
        {
            _nextGameScreen = new GameLevelScreen(InstanceContainer, level);
            RaiseEnded();
        }

        private void HandleQuitToMainMenu([NotNull] object sender, [NotNull] EventArgs e)
        {
            _nextGameScreen = new MainMenuGameScreen(InstanceContainer);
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
        private MapModel _mapModel;
        private SpriteLayer _mapLayer;

        private TemplatedGameObject _scene;

        #endregion
    }
}
