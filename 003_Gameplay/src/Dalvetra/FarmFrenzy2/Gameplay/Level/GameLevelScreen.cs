using System;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.MainMenu;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.Render;
using CSLib.Net.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    /// <summary>
    /// Implements the level game state.
    /// </summary>
    public sealed class GameLevelScreen : GameScreen
    {
        #region -- Constructors --

        /// <summary>
        /// Creates the level game screen to be used for performance testing.
        /// </summary>
        /// <param name="instanceContainer">The instance container.</param>
        /// <returns>The test screen.</returns>
        [NotNull]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Dispose my ass.")]
        public static GameLevelScreen CreatePerformanceTestScreen([NotNull] InstanceContainer instanceContainer)
        {
            var levelDescription = new LevelDescription();

            // Values start at 1 and rise until the first value that is not defined, so any product
            // type after a gap in the numbering is never reached.
            for (int productTypeValue = 1; Enum.IsDefined(typeof(ProductType), productTypeValue); productTypeValue++)
            {
                var productType = (ProductType)productTypeValue;

                if (productType.IsDeliveredProduct())
                {
                    levelDescription.AccessibleAirplaneProducts.Add(productType);
                }
            }

            // Animal types start at 0 and stop at the first undefined value, so the enum must be
            // numbered without gaps for every type to be visited.
            for (int animalTypeValue = 0; Enum.IsDefined(typeof(AnimalType), animalTypeValue); animalTypeValue++)
            {
                var animalType = (AnimalType)animalTypeValue;

                if (animalType.IsProducingAnimalType())
                {
                    // Create 3 of each producing animal to show them on a screen.
                    for (int i = 0; i < 3; i++)
                    {
                        levelDescription.Animals.Add(animalType);
                    }
                }
            }

            // Setup two buildings of each type.
            int placeIndex = 0;
            // Each site takes an even type value as the main building and the next odd value as
            // the secondary one: 0/1, 2/3 and so on up to 10/11, which gives six sites.
            for (int producingBuildingTypeValue = 0; producingBuildingTypeValue < 12; producingBuildingTypeValue += 2)
            {
                // Places are taken in order 0 to 5, one per site, so the place enum needs at least
                // six values.
                var producingBuildingSiteDescription = new ProducingBuildingSiteDescription
                {
                    BuildingType = (ProducingBuildingType)producingBuildingTypeValue,
                    IsBuilt = true,
                    Level = 0,
                    Place = (ProducingBuildingPlace)(placeIndex++),
                    SecondaryBuildingType = (ProducingBuildingType)(producingBuildingTypeValue + 1)
                };

                levelDescription.Buildings.Add(producingBuildingSiteDescription);
            }

            // Add a lot of money and a lot of chickens as a goal.
            levelDescription.StartMoney = 1000000;
            // A chicken goal this large cannot be met, so the test level never ends by success.
            levelDescription.Goals.Add(
                new AnimalGoalDescription
                {
                    AnimalType = AnimalType.Chicken,
                    Amount = 999999999
                });

            return new GameLevelScreen(instanceContainer, levelDescription);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameLevelScreen"/> class.
        /// </summary>
        /// <param name="instanceContainer">The instance container.</param>
        /// <param name="levelDescription">The level description to use.</param>
        public GameLevelScreen([NotNull] InstanceContainer instanceContainer, [CanBeNull] LevelDescription levelDescription)
            : base(instanceContainer)
        {
            _levelDescription = levelDescription;
        }

        #endregion


        #region -- GameScreen Members --

        /// <summary>
        /// Gets the scene object in the current state.
        /// </summary>
        public override GameObject Scene
        {
            get { return _scene; }
        }

        /// <summary>
        /// Gets state that this state wants to start after it has finished.
        /// </summary>
        /// <returns>The state that should be started after this one has ended.</returns>
        public override GameScreen GetNextGameState()
        {
            // The stored screen is cleared as it is handed out, so a second call returns null.
            var nextGameState = _nextGameScreen;
            _nextGameScreen = null;

            return nextGameState;
        }

        public override event EventHandler Ended;

        /// <summary>
        /// Initializes resources used by this object.
        /// </summary>
        public override void Initialize()
        {
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Background, SpriteSortMode.FrontToBack, BlendState.Opaque));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Grass, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.LevelObjects, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.UI, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
            Viewport.SpriteLayers.Add(new SpriteLayer(SpriteLayerId.Dialog, SpriteSortMode.FrontToBack, BlendState.AlphaBlend));
        }

        /// <summary>
        /// Initializes level contents like 3D models and textures for the level.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public override void LoadContent()
        {
            GameLevel gameState = null;

            _backgroundMusicPlayer = InstanceContainer.Resolve<BackgroundMusicPlayer>();
            _backgroundMusicPlayer.LoadSong(BackgroundMusicTrackId.Game);
            _backgroundMusicPlayer.LoadSong(BackgroundMusicTrackId.LevelComplete);
            _backgroundMusicPlayer.LoadSong(BackgroundMusicTrackId.Award);

            var achievementTracker = InstanceContainer.Resolve<AchievementTracker>();

            if (GameDataManager.CurrentPlayerGameStateExists())
            {
                gameState = GameDataManager.LoadCurrentPlayerGameState();
            }

            if (gameState == null)
            {
                // Create new level
                var newLevel = new GameLevel();

                // With no description given, the level with ID "1_1" is used. GetLevelData throws
                // if the map data has no such level.
                newLevel.SetValue(_levelDescription ?? GetLevelData("1_1"));
                newLevel.SetValue(GameData.PlayerData);
                newLevel.SetValue(GameData);

                newLevel.AchievementTracker = achievementTracker;
                newLevel.SetValue<IInstanceResolver>(InstanceContainer);

                _gameLevel = newLevel;
                // Only a new level is resumed here. A loaded level is resumed in Update, once its
                // pending-start flag is seen.
                GameLevel.ResumeLevel(false);
            }
            else
            {
                // Load saved level
                _gameLevel = gameState;
                // A saved state stores only the level ID, so its description is looked up again
                // from the map data before the level is used.
                GameLevel.SetValue(GetLevelData(gameState.LevelId));
                GameLevel.SetValue(GameData.PlayerData);
                GameLevel.SetValue(GameData);

                GameLevel.AchievementTracker = achievementTracker;
                GameLevel.SetValue<IInstanceResolver>(InstanceContainer);
            }

            GameLevel.Player = _backgroundMusicPlayer;
            // The music player must be assigned before GameStart runs, and the quit handlers must
            // be attached before any frame can raise them.
            GameLevel.GameStart();
            GameLevel.QuitToMainMenu += HandleLevelQuitToMainMenu;
            GameLevel.QuitToMap += HandleLevelQuitToMap;
            GameLevel.Completed += HandleLevelCompleted;

            var hudTemplate = new GameHudTemplate2();
            hudTemplate.SetLevel(GameLevel);
            // The HUD is built from the level, so it needs the level to be fully set up first.
            _scene = hudTemplate.Build(InstanceContainer);
            Viewport.Scene = _scene;

            _helpPopupTracker = InstanceContainer.Resolve<HelpPopupTracker>();
            GameLevel.SetValue(_helpPopupTracker);
            _helpPopupTracker.AttachToLevel(GameLevel);

            // Don't save player game state if we're doing performance test.
            if (GameScreen.IsInPerformanceTestMode == false)
            {
                // The state is saved right away, so a level that has just been started or resumed
                // can be loaded again.
                GameLevel.SaveGameState();
            }
        }

        /// <summary>
        /// Starts the screen (after any transition sequence is done).
        /// </summary>
        public override void Start()
        {
            // Input is wired here, not in LoadContent, so touches are ignored until any transition
            // has finished.
            var inputManager = InstanceContainer.Resolve<IInputManager>();
            inputManager.AddInputListener(PlayerIndex.One, PlayerIndex.One, _scene);

            _backgroundMusicPlayer.PlaySong(BackgroundMusicTrackId.Game, true);

            // Delete game state since this game will be autosaved.
            GameDataManager.DeleteCurrentPlayerGameState();
        }

        /// <summary>
        /// Allows the state to run logic such as updating the level, etc.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The flag is cleared right after the resume, so the level is resumed only once.
            if (GameLevel.IsPendingLevelStart())
            {
                GameLevel.ResumeLevel();
                GameLevel.SetIsPendingLevelStart(false);
            }

            GameLevel.Update(gameTime);
        }

        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        /// <param name="disposing">Value indicating whether managed or both managed and unmanaged resources should be disposed.</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_nextGameScreen", Justification = "It will be disposed later.")]
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Managed objects are released only on an explicit dispose, never from a finalizer.
            if (!disposing)
            {
                return;
            }

            // Stop receiving inputs.
            var inputManager = InstanceContainer.Resolve<IInputManager>();
            // The listener is removed before the scene is disposed, so no input reaches a disposed
            // scene.
            inputManager.RemoveInputListener(PlayerIndex.One, PlayerIndex.One, _scene);

            Ended = null;

            ((IDisposable)_gameLevel).Dispose();
            _gameLevel = null;

            // The help tracker is detached after the level is disposed, so it must not rely on the
            // level being usable.
            _helpPopupTracker.DetachFromLevel();

            ((IDisposable)_scene).Dispose();
            _scene = null;
        }

        #endregion


        #region -- Helper Methods --

        /// <summary>
        /// Gets the level data for the level of the specified ID.
        /// </summary>
        /// <param name="levelId">The level ID.</param>
        /// <returns>The level data.</returns>
        [NotNull]
        private LevelDescription GetLevelData([NotNull] string levelId)
        {
            var mapData = GameDataManager.MapData;
            // First throws if no level has this ID; it does not return null.
            return mapData.Levels.Where(x => x.Id == levelId).First();
        }

        #endregion


        #region -- Private Methods --

        /// <summary>
        /// Handles the Quitting to main menu event of the level.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleLevelQuitToMainMenu([NotNull] object sender, [NotNull] EventArgs e)
        {
            // The next screen is stored before Ended is raised, so a handler that calls
            // GetNextGameState gets it.
            _nextGameScreen = new MainMenuGameScreen(InstanceContainer);

            if (Ended != null)
            {
                Ended(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the player's totals to the leaderboard once the level is won.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleLevelCompleted([NotNull] object sender, [NotNull] EventArgs e)
        {
            var playerData = GameData.PlayerData;
            InstanceContainer.Resolve<LeaderboardService>().UpdateLeaderboard(playerData.CoinsCount, playerData.CompletedLevels.Count, playerData.TotalPlaytime);
        }

        /// <summary>
        /// Handles the Quitting to map event of the level.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleLevelQuitToMap([NotNull] object sender, [NotNull] EventArgs e)
        {
            // The same order as the main-menu quit: the next screen is set first, then Ended is
            // raised.
            _nextGameScreen = new MapGameScreen(InstanceContainer);

            if (Ended != null)
            {
                Ended(this, EventArgs.Empty);
            }
        }

        #endregion


        #region -- Properties --

        /// <summary>
        /// Gets the game level within the main game state.
        /// </summary>
        [NotNull]
        public GameLevel GameLevel
        {
            get { return _gameLevel; }
        }

        /// <summary>
        /// Gets a value indicating whether the level was completed by the player.
        /// </summary>
        /// <value><c>true</c> if the level was completed; otherwise, <c>false</c>.</value>
        public bool HasCompleted
        {
            get { return GameLevel.IsSuccess(); }
        }

        #endregion


        #region -- Data --

        private readonly LevelDescription _levelDescription;

        private GameScreen _nextGameScreen;

        private BackgroundMusicPlayer _backgroundMusicPlayer;
        private HelpPopupTracker _helpPopupTracker;

        private TemplatedGameObject _scene;
        private GameLevel _gameLevel;

        #endregion
    }
}
