/*
 * Hosts the game loop: wires shared services into a dependency container, shows one game screen at
 * a time, and switches between screens through a reusable loading screen. The constructor builds
 * the container, components and services; Initialize loads saved data; LoadContent picks the first
 * screen. When a screen raises Ended, Update swaps screens at the start of the next tick. Update
 * and the draw overrides treat one exception as tolerable, but a second in a row shows an error
 * dialog that ends the game. A non-empty performance-test mode swaps in generated data and exits
 * after a set count of updates or drawn frames.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Leaderboard;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Level.Depot;
using Dalvetra.FarmFrenzy2.Gameplay.MainMenu;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using CSLib.Net.Annotations;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using CYVEREX.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using LeaderboardEntry = Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices.LeaderboardEntry;

namespace Dalvetra.FarmFrenzy2
{
    [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "It's being instantiated by Xna on WP7.")]
    public sealed class Game : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Null or empty means a normal run; "Map" tests the map screen and any other value tests a
        /// level screen.
        /// </summary>
        private readonly string _performanceTestMode;
        private readonly int _numberOfUpdatesToTest;
        /// <summary>
        /// When set, the performance test counts drawn frames in EndDraw instead of updates in
        /// Update.
        /// </summary>
        private readonly bool _countRenderCalls;
        private readonly ISignedInGamerWatcher _gamerWatcher;
        private readonly IBusinessIntelligence _businessIntelligence;
        private bool _isPerformanceTest;
        /// <summary>
        /// Tap monitor taken from the touch device in InitializeInput and handed to the loading
        /// screen.
        /// </summary>
        private InputGestureMonitor _loadingScreenSkipLogoGestureMonitor;
        private ContentManager _contentManager;
        private GameScreen _currentGameScreen;
        private InputComponent _inputComponent;
        private InstanceContainer _instanceContainer;
        private RenderComponent _renderComponent;
        private IRenderService _renderService;
        private ISceneManager _sceneManager;
        private SceneManagerComponent _sceneManagerComponent;
        /// <summary>
        /// Performance-test counter of updates or of drawn frames, as _countRenderCalls chooses;
        /// see EndDraw and Update.
        /// </summary>
        private int _passedUpdatesCount;
        private GameDataManager _gameDataManager;
        private LoadGameScreen _loadGameScreen;
        /// <summary>
        /// Set by the Ended event and cleared by Update, which defers the screen switch to the next
        /// tick.
        /// </summary>
        private bool _currentGameScreenEnded;
        private BackgroundMusicPlayer _musicPlayer;
        private HelpPopupTracker _popupTracker;
        private AchievementTracker _achievementTracker;
        /// <summary>
        /// Tracks only focus; _isSuspended is set on top of it when the loop is actually slowed
        /// down.
        /// </summary>
        private bool _isDeactivated;
        private bool _isSuspended;
        /// <summary>
        /// Set on exit or after a fatal error; drawing stops and Update then drives only the guide.
        /// </summary>
        private bool _isExiting;
        /// <summary>
        /// Update and render errors each get one free failure; the flag is cleared after a clean
        /// pass.
        /// </summary>
        private bool _updateErrorOccurred;
        private bool _renderErrorOccurred;
        private AchievementService _achievementService;
        private LeaderboardService _leaderboardService;
        private ILeaderboardDataProvider _testLeaderboardDataProvider;
        private AudioComponent _audioComponent;
        private IAchievementDataProvider _achievementDataProvider;
        private GamerServicesComponent _gamerServicesComponent;
        private GuideHelper _guideHelper;
        /// <summary>
        /// Ensures the title-update message box is shown at most once.
        /// </summary>
        private bool _gameUpdateExceptionThrown;
        private TouchPanelDevice _touchPanelDevice;

        /// <summary>
        /// Starts a normal run with no performance test.
        /// </summary>
        public Game() : this(null, 0, false)
        {
        }

        /// <summary>
        /// Builds every service before XNA calls Initialize, so all must be constructible without a
        /// graphics device being ready.
        /// </summary>
        public Game([CanBeNull] string performanceTestMode, int numberOfUpdatesToTest, bool countRenderCalls)
        {
            // The framework resources and the gameplay resources share one culture and one
            // resource manager.
            GlobalResources.Culture = CultureInfo.CurrentCulture;
            Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.Culture = CultureInfo.CurrentCulture;
            Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources.ResourceManager = GlobalResources.ResourceManager;

            _performanceTestMode = performanceTestMode;
            _numberOfUpdatesToTest = numberOfUpdatesToTest;
            _countRenderCalls = countRenderCalls;
            _isPerformanceTest = !string.IsNullOrEmpty(_performanceTestMode);

            _instanceContainer = new InstanceContainer();

            // Order matters: the scene manager step creates _contentManager, which GameDataManager
            // needs below.
            InitializeSceneManager();
            InitializeInput();
            InitializeSound();
            InitializeGraphics();

            RegisterTemplates();

            // Created here but added to Components only in Initialize, which OnDeactivated checks
            // before suspending.
            _gamerServicesComponent = new GamerServicesComponent(this);

            _guideHelper = new GuideHelper();
            _instanceContainer.RegisterType<IGuideHelper>(resolver => _guideHelper, true);

            _testLeaderboardDataProvider = new LiveLeaderboardDataProvider();
            _achievementDataProvider = new LiveAchievementDataProvider();

            _gamerWatcher = new SignedInGamerWatcher();
            _instanceContainer.RegisterType(resolver => _gamerWatcher, true);

            // The game data manager feeds business intelligence and achievements, so it is built
            // before them.
            _gameDataManager = new GameDataManager(_contentManager);
            _instanceContainer.RegisterType<IGameDataManager>(resolver => _gameDataManager, true);

            _businessIntelligence = new BusinessIntelligence(_gameDataManager);
            _instanceContainer.RegisterType(resolver => _businessIntelligence, true);

            _musicPlayer = new BackgroundMusicPlayer(_instanceContainer);
            _instanceContainer.RegisterType(resolver => _musicPlayer, true);

            _popupTracker = new HelpPopupTracker();
            _instanceContainer.RegisterType(resolver => _popupTracker, true);

            _achievementService = new AchievementService(_gameDataManager, _achievementDataProvider, _gamerWatcher, _guideHelper, _businessIntelligence);
            _instanceContainer.RegisterType(resolve => _achievementService, true);

            _achievementTracker = new AchievementTracker(_achievementService);
            _instanceContainer.RegisterType(resolver => _achievementTracker, true);

            // The first argument, 10, is passed as given to the leaderboard service.
            _leaderboardService = new LeaderboardService(10, _testLeaderboardDataProvider, _gamerWatcher, _guideHelper);
            _instanceContainer.RegisterType(resolver => _leaderboardService, true);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        protected override void Dispose(bool disposing)
        {
            // Unmanaged cleanup is left to the base; the rest runs only for an explicit dispose.
            base.Dispose(disposing);

            if (!disposing) {
                return;
            }

            // Remove popup tracker from temporary game datas before disposing the game
            // because popup tracker is under ownership of the Game class instance
            // but its reference is use by a tempolary game datas.
            _popupTracker = null;

            // All disposals share one try block, so the first one that throws skips the rest and
            // the exception is dropped.
            try {
                if (_currentGameScreen != null) {
                    _currentGameScreen.Dispose();
                }

                if (_loadGameScreen != null) {
                    _loadGameScreen.Dispose();
                }

                _instanceContainer.Dispose();

                _renderComponent.Dispose();
                _contentManager.Dispose();
                _inputComponent.Dispose();
                _sceneManagerComponent.Dispose();
                _leaderboardService.Dispose();
                _audioComponent.Dispose();
                _gamerWatcher.Dispose();
                _achievementService.Dispose();
                _gamerServicesComponent.Dispose();
            }
            catch (Exception) {
            }
        }

        protected override void Initialize()
        {
            // Components are added here rather than in the constructor, just before
            // base.Initialize initializes them.
            Components.Add(_sceneManagerComponent);
            Components.Add(_inputComponent);
            Components.Add(_audioComponent);
            Components.Add(_renderComponent);
            Components.Add(_gamerServicesComponent);

            // Performance runs use generated data, so saved player data is neither read nor later
            // overwritten.
            if (string.IsNullOrEmpty(_performanceTestMode)) {
                _gameDataManager.LoadGameData();
            }
            else {
                _gameDataManager.CreateTestGameData();
            }

            // Achievements are initialized only after game data is loaded or created.
            _achievementService.Initialize();

            _gameDataManager.UpdateApplicationIdleDetectionMode();
            _gamerWatcher.SignInStatusChanged += OnGamerSignInStatusChanged;

            // XNA's base Initialize goes on to call LoadContent, so game data is ready when the
            // first screen is chosen.
            base.Initialize();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created game state will be disposed on state change or in dispose method.")]
        protected override void LoadContent()
        {
            if (string.IsNullOrEmpty(_performanceTestMode))
            {
                _businessIntelligence.Setup();

                // The loading screen is built once and reused for every screen switch; see
                // ChangeGameScreen.
                _loadGameScreen = new LoadGameScreen(_instanceContainer, _loadingScreenSkipLogoGestureMonitor);
                _loadGameScreen.Initialize();
                _loadGameScreen.LoadContent();

                // On startup the loading screen leads to the main menu.
                _loadGameScreen.NextScreen = new MainMenuGameScreen(_instanceContainer);

                SetGameState(_loadGameScreen);
            }
            else
            {
                GameScreen.IsInPerformanceTestMode = true;
                // No screen switch has run yet to hand player data to the trackers, so they get it
                // here.
                _popupTracker.PlayerData = _gameDataManager.GameData.PlayerData;
                _achievementTracker.PlayerData = _gameDataManager.GameData.PlayerData;

                GameScreen performanceTestGameScreen;
                // Any value other than "Map" selects a level performance screen.
                if (_performanceTestMode == "Map")
                {
                    performanceTestGameScreen = new MapGameScreen(_instanceContainer);
                }
                else
                {
                    performanceTestGameScreen = GameLevelScreen.CreatePerformanceTestScreen(_instanceContainer);
                }

                performanceTestGameScreen.Initialize();
                performanceTestGameScreen.LoadContent();
                SetGameState(performanceTestGameScreen);
            }

            base.LoadContent();
        }

        protected override void OnActivated([NotNull] object sender, [NotNull] EventArgs args)
        {
            base.OnActivated(sender, args);

            _isDeactivated = false;

            // The trial flag is re-read from the guide only while it is still set. Once the game
            // is no longer in trial, it is never checked again here. MonoGame raises the first
            // activation before Initialize, while no game data is loaded yet.
            if (_gameDataManager.GameData?.IsInTrialMode == true)
            {
                // Once the guide reports full mode, the stored flag turns false and this block
                // never runs again.
                _gameDataManager.GameData.IsInTrialMode = Guide.IsTrialMode;
                _businessIntelligence.OnIsInTrialModeFlagUpdated("Startup");
            }

            // Only a real suspension from OnDeactivated needs the loop restored; a plain focus
            // change stops here.
            if (!_isSuspended)
            {
                return;
            }

            _isSuspended = false;

            BackgroundMusicPlayer.Resume();

            // 333333 ticks of 100 ns are about 33.3 ms, roughly 30 updates per second, replacing
            // the one-second rate set on suspend.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            ResetElapsedTime();
            // Runs one update at once with an empty GameTime so the screen refreshes without
            // waiting for the next tick.
            Update(new GameTime());
        }

        protected override void OnDeactivated([NotNull] object sender, [NotNull] EventArgs args)
        {
            base.OnDeactivated(sender, args);

            _isDeactivated = true;

            // Showing the guide also deactivates the game, so no suspension then; nor before
            // Initialize has added the gamer services component.
            if (!Components.Contains(_gamerServicesComponent) ||
                _guideHelper.IsVisible)
            {
                return;
            }

            _isSuspended = true;
            // One update per second keeps the loop alive cheaply. Update returns early while
            // _isSuspended is set. MonoGame, unlike XNA, refuses a target above MaxElapsedTime.
            MaxElapsedTime = TimeSpan.FromSeconds(1);
            TargetElapsedTime = TimeSpan.FromSeconds(1);

            BackgroundMusicPlayer.Pause();
        }

        protected override void OnExiting([NotNull] object sender, [NotNull] EventArgs args)
        {
            // Business intelligence learns whether the exit came while the game was in the
            // background.
            _businessIntelligence.Teardown(_isDeactivated);
            _isExiting = true;

            BackgroundMusicPlayer.Stop();
            // Performance runs work on generated data, so nothing is saved.
            if (string.IsNullOrEmpty(_performanceTestMode))
            {
                // If the current game screen is game level screen
                // save the game state when it is not completed.
                var levelGameScreen = _currentGameScreen as GameLevelScreen;
                if (levelGameScreen != null && !levelGameScreen.HasCompleted)
                {
                    // A completed level needs no resume state, so only an unfinished one is
                    // stored.
                    _gameDataManager.SaveCurrentPlayerGameState(levelGameScreen.GameLevel);
                }

                // Game data is saved on every normal exit, after any level state above.
                _gameDataManager.SaveGameData();
            }
            base.OnExiting(sender, args);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        protected override void UnloadContent()
        {
            try
            {
                // Assumes a current screen exists; a throw here is swallowed, and the loading
                // screen is then not disposed.
                _currentGameScreen.Dispose();
                _currentGameScreen = null;

                // Performance runs never create the loading screen.
                if (string.IsNullOrEmpty(_performanceTestMode)) {
                    _loadGameScreen.Dispose();
                }
            }
            catch (Exception)
            {
                _loadGameScreen = null;
            }
            _loadGameScreen = null;

            base.UnloadContent();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        protected override bool BeginDraw()
        {
            // Once exiting, drawing is skipped entirely; returning false makes XNA skip Draw and
            // EndDraw for the frame.
            if (!_isExiting)
            {
                try
                {
                    return base.BeginDraw();
                }
                catch (Exception)
                {
                    // Only a second failure before a clean EndDraw is fatal; a single failure just
                    // skips the frame.
                    if (_renderErrorOccurred)
                    {
                        ProcessException();
                    }
                    else
                    {
                        _renderErrorOccurred = true;
                    }
                }
            }

            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        protected override void EndDraw()
        {
            if (_isExiting)
            {
                return;
            }

            try
            {
                base.EndDraw();
                // A completed frame resets the one-failure allowance shared with BeginDraw.
                _renderErrorOccurred = false;

                if (!(_isPerformanceTest && _countRenderCalls)) {
                    return;
                }

                // Exit is requested when the counter equals the limit, then it still increments,
                // so with a limit of 3 the fourth drawn frame requests exit.
                if (_passedUpdatesCount == _numberOfUpdatesToTest) {
                    Exit();
                }

                _passedUpdatesCount++;
            }
            catch (Exception)
            {
                if (_renderErrorOccurred)
                {
                    ProcessException();
                }
                else
                {
                    _renderErrorOccurred = true;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "As designed.")]
        protected override void Update([NotNull] GameTime gameTime) {
            try {
                if (_isExiting) {
                    // The guide still runs, since it shows the error dialog that ends the game.
                    _guideHelper.Update();
                    // Nothing is drawn while exiting, so the frozen screen stays behind the
                    // dialog.
                    SuppressDraw();
                    return;
                }

                if (_isSuspended) {
                    SuppressDraw();
                    // Resetting elapsed time keeps the long suspended interval from reaching the
                    // screens after resume.
                    ResetElapsedTime();
                    return;
                }

                // Counts updates unless render calls are being counted; Exit only requests an
                // exit, so this update still runs.
                if (_isPerformanceTest && !_countRenderCalls) {
                    if (_passedUpdatesCount == _numberOfUpdatesToTest) {
                       Exit();
                    }

                   _passedUpdatesCount++;
                }

                _guideHelper.Update();
                // The switch runs here, before the screen updates, never inside the Ended event
                // itself.
                if (_currentGameScreenEnded) {
                    _currentGameScreenEnded = false;
                    ChangeGameScreen();
                }
                
                _currentGameScreen.Update(gameTime);
                base.Update(gameTime);
                // Reached only after a clean update, which clears the one-failure allowance.
                _updateErrorOccurred = false;
            }
            catch (GameUpdateRequiredException) {
                // A required title update is handled apart from other errors and never counts
                // toward the fatal-error limit.
                HandleTitleUpdateException();
            }
            catch (Exception) {
                // The first failure skips the rest of the tick; a second in a row before a clean
                // update ends the game.
                if (_updateErrorOccurred) {
                    ProcessException();
                }
                else {
                    _updateErrorOccurred = true;
                }
            }
        }

        /// <summary>
        /// Repeated title-update exceptions, from Update or sign-in changes, all reduce to one
        /// message box.
        /// </summary>
        private void HandleTitleUpdateException()
        {
            if (_gameUpdateExceptionThrown)
            {
                return;
            }
            _gameUpdateExceptionThrown = true;

            _guideHelper.ShowTitleUpdateMessageBox(OnTitleUpdateMessageBoxClosed);
        }

        /// <summary>
        /// Runs after the player dismisses the title-update box; online features and gamer services
        /// are then switched off for the session.
        /// </summary>
        private void OnTitleUpdateMessageBoxClosed()
        {
            _achievementService.Disable();
            _leaderboardService.Disable();
            _gamerWatcher.Disable();

            _gamerServicesComponent.Enabled = false;
        }

        /// <summary>
        /// Setting _isExiting stops drawing and lets Update run only the guide, which shows this
        /// dialog.
        /// </summary>
        private void ProcessException()
        {
            // The exception was already processed by the game instance.
            if (_isExiting)
            {
                return;
            }

            _isExiting = true;

            // Button 0 is Exit and button 1 is Support; ExceptionDialogClosed reads that index.
            _guideHelper.ShowMessageBox(
                                        GlobalResources.ExceptionDialogTitle,
                                        GlobalResources.ExceptionDialogMessage,
                                        new[]
                                        {
                                            GlobalResources.Exit,
                                            GlobalResources.Support
                                        },
                                        ExceptionDialogClosed,
                                        MessageBoxIcon.Error,
                                        0);
        }

        private void ExceptionDialogClosed([CanBeNull] int? result, [CanBeNull] object state)
        {
            // Only index 1, Support, opens the contact page; Exit or a null result from a
            // dismissed box skips it.
            if (result == 1 && result.HasValue)
            {
                var webBrowserTask = new WebBrowserTask
                                     {
                                         URL = GlobalResources.TechContact
                                     };
                webBrowserTask.Show();
            }

            // The game exits whatever button was chosen.
            Exit();
        }

        private void OnCurrentGameScreenEnded([NotNull] object sender, [NotNull] EventArgs e)
        {
            _currentGameScreenEnded = true;
        }

        /// <summary>
        /// Refreshes both trackers from the current game data first, since a screen may have
        /// changed the loaded player data.
        /// </summary>
        private void ChangeGameScreen() {
            _achievementTracker.PlayerData = _gameDataManager.GameData.PlayerData;
            _popupTracker.PlayerData = _gameDataManager.GameData.PlayerData;

            // A screen's next state decides the flow; null means the player asked to leave the
            // game.
            GameScreen nextGameScreen = _currentGameScreen.GetNextGameState();
            if (nextGameScreen != null) {
                // Leaving the loading screen goes straight to its target; any other switch passes
                // through the loading screen, which gets both screens so it can handle the change.
                // Example: menu ends with map next → loading screen (previous menu, next map) →
                // map.
                if (ReferenceEquals(_currentGameScreen, _loadGameScreen)) {
                    SetGameState(nextGameScreen);
                    
                }
                else {
                    _loadGameScreen.PreviousScreen = _currentGameScreen;
                    _loadGameScreen.NextScreen = nextGameScreen;
                    SetGameState(_loadGameScreen);
                }
            }
            else {
                Exit();
            }
        }

        private void InitializeGraphics()
        {
            // The graphics device manager is resolved only after the render component has been
            // created with the same container.
            _renderComponent = new RenderComponent(this, _instanceContainer);

            GraphicsDeviceManager graphicsDeviceManager = _instanceContainer.Resolve<GraphicsDeviceManager>();
            graphicsDeviceManager.IsFullScreen = true;
            // The game runs full screen in either landscape orientation.
            graphicsDeviceManager.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            graphicsDeviceManager.ApplyChanges();

            _renderService = _instanceContainer.Resolve<IRenderService>();
        }

        private void InitializeInput()
        {
            // Every binding below maps to this single command, so screens tell inputs apart by the
            // gesture returned with it.
            CommandManager.RegisteredCommands.Add(UICommands.InputCommand);

            _inputComponent = new InputComponent(this, _instanceContainer);

            var configuration = new InputCommandMappingCollection();

            // Add gamepad input device.

            var gamepadInputDevice = new GamepadDevice(PlayerIndex.One);
            _inputComponent.AddDevice(gamepadInputDevice);

            // Add gamepad bindings.

            var backKeyGesture = new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress);
            // Each mapping returns its own gesture object, which the command carries with it.
            configuration.AddMapping(backKeyGesture, UICommands.InputCommand, () => backKeyGesture);

            // Add touch panel input device. 

            _touchPanelDevice = new TouchPanelDevice(PlayerIndex.One);
            _inputComponent.AddDevice(_touchPanelDevice);

            var tapGesture = new TouchLocationGesture();
            configuration.AddMapping(tapGesture, UICommands.InputCommand, () => tapGesture);
            var tapGestureToSkipLogo = new TouchGesture(GestureType.Tap);
            // This tap goes to the loading screen's logo skip, not to the command mapping.
            _loadingScreenSkipLogoGestureMonitor = _touchPanelDevice.GetGestureMonitor(tapGestureToSkipLogo);
            // Drag gestures in both directions with a threshold of 50, as defined by the input
            // library.
            var swipeToRightGesture = new TouchDragGesture(AxisGestureType.MoveLeft, 50);
            configuration.AddMapping(swipeToRightGesture, UICommands.InputCommand, () => swipeToRightGesture);
            var swipeToLeftGesture = new TouchDragGesture(AxisGestureType.MoveRight, 50);
            configuration.AddMapping(swipeToLeftGesture, UICommands.InputCommand, () => swipeToLeftGesture);

            // Binds the mapping for player one on player one's devices.
            _inputComponent.InputManager.AddInputConfiguration(PlayerIndex.One, PlayerIndex.One, configuration);
        }

        private void InitializeSceneManager()
        {
            // Content loads from the "Content" root and is shared through the container as
            // IContentManager.
            _contentManager = new ContentManager(Services, "Content");
            _instanceContainer.RegisterType<IContentManager>(resolver => _contentManager);

            _sceneManagerComponent = new SceneManagerComponent(this, _instanceContainer);

            // The scene manager is resolved from the container after its component is built.
            _sceneManager = _instanceContainer.Resolve<ISceneManager>();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        private void InitializeSound()
        {
            // At most 4 sound instances play at once, with no more than 2 of any single sound.
            _audioComponent = new AudioComponent(this, _instanceContainer)
                              {
                                  MaximumSoundInstancesCount = 4,
                                  MaximumInstancesPerSound = 2
                              };

            // Every effect falls into this one category, set as the default.
            var sfxCategory = new SoundEffectCategory("SoundEffects");
            _audioComponent.SoundEffectCategories.Add(sfxCategory);
            _audioComponent.SoundEffectCategories.SetDefaultCategory(sfxCategory.Name);
        }

        private void RegisterTemplates()
        {
            // Maps a model to its template by runtime type; checks run top to bottom, so a Cat or
            // Bear model gets its own template before the AnimalBase check is reached.
            _instanceContainer.RegisterType<ITemplate, GameObjectModel>((resolver, model) =>
            {
                var cat = model as Cat;
                if (cat != null)
                {
                    return new CatTemplate { Animal = cat };
                }

                var bear = model as Bear;
                if (bear != null)
                {
                    return new BearTemplate { Animal = bear };
                }

                var animal = model as AnimalBase;
                if (animal != null)
                {
                    return new AnimalTemplate { Animal = animal };
                }

                var animalItem = model as AnimalItem;
                if (animalItem != null)
                {
                    return new AnimalItemTemplate { AnimalItem = animalItem };
                }

                var productItem = model as ProductItem;
                if (productItem != null)
                {
                    return new ProductItemTemplate { ProductItem = productItem };
                }

                // Two Box and two ProductItem types from different namespaces each get their own
                // template.
                var depotBox = model as Box;
                if (depotBox != null)
                {
                    return new BoxTemplate { Box = depotBox };
                }

                var airplaneDepotBox = model as Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.Box;
                if (airplaneDepotBox != null)
                {
                    return new Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.BoxTemplate { Box = airplaneDepotBox };
                }

                var airplaneDepotProductItem = model as Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.ProductItem;
                if (airplaneDepotProductItem != null)
                {
                    return new Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot.ProductItemTemplate { ProductItem = airplaneDepotProductItem };
                }

                var producingBuildingSite = model as ProducingBuildingSite;
                if (producingBuildingSite != null)
                {
                    return new ProducingBuildingSiteTemplate { Model = producingBuildingSite };
                }

                var leaderboardEntry = model as LeaderboardEntry;
                if (leaderboardEntry != null)
                {
                    return new LeaderboardEntryTemplate { Model = leaderboardEntry };
                }

                // Any unmapped model type is treated as a setup error.
                throw new InvalidOperationException("The template for the specified model was not registered.");
            });
        }

        private void SetGameState([NotNull] GameScreen gameScreen)
        {
            // The new screen is subscribed before the old one is unsubscribed, and Start runs
            // last, after scene and viewport exist.
            gameScreen.Ended += OnCurrentGameScreenEnded;

            // Prepare scene.
            SetUpScene(gameScreen);

            // Prepare viewport.
            SetUpViewport(gameScreen);

            if (_currentGameScreen != null)
            {
                // Unsubscribing keeps an idle screen, like the reused loading screen, from raising
                // switches while not current.
                _currentGameScreen.Ended -= OnCurrentGameScreenEnded;
            }
            _currentGameScreen = gameScreen;

            gameScreen.Start();
        }

        private void SetUpScene([NotNull] GameScreen gameScreen)
        {
            // Only the current screen's scene stays registered.
            _sceneManager.Scenes.Clear();
            _sceneManager.Scenes.Add(gameScreen.Scene);
        }

        private void SetUpViewport([NotNull] GameScreen gameScreen)
        {
            // Clear the list with render passes.
            if (_renderService.RenderPassCollection.Any())
            {
                // Only one render pass exists at a time, so the old screen's pass is dropped.
                _renderService.RenderPassCollection.Clear();
            }

            // Create a new list with vieports.
            var viewportLayout = new CustomViewportLayout(new[] {gameScreen.Viewport});

            // Create a new render target based on graphics device manager.
            var renderTarget = new ScreenRenderTarget(_renderComponent.GraphicsDeviceManager);

            // Create a new render pass based on the list with viewports the render target.
            var pass = new RenderPass(new[] {renderTarget}, viewportLayout)
                       {
                           // One pass draws the screen's single viewport to the back buffer.
                           Enabled = true
                       };

            // Add the new render pass to the render service.
            _renderService.RenderPassCollection.Add(pass);
        }

        private void OnGamerSignInStatusChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            try
            {
                // Nothing runs on sign-out; on sign-in achievements are synchronized and trial
                // changes watched.
                if (_gamerWatcher.IsSignedIn)
                {
                    _achievementService.Synchronize();
                    _achievementService.MonitorIsTrialChanges();
                }
            }
            catch (GameUpdateRequiredException)
            {
                // A title update found here uses the same one-time message box as Update.
                HandleTitleUpdateException();
            }
        }
    }
}
