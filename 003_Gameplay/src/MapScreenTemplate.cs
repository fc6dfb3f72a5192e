/*
 * Builds the world-map screen's control tree from a MapModel and a GameData, which must be set
 * through SetMapModel and SetGameData before BuildGameObject runs. BuildGameObject builds the shop
 * dialogs, the menu bar, the scrollable level map and the fail arrow under the given control.
 * Every object it creates goes into a list of disposables that it returns. Small nested context
 * classes keep the state that event handlers need once the build is done, such as the shop dialogs
 * keyed by level id. At the end the build hooks the help-popup tracker, asks it for the next popup
 * and clears both data fields, so each set of data feeds one build.
 */
#region Using Directives

using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Controls;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Map.Shop;
using Dalvetra.FarmFrenzy2.Gameplay.UI;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using CYVEREX.Framework.Input.Gestures;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

#endregion
#region Using Directives

using System.Resources;

#endregion

internal sealed partial class MapScreenTemplate : GameObjectTemplate<Control>
{
    /// <summary>
    /// Set through SetGameData before a build; BuildGameObject puts it back to null once every part
    /// has read it.
    /// </summary>
    private GameData gameData;
    private MapModel mapModel;

    public GameData GetGameData()
    {
        return gameData;
    }

    public void SetGameData(GameData value)
    {
        gameData = value;
    }

    public MapModel GetMapModel()
    {
        return mapModel;
    }

    public void SetMapModel(MapModel value)
    {
        mapModel = value;
    }

    /// <summary>
    /// Builds a help dialog, adds it under the parent and shows it modally. HelpPopupContext keeps
    /// the dialog, the parent and the tracker together so that OnDialogClosed can reach them when
    /// the dialog closes.
    /// </summary>
    internal static void ShowHelpPopup(Rectangle popupPosition, HelpPopupId popupId, [NotNull] IInstanceResolver resolver, [NotNull] GameObject parent, [NotNull] HelpPopupTracker tracker)
    {
        HelpPopupContext context = new HelpPopupContext();
        context.Parent = parent;
        context.Tracker = tracker;

        HelpPopupTemplate template = new HelpPopupTemplate();
        template.PopupPosition = popupPosition;
        // The enum member's name is the resource key, looked up in the current GlobalResources
        // culture; for example, LevelButtonHint reads the resource named "LevelButtonHint".
        template.Text = GlobalResources.ResourceManager.GetString(popupId.ToString(), GlobalResources.Culture);

        context.Dialog = template.Build(resolver);
        // The dialog is attached under the parent before it is shown, and OnDialogClosed is passed
        // as the close callback.
        context.Parent.Children.Add(context.Dialog);
        context.Dialog.ShowModal(null, context.OnDialogClosed);
    }

    protected override IEnumerable<IDisposable> BuildGameObject(Control control, IInstanceResolver resolver)
    {
        BuildContext context = new BuildContext();
        context.Control = control;
        context.Resolver = resolver;
        context.Screen = this;

        List<IDisposable> disposables = new List<IDisposable>();
        // The order of these calls sets the child order on the control: shop dialogs, then the UI
        // root with the menu bar, then the map canvas, then the fail arrow.
        BuildShop(context.Control, context.Resolver, disposables, GetMapModel(), GetGameData());
        BuildMenuBar(context.Control, context.Resolver, disposables, GetMapModel());
        BuildMap(context.Control, GetMapModel(), GetGameData(), context.Resolver, disposables);
        BuildFailArrow(context.Control, context.Resolver, disposables);

        // BuildMap has already resolved this tracker to queue the level-button hint. The handler
        // is subscribed before TryShowNextPopup runs, so a popup raised by that call reaches
        // OnPopupShown.
        context.Tracker = context.Resolver.Resolve<HelpPopupTracker>();
        context.PopupShownHandler = context.OnPopupShown;
        context.Tracker.PopupShown += context.PopupShownHandler;
        context.Tracker.TryShowNextPopup();
        // The context keeps the tracker and the handler, so OnControlFinalizing can still reach
        // them after this method returns.
        context.Control.Finalizing += context.OnControlFinalizing;

        // The fields are cleared only after every Build call has read them. BuildFailArrow reads
        // GetMapModel() itself, so clearing them above it would hand it a null model.
        gameData = null;
        mapModel = null;
        return disposables;
    }

