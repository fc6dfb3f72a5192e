/*
 * Builds the main menu as a control: a background image from the main screen sprite sheet, then
 * start, options, awards and leaderboard buttons, a buy button only in trial mode, and a gamepad
 * Back handler. Each builder method creates its controls through the instance resolver, adds them
 * to the menu's children and appends every disposable it creates to one shared list, which
 * BuildGameObject returns. Host must be set before building, because the build reads trial state,
 * player progress and settings through it. Clicks open dialogs built up front, show a confirmation
 * box, call LoadScreen or raise the host's update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;

internal sealed partial class MainMenuTemplate : GameObjectTemplate<Control>
{
    /// <summary>
    /// Source of player progress, trial state and settings for the build; it stays null until the
    /// Host(value) overload is called.
    /// </summary>
    private GameDataModel _host;

    public GameDataModel Host()
    {
        return _host;
    }

    public void Host(GameDataModel value)
    {
        _host = value;
    }

    /// <summary>
    /// Creates the background, then the buttons in a fixed order, and returns the list holding
    /// every disposable it created so the caller can dispose them later. If Host was never set, the
    /// Host().GetGameDataManager() call below and the one in StartButton throw
    /// NullReferenceException.
    /// </summary>
    [NotNull]
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The created resources will be disposed later.")]
    protected override IEnumerable<IDisposable> BuildGameObject([NotNull] Control theGameObject, [NotNull] IInstanceResolver instanceResolver)
    {
        var components = new List<IDisposable>();

        var contentService = instanceResolver.Resolve<IContentService>();
        var spriteSheet = contentService.Load<SpriteSheet>("MainScreen/Textures/MainScreen");
        var background = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
        // The background uses the Background layer, while every button and label here goes on the
        // UI layer.
        background.LayerId = SpriteLayerId.Background;
        components.Add(background);
        // The background goes into Functionalities rather than Children, so it is attached to the
        // menu control itself instead of being a child element.
        theGameObject.Functionalities.Add(background);

        StartButton(theGameObject, instanceResolver, components);

        // Trial state is read once, at build time; only the buy button reacts to later changes,
        // through its own handler.
        var isTrialMode = false;
        if (Host().GetGameDataManager().GameData.IsInTrialMode)
        {
            isTrialMode = true;
        }
        OptionsButton(theGameObject, instanceResolver, components);
        AwardsButton(theGameObject, instanceResolver, components);
        LeaderboardButton(theGameObject, instanceResolver, components);
        if (isTrialMode)
        {
            BuyButton(theGameObject, instanceResolver, components);
        }
        // The Back handler element is added last, after all visible buttons.
        DefaultElementForXbox(theGameObject, instanceResolver, components);

        return components;
    }

    private static void AwardsButton([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        const string containerName = "AwardsButton";
        var button = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 169, 55),
            ClickSound = StringTable.GetString(-144775260)
        }
        .Build<Button>(instanceResolver);
        button.Name = containerName;
        button.Position = new Vector2(9, 9);
        button.HorizontalAlignment = Alignment.Near;
        button.VerticalAlignment = Alignment.Near;
        button.LayerDepth = 0.1f;
        button.LayerId = SpriteLayerId.UI;

        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) }
        .Build<Label>(instanceResolver);

        label.Name = StringTable.GetString(-144769941);
        label.Text.Append(GlobalResources.Awards);

        // The achievements dialog is built immediately and kept among the menu's children; the
        // click only sets Visible and Enabled, so every opening reuses this same instance.
        var dialog = new AchievementsDialog();
        var awardsDialog = dialog.Build(instanceResolver);

        components.Add(awardsDialog);
        gameObject.Children.Add(awardsDialog);
        button.Click += (sender, e) => 
        {
            awardsDialog.Visible = true;
            awardsDialog.Enabled = true; 
        };
        components.Add(button);
        components.Add(label);
        button.Children.Add(label);
        gameObject.Children.Add(button);
    }

    /// <summary>
    /// Adds a buy button that calls LoadScreen on click and hides itself when the game data leaves
    /// trial mode.
    /// </summary>
    private void BuyButton ([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        var button = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 290, 55),
            ClickSound = StringTable.GetString(-144775260)
        }
        .Build<Button>(instanceResolver);

        button.Name = StringTable.GetString(-144773047);
        button.Position = new Vector2(500, 420);
        button.HorizontalAlignment = Alignment.Near;
        button.VerticalAlignment = Alignment.Near;
        button.LayerDepth = 0.1f;
        button.LayerId = SpriteLayerId.UI;

        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) }
        .Build<Label>(instanceResolver);

        label.Name = "BuyLabel";
        label.Text.Append(GlobalResources.Buy);

        var managerService = instanceResolver.Resolve<IGameDataManager>();
        var hintService = instanceResolver.Resolve<IGuideHelper>();

        button.Click += LoadScreen;

        // Hides the buy button once game data raises IsTrialModeUpdated and no longer reports
        // trial mode; nothing shown here makes it visible again.
        EventHandler handler = (sender, e) =>
            {
                if (!managerService.GameData.IsInTrialMode)
                {
                    button.Visible = false;
                }
            };

        managerService.GameData.IsTrialModeUpdated += handler;
        // Disposing this removes LoadScreen from Click and the handler from IsTrialModeUpdated, so
        // the game data no longer holds a reference to the button after the menu is disposed.
        var handlers = new ActionDisposable(() =>
            {
                button.Click -= LoadScreen;
                managerService.GameData.IsTrialModeUpdated -= handler;
            });


        components.Add(handlers);
        
        components.Add(button);
        components.Add(label);
        button.Children.Add(label);
        gameObject.Children.Add(button);
    }

    private static void LeaderboardButton([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        const string containerName = "ExitButton";
        var button = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 169, 55),
            ClickSound = StringTable.GetString(-144775260)
        }
        .Build<Button>(instanceResolver);
        button.Name = containerName;
        button.Position = new Vector2(622, 9);
        button.HorizontalAlignment = Alignment.Near;
        button.VerticalAlignment = Alignment.Near;
        button.LayerDepth = 0.1f;
        button.LayerId = SpriteLayerId.UI;

        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) }
        .Build<Label>(instanceResolver);

        label.Name = StringTable.GetString(-144769941);
        label.Text.Append(GlobalResources.Leaderboard);

        var dialog = new LeaderboardDialogTemplate2();
        var leaderboardBuild = dialog.Build(instanceResolver);

        components.Add(leaderboardBuild);
        gameObject.Children.Add(leaderboardBuild);
        // The click first requests the current user's stats page and only then shows the dialog.
        var leaderboardService = instanceResolver.Resolve<LeaderboardService>();
        button.Click += (sender, e) => 
        {
            leaderboardService.GetCurrentUserStatsPage();
            leaderboardBuild.Visible = true;
            leaderboardBuild.Enabled = true; 
        };
        components.Add(button);
        components.Add(label);
        button.Children.Add(label);
        gameObject.Children.Add(button);
    }

    /// <summary>
    /// Builds the options dialog bound to the host's data model, registers it both as a child and
    /// as a disposable, and returns it so OptionsButton can open it from its click handler.
    /// </summary>
    [NotNull]
    private Dialog OptionsDialog([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        var dialogTemplate = new OptionsDialogTemplate();
        dialogTemplate.Settings = Host().GetDataModel();
        var mainScreenOptionsDialog = dialogTemplate.Build(instanceResolver);
        gameObject.Children.Add(mainScreenOptionsDialog);
        components.Add(mainScreenOptionsDialog);
        return mainScreenOptionsDialog;
    }

    private void StartButton([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        const string containerName = "StartButton";

        // With zero completed levels this is false and only the start button is built; with one or
        // more, a second button for starting a new game is added as well.
        bool hasProgress = Host().GetGameDataManager().GameData.PlayerData.CompletedLevels.Count > 0;

        var startButton = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144769963), 300, 94),
            ClickSound = StringTable.GetString(-144775260)
        }
        .Build<Button>(instanceResolver);

        startButton.Name = containerName;

        var position = new Vector2(250, 250);

        startButton.Position = position;
        startButton.HorizontalAlignment = Alignment.Near;
        startButton.VerticalAlignment = Alignment.Near;
        startButton.LayerDepth = 0.1f;
        startButton.LayerId = SpriteLayerId.UI;

        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Gameplay.Common.Btns.Start")) }
        .Build<Label>(instanceResolver);

        label.Name = "StartOrContinueLabel";
        // Caps the label's width at 275, under the 300-wide start button skin; the height
        // component is passed as NaN.
        label.MaxSize = new Vector2(275, float.NaN);
        // The start label is drawn at twice its normal size, unlike the other button labels.
        label.Scale = new Vector2(2f, 2f);
        label.Text.Append(GlobalResources.Start);

        // Start goes through LoadScreen, the same handler the buy button uses.
        startButton.Click += LoadScreen;

        components.Add(startButton);
        components.Add(label);
        startButton.Children.Add(label);
        gameObject.Children.Add(startButton);

        // Players without completed levels get no new-game button, so the method ends after adding
        // the start button.
        if (!hasProgress)
        {
            return;
        }

        var hint = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 169, 55),
            ClickSound = StringTable.GetString(-144775260)
        }
        .Build<Button>(instanceResolver);

        hint.Name = "NewGameHint";
        hint.Position = new Vector2(315, 420);
        hint.HorizontalAlignment = Alignment.Near;
        hint.VerticalAlignment = Alignment.Near;
        hint.LayerDepth = 0.1f;
        hint.LayerId = SpriteLayerId.UI;

        var hintService = instanceResolver.Resolve<IGuideHelper>();
        // These Yes and No captions become the message box buttons; the choice is delivered to
        // OnNewGameConfirmed.
        var hintButtons = new[] { GlobalResources.Yes, GlobalResources.No };

        var hintLabel = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) }
        .Build<Label>(instanceResolver);

        hintLabel.Name = "NewGameLabel";
        hintLabel.MaxSize = new Vector2(150, float.NaN);
        hintLabel.Text.Append(GlobalResources.DefaultNewGame);
        // Clicking only opens the confirmation box; any action on the player's answer happens in
        // OnNewGameConfirmed.
        hint.Click += (sender, e) => hintService.ShowMessageBox(GlobalResources.DefaultNewGame, GlobalResources.DefaultNewGameAreYouSure, hintButtons, OnNewGameConfirmed);

        components.Add(hint);
        components.Add(hintLabel);
        hint.Children.Add(hintLabel);
        gameObject.Children.Add(hint);
    }

    private void OptionsButton([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        const string containerName = "OptionsButton";

        var button = new ButtonTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 270, 55), ClickSound = StringTable.GetString(-144775260) }.Build<Button>(instanceResolver);

        button.Name = containerName;
        button.Position = new Vector2(10, 420);
        button.HorizontalAlignment = Alignment.Near;
        button.VerticalAlignment = Alignment.Near;
        button.LayerDepth = 0.1f;
        button.LayerId = SpriteLayerId.UI;

        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) }
        .Build<Label>(instanceResolver);

        label.Name = "OptionsLabel";
        label.Text.Append(GlobalResources.Options);

        // The dialog is built before the click handler so the lambda can capture it; it is added
        // to the menu's children ahead of the options button.
        var dialog = OptionsDialog(gameObject, instanceResolver, components);

        button.Click += (sender, e) => 
        {
            dialog.Visible = true;
            dialog.Enabled = true; 
        };

        components.Add(button);
        components.Add(label);
        button.Children.Add(label);
        gameObject.Children.Add(button);
    }
    /// <summary>
    /// Adds a button built from a bare ButtonTemplate, with no skin or click sound, placed at x =
    /// -100, whose only added input gesture is the gamepad Back button.
    /// </summary>
    private void DefaultElementForXbox([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> components)
    {
        var button = new ButtonTemplate().Build<Button>(instanceResolver);

        button.Name = "StartOrContinueButton";
        button.Position = new Vector2(-100, 0);
        button.LayerDepth = 0.1f;
        button.LayerId = SpriteLayerId.UI;
        button.InputGestures.Add(new GamepadKeyGesture(Microsoft.Xna.Framework.Input.Buttons.Back));

        button.Click += OnBackButtonClick;

        components.Add(button);
        gameObject.Children.Add(button);
       
    }

    /// <summary>
    /// Back presses are forwarded to the host through RaiseUpdated; what happens next depends on
    /// whoever handles that on the host.
    /// </summary>
    private void OnBackButtonClick(object sender, EventArgs e)
    {
        Host().RaiseUpdated();
    }
}
