/*
 * Models a farm building that is built and upgraded with coins, exposing level, progress,
 * position, state and upgrade flags as dependency properties for binding. Initialize attaches the
 * Money whose balance changes re-run the affordability check, and hooks the property callbacks.
 * TryBuild and TryUpgrade spend coins and set CurrentLevel, and can lift the building so that
 * UpdateMovement drops it back. The level change then recomputes sprite origin, bounds and
 * next-level data. Products added to the shared collection fly to the bounds centre, are updated
 * each frame, and are disposed once they stop flying.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using CSLib.Net.Annotations;
    using GameUI;
    using Microsoft.Xna.Framework;
    using Products;
    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Collections;
    using CYVEREX.Framework.Extensions;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Render.Assets;
    using CYVEREX.Framework.Serialization;
    using CYVEREX.Framework.Templates;
    using CYVEREX.Framework.UI;

    public abstract class Building 
        : GameObjectModel
    {
        /// <summary>
        /// Dependency properties register under names taken from the string table; the constructor
        /// fetches each property's value holder once, and the public and private accessors below
        /// read and write through those holders.
        /// </summary>
        [UsedImplicitly] public static readonly DependencyProperty<bool> CanUpgradeProperty =
            DependencyProperty.Register<bool>(StringTable.GetString(-144775761), typeof (Building));

        [UsedImplicitly] public static readonly DependencyProperty<int> CurrentLevelProperty = DependencyProperty
            .Register<int>(StringTable.GetString(-144775746), typeof (Building));

        [UsedImplicitly] public static readonly DependencyProperty<float> CurrentProgressProperty =
            DependencyProperty.Register<float>(StringTable.GetString(-144775789),
                typeof (Building));

        /// <summary>
        /// IsBuilt defaults to true, so TryBuild does nothing unless the value was set false, for
        /// example by XML deserialization of its attribute.
        /// </summary>
        [UsedImplicitly] public static readonly DependencyProperty<bool> IsBuiltProperty = DependencyProperty
            .Register<bool>(StringTable.GetString(-144775703), typeof (Building), () => true);

        [UsedImplicitly] public static readonly DependencyProperty<bool> IsUpgradeableProperty =
            DependencyProperty.Register<bool>(StringTable.GetString(-144775689),
                typeof (Building));

        [UsedImplicitly] public static readonly DependencyProperty<Vector2> PositionProperty = DependencyProperty
            .Register<Vector2>(StringTable.GetString(-144775733), typeof (Building));

        /// <summary>
        /// State starts as Idle; the metadata also carries a delegate comparing old and new values.
        /// </summary>
        [UsedImplicitly] public static readonly DependencyProperty<BuildingState> StateProperty =
            DependencyProperty.Register<BuildingState>(StringTable.GetString(-144775720),
                typeof (Building),
                new PropertyMetadata<BuildingState>(() => BuildingState.Idle,
                    (oldValue, newValue) => oldValue == newValue));

        [UsedImplicitly] public static readonly DependencyProperty<int> UpgradePriceProperty =
            DependencyProperty.Register<int>(StringTable.GetString(-144775900),
                typeof (Building));

        private readonly DependencyPropertyValue<bool> canUpgradeValue;
        private readonly DependencyPropertyValue<int> currentLevelValue;
        private readonly DependencyPropertyValue<float> currentProgressValue;
        private readonly ObservableCollection<Product> products = new ObservableCollection<Product>();
        private readonly DependencyPropertyValue<bool> isBuiltValue;

        private readonly DependencyPropertyValue<bool> isUpgradeableValue;
        private readonly DependencyPropertyValue<Vector2> positionValue;
        private readonly DependencyPropertyValue<BuildingState> stateValue;
        private readonly DependencyPropertyValue<int> upgradePriceValue;
        /// <summary>
        /// Sprites keyed by building level; RecalculateBounds, RecalculateOrigin and
        /// BuildingAnimationPlayback index it with CurrentLevel, so once it is non-empty it needs
        /// an entry for every level the building can reach.
        /// </summary>
        private Dictionary<int, ImageSprite> buildingSpritesCache = new Dictionary<int, ImageSprite>();
        /// <summary>
        /// Highest level currently allowed; a building whose CurrentLevel equals it is reported as
        /// not upgradeable.
        /// </summary>
        private int availableMaxLevel;
        /// <summary>
        /// Wallet supplied by Initialize; its AmountChanged event re-runs the affordability check.
        /// </summary>
        private Money coins;
        private BuildingPropertiesBase currentLevelProperties;
        private ProductionManager visual;
        private Alignment alignment;
        private Rectangle bounds;
        /// <summary>
        /// Offset from the level sprite's own origin to its bottom centre, computed by
        /// RecalculateOrigin and consumed by RecalculateBounds.
        /// </summary>
        private Vector2 origin;
        /// <summary>
        /// When true, buying a level lifts the building and sets Upgrading so UpdateMovement
        /// animates it falling back.
        /// </summary>
        private bool fallsDownOnUpgrade;
        /// <summary>
        /// Null means no further level is available; TryUpgrade then does nothing and CanUpgrade
        /// stays false.
        /// </summary>
        private BuildingPropertiesBase nextLevelProperties;

        protected Building()
        {
            currentLevelValue = GetDependencyPropertyValue(
                CurrentLevelProperty);

            positionValue = GetDependencyPropertyValue(
                PositionProperty);

            currentProgressValue = GetDependencyPropertyValue(
                CurrentProgressProperty);

            stateValue = GetDependencyPropertyValue(
                StateProperty);

            isUpgradeableValue = GetDependencyPropertyValue(
                IsUpgradeableProperty);

            canUpgradeValue = GetDependencyPropertyValue(
                CanUpgradeProperty);

            upgradePriceValue = GetDependencyPropertyValue(
                UpgradePriceProperty);

            isBuiltValue = GetDependencyPropertyValue(
                IsBuiltProperty);

            // The handler sends added products flying and disposes removed or replaced ones, so
            // the collection owns its products.
            products.CollectionChanged += ProductsCollectionChanged;
            SetAlignment(default(Alignment));
        }

        public event EventHandler Built;

        public event EventHandler CurrentLevelChanged;

        public event EventHandler StateChanged;

        [XmlAttribute("Level")]
        public int CurrentLevel
        {
            get { return currentLevelValue.Value; }
            set { currentLevelValue.Value = value; }
        }

        [XmlIgnore]
        public float CurrentProgress
        {
            get { return currentProgressValue.Value; }
            set { currentProgressValue.Value = value; }
        }

        [XmlAttribute]
        public bool IsBuilt
        {
            get { return isBuiltValue.Value; }
            set { isBuiltValue.Value = value; }
        }

        [XmlIgnore]
        [Serializer("Vector2Serializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Vector2 Position
        {
            get { return positionValue.Value; }
            set { positionValue.Value = value; }
        }

        [XmlIgnore]
        public BuildingState State
        {
            get { return stateValue.Value; }
            set
            {
                stateValue.Value = value;
                // StateChanged fires on every assignment, even one that repeats the current value;
                // the OnStateChanged callback hooked in Initialize is a separate path.
                if (StateChanged != null)
                {
                    StateChanged(this, EventArgs.Empty);
                }
            }
        }

        [XmlIgnore]
        [SerializerIgnore]
        protected bool FallsDownOnUpgrade
        {
            get { return fallsDownOnUpgrade; }
            set { fallsDownOnUpgrade = value; }
        }

        [SerializerIgnore]
        [CanBeNull]
        [XmlIgnore]
        protected BuildingPropertiesBase NextLevelProperties
        {
            get { return nextLevelProperties; }
            set { nextLevelProperties = value; }
        }

        private bool CanUpgrade
        {
            get { return canUpgradeValue.Value; }
            set { canUpgradeValue.Value = value; }
        }

        private int UpgradePrice
        {
            get { return upgradePriceValue.Value; }
            set { upgradePriceValue.Value = value; }
        }

        internal abstract void ApplyPlacement(Vector2 position);

        /// <summary>
        /// The point the building rests on; progress bars and buttons are placed from it.
        /// </summary>
        internal abstract Vector2 GetPlacement();

        /// <summary>
        /// The CurrentProgress value of a finished run, the maximum of the progress bar.
        /// </summary>
        internal abstract float GetProductionDuration();

        internal abstract bool CheckUpgradeable();

        /// <summary>
        /// Called from Initialize and after every level change, each time just before
        /// SetWhetherSelectedBuildingCanBeUpgraded, so whatever it leaves in NextLevelProperties is
        /// what the upgrade flags use.
        /// </summary>
        protected abstract void UpdateProperties();

        [NotNull]
        internal ObservableCollection<Product> GetProducts()
        {
            return products;
        }

        internal bool GetIsUpgradeable()
        {
            return isUpgradeableValue.Value;
        }

        private void SetIsUpgradeable(bool value)
        {
            isUpgradeableValue.Value = value;
        }

        internal int GetAppliedLevel()
        {
            return availableMaxLevel;
        }

        /// <summary>
        /// Changing the allowed maximum immediately re-evaluates IsUpgradeable, CanUpgrade and
        /// UpgradePrice.
        /// </summary>
        private void SetAppliedLevel(int value)
        {
            availableMaxLevel = value;
            SetWhetherSelectedBuildingCanBeUpgraded();
        }

        [NotNull]
        internal Money GetMoney()
        {
            return coins;
        }

        /// <summary>
        /// The previous wallet's handler is detached so only the current wallet drives upgrade
        /// checks; value is dereferenced, so null throws.
        /// </summary>
        private void SetMoney(Money value)
        {
            if (coins != null)
            {
                coins.AmountChanged -= CoinsAmountChanged;
            }

            coins = value;
            coins.AmountChanged += CoinsAmountChanged;
        }

        internal ProductionManager GetVisual()
        {
            return visual;
        }

        internal void SetVisual(ProductionManager value)
        {
            visual = value;
        }

        internal Alignment GetAlignment()
        {
            return alignment;
        }

        internal void SetAlignment(Alignment value)
        {
            alignment = value;
        }

        [NotNull]
        internal BuildingPropertiesBase GetLevelProperties()
        {
            return currentLevelProperties;
        }

        internal void SetLevelProperties(BuildingPropertiesBase value)
        {
            currentLevelProperties = value;
        }

        internal Rectangle GetBounds()
        {
            return bounds;
        }

        private void SetBounds(Rectangle value)
        {
            bounds = value;
        }

        internal Vector2 GetOrigin()
        {
            return origin;
        }

        private void SetOrigin(Vector2 value)
        {
            origin = value;
        }

        [NotNull]
        internal Dictionary<int, ImageSprite> GetSpritesByLevel()
        {
            return buildingSpritesCache;
        }

        internal void SetSpritesByLevel(Dictionary<int, ImageSprite> value)
        {
            buildingSpritesCache = value;
            RecalculateBoundsAndOrigin();
        }

        /// <summary>
        /// Buys level 0 at the current level's BuildPrice; if TrySpend fails, nothing changes.
        /// </summary>
        internal void TryBuild()
        {
            if (IsBuilt)
            {
                return;
            }

            if (!GetMoney().TrySpend(GetLevelProperties().BuildPrice))
            {
                return;
            }

            // Setting CurrentLevel before IsBuilt means the level callback has refreshed
            // properties and bounds by the time Built is raised.
            CurrentLevel = 0;

            IsBuilt = true;

            if (!FallsDownOnUpgrade)
            {
                return;
            }

            State = BuildingState.Upgrading;
            // Lift the building 480 units so UpdateMovement can drop it back onto its resting point.
            Position = new Vector2(Position.X, Position.Y - 480f);
        }

        /// <summary>
        /// TryBuild and TryUpgrade dereference the wallet set here. SetMoney comes first so the
        /// check run by SetAppliedLevel sees it, UpdateProperties precedes the second check so that
        /// check uses fresh next-level data, and value callbacks are attached last, so level,
        /// built, state and progress handlers react only to later changes.
        /// </summary>
        internal virtual void Initialize([NotNull] Money testCoins, int testAvailableMaxLevel)
        {
            SetMoney(testCoins);
            SetAppliedLevel(testAvailableMaxLevel);
            UpdateProperties();
            SetWhetherSelectedBuildingCanBeUpgraded();
            stateValue.AddValueChangedCallback(OnStateChanged);
            currentLevelValue.AddValueChangedCallback(CurrentLevelValueChanged);
            isBuiltValue.AddValueChangedCallback(IsBuiltValueChanged);
            currentProgressValue.AddValueChangedCallback(CurrentProgressValueChanged);
        }

        /// <summary>
        /// Moves an upgrading building down at 2300 units per second; at 60 frames per second that
        /// is about 38.3 units a frame, so the 480-unit lift lands in roughly 0.21 s before
        /// switching back to Idle.
        /// </summary>
        internal virtual void UpdateMovement([NotNull] GameTime testGameTime)
        {
            if (State == BuildingState.Upgrading)
            {
                Position = new Vector2(
                                       Position.X,
                                       Position.Y +
                                       (float)(2300d*
                                        testGameTime.ElapsedGameTime.TotalSeconds));

                // Snap to the resting point on overshoot so the final position is exact regardless
                // of frame length.
                if (Position.Y >= GetPlacement().Y)
                {
                    State = BuildingState.Idle;
                    Position = GetPlacement();
                }
            }

            if (products.Count <= 0)
            {
                return;
            }

            // Finished products are gathered first and removed afterwards, since changing the
            // collection inside foreach would break the enumeration; their removal notification
            // disposes them.
            var removeProducts = new List<Product>();
            foreach (var product in products)
            {
                product.Update(testGameTime);
                if (product.State != ProductState.Flying)
                {
                    removeProducts.Add(product);
                }
            }

            products.Remove(removeProducts);
        }

        /// <summary>
        /// Upgrades only from Idle, so a building still falling cannot be upgraded again; the price
        /// comes from NextLevelProperties, and a failed TrySpend leaves the level unchanged.
        /// </summary>
        internal void TryUpgrade()
        {
            if (State != BuildingState.Idle)
            {
                return;
            }

            if (NextLevelProperties == null)
            {
                return;
            }

            if (!GetMoney().TrySpend(NextLevelProperties.BuildPrice))
            {
                return;
            }

            // Incrementing the level triggers CurrentLevelValueChanged, which recomputes origin,
            // bounds, properties and upgrade flags and raises CurrentLevelChanged.
            CurrentLevel++;

            if (!FallsDownOnUpgrade)
            {
                return;
            }

            State = BuildingState.Upgrading;
            Position = new Vector2(Position.X, Position.Y - 480f);
        }

        /// <summary>
        /// Managed cleanup runs only when disposing: the collection handler is detached before
        /// products are disposed, and the event fields are cleared so subscribers are no longer
        /// referenced.
        /// </summary>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);
            if (!disposing)
            {
                return;
            }

            products.CollectionChanged -= ProductsCollectionChanged;
            foreach (var product in products)
            {
                product.Dispose();
            }

            products.Dispose();
            buildingSpritesCache.Clear();
            if (coins != null)
            {
                coins.AmountChanged -= CoinsAmountChanged;
            }

            Built = null;
            CurrentLevelChanged = null;
            StateChanged = null;
        }

        protected virtual void OnStateChanged(BuildingState oldValue, BuildingState newValue)
        {
        }

        private static void NotifyProductsForDisposing([NotNull] IEnumerable<Product> removedProducts)
        {
            foreach (var product in removedProducts)
            {
                product.Dispose();
            }
        }

        /// <summary>
        /// Add places products, Remove disposes the old items and Replace does both; any other
        /// action is ignored.
        /// </summary>
        private void ProductsCollectionChanged([NotNull] object sender,
                              [NotNull] NotifyCollectionChangedEventArgs<Product> eventArgs)
        {
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    PlaceProducts(eventArgs.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    NotifyProductsForDisposing(eventArgs.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    NotifyProductsForDisposing(eventArgs.OldItems);
                    PlaceProducts(eventArgs.NewItems);
                    break;
            }
        }

        private void CoinsAmountChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            SetWhetherSelectedBuildingCanBeUpgraded();
        }

        /// <summary>
        /// Origin is recalculated before bounds because RecalculateBounds reads GetOrigin; the
        /// upgrade check follows UpdateProperties so it uses the new level's next-level data.
        /// </summary>
        private void CurrentLevelValueChanged(int text, int newValue)
        {
            RecalculateOrigin();
            RecalculateBounds();
            UpdateProperties();
            SetWhetherSelectedBuildingCanBeUpgraded();
            if (CurrentLevelChanged != null)
            {
                CurrentLevelChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Negative values are raised to 0 and the result is written back to the property.
        /// </summary>
        private void CurrentProgressValueChanged(float text, float newValue)
        {
            if (newValue <= CurrentProgress)
            {
                newValue = CurrentProgress;
            }

            if (newValue < 0)
            {
                newValue = 0;
            }

            currentProgressValue.Value = newValue;
        }

        /// <summary>
        /// Built is raised only when the value becomes true, not when it is cleared.
        /// </summary>
        private void IsBuiltValueChanged(bool oldValue, bool isBuilt)
        {
            if (isBuilt && Built != null)
            {
                Built(this, EventArgs.Empty);
            }

            SetWhetherSelectedBuildingCanBeUpgraded();
        }

        private void RecalculateBoundsAndOrigin()
        {
            RecalculateOrigin();
            RecalculateBounds();
        }

        /// <summary>
        /// Each added product targets the centre of the current bounds; for example, bounds
        /// (436,304,128,96) give the destination (500,352).
        /// </summary>
        private void PlaceProducts([NotNull] IEnumerable<Product> newProducts)
        {
            foreach (var product in newProducts)
            {
                product.DestinationPosition = new Vector2(GetBounds().Center.X, GetBounds().Center.Y);
                product.State = ProductState.Flying;
            }
        }

        /// <summary>
        /// IsUpgradeable is true whenever CurrentLevel differs from the allowed maximum. CanUpgrade
        /// also needs next-level data and enough coins: 150 coins against a BuildPrice of 200 gives
        /// false. UpgradePrice is written only when next-level data exists and the building is
        /// upgradeable, so otherwise it keeps its last value.
        /// </summary>
        private void SetWhetherSelectedBuildingCanBeUpgraded()
        {
            var hasNextLvl = !(CurrentLevel == GetAppliedLevel());
            SetIsUpgradeable(hasNextLvl);

            if (NextLevelProperties != null && coins != null)
            {
                CanUpgrade = GetMoney().Amount >= NextLevelProperties.BuildPrice;
            }
            else
            {
                CanUpgrade = false;
            }

            if (NextLevelProperties != null && GetIsUpgradeable())
            {
                UpgradePrice = NextLevelProperties.BuildPrice;
            }
        }

        /// <summary>
        /// Once any sprite is cached, a sprite for CurrentLevel must exist, because the dictionary
        /// indexer throws if that level is missing. With cached origin (64,96), a 128x96 frame at
        /// (200,0), sprite origin (0,0) and Position (500,400), delta is (236,304), giving bounds
        /// (436,304,128,96) whose bottom centre is (500,400).
        /// </summary>
        private void RecalculateBounds()
        {
            if (!buildingSpritesCache.Any())
            {
                return;
            }

            var sprite = buildingSpritesCache[CurrentLevel];

            SpriteState spriteState = sprite.CurrentState;

            Rectangle calculatedBounds = spriteState.FrameRectangle;

            // Move the frame to where BuildingTemplate draws the sprite: at the position less the
            // origin, drawn back by the sprite's own origin, so the position is its bottom centre.
            Vector2 delta = Position - GetOrigin() - spriteState.Origin - calculatedBounds.GetMinimumPoint().ToVector();
            
            calculatedBounds.Offset((int) delta.X, (int) delta.Y);
            SetBounds(calculatedBounds);
        }

        /// <summary>
        /// The origin is the frame's bottom centre measured from the sprite's own origin: a 128x96
        /// frame with origin (0,0) gives (64,96), and one with origin (64,96) gives (0,0); the
        /// casts truncate fractions.
        /// </summary>
        private void RecalculateOrigin()
        {
            if (!buildingSpritesCache.Any())
            {
                return;
            }

            var sprite = buildingSpritesCache[CurrentLevel];
            SpriteState spriteState = sprite.CurrentState;

            var x = (int)(spriteState.FrameWidth / 2f - spriteState.Origin.X);
            var y = (int)(spriteState.FrameHeight - spriteState.Origin.Y);

            SetOrigin(new Vector2(x, y));
        }
    }    
}