    /// <summary>
    /// Builds a sprite-sheet canvas on the background layer at depth 0 and 1.5x scale, and
    /// registers it for disposal; the caller still has to attach it to a parent.
    /// </summary>
    [NotNull]
    private static Canvas CreateBackgroundCanvas([NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables)
    {
        CanvasTemplate template = new CanvasTemplate();
        template.Skin = new SpriteSheetSkin(StringTable.GetString(-144771758));

        Canvas canvas = template.Build<Canvas>(resolver);
        canvas.LayerId = SpriteLayerId.Background;
        canvas.LayerDepth = 0f;
        canvas.Scale = new Vector2(1.5f, 1.5f);
        canvas.Name = StringTable.GetString(-144771412);
        disposables.Add(canvas);
        return canvas;
    }

    /// <summary>
    /// Creates one canvas per picture on the level-objects layer. Each picture position is its
    /// centre, so half the width and half the height are subtracted before scaling by 1.5. For
    /// example, a 40x20 picture at (100, 50) gets a margin of (1.5*80, 1.5*40) = (120, 60).
    /// </summary>
    private static void AddPictures([NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] GameObject parent, [NotNull] Dictionary<string, Picture> pictures)
    {
        foreach (Picture picture in pictures.Values)
        {
            CanvasTemplate template = new CanvasTemplate();
            template.Skin = new SpriteSheetSkin(picture.AssetName);

            Canvas pictureCanvas = template.Build<Canvas>(resolver);
            pictureCanvas.LayerId = SpriteLayerId.LevelObjects;
            pictureCanvas.LayerDepth = picture.LayerDepth;
            pictureCanvas.Scale = new Vector2(1.5f, 1.5f);
            pictureCanvas.Margin = new Thickness(1.5f * (picture.PositionX - picture.Width / 2), 1.5f * (picture.PositionY - picture.Height / 2));
            disposables.Add(pictureCanvas);
            parent.Children.Add(pictureCanvas);
        }
    }

    /// <summary>
    /// Builds the map canvas, with one button per available level and the pictures that level
    /// progress leaves visible. It then scrolls to the focus level and queues a hint at the last
    /// available level.
    /// </summary>
    private static void BuildMap([NotNull] GameObject parent, [NotNull] MapModel mapModel, [NotNull] GameData gameData, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables)
    {
        Canvas canvas = CreateBackgroundCanvas(resolver, disposables);
        canvas.Name = StringTable.GetString(-144771412);
        parent.Children.Add(canvas);
        // This replaces the Background layer that CreateBackgroundCanvas assigned.
        canvas.LayerId = SpriteLayerId.LevelObjects;

        // Map input goes to the model's handlers; if the canvas has no binding for the input
        // command, no handlers are attached.
        CommandBinding<InputGesture> inputBinding = canvas.GetCommandBinding<InputGesture>(UICommands.InputCommand);
        if (inputBinding != null)
        {
            inputBinding.PreviewExecuted += mapModel.InputCommandPreview;
            inputBinding.Executed += mapModel.InputCommandExecuted;
        }

        GraphicsDeviceManager graphics = resolver.Resolve<GraphicsDeviceManager>();
        // Size is the viewport in pixels and ContentSize is the canvas size scaled by 1.5, so the
        // model gets both the visible area and the scaled map area.
        mapModel.Size = new Vector2(graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
        mapModel.ContentSize = new Vector2(1.5f * canvas.Size.X, 1.5f * canvas.Size.Y);

        // Picture visibility is replayed in order. The set starts with the initially shown
        // pictures, and each available level then adds its own pictures and drops the ids it
        // hides. Because the set is keyed by id, a later entry with the same id replaces an
        // earlier one.
        Dictionary<string, Picture> shownPictures = new Dictionary<string, Picture>();
        foreach (Picture picture in mapModel.MapData.InitiallyShownPictures)
        {
            shownPictures[picture.Id] = picture;
        }

        LevelButtonTemplate buttonTemplate = new LevelButtonTemplate();
        // The map focuses on the last completed level, or on the map's first level when none is
        // completed; First throws if the map has no levels.
        LevelDescription focusLevel = mapModel.LastCompletedLevel ?? mapModel.MapData.Levels.First();

        foreach (LevelDescription level in mapModel.CurrentAvailableLevels)
        {
            LevelButtonContext levelContext = new LevelButtonContext();
            levelContext.Level = level;
            // SingleOrDefault gives null when the level has no completion record and throws when
            // the player data holds more than one match.
            CompletedLevelData completedLevel = gameData.PlayerData.CompletedLevels.SingleOrDefault(levelContext.IsCompletedLevel);

            foreach (Picture picture in level.PicturesToShow)
            {
                shownPictures[picture.Id] = picture;
            }

            // An id that is not currently shown is skipped.
            foreach (string pictureId in level.PictureIdentifiersToHide)
            {
                if (shownPictures.ContainsKey(pictureId))
                {
                    shownPictures.Remove(pictureId);
                }
            }

            // One template is reused for every button, so each property is set again for each
            // level, including CompletedLevelData going back to null for levels not yet completed.
            buttonTemplate.LevelDescription = level;
            buttonTemplate.MapModel = mapModel;
            buttonTemplate.CompletedLevelData = completedLevel;
            // Only in trial mode is a level locked, and then only the one whose id matches.
            buttonTemplate.IsLocked = gameData.IsInTrialMode && level.Id == StringTable.GetString(-144771456);
            buttonTemplate.Scale = 1.5f;

            Button levelButton = buttonTemplate.Build(resolver);
            levelButton.AllowDragClick = false;
            canvas.Children.Add(levelButton);
            disposables.Add(levelButton);
        }

        AddPictures(resolver, disposables, canvas, shownPictures);

        // Centres the focus level by taking half the canvas size minus the level's scaled
        // position. For a 1600-wide canvas and a level at x = 400, scrollX = 800 - 600 = 200.
        int scrollX = (int)(canvas.Size.X / 2f - 1.5f * focusLevel.LevelPositionX);
        int scrollY = (int)(canvas.Size.Y / 2f - 1.5f * focusLevel.LevelPositionY);
        // Last throws when CurrentAvailableLevels is empty.
        LevelDescription lastLevel = mapModel.CurrentAvailableLevels.Last();
        HelpPopupTracker tracker = resolver.Resolve<HelpPopupTracker>();
        mapModel.ScrollTo(scrollX, scrollY);

        // The hint point is the last level's scaled position plus the canvas padding, carried into
        // screen space by the model's translation matrix. The matrix is read after ScrollTo.
        int hintX = (int)(1.5f * lastLevel.LevelPositionX) + (int)canvas.Padding.Left;
        int hintY = (int)(1.5f * lastLevel.LevelPositionY) + (int)canvas.Padding.Top;
        Vector2 hintPosition = new Vector2(hintX, hintY);
        hintPosition = Vector2.Transform(hintPosition, mapModel.TranslationMatrix);
        // A 1x1 rectangle marks the point where the popup is anchored.
        Rectangle hintArea = new Rectangle((int)hintPosition.X, (int)hintPosition.Y, 1, 1);
        // This only queues the popup; BuildGameObject calls TryShowNextPopup after every part is
        // built.
        tracker.TryQueuePopup(HelpPopupId.LevelButtonHint, hintArea);
    }

    /// <summary>
    /// Adds a level-0 entry for each of the five upgradeable building types that has none and
    /// leaves existing entries alone. The player's own collection is changed in place.
    /// </summary>
    private static void EnsureBuildingUpgradeLevels([NotNull] ICollection<BuildingUpgradeLevel> levels)
    {
        if (!levels.Any(level => level.BuildingType == UpgradeableBuildingType.Cage))
        {
            levels.Add(new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Cage, Level = 0 });
        }

        if (!levels.Any(level => level.BuildingType == UpgradeableBuildingType.Airplane))
        {
            levels.Add(new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Airplane, Level = 0 });
        }

        if (!levels.Any(level => level.BuildingType == UpgradeableBuildingType.Car))
        {
            levels.Add(new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Car, Level = 0 });
        }

