using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.MainMenu
{
    /// <summary>
    /// Implements the loading game state that stands between two screens. The first time it shows
    /// the two logo slides, which a tap skips; then it shows "Loading", disposes the previous
    /// screen, initializes and loads the next one and ends with it as its next state. The game
    /// keeps one instance and gives it the previous and the next screen at each change.
    /// </summary>
    public sealed class LoadGameScreen : GameScreen
    {
        #region -- Constructors --

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadGameScreen"/> class.
        /// </summary>
        /// <param name="instanceContainer">The instance container.</param>
        /// <param name="skipLogoGestureMonitor">The monitor of the gesture that skips a logo slide.</param>
        public LoadGameScreen([NotNull] InstanceContainer instanceContainer, [NotNull] InputGestureMonitor skipLogoGestureMonitor)
            : base(instanceContainer)
        {
            _skipLogoGestureMonitor = skipLogoGestureMonitor;
        }

        #endregion


        #region -- Properties --

        /// <summary>
        /// Gets or sets the screen to load and hand on.
        /// </summary>
        [CanBeNull]
        public GameScreen NextScreen { get; set; }

        /// <summary>
        /// Gets or sets the screen that was left; it is disposed while loading.
        /// </summary>
        [CanBeNull]
        public GameScreen PreviousScreen { get; set; }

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
        /// Gets the loaded next screen, once.
        /// </summary>
        public override GameScreen GetNextGameState()
        {
            var nextGameState = NextScreen;
            NextScreen = null;
            _isNextScreenLoaded = false;

            return nextGameState;
        }

        public override void Initialize()
        {
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Background, SpriteSortMode.FrontToBack, BlendState.Opaque));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.UI, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
        }

        /// <summary>
        /// Builds the slides and the loading caption.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public override void LoadContent()
        {
            _splashScreen = new SplashScreen { GestureMonitor = _skipLogoGestureMonitor };
            var loadingScreenTemplate = new LoadingScreenTemplate { Layer = _splashScreen };
            _scene = loadingScreenTemplate.Build(InstanceContainer);
            Viewport.Scene = _scene;
            _splashScreen.UpdateVisuals();
        }

        /// <summary>
        /// Starts a change of screens.
        /// </summary>
        public override void Start()
        {
            _isLoadingShown = false;
        }

        /// <summary>
        /// Runs the logo slides; once they are over, shows the loading caption for one frame, then
        /// changes the screens and ends.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (_splashScreen.IsRunning)
            {
                _splashScreen.Tick(gameTime, false);
                return;
            }

            // The caption is drawn once before the next screen takes the time to load.
            if (!_isLoadingShown)
            {
                _isLoadingShown = true;
                return;
            }

            if (NextScreen == null)
            {
                return;
            }

            if (PreviousScreen != null)
            {
                PreviousScreen.Dispose();
                PreviousScreen = null;
            }

            NextScreen.Initialize();
            NextScreen.LoadContent();
            _isNextScreenLoaded = true;
            _isLoadingShown = false;

            if (Ended != null)
            {
                Ended(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Releases the resources used by this object, with the screens it still holds; a next
        /// screen that was never loaded holds nothing yet. The game may dispose it twice, as its
        /// current and as its loading screen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing || _scene == null)
            {
                return;
            }

            Ended = null;

            if (PreviousScreen != null)
            {
                PreviousScreen.Dispose();
                PreviousScreen = null;
            }

            if (_isNextScreenLoaded)
            {
                NextScreen.Dispose();
                NextScreen = null;
            }

            ((IDisposable)_scene).Dispose();
            _scene = null;
        }

        #endregion


        #region -- Data --

        private readonly InputGestureMonitor _skipLogoGestureMonitor;

        private SplashScreen _splashScreen;
        private TemplatedGameObject _scene;
        private bool _isLoadingShown;
        private bool _isNextScreenLoaded;

        #endregion
    }
}
