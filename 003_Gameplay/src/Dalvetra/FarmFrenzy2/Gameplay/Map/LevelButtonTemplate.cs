/*
 * Builds a level button for the map from the level's description, its completion result and its
 * locked flag. BuildGameObject picks a star image by result, lays a gray star over it for levels
 * that need the shop or are locked, and adds a lock image for locked levels. It binds each image's
 * position, layer, rotation and scale to the button, and wires the click either to a locked-level
 * notice or to StartLevel. The properties must be set before building, since BuildGameObject reads
 * them once and its click handlers capture copies. Every sprite and state manager it creates is
 * returned so the caller can dispose of it when the button is cleaned up.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Map
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using global::CYVEREX.Framework.Bindings;
    using global::CYVEREX.Framework.Content;
    using global::CYVEREX.Framework.DependencyInjection;
    using global::CYVEREX.Framework.Hierarchy;
    using global::CYVEREX.Framework.Render;
    using global::CYVEREX.Framework.Render.Assets;
    using global::CYVEREX.Framework.Templates;
    using global::CYVEREX.Framework.UI;
    using global::CYVEREX.Framework.UI.Controls;
    using global::CYVEREX.Framework.UI.Managers;
    using global::CYVEREX.Framework.UI.Templates;

    using CSLib.Net.Annotations;

    using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;

    using Microsoft.Xna.Framework;

    using EventArgs = System.EventArgs;

    /// <summary>
    /// Описывает шаблон и свойства кнопки уровня на карте.
    /// </summary>
    public class LevelButtonTemplate : ControlTemplate<Button>
    {
        /// <summary>
        /// Модель карты.
        /// </summary>
        private MapModel mapModel;

        /// <summary>
        /// Описание уровня.
        /// </summary>
        private LevelDescription levelDescription;

        /// <summary>
        /// Отскалированность относительно карты.
        /// </summary>
        private float scale;

        /// <summary>
        /// Результаты прохождения уровня.
        /// </summary>
        private CompletedLevelData completedLevelData;

        /// <summary>
        ///Заблокирован ли уровень.
        /// </summary>
        private bool isLocked;

        /// <summary>
        /// Получает или задает модель карты.
        /// </summary>
        public MapModel MapModel
        {
            // Read only when a locked button is clicked, and through this instance, so the handler
            // uses the model assigned at click time rather than the one present at build time.
            get { return this.mapModel; }
            set { this.mapModel = value; }
        }

        /// <summary>
        /// Получает или задает описание уровня, на который ссылается данная кнопка.
        /// </summary>
        [NotNull]
        public LevelDescription LevelDescription
        {
            // BuildGameObject dereferences this without a null check, so it has to be assigned
            // before the template is built.
            get { return this.levelDescription; }
            set { this.levelDescription = value; }
        }

        /// <summary>
        /// Получает или задает масштаб кнопки на карте.
        /// </summary>
        public float Scale
        {
            // Multiplies both the button's margin and its scale; left at the default zero, the
            // margin and the scale both become zero.
            get { return this.scale; }
            set { this.scale = value; }
        }

        /// <summary>
        /// Получает или задает результаты прохождения уровня, на который ссылается данная кнопка.
        /// </summary>
        [CanBeNull]
        public CompletedLevelData CompletedLevelData
        {
            // A null value is handled the same way as any result other than gold or silver and
            // shows the empty star.
            get { return this.completedLevelData; }
            set { this.completedLevelData = value; }
        }

        /// <summary>
        /// Получает или задает закрыт ли данный уровень.
        /// </summary>
        public bool IsLocked
        {
            // When true, the lock image is added and clicks go to the locked-level notice instead
            // of starting the level.
            get { return this.isLocked; }
            set { this.isLocked = value; }
        }

        /// <summary>
        /// Строит объект согласно шаблону и возвращает набор диспозаблов, которые надо уничтожить при очистке.
        /// </summary>
        /// <param name="gameObject">Контрол, к которому относится шаблон.</param>
        /// <param name="instanceResolver">Резолвер для получения зависимостей.</param>
        /// <returns>Занятые шаблоном ресурсы.</returns>
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification = "As designed.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Button gameObject, IInstanceResolver instanceResolver)
        {
            // Collects every sprite and state manager created below; the list is returned so that
            // the caller disposes of them when the button is cleaned up.
            var disposables = new List<IDisposable>();
            string spriteSheetName;

            // Chooses the star image from the completion result: gold and silver have their own
            // sheets, and any other result or no result uses the empty star.
            if (this.CompletedLevelData != null)
            {
                if (this.CompletedLevelData.Result == CompletedLevelResult.Gold)
                {
                    spriteSheetName = "GoalPics/gold_star";
                }
                else if (this.CompletedLevelData.Result == CompletedLevelResult.Silver)
                {
                    spriteSheetName = "GoalPics/silver_star";
                }
                else
                {
                    spriteSheetName = "GoalPics/star_empty";
                }
            }
            else
            {
                spriteSheetName = "GoalPics/star_empty";
            }

            var contentService = instanceResolver.Resolve<IContentService>();
            var starSheet = contentService.Load<SpriteSheet>(spriteSheetName);
            var starSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(starSheet);
            starSprite.PlayAnimation();

            gameObject.Functionalities.Add(starSprite);
            disposables.Add(starSprite);

            // Binding this state manager to the button's state makes the star play its Normal,
            // Over or Pressed animation as the button is hovered or pressed.
            var starSpriteState = CreateStateManager(starSprite);
            disposables.Add(starSpriteState);
            starSpriteState.SetBinding(StateManager<CommonVisualState>.StateProperty, gameObject, Control.StateProperty);
            gameObject.Functionalities.Add(starSpriteState);

            // These bindings keep the star drawn at the button's actual position and layer and
            // make it follow the button's rotation and scale.
            starSprite.SetBinding(Sprite.PositionProperty, gameObject, Control.ActualPositionProperty);
            starSprite.SetBinding(Sprite.LayerIdProperty, gameObject, Control.LayerIdProperty);
            starSprite.SetBinding(Sprite.LayerDepthProperty, gameObject, Control.LayerDepthProperty);
            starSprite.SetBinding(Sprite.RotationProperty, gameObject, Control.RotationProperty);
            starSprite.SetBinding(Sprite.ScaleProperty, gameObject, Control.ScaleProperty);
            starSprite.IsVisible = true;

            // A level that needs the shop or is locked shows the gray star, and the result star is
            // hidden further down.
            if (this.LevelDescription.IsShopRequired || this.IsLocked)
            {
                var grayStarSheet = contentService.Load<SpriteSheet>("GoalPics/star_gray");
                var grayStarSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(grayStarSheet);
                // The gray star gets a fixed depth of 0.9 instead of a binding to the button's
                // depth, and the lock image below gets a fixed depth of 1.
                grayStarSprite.LayerDepth = 0.9f;
                grayStarSprite.PlayAnimation();

                gameObject.Functionalities.Add(grayStarSprite);
                disposables.Add(grayStarSprite);

                var grayStarSpriteState = CreateStateManager(starSprite);
                disposables.Add(grayStarSpriteState);
                grayStarSpriteState.SetBinding(StateManager<CommonVisualState>.StateProperty, gameObject, Control.StateProperty);
                gameObject.Functionalities.Add(grayStarSpriteState);

                grayStarSprite.SetBinding(Sprite.PositionProperty, gameObject, Control.ActualPositionProperty);
                grayStarSprite.SetBinding(Sprite.LayerIdProperty, gameObject, Control.LayerIdProperty);
                grayStarSprite.SetBinding(Sprite.RotationProperty, gameObject, Control.RotationProperty);
                grayStarSprite.SetBinding(Sprite.ScaleProperty, gameObject, Control.ScaleProperty);

                starSprite.IsVisible = false;
                grayStarSprite.IsVisible = true;

                if (this.IsLocked)
                {
                    var starLockSheet = contentService.Load<SpriteSheet>("GoalPics/star_lock");
                    var starLockSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(starLockSheet);
                    starLockSprite.LayerDepth = 1f;
                    starLockSprite.PlayAnimation();

                    gameObject.Functionalities.Add(starLockSprite);
                    disposables.Add(starLockSprite);

                    starLockSprite.SetBinding(Sprite.PositionProperty, gameObject, Control.ActualPositionProperty);
                    starLockSprite.SetBinding(Sprite.LayerIdProperty, gameObject, Control.LayerIdProperty);
                    starLockSprite.SetBinding(Sprite.RotationProperty, gameObject, Control.RotationProperty);
                    starLockSprite.SetBinding(Sprite.ScaleProperty, gameObject, Control.ScaleProperty);

                    // The id is copied into a local so the handler keeps this level's id even if
                    // LevelDescription is reassigned later.
                    var levelId = this.LevelDescription.Id;
                    gameObject.Click += (s, e) => this.MapModel.LevelManager.ShowLockedLevel(levelId);
                }
                else
                {
                    // A local copy is captured so that a later reassignment of LevelDescription
                    // does not change which level this button starts.
                    var shopLevelDescription = this.LevelDescription;
                    gameObject.Click += (s, e) => LevelButtonTemplate.StartLevel(shopLevelDescription, gameObject, instanceResolver);

                    // Switches between the result star and the gray star through the level's
                    // IsShopRequired property: true shows the gray star and false shows the result
                    // star, so the button updates if the shop requirement changes after building.
                    var levelButtonSpriteState = CreateStateManager(starSprite, grayStarSprite);
                    levelButtonSpriteState.SetBinding(StateManager<bool>.StateProperty, this.LevelDescription, LevelDescription.IsShopRequiredProperty);
                    gameObject.Functionalities.Add(levelButtonSpriteState);
                    disposables.Add(levelButtonSpriteState);
                }
            }
            else
            {
                // Captured as a local for the same reason as in the shop branch, so the handler
                // always starts the level the button was built for.
                var newLevelDescription = this.LevelDescription;
                gameObject.Click += (s, e) => LevelButtonTemplate.StartLevel(newLevelDescription, gameObject, instanceResolver);
            }

            // The level position is offset by 23 and 22 before scaling; for example, with Scale
            // 0.5 and a position of (123, 72), the margin is (0.5 × 100, 0.5 × 50) = (50, 25).
            gameObject.Margin = new Thickness(this.Scale * (this.LevelDescription.LevelPositionX - 23), this.Scale * (this.LevelDescription.LevelPositionY - 22), 0f, 0f);
            gameObject.LayerDepth = 0.98f;
            gameObject.LayerId = SpriteLayerId.LevelObjects;
            gameObject.Size = new Vector2(48, 48);
            gameObject.Scale = new Vector2(this.Scale, this.Scale);

            return disposables;
        }

        /// <summary>
        /// Обрабатывает нажатие на кнопку уровня: если требуется магазин, передает нажатие описанию уровня,
        /// иначе показывает диалог уровня.
        /// </summary>
        /// <param name="levelDescription">Описание уровня.</param>
        /// <param name="currentLevelContainer">Контейнер, в котором происходит выбор уровня.</param>
        /// <param name="instanceResolver">Резолвер для получения зависимостей.</param>
        private static void StartLevel([NotNull] LevelDescription levelDescription, [NotNull] GameObject currentLevelContainer, [NotNull] IInstanceResolver instanceResolver)
        {
            // IsShopRequired is read when the click happens, not when the button is built, so a
            // level whose shop requirement was cleared after building opens the level dialog.
            if (levelDescription.IsShopRequired)
            {
                levelDescription.OnStartLevelClick(currentLevelContainer, EventArgs.Empty);
                return;
            }

            var dialogTemplate = new LevelDialogTemplate();
            dialogTemplate.SetLevel(levelDescription);
            // The dialog is added to the container before it is shown, and the close callback
            // removes it again, so repeated clicks do not leave old dialogs among the container's
            // children.
            Dialog dialog = dialogTemplate.Build(instanceResolver);
            currentLevelContainer.Children.Add(dialog);
            dialog.ShowModal(null, () => currentLevelContainer.Children.Remove(dialog));
        }

        /// <summary>
        /// Builds a two-state machine keyed on a bool: in state true the first object is hidden and
        /// the second is shown, and in state false it is the reverse. It takes effect once its
        /// state is bound to a bool property.
        /// </summary>
        [NotNull]
        private static StateManager<bool> CreateStateManager([NotNull]DependencyObject levelOpened, [NotNull]DependencyObject shopOpened)
        {
            var stateManager = new StateManager<bool>();

            stateManager.RegisterNewStateSequence(
                true,
                new PropertyValuePlayback<bool>(levelOpened, Drawable.VisibilityProperty, false, false),
                new PropertyValuePlayback<bool>(shopOpened, Drawable.VisibilityProperty, true, true));

            stateManager.RegisterNewStateSequence(
                false,
                new PropertyValuePlayback<bool>(levelOpened, Drawable.VisibilityProperty, true, true),
                new PropertyValuePlayback<bool>(shopOpened, Drawable.VisibilityProperty, false, false));

            return stateManager;
        }

        /// <summary>
        /// Builds the hover and press animation machine for one sprite, mapping the Normal, Hover
        /// and Down button states to the sprite's Normal, Over and Pressed animations.
        /// </summary>
        [NotNull]
        private static StateManager<CommonVisualState> CreateStateManager([NotNull]ImageSprite sprite)
        {
            var spriteState = new StateManager<CommonVisualState>();

            // A missing animation name falls back to the sprite's default state; for example, a
            // sheet that has only Normal plays its default animation on hover and on press.
            var normalStateName = sprite.States.Any(s => s.Name == "Normal") ? "Normal" : sprite.DefaultStateName;
            var overStateName = sprite.States.Any(s => s.Name == "Over") ? "Over" : sprite.DefaultStateName;
            var pressedStateName = sprite.States.Any(s => s.Name == "Pressed") ? "Pressed" : sprite.DefaultStateName;

            spriteState.RegisterNewStateSequence(
                CommonVisualState.Normal,
                new AnimationPlayback(normalStateName) { Sprite = sprite });

            spriteState.RegisterNewStateSequence(
                CommonVisualState.Hover,
                new AnimationPlayback(overStateName) { Sprite = sprite });

            var pressedPlaybacks = new List<IPlayback>
                                       {
                                           new AnimationPlayback(pressedStateName) { Sprite = sprite }
                                       };

            // The shared click playbacks are optional; when the delegate is set, it is called for
            // every state manager built here, and its playbacks are added after the Pressed
            // animation in the Down sequence.
            if (ButtonTemplate.DefaultClickPlaybacks != null)
            {
                pressedPlaybacks.AddRange(ButtonTemplate.DefaultClickPlaybacks());
            }

            spriteState.RegisterNewStateSequence(CommonVisualState.Down, pressedPlaybacks);
            return spriteState;
        }
    }
}
