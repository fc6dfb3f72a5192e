namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings {
    #region using

    using System;
    using System.Xml.Serialization;

    using CSLib.Net.Annotations;

    using Microsoft.Xna.Framework;

    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Level;

    using CYVEREX.Framework.Serialization;
    using CYVEREX.Framework.Templates;

    using CYVEREX.Framework.UI;

    #endregion

    /// <summary>
    /// Представляет место на ферме, на котором игрок может построить производственное здание.
    /// </summary>
    [Serializer("ProducingBuildingSiteSerializer")]
    public sealed class ProducingBuildingSite : GameObjectModel {
        /// <summary>
        /// Single delegate field behind the built notification; only Building_Built invokes it,
        /// passing the site as sender.
        /// </summary>
        private EventHandler built;
        private ProducingBuilding building;
        private Money priceTag;
        private ProductionManager ageTimer;
        private Storehouse storehouse;

        /// <summary>
        /// Возникает при производстве продукта одним из построенных на данной площадке производственных зданий.
        /// </summary>
        public event EventHandler<ProductProducedEventArgs> ProductProduced;

        /// <summary>
        /// Добавляет обработчик, вызываемый после постройки здания на данной площадке.
        /// </summary>
        internal void AddBuiltHandler(EventHandler e)
        {
            // Lock-free add: combine onto a snapshot and publish only if the field still holds
            // that snapshot, otherwise retry with the value another thread stored.
            EventHandler prevHandler = this.built;
            EventHandler expectedHandler;
            do
            {
                expectedHandler = prevHandler;
                EventHandler newHandler = (EventHandler)System.Delegate.Combine(expectedHandler, e);
                // CompareExchange returns the value found in the field; equality with the snapshot
                // means the new delegate was stored.
                prevHandler = System.Threading.Interlocked.CompareExchange(ref this.built, newHandler, expectedHandler);
            }
            while (prevHandler != expectedHandler);
        }
        /// <summary>
        /// Удаляет обработчик, вызываемый после постройки здания на данной площадке.
        /// </summary>
        internal void RemoveBuiltHandler(EventHandler e)
        {
            // Same retry loop as AddBuiltHandler; removing a handler that was never added leaves
            // the list unchanged and still ends the loop.
            EventHandler prevHandler = this.built;
            EventHandler expectedHandler;
            do
            {
                expectedHandler = prevHandler;
                EventHandler newHandler = (EventHandler)System.Delegate.Remove(expectedHandler, e);
                prevHandler = System.Threading.Interlocked.CompareExchange(ref this.built, newHandler, expectedHandler);
            }
            while (prevHandler != expectedHandler);
        }

        /// <summary>
        /// Тип строения на этой площадке, если бы оно было реализовано.
        /// </summary>
        [XmlAttribute]
        public ProducingBuildingType BuildingType { get; set; }

        /// <summary>
        /// Строение на этой площадке уже возведено.
        /// </summary>
        [XmlAttribute]
        public bool IsBuilt { get; set; }

        /// <summary>
        /// Построенный тип здания на этой площадке (IsBuilt == true).
        /// </summary>
        [XmlIgnore]
        public ProducingBuildingType? BuiltBuildingType { get; set; }

        /// <summary>
        /// Текущий уровень улучшения здания, находящегося на данной площадке.
        /// </summary>
        [XmlAttribute]
        public int Level { get; set; }

        /// <summary>
        /// Расположение площадки на поле.
        /// </summary>
        [XmlAttribute]
        public ProducingBuildingPlace Place { get; set; }

        /// <summary>
        /// Главное строение, занимающее данную площадку.
        /// </summary> 
        [XmlIgnore]
        public ProducingBuilding PrimaryBuilding { get; set; }

        /// <summary>
        /// Второстепенное строение, занимающее данную площадку.
        /// </summary> 
        [XmlIgnore]
        public ProducingBuilding SecondaryBuilding { get; set; }

        /// <summary>
        /// Тип второстепенного строения.
        /// </summary> 
        [UsedImplicitly]
        public ProducingBuildingType? SecondaryBuildingType { get; set; }

        /// <summary>
        /// Модель улучшения второстепенного здания.
        /// </summary>      
        [XmlIgnore]
        public BuildingUpgradeLevel SecondaryBuildingUpgradeLevel { get; set; }

        /// <summary>
        /// Модель улучшения строения, занимающего данную площадку.
        /// </summary>        
        [XmlIgnore]
        public BuildingUpgradeLevel UpgradeLevel { get; set; }

        /// <summary>
        /// Строение, построенное на данной площадке.
        /// </summary>
        internal ProducingBuilding GetBuilding() {
            return building;
        }

        /// <summary>
        /// Строение, построенное на данной площадке.
        /// </summary>
        internal void SetBuilding(ProducingBuilding value) {
            building = value;
        }

        /// <summary>
        /// Отображение денег игрока, которое будет использоваться после постройки здания.
        /// </summary>
        internal Money GetPriceTag() {
            return priceTag;
        }

        /// <summary>
        /// Отображение денег игрока, которое будет использоваться после постройки здания.
        /// </summary>
        internal void SetPriceTag(Money value) {
            priceTag = value;
        }

        /// <summary>
        /// Объект, передаваемый строениям площадки при их создании и инициализации.
        /// </summary>
        internal ProductionManager GetAgeTimer() {
            return ageTimer;
        }

        /// <summary>
        /// Объект, передаваемый строениям площадки при их создании и инициализации.
        /// </summary>
        internal void SetAgeTimer(ProductionManager value) {
            ageTimer = value;
        }

        /// <summary>
        /// Хранилище, которое будет использоваться после постройки здания.
        /// </summary>
        internal Storehouse GetStorehouse() {
            return storehouse;
        }

        /// <summary>
        /// Хранилище, которое будет использоваться после постройки здания.
        /// </summary>
        internal void SetStorehouse(Storehouse value) {
            storehouse = value;
        }

        /// <summary>
        /// Инициализирует объект на загрузке из данных.
        /// </summary>
        internal void RebuildBuildings() {
            // The primary building carries the saved built state and level; a secondary is always
            // recreated unbuilt at level 0.
            PrimaryBuilding = CreateBuilding(this.BuildingType, this.IsBuilt);

            if(this.SecondaryBuildingType != null)
                SecondaryBuilding = CreateBuilding(this.SecondaryBuildingType.Value, false);
        }

        /// <summary>
        /// Возвращает положение назначения здания для рабочего.
        /// </summary>
        internal Vector2 GetSitePosition() {
            // Worker target is the primary offset moved 25 left and 80 up, e.g. TopLeft (165,185)
            // gives (140,105).
            Vector2 position = GetPrimaryOffset(this.Place);
            position.X -= 25;
            position.Y -= 80;
            return position;
        }

        /// <summary>
        /// Обновляет площадку перед ее отображением.
        /// </summary>
        internal void ApplyUpgrades() {
            // Both buildings get placement and event wiring before the built one is chosen, so
            // handlers exist even on the building that is not current.
            InitializeBuilding(this.PrimaryBuilding, this.UpgradeLevel);

            // SecondaryBuilding is only touched when a secondary type is set, so it may stay null
            // otherwise.
            if(this.SecondaryBuildingType != null)
                InitializeBuilding(this.SecondaryBuilding, this.SecondaryBuildingUpgradeLevel);

            // An unbuilt site keeps no current building, so clicks and updates below do nothing
            // until Building_Built runs.
            if(!this.IsBuilt)
                return;

            // The secondary is chosen only when the saved built type matches its type; a null or
            // other built type falls back to the primary.
            if(this.BuiltBuildingType != null && this.SecondaryBuildingType != null &&
                this.BuiltBuildingType.Value == this.SecondaryBuildingType.Value) {
                SetBuilding(this.SecondaryBuilding);
                this.BuiltBuildingType = this.SecondaryBuilding.BuildingType;
            }
            else {
                SetBuilding(this.PrimaryBuilding);
                this.BuiltBuildingType = this.PrimaryBuilding.BuildingType;
            }
        }

        /// <summary>
        /// Проверяет, находится ли в данной точке строение на игровом поле (в этой точке может быть один из рабочих (крестьян)).
        /// </summary>
        /// <param name="location">Точка на игровом поле.</param>
        /// <returns>
        /// Если в этой позиции находится строение на площадке возвращает истину.
        /// </returns>
        internal bool TryHandleClick(Point location) {
            // Only the building currently set on the site reacts to clicks; views of the other
            // building never reach CheckUpgradeable.
            if(this.GetBuilding() != null && this.GetBuilding().GetBounds().Contains(location)) {
                this.GetBuilding().CheckUpgradeable();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Обновляет строения в площадке.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        internal void UpdateBuilding([NotNull] GameTime gameTime) {
            if(this.GetBuilding() != null)
                this.GetBuilding().UpdateMovement(gameTime);
        }

        /// <summary>
        /// Возвращает смещение основного строения руководствуясь расположением площадки.
        /// </summary>
        /// <param name="place">Расположение площадки на поле.</param>
        /// <returns>
        /// Относительное смещение главного строения.
        /// </returns>
        private static Vector2 GetPrimaryOffset(ProducingBuildingPlace place) {
            // Fixed field coordinates per place; an unknown enum value throws rather than drawing
            // at an arbitrary point.
            switch(place) {
                case ProducingBuildingPlace.TopLeft:
                    return new Vector2(165, 185);
                case ProducingBuildingPlace.MiddleLeft:
                    return new Vector2(120, 280);
                case ProducingBuildingPlace.BottomLeft:
                    return new Vector2(120, 385);
                case ProducingBuildingPlace.TopRight:
                    return new Vector2(615, 185);
                case ProducingBuildingPlace.MiddleRight:
                    return new Vector2(675, 280);
                case ProducingBuildingPlace.BottomRight:
                    return new Vector2(675, 385);
                default:
                    throw new ArgumentOutOfRangeException("place");
            }
        }

        /// <summary>
        /// Возвращает уровень улучшения здания.
        /// </summary>
        /// <param name="level">Модель улучшения здания.</param>
        /// <returns>
        /// 0 — если модель равна NULL; в противном случае уровень.
        /// </returns>
        private static int GetUpgradeLevelValue([CanBeNull] BuildingUpgradeLevel level) {
            // A missing upgrade model counts as level 0.
            return level != null ? level.Level : 0;
        }

        /// <summary>
        /// Возвращает смещение вторичного строения руководствуясь расположением площадки.
        /// </summary>
        /// <param name="place">Расположение площадки на поле.</param>
        /// <returns>
        /// Относительное смещение вторичного строения.
        /// </returns>
        private static Vector2 GetSecondaryOffset(ProducingBuildingPlace place) {
            // The secondary sits 100 toward the field centre from the primary, e.g. TopRight
            // (615,185) becomes (515,195) and BottomLeft (120,385) becomes (220,355).
            var position = GetPrimaryOffset(place);

            switch(place) {
                case ProducingBuildingPlace.TopLeft:
                case ProducingBuildingPlace.MiddleLeft:
                case ProducingBuildingPlace.BottomLeft:
                    position.X += 100;
                    break;

                case ProducingBuildingPlace.TopRight:
                case ProducingBuildingPlace.MiddleRight:
                case ProducingBuildingPlace.BottomRight:
                    position.X -= 100;
                    break;
            }

            switch(place) {
                case ProducingBuildingPlace.TopLeft:
                case ProducingBuildingPlace.TopRight:
                    position.Y += 10;
                    break;

                case ProducingBuildingPlace.MiddleLeft:
                case ProducingBuildingPlace.MiddleRight:
                    position.Y -= 10;
                    break;

                case ProducingBuildingPlace.BottomLeft:
                case ProducingBuildingPlace.BottomRight:
                    position.Y -= 30;
                    break;
            }

            return position;
        }

        /// <summary>
        /// Возвращает выравнивание, по которому будет производиться создание спрайта и надписи, обозначающих выход
        /// продукта от каждого растения на данной площадки.
        /// </summary>
        /// <param name="place">Расположение площадки на поле.</param>
        /// <returns>
        /// Выравнивание, которое должно быть использовано для позиции выходной надписи на данной площадке.
        /// </returns>
        private static Alignment GetOutputAlignment(ProducingBuildingPlace place) {
            // Output labels grow toward the field centre: right-side sites align left, left-side
            // sites align right.
            return place.IsRightSide() ? Alignment.Left : Alignment.Right;
        }

        /// <summary>
        /// Обрабатывает создание нового выхода продукта у строения.
        /// </summary>
        private void Building_ProductProduced([NotNull] object sender, [NotNull] ProductProducedEventArgs args) {
            // Re-raises the building's event with the building as sender, so listeners see which
            // building produced.
            if(this.ProductProduced != null)
                this.ProductProduced(sender, args);
        }

        /// <summary>
        /// Создает объект строения с видом, указанным в параметре.
        /// </summary>
        /// <param name="producingBuildingType">Создаваемый тип строения.</param>
        /// <param name="isBuilt">Состояние построенности объекта строения.</param>
        /// <returns>
        /// Новый объект типа ProducingBuilding.
        /// </returns>
        [NotNull]
        private ProducingBuilding CreateBuilding(ProducingBuildingType producingBuildingType, bool isBuilt) {
            // Only a built building keeps the saved level; an unbuilt one starts at 0.
            var upgradeLevel = isBuilt ? Level : 0;

            var building = new ProducingBuilding {
                BuildingType = producingBuildingType,
                IsBuilt = isBuilt
            };
            building.SetVisual(GetAgeTimer());
            building.CurrentLevel = upgradeLevel;
            return building;
        }

        /// <summary>
        /// Инициализация строения, согласно входным параметрам.
        /// </summary>
        /// <param name="building">Строение производства.</param>
        /// <param name="upgradeLevel">Уровень улучшения строения.</param>
        private void InitializeBuilding([NotNull] ProducingBuilding building, [NotNull] BuildingUpgradeLevel upgradeLevel) {
            building.SetVisual(GetAgeTimer());
            building.ApplyPlacement(GetPrimaryOffset(this.Place));
            building.SetAlignment(GetOutputAlignment(this.Place));
            building.SetSpawnPosition(GetSecondaryOffset(this.Place));
            // Handlers are added on every call and never removed here, so calling ApplyUpgrades
            // again on the same buildings registers them again.
            building.Built += Building_Built;
            building.ProductProduced += Building_ProductProduced;
            building.Initialize(GetPriceTag(), GetUpgradeLevelValue(upgradeLevel), GetStorehouse());
        }

        /// <summary>
        /// Обработчик постройки <see cref="ProducingBuilding"/>.
        /// </summary>
        private void Building_Built([NotNull] object sender, [NotNull] EventArgs e) {
            // Only one building per site counts as built: the previous one is cleared before the
            // sender takes its place.
            if(this.GetBuilding() != null)
                this.GetBuilding().IsBuilt = false;

            SetBuilding((ProducingBuilding)sender);

            // A newly built building restarts at level 0, and the site level is reset to match.
            this.GetBuilding().CurrentLevel = 0;
            this.Level = 0;
            IsBuilt = true;
            BuiltBuildingType = this.GetBuilding().BuildingType;
            // Notify after all site state is updated so handlers see the new building and type.
            if(this.built != null)
                this.built(this, EventArgs.Empty);
        }
    }
}
