/*
 * Builds the control for one producing-building site from the ProducingBuildingSite in Model,
 * which must be set first and must have a PrimaryBuilding. BuildGameObject sets the control's
 * depth from the site's place, attaches the base sprite, and adds a view for the primary building
 * and, when present, the secondary building. It then adds a build button for each building, the
 * secondary one first. Every created view, sprite, button and label goes into the returned list of
 * disposables, and the buttons follow the buildings' IsBuilt state through bindings.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings {
    #region using

    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;

    using CSLib.Net.Annotations;

    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    using CYVEREX.Framework.Content;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Hierarchy;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Render.Assets;
    using CYVEREX.Framework.Templates;
    using CYVEREX.Framework.UI;
    using CYVEREX.Framework.UI.Controls;
    using CYVEREX.Framework.UI.Skins;
    using CYVEREX.Framework.UI.Templates;

    using CYVEREX.Framework.Bindings;

    #endregion

    /// <summary>
    /// Конфигурирует и создает объект строения приносящего продукт (производящего) на определенной площадке в игре.
    /// </summary>
    public sealed class ProducingBuildingSiteTemplate : GameObjectTemplate<Control> {
        /// <summary>
        /// Read without null checks while the object is built, so it has to be assigned before the
        /// template is built.
        /// </summary>
        private ProducingBuildingSite model;

        /// <summary>
        /// Возвращает или задает модель площадки под строительство здания.
        /// </summary>
        public ProducingBuildingSite Model {
            get {
                return model;
            }
            set {
                model = value;
            }
        }


        /// <summary>
        /// Создает новый объект в соответствии с заполненным шаблоном. Вызывается в процессе создания объекта перед
        /// добавлением в иерархию.
        /// </summary>
        protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver
            instanceResolver) {
            var disposables = new List<IDisposable>();

            // Lower rows get larger depths: 0 for the top row, 0.01 for the middle and 0.02 for
            // the bottom, the same value the base sprite and the views use.
            gameObject.LayerDepth = GetLayerDepth(Model.Place);

            var contentService = instanceResolver.Resolve<IContentService>();

            AddBaseSprite(gameObject, instanceResolver, contentService, disposables);

            AddBuildingView(gameObject, instanceResolver, disposables, Model.PrimaryBuilding);

            // With a secondary building, each button gets the other building as its dependency, so
            // its position reacts to that building being built; the neighbour flag marks the
            // secondary button.
            if(Model.SecondaryBuilding != null) {
                AddBuildingView(gameObject, instanceResolver, disposables, Model.SecondaryBuilding);
                AddBuildButton(gameObject, instanceResolver, disposables, Model.SecondaryBuilding, Model, Model.PrimaryBuilding, true);
            }

            // Without a secondary building the dependency is null, and the primary button gets a
            // fixed position.
            AddBuildButton(gameObject, instanceResolver, disposables, Model.PrimaryBuilding, Model, Model.SecondaryBuilding, false);

            return disposables;
        }

        /// <summary>
        /// Создает верхний спрайт кнопки постройки построек.
        /// </summary>
        private static void AddBuildButton([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver,
            [NotNull] ICollection<IDisposable> disposables, [NotNull] ProducingBuilding primaryBuilding,
            [NotNull] ProducingBuildingSite site, [CanBeNull] DependencyObject dependencyObject, bool neighbour) {
            // The button icon is the sprite sheet of the product this building makes.
            string spriteSheetFileName = ProductDescriptions.GetProductProperties(primaryBuilding
                .GetProperties().ProductType).SpriteSheetFileName;
            var buildButton = new BuildButtonTemplate { 
                Skin = new SpriteSheetSkin("GameItems", "Empty", 51, 78),
                ClickSound = "ButtonClick2",
                IconSkin = spriteSheetFileName,
            }.Build<Button>(instanceResolver);
            buildButton.LayerDepth = 0f;
            buildButton.LayerId = SpriteLayerId.UI;
            buildButton.Name = "BuildButton";
            // Visibility is the inverse of the building's IsBuilt, so the button shows only until
            // that building is built.
            buildButton.SetBinding(Control.VisibilityProperty, primaryBuilding, Building.IsBuiltProperty, p => !p);

            var position = site.GetSitePosition();
            // Example for a TopLeft site, whose site position is (140, 105). The primary button
            // sits at X 100 while the other building is built and at X 50 otherwise. The secondary
            // button sits at X 180 or X 50. On right-side sites the fallback position moves 90 to
            // the right instead.
            if(dependencyObject != null) {
                if(neighbour)
                    position.X += 40;
                else
                    position.X -= 40;

                var newPosition = site.GetSitePosition();
                if(site.Place.IsRightSide())
                    newPosition.X += 90;
                else
                    newPosition.X -= 90;

                buildButton.SetBinding(
                    Control.PositionProperty,
                    dependencyObject,
                    Building.IsBuiltProperty,
                    i => i ? position : newPosition);
            }
            else
                buildButton.Position = position;

            // The hint is queued over the button's Position as it stands after the branch above,
            // using the 51 by 78 size of the button skin.
            var helpPopupTracker = instanceResolver.Resolve<HelpPopupTracker>();
            helpPopupTracker.TryQueuePopup(
                HelpPopupId.BuyBuildingHint,
                new Rectangle((int)buildButton.Position.X, (int)buildButton.Position.Y, 51, 78));

            // A click asks the building this button belongs to, which may be the secondary one, to
            // try to build itself.
            buildButton.Click += (o, e) => { primaryBuilding.TryBuild(); };
            var label = new LabelTemplate {
                Skin = new FontSkin("BankingGothic"), 
                AutoSize = true, 
                Color = Color.Yellow,
            }.Build<Label>(instanceResolver);
            // The label shows the building's build price, scaled to 80 percent and offset inside
            // the button by the margin.
            label.Text = MoneyToStringConverter.ConvertMoneyAmountToStringBuilder(primaryBuilding.GetProperties().BuildPrice);
            label.Scale = Vector2.One * 0.8f;
            label.Margin = new Thickness(15, 40, 0, 0);
            buildButton.Children.Add(label);
            // Both the label and the button are returned for disposal, but only the button becomes
            // a child of the site control.
            disposables.Add(label);
            disposables.Add(buildButton);
            gameObject.Children.Add(buildButton);
        }

        /// <summary>
        /// Возвращает глубину спрайта строения в зависимости от его расположения.
        /// </summary>
        /// <param name="building">Расположения строения.</param>
        /// <returns>
        /// Глубина спрайта строения.
        /// </returns>
        private static float GetLayerDepth(ProducingBuildingPlace building) {
            // Top places, and any value not listed below, fall through to 0.
            var result = 0f;

            switch(building) {
                case ProducingBuildingPlace.MiddleLeft:
                case ProducingBuildingPlace.MiddleRight:
                    result = 0.01f;
                    break;

                case ProducingBuildingPlace.BottomLeft:
                case ProducingBuildingPlace.BottomRight:
                    result = 0.02f;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Создает отображение строения <see cref="ProducingBuildingView"/>.
        /// </summary>
        private void AddBuildingView([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver,
            [NotNull] ICollection<IDisposable> disposables, [NotNull] ProducingBuilding primaryBuilding) {
            var buildingViewTemplate = new ProducingBuildingView();
            // The view takes the site's depth and place and draws the given building.
            buildingViewTemplate.SetLayerDepth(GetLayerDepth(Model.Place));
            buildingViewTemplate.SetPlace(Model.Place);
            buildingViewTemplate.SetBuilding(primaryBuilding);

            var buildingView = buildingViewTemplate.Build<Control>(instanceResolver);

            disposables.Add(buildingView);
            gameObject.Children.Add(buildingView);
        }

        /// <summary>
        /// Создает спрайт фона строения.
        /// </summary>
        private void AddBaseSprite([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver,
            [NotNull] IContentService contentService, [NotNull] ICollection<IDisposable> disposables) {
            // The asset name comes from the place. The sprite is attached as a functionality on
            // the grass layer rather than as a child control.
            var spriteSheet = contentService.Load<SpriteSheet>(Model.Place.BuildingBaseSpriteAssetName());
            var result = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
            result.LayerId = SpriteLayerId.Grass;
            result.LayerDepth = GetLayerDepth(Model.Place);
            disposables.Add(result);
            gameObject.Functionalities.Add(result);
        }
    }
}
