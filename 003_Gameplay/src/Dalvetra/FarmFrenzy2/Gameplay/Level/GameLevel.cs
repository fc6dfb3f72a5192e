namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using CSLib.Net.Annotations;

    using Dalvetra.FarmFrenzy2.Gameplay.Animals;
    using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot;
    using Dalvetra.FarmFrenzy2.Gameplay.Level.Depot;
    using Dalvetra.FarmFrenzy2.Gameplay.Map;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;

    using CYVEREX.Framework.Audio;
    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Collections;
    using CYVEREX.Framework.Commands;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Input.Gestures;
    using CYVEREX.Framework.Serialization;

    /// <summary>
    /// The running level: its meadow, buildings, money and goals, driven by Update with game time
    /// and by the taps HandleInput receives. It is built empty (or by the serializer, which
    /// restores its parts), given its description, player data, game data, resolver and help
    /// tracker through SetValue, and started with GameStart.
    /// </summary>
    [Serializer("GameLevelSerializer")]
    public sealed class GameLevel : DependencyObject
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<TimeSpan> PlaytimeProperty =
            DependencyProperty.Register<TimeSpan>("Playtime", typeof(GameLevel));

        private readonly DependencyPropertyValue<TimeSpan> playtime;

        /// <summary>
        /// What the screen hands over through SetValue, kept under the type it was given as.
        /// </summary>
        private readonly Dictionary<Type, object> values = new Dictionary<Type, object>();

        private readonly ObservableCollection<ProducingBuildingSite> producingBuildings =
            new ObservableCollection<ProducingBuildingSite>();

        /// <summary>
        /// Products picked up from the meadow; they are stored once the meadow has let them go on
        /// its next update.
        /// </summary>
        private readonly List<Product> collectedProducts = new List<Product>();

        private ProductionManager pool;

        private bool isPendingLevelStart = true;

        private LevelState state;

        private int numberOfRestarts;

        public GameLevel()
        {
            this.playtime = GetDependencyPropertyValue<TimeSpan>(PlaytimeProperty);
            ResetStatistics();
        }

        #region Events

        public event EventHandler QuitToMainMenu;

        public event EventHandler QuitToMap;

        public event EventHandler Completed;

        public event EventHandler ShowDepot;

        public event EventHandler ShowAirplaneDepot;

        public event EventHandler ShowGoalDialog;

        #endregion

        #region Parts (saved)

        public Airplane Airplane { get; set; }

        public Car Car { get; set; }

        public LevelGoals LevelGoals { get; set; }

        public string LevelId { get; set; }

        public Meadow Meadow { get; set; }

        public Money Money { get; set; }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan Playtime
        {
            get { return this.playtime.Value; }
            set { this.playtime.Value = value; }
        }

        [NotNull]
        public ObservableCollection<ProducingBuildingSite> ProducingBuildings
        {
            get { return this.producingBuildings; }
        }

        public Storehouse Storehouse { get; set; }

        public Well Well { get; set; }

        #endregion

        #region Statistics (saved)

        /// <summary>
        /// Null until the first bear leaves the meadow; then whether every bear so far was held
        /// by a dog.
        /// </summary>
        public bool? AllBearsWereHuntedByADog { get; set; }

        public bool ExpedientProduction { get; set; }

        public bool NoClicksWereDone { get; set; }

        public bool NoFailArrowsWereShown { get; set; }

        public bool NoAnimalsWereLost { get; set; }

        public int FlyingProductsCaught { get; set; }

        public int ProductsCollected { get; set; }

        #endregion

        #region Sub-models

        [CanBeNull]
        public AchievementTracker AchievementTracker { get; set; }

        [CanBeNull]
        public BackgroundMusicPlayer Player { get; set; }

        public DepotModel DepotPrice { get; private set; }

        public AirplaneModel AirplaneWarehouse { get; private set; }

        public LevelCompleteDialogModel MetaLevel { get; private set; }

        /// <summary>
        /// The frame-rate readout; null unless the game runs a performance test.
        /// </summary>
        [CanBeNull]
        public DebugInfo RegularDone { get; private set; }

        public FailArrowModel FailIndicatorModel { get; private set; }

        public StatusBar StatusBar { get; private set; }

        public AnimalButtons AnimalButtons { get; private set; }

        [CanBeNull]
        public HelpPopupTracker HelpPopupTracker
        {
            get { return GetValue<HelpPopupTracker>(); }
        }

        public SoundEmitter CommonSound { get; set; }

        public SoundEffect WaterSound { get; set; }

        public SoundEffect GrowPackSound { get; set; }

        public bool IsPaused { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Hands the level one of the things it runs with: its LevelDescription, the PlayerData,
        /// the GameData, the IInstanceResolver or the HelpPopupTracker.
        /// </summary>
        public void SetValue<T>([NotNull] T value)
        {
            this.values[typeof(T)] = value;
        }

        [NotNull]
        public LevelDescription GetLevelInfo()
        {
            return GetValue<LevelDescription>();
        }

        public bool IsPendingLevelStart()
        {
            return this.isPendingLevelStart;
        }

        public void SetIsPendingLevelStart(bool value)
        {
            this.isPendingLevelStart = value;
        }

        public bool IsSuccess()
        {
            return this.state == LevelState.Victory;
        }

        /// <summary>
        /// Builds the parts a new level lacks from its description, keeps the ones a save
        /// restored, and joins them up for play.
        /// </summary>
        public void GameStart()
        {
            var description = GetLevelInfo();
            bool isNewLevel = LevelId == null;
            LevelId = description.Id;

            Money = Money ?? new Money();
            LevelGoals = LevelGoals ?? new LevelGoals();
            Meadow = Meadow ?? new Meadow();
            Storehouse = Storehouse ?? new Storehouse();
            Well = Well ?? new Well();
            Car = Car ?? new Car();
            Airplane = Airplane ?? new Airplane();

            if (isNewLevel)
            {
                Money.SetAmount(description.StartMoney);
                LevelGoals.LoadGoals(description);
            }

            this.pool = new ProductionManager(GetValue<IInstanceResolver>());
            this.pool.PrepareLevel(description);
            Meadow.SetPool(this.pool);

            StartBuildings(isNewLevel);

            if (isNewLevel)
            {
                Meadow.AddAnimalsImmediately(description.Animals);
            }

            // Goals start counting after the start animals are in, which LoadGoals already counted.
            LevelGoals.Initialize(description, Storehouse, Meadow, Money);
            Meadow.StartLevel(GetUpgradeLevel(UpgradeableBuildingType.Cage));

            DepotPrice = new DepotModel();
            DepotPrice.Initialize(Meadow, Storehouse, Car);
            AirplaneWarehouse = new AirplaneModel();
            AirplaneWarehouse.Initialize(Airplane, description.AccessibleAirplaneProducts);
            MetaLevel = new LevelCompleteDialogModel();
            FailIndicatorModel = new FailArrowModel();
            StatusBar = new StatusBar { Money = Money.Amount };
            AnimalButtons = new AnimalButtons(this);
            RegularDone = GameScreen.IsInPerformanceTestMode ? new DebugInfo() : null;

            Money.AmountChanged += OnMoneyAmountChanged;
            LevelGoals.Completed += OnGoalsCompleted;
            Meadow.ProductCollecting += OnProductCollecting;
            Meadow.ProductCollected += OnProductCollected;
            Meadow.AnimalHasDied += OnAnimalHasDied;
            Meadow.Bears.CollectionChanged += OnBearsChanged;
        }

        /// <summary>
        /// Goes on with the level. With the goal dialog, the level waits paused until the dialog
        /// is closed, as at every start.
        /// </summary>
        public void ResumeLevel(bool showGoalDialog = true)
        {
            IsPaused = false;
            if (showGoalDialog)
            {
                PassTutor();
            }
        }

        /// <summary>
        /// Pauses the level and shows its goals; closing the goal dialog resumes it.
        /// </summary>
        public void PassTutor()
        {
            IsPaused = true;
            if (ShowGoalDialog != null)
            {
                ShowGoalDialog(this, EventArgs.Empty);
            }
        }

        public void Update([NotNull] GameTime gameTime)
        {
            FailIndicatorModel.Update(gameTime);
            if (RegularDone != null && RegularDone.FpsSprite != null)
            {
                RegularDone.Update();
            }

            // A won level only moves its coins into the bank.
            if (IsSuccess())
            {
                MetaLevel.UpdateCoinsAndBank(gameTime);
                return;
            }

            if (IsPaused)
            {
                return;
            }

            TimeSpan previousPlaytime = Playtime;
            Playtime += gameTime.ElapsedGameTime;
            SpawnBears(previousPlaytime, Playtime);

            // A product leaves the meadow only when its next update applies the removal queue: what a
            // cat collects during this update is stored on the next one.
            int collectedBeforeMeadow = this.collectedProducts.Count;
            Meadow.Update(gameTime);
            StoreCollectedProducts(collectedBeforeMeadow);

            Storehouse.UpdateMovement(gameTime);
            Well.UpdateMovement(gameTime);
            Car.UpdateMovement(gameTime);
            Airplane.UpdateMovement(gameTime);
            foreach (var site in ProducingBuildings)
            {
                site.UpdateBuilding(gameTime);
            }

            // The depot's OK marks the plane; the order is paid and sent here, unless the money
            // cannot cover it.
            if (Airplane.Active)
            {
                Airplane.Active = false;
                if (Money.Amount >= AirplaneWarehouse.TotalPrice)
                {
                    AirplaneWarehouse.BuyAll();
                }
            }
        }

        /// <summary>
        /// Handles the taps that reach the level's HUD: products are picked up, bears caged,
        /// buildings started, the depots opened and grass planted with water from the well.
        /// </summary>
        public void HandleInput([NotNull] object sender, [NotNull] ExecutedEventArgs<InputGesture> e)
        {
            var touch = e.Parameter as TouchLocationGesture;
            if (touch == null || touch.TouchLocationState != TouchLocationState.Pressed)
            {
                return;
            }

            if (IsPaused || IsSuccess())
            {
                return;
            }

            if (HandleTap(touch.CurrentAxisValue.ToPoint()))
            {
                NoClicksWereDone = false;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Points the fail arrow at the position, turned by the effects.
        /// </summary>
        public void ExplainInstruction(Vector2 position, SpriteEffects effects)
        {
            NoFailArrowsWereShown = false;
            FailIndicatorModel.Show(position, effects);
        }

        /// <summary>
        /// Buys an animal for the price: it lands on the meadow if the money covers it.
        /// </summary>
        public bool BuyAnimal(AnimalType animalType, int price)
        {
            if (!Money.TrySpend(price))
            {
                return false;
            }

            Meadow.SpawnAnimal(animalType);
            return true;
        }

        public void SaveGameState()
        {
            GetValue<IInstanceResolver>().Resolve<IGameDataManager>().SaveCurrentPlayerGameState(this);
        }

        public void QuitLevelToMainMenu()
        {
            if (QuitToMainMenu != null)
            {
                QuitToMainMenu(this, EventArgs.Empty);
            }
        }

        public void QuitLevelToMap()
        {
            if (QuitToMap != null)
            {
                QuitToMap(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the level over in place: the same parts return to the state of its description,
        /// and the goal dialog is shown again.
        /// </summary>
        public void RestartLevel()
        {
            var description = GetLevelInfo();
            this.numberOfRestarts++;
            this.collectedProducts.Clear();
            Playtime = TimeSpan.Zero;
            ResetStatistics();

            Storehouse.Reset();
            Well.Reset();
            Car.ResetBuilding();
            Airplane.ResetDelivery();
            AirplaneWarehouse.EmptyBoxes();
            DepotPrice.EmptyBoxes();

            foreach (var site in ProducingBuildings)
            {
                site.ProductProduced -= OnBuildingProductProduced;
                site.Dispose();
            }

            // Each site is started before it is added: the level screen builds its picture as it is added.
            ProducingBuildings.Clear();
            foreach (var siteDescription in description.Buildings)
            {
                var site = CreateSite(siteDescription);
                StartSite(site, true);
                ProducingBuildings.Add(site);
            }

            // The goals are zeroed after the meadow lets its animals go; the start animals it queues
            // count again as they are added.
            Meadow.AddAnimalsImmediately(description.Animals);
            LevelGoals.ResetGoals(description);
            Money.SetAmount(description.StartMoney);

            // Played again only now: the goals that were met are counted down on the way.
            this.state = LevelState.Playing;
            ResumeLevel();
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.pool != null)
            {
                Money.AmountChanged -= OnMoneyAmountChanged;
                LevelGoals.Completed -= OnGoalsCompleted;
                Meadow.ProductCollecting -= OnProductCollecting;
                Meadow.ProductCollected -= OnProductCollected;
                Meadow.AnimalHasDied -= OnAnimalHasDied;
                Meadow.Bears.CollectionChanged -= OnBearsChanged;

                foreach (var site in ProducingBuildings)
                {
                    site.ProductProduced -= OnBuildingProductProduced;
                    site.Dispose();
                }

                DepotPrice.Dispose();
                AirplaneWarehouse.Dispose();
                MetaLevel.Dispose();
                FailIndicatorModel.Dispose();
                StatusBar.Dispose();
                AnimalButtons.Dispose();
                Storehouse.Dispose();
                Well.Dispose();
                Car.Dispose();
                Airplane.Dispose();
                LevelGoals.Dispose();
                Money.Dispose();

                // The meadow disposes the pool with it.
                Meadow.Dispose();
                this.pool = null;
                this.collectedProducts.Clear();
                QuitToMainMenu = null;
                QuitToMap = null;
                Completed = null;
                ShowDepot = null;
                ShowAirplaneDepot = null;
                ShowGoalDialog = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        private T GetValue<T>()
        {
            object value;
            return this.values.TryGetValue(typeof(T), out value) ? (T)value : default(T);
        }

        /// <summary>
        /// The level the player has bought for a building in the shop; 0 when none was bought.
        /// </summary>
        private int GetUpgradeLevel(UpgradeableBuildingType buildingType)
        {
            var upgrade = FindUpgrade(buildingType);
            return upgrade != null ? upgrade.Level : 0;
        }

        [CanBeNull]
        private BuildingUpgradeLevel FindUpgrade(UpgradeableBuildingType buildingType)
        {
            return GetValue<PlayerData>().BuildingUpgradeLevels.FirstOrDefault(x => x.BuildingType == buildingType);
        }

        private void StartBuildings(bool isNewLevel)
        {
            Storehouse.SetVisual(this.pool);
            Airplane.SetVisual(this.pool);
            Storehouse.Initialize(Money, GetUpgradeLevel(UpgradeableBuildingType.Storehouse));
            Well.Activate(Meadow, Money, GetUpgradeLevel(UpgradeableBuildingType.Well));
            Car.Initialize(Money, GetUpgradeLevel(UpgradeableBuildingType.Car));
            Airplane.DeliverProducts(Money, GetUpgradeLevel(UpgradeableBuildingType.Airplane), Meadow);

            if (isNewLevel)
            {
                foreach (var siteDescription in GetLevelInfo().Buildings)
                {
                    ProducingBuildings.Add(CreateSite(siteDescription));
                }
            }

            foreach (var site in ProducingBuildings)
            {
                StartSite(site, isNewLevel || site.PrimaryBuilding == null);
            }
        }

        [NotNull]
        private static ProducingBuildingSite CreateSite([NotNull] ProducingBuildingSiteDescription description)
        {
            return new ProducingBuildingSite
            {
                BuildingType = description.BuildingType,
                IsBuilt = description.IsBuilt,
                Level = description.Level,
                Place = description.Place,
                SecondaryBuildingType = description.SecondaryBuildingType
            };
        }

        private void StartSite([NotNull] ProducingBuildingSite site, bool rebuild)
        {
            site.SetPriceTag(Money);
            site.SetAgeTimer(this.pool);
            site.SetStorehouse(Storehouse);
            site.UpgradeLevel = FindUpgrade(site.BuildingType.ConvertToUpgradeableBuildingType());
            site.SecondaryBuildingUpgradeLevel = site.SecondaryBuildingType != null
                ? FindUpgrade(site.SecondaryBuildingType.Value.ConvertToUpgradeableBuildingType())
                : null;

            if (rebuild)
            {
                site.RebuildBuildings();
            }

            site.ApplyUpgrades();
            site.ProductProduced += OnBuildingProductProduced;
        }

        private void ResetStatistics()
        {
            AllBearsWereHuntedByADog = null;
            ExpedientProduction = false;
            NoClicksWereDone = true;
            NoFailArrowsWereShown = true;
            NoAnimalsWereLost = true;
            FlyingProductsCaught = 0;
            ProductsCollected = 0;
        }

        /// <summary>
        /// Each bear lands once, in the update where the playtime passes its time.
        /// </summary>
        private void SpawnBears(TimeSpan previousPlaytime, TimeSpan currentPlaytime)
        {
            foreach (var bearAppearTime in GetLevelInfo().BearAppearTimes)
            {
                TimeSpan appearTime = bearAppearTime.GetAppearTime();
                if (appearTime >= previousPlaytime && appearTime < currentPlaytime)
                {
                    Meadow.SpawnAnimal(bearAppearTime.BearType);
                }
            }
        }

        private bool HandleTap(Point location)
        {
            // Products lying on the meadow come first: they sit in front of everything.
            var product = Meadow.FindProductsNear(location).FirstOrDefault(x => x.State != ProductState.Destroyed);
            if (product != null)
            {
                product.TryCollect();
                return true;
            }

            // Each tap builds a bear's cage; a caged bear is carried to the storehouse.
            foreach (var bear in Meadow.Bears)
            {
                if (!bear.GetBounds().Contains(location))
                {
                    continue;
                }

                if (bear.State == AnimalState.Caged || bear.State == AnimalState.Panic)
                {
                    StoreBear(bear);
                }
                else
                {
                    bear.ProgressCageBuild();
                }

                return true;
            }

            foreach (var site in ProducingBuildings)
            {
                if (site.TryHandleClick(location))
                {
                    return true;
                }
            }

            if (Well.GetBounds().Contains(location))
            {
                Well.CheckUpgradeable();
                return true;
            }

            if (Storehouse.GetBounds().Contains(location) || Car.GetBounds().Contains(location))
            {
                if (ShowDepot != null)
                {
                    ShowDepot(this, EventArgs.Empty);
                }

                return true;
            }

            if (Airplane.GetBounds().Contains(location))
            {
                if (GetLevelInfo().AccessibleAirplaneProducts.Count > 0 && ShowAirplaneDepot != null)
                {
                    ShowAirplaneDepot(this, EventArgs.Empty);
                }

                return true;
            }

            if (!Meadow.IsInsideArea(location))
            {
                return false;
            }

            // Grass grows where the meadow is watered from the well.
            if (Well.TryDrawWater())
            {
                Meadow.SpawnGrass(location);
                CommonSound.Play(WaterSound);
            }

            return true;
        }

        private void StoreBear([NotNull] Bear bear)
        {
            var product = this.pool.CreateProduct(bear.BearType.ToProductType());
            product.Position = bear.Position;
            if (Storehouse.TryStore(product))
            {
                Meadow.QueueBearRemoval(bear);
                return;
            }

            product.Dispose();
        }

        private void StoreCollectedProducts(int count)
        {
            foreach (var product in this.collectedProducts.Take(count))
            {
                Storehouse.TryStore(product);
            }

            this.collectedProducts.RemoveRange(0, count);
        }

        private void OnProductCollecting([NotNull] object sender, [NotNull] CancelEventArgs e)
        {
            var product = (Product)sender;
            // Products already on their way to the storehouse take room too.
            float pendingSize = this.collectedProducts.Sum(x => x.GetProperties().StorehouseSize);
            e.Cancel = !Storehouse.HasRoomFor(pendingSize + product.GetProperties().StorehouseSize);
        }

        private void OnProductCollected([NotNull] object sender, [NotNull] EventArgs e)
        {
            var product = (Product)sender;
            if (product.State == ProductState.Landing)
            {
                FlyingProductsCaught++;
            }

            ProductsCollected++;
            Meadow.RemoveProduct(product);
            this.collectedProducts.Add(product);
            CommonSound.Play(GrowPackSound);
        }

        private void OnBuildingProductProduced([NotNull] object sender, [NotNull] ProductProducedEventArgs e)
        {
            Meadow.AddProducts(e.Products);
        }

        private void OnAnimalHasDied([NotNull] object sender, [NotNull] EventArgs e)
        {
            NoAnimalsWereLost = false;
        }

        private void OnBearsChanged([NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Bear> e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove)
            {
                return;
            }

            foreach (var bear in e.OldItems)
            {
                AllBearsWereHuntedByADog = (AllBearsWereHuntedByADog ?? true) && bear.WasHuntedByADog;
            }
        }

        private void OnMoneyAmountChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            StatusBar.Money = Money.Amount;
        }

        /// <summary>
        /// The level is won: the prize and the time bonus go to the bank, the result is recorded
        /// for the map and the achievements are checked.
        /// </summary>
        private void OnGoalsCompleted([NotNull] object sender, [NotNull] EventArgs e)
        {
            if (IsSuccess())
            {
                return;
            }

            this.state = LevelState.Victory;
            var playerData = GetValue<PlayerData>();

            bool isGold = Playtime < LevelGoals.GetGoldTime();
            bool isSilver = !isGold && Playtime < LevelGoals.GetSilverTime();
            int bonus = isGold ? LevelGoals.GetGoldPrize() : isSilver ? LevelGoals.GetSilverPrize() : 0;
            int coins = LevelGoals.GetPrize() + bonus;

            MetaLevel.Time = Playtime;
            MetaLevel.IsGoldAchieved = isGold;
            MetaLevel.IsSilverAchieved = isSilver;
            MetaLevel.Bonus = bonus;
            MetaLevel.CurrentBank = playerData.StarsCount;
            MetaLevel.CurrentCoins = coins;
            MetaLevel.RecalculateCoinsPerSecond();

            var result = isGold ? CompletedLevelResult.Gold : isSilver ? CompletedLevelResult.Silver : CompletedLevelResult.Normal;
            bool recordTime = RecordResult(playerData, result);
            playerData.StarsCount += coins;
            playerData.CoinsCount += coins;
            playerData.TotalPlaytime += Playtime;

            ExpedientProduction |= ProducingBuildings.Any(
                site => site.GetBuilding() != null && site.GetBuilding().ExpedientProductionCount > 0);

            if (AchievementTracker != null)
            {
                AchievementTracker.PlayerData = playerData;
                AchievementTracker.VerifyLevelAchievements(
                    this.numberOfRestarts,
                    Storehouse.WasFull,
                    AllBearsWereHuntedByADog == true,
                    NoClicksWereDone,
                    NoFailArrowsWereShown,
                    NoAnimalsWereLost,
                    FlyingProductsCaught,
                    ProductsCollected,
                    recordTime,
                    ExpedientProduction);
            }

            GetValue<IInstanceResolver>().Resolve<IGameDataManager>().SaveGameData();

            if (Player != null)
            {
                Player.PlaySong(BackgroundMusicTrackId.LevelComplete, false);
            }

            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps the best result and time of the level; true when this time beats an earlier one.
        /// </summary>
        private bool RecordResult([NotNull] PlayerData playerData, CompletedLevelResult result)
        {
            var completedLevel = playerData.CompletedLevels.FirstOrDefault(x => x.LevelId == LevelId);
            if (completedLevel == null)
            {
                playerData.CompletedLevels.Add(new CompletedLevelData { LevelId = LevelId, Result = result, Playtime = Playtime });
                return false;
            }

            bool recordTime = Playtime < completedLevel.Playtime;
            if (result > completedLevel.Result)
            {
                completedLevel.Result = result;
            }

            if (recordTime)
            {
                completedLevel.Playtime = Playtime;
            }

            return recordTime;
        }

        #endregion
    }
}