        if (!levels.Any(level => level.BuildingType == UpgradeableBuildingType.Well))
        {
            levels.Add(new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Well, Level = 0 });
        }

        if (!levels.Any(level => level.BuildingType == UpgradeableBuildingType.Storehouse))
        {
            levels.Add(new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Storehouse, Level = 0 });
        }
    }

    /// <summary>
    /// For each available level that needs shop items, builds a requirement dialog and stores it by
    /// level id. The handlers registered on MapModel and on the parent's Finalizing reach these
    /// dialogs and the upgrade dialog through ShopContext.
    /// </summary>
    private static void BuildShop([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] MapModel mapModel, [NotNull] GameData gameData)
    {
        ShopContext context = new ShopContext();
        context.Resolver = resolver;
        context.MapModel = mapModel;
        context.GameData = gameData;

        // One template serves all levels; only LevelDescription changes between builds.
        RequiredShopItemDialogTemplate requiredItemTemplate = new RequiredShopItemDialogTemplate();
        requiredItemTemplate.GameData = context.GameData;

        context.ShopDialogsByLevel = new Dictionary<string, Dialog>();
        parent.Finalizing += context.OnParentFinalizing;

        foreach (LevelDescription level in context.MapModel.CurrentAvailableLevels)
        {
            if (level.IsShopRequired)
            {
                requiredItemTemplate.LevelDescription = level;
                Dialog dialog = requiredItemTemplate.Build<Dialog>(context.Resolver);
                disposables.Add(dialog);
                parent.Children.Add(dialog);
                // Dialogs are keyed by level id, so a duplicate id keeps the last dialog built,
                // while both dialogs stay children of the parent.
                context.ShopDialogsByLevel[level.Id] = dialog;
            }
        }

        context.MapModel.ShowLevelRequirements += context.OnShowLevelRequirements;
        // This runs before the upgrade dialog is built, so its builder sees an entry for every
        // listed building type.
        EnsureBuildingUpgradeLevels(context.GameData.PlayerData.BuildingUpgradeLevels);

        BuildingUpgradeDialog shopDialogBuilder = new BuildingUpgradeDialog();
        shopDialogBuilder.SetGameData(context.GameData);
        shopDialogBuilder.SetMapModel(context.MapModel);
        context.ShopDialogBuilder = shopDialogBuilder;

        context.ShopDialog = context.ShopDialogBuilder.Build<Dialog>(context.Resolver);
        // Starts empty, is held by the context and is disposed together with the screen's other
        // objects.
        context.BuildingUpgradeLevels = new ObservableCollection<BuildingUpgradeLevel>();
        disposables.Add(context.BuildingUpgradeLevels);
        context.MapModel.ShowShop += context.OnShowShop;
        disposables.Add(context.ShopDialog);
        parent.Children.Add(context.ShopDialog);
    }

    /// <summary>
    /// Builds an 800x480 UI root, aligned to the centre vertically and the far side horizontally.
    /// It holds an 800x59 bar with the Menu and Shop buttons, each carrying its localized label,
    /// and their clicks go to MenuBarContext.
    /// </summary>
    private static void BuildMenuBar([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] MapModel mapModel)
    {
        MenuBarContext context = new MenuBarContext();
        context.MapModel = mapModel;

        CanvasTemplate canvasTemplate = new CanvasTemplate();
        canvasTemplate.Skin = new SpriteSheetSkin(StringTable.GetString(-144771448));

        Canvas menuBar = canvasTemplate.Build<Canvas>(resolver);
        menuBar.Size = new Vector2(800f, 59f);

        // Clearing the skin lets the same template build the root without a sprite sheet.
        canvasTemplate.Skin = null;
        Canvas uiRoot = canvasTemplate.Build<Canvas>(resolver);
        uiRoot.LayerId = SpriteLayerId.UI;
        uiRoot.LayerDepth = 0f;
        uiRoot.Size = new Vector2(800f, 480f);
        uiRoot.VerticalAlignment = Alignment.Center;
        uiRoot.HorizontalAlignment = Alignment.Far;

        ButtonTemplate buttonTemplate = new ButtonTemplate();
        buttonTemplate.Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 138, 55);
        buttonTemplate.ClickSound = StringTable.GetString(-144775260);

        // Both buttons come from one template, so they share its skin, size and click sound and
        // differ only in name, position and label.
        Button menuButton = buttonTemplate.Build<Button>(resolver);
        menuButton.Name = StringTable.GetString(-144776933);
        menuButton.Position = new Vector2(3f, 426f);
        menuButton.HorizontalAlignment = Alignment.Near;
        menuButton.VerticalAlignment = Alignment.Near;
        // A gamepad Back press is attached to the menu button as an input gesture.
        menuButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));

        LabelTemplate labelTemplate = new LabelTemplate();
        labelTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));

        Label menuLabel = labelTemplate.Build<Label>(resolver);
        menuLabel.Name = StringTable.GetString(-144771357);
        menuLabel.Text.Append(GlobalResources.Menu);
        menuLabel.Color = Color.White;
        menuLabel.AutoSize = true;
        menuLabel.MaxSize = new Vector2(120f, float.NaN);
        menuButton.Click += context.OnMenuClick;

        Button shopButton = buttonTemplate.Build<Button>(resolver);
        shopButton.Name = StringTable.GetString(-144771341);
        shopButton.Position = new Vector2(659f, 426f);
        shopButton.HorizontalAlignment = Alignment.Near;
        shopButton.VerticalAlignment = Alignment.Near;

        Label shopLabel = labelTemplate.Build<Label>(resolver);
        shopLabel.Name = StringTable.GetString(-144771390);
        shopLabel.Text.Append(GlobalResources.DefaultShop);
        shopLabel.Color = Color.White;
        shopLabel.MaxSize = new Vector2(120f, float.NaN);
        shopLabel.AutoSize = true;
        shopButton.Click += context.OnShopClick;

        disposables.Add(menuButton);
        disposables.Add(menuLabel);
        disposables.Add(shopButton);
        disposables.Add(shopLabel);
        disposables.Add(menuBar);
        disposables.Add(uiRoot);

        // Children are attached only after every object is built and registered: each label goes
        // in its button, the buttons in the bar, the bar in the root, and the root in the parent.
        shopButton.Children.Add(shopLabel);
        menuBar.Children.Add(shopButton);
        menuButton.Children.Add(menuLabel);
        menuBar.Children.Add(menuButton);
        uiRoot.Children.Add(menuBar);
        parent.Children.Add(uiRoot);
    }

    /// <summary>
    /// This is an instance method because it reads the map model through GetMapModel, so it must
    /// run before BuildGameObject clears that field. The arrow goes on the dialog sprite layer.
    /// </summary>
    private void BuildFailArrow([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables)
    {
        FailArrowTemplate template = new FailArrowTemplate();
        template.Model = GetMapModel().FailArrow;
        template.SpriteLayerId = SpriteLayerId.Dialog;

        Control arrow = template.Build(resolver);
        disposables.Add(arrow);
        parent.Children.Add(arrow);
    }

    private sealed partial class HelpPopupContext
    {
        /// <summary>
        /// Set by ShowHelpPopup before the dialog is shown.
        /// </summary>
        public Dialog Dialog;
        public GameObject Parent;
        public HelpPopupTracker Tracker;
    }

    private sealed partial class BuildContext
    {
        /// <summary>
        /// Holds what OnPopupShown and OnControlFinalizing need once BuildGameObject has returned.
        /// </summary>
        public HelpPopupTracker Tracker;
        public EventHandler<ShowPopupEventArgs> PopupShownHandler;
        public MapScreenTemplate Screen;
        public Control Control;
        public IInstanceResolver Resolver;
    }

    private sealed partial class LevelButtonContext
    {
        /// <summary>
        /// The level that IsCompletedLevel compares against when completion records are searched.
        /// </summary>
        public LevelDescription Level;
    }

    private sealed partial class MenuBarContext
    {
        /// <summary>
        /// The model that the menu and shop click handlers use.
        /// </summary>
        public MapModel MapModel;
    }

    private sealed partial class ShopContext
    {
        /// <summary>
        /// Requirement dialogs for levels that need shop items, keyed by level id.
        /// </summary>
        public Dictionary<string, Dialog> ShopDialogsByLevel;
        public BuildingUpgradeDialog ShopDialogBuilder;
        public Dialog ShopDialog;
        public ObservableCollection<BuildingUpgradeLevel> BuildingUpgradeLevels;
        public IInstanceResolver Resolver;
        public MapModel MapModel;
        public GameData GameData;
    }
}
