/*
 * Builds the dialog that shows a level's goals and what they pay. BuildGameObject first calls
 * BuildContent, which adds a dimmed full-screen button that closes the dialog, a window canvas on
 * top of it, the title, the tap-to-continue line and two caption blocks, and returns that window.
 * BuildTexts then places the prize, gold and silver amounts and times on the window. A loop adds
 * one amount label and one icon sprite per goal, in rows 56 pixels apart. Each created object goes
 * into a single list, which BuildGameObject returns as the dialog's removable children.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

/// <summary>
/// Represents the template of the level goals dialog.
/// </summary>
internal sealed class LevelGoalsDialog : GameObjectTemplate<Dialog>
{
    /// <summary>
    /// Gets or sets the used level goals.
    /// </summary>
    public LevelGoals ActiveGoals { get; set; }

    /// <summary>
    /// Builds the additional content of the specified instance of <see cref="LevelGoalsDialog"/>.
    /// </summary>
    /// <param name="levelFailedDialog">The specified instance of <see cref="LevelGoalsDialog"/>.</param>
    /// <param name="instanceResolver">The instance resolver to resolve dependencies.</param>
    /// <returns>The collection of removable children of the specified instance of <see cref="LevelGoalsDialog"/>.</returns>
    [SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "to do")]
    protected override IEnumerable<System.IDisposable> BuildGameObject(Dialog levelFailedDialog, IInstanceResolver instanceResolver)
    {
        // Shared by every helper below, so each object built anywhere in the dialog ends up in the
        // one returned collection.
        var children = new List<System.IDisposable>();
        // Must run first, because the window canvas it returns is the parent for every label and
        // sprite added afterwards.
        var canvas = BuildContent(levelFailedDialog, instanceResolver, children);
        // ActiveGoals must be assigned before the dialog is built, since both this call and the
        // loop below read it directly.
        BuildTexts(instanceResolver, children, canvas, ActiveGoals);
        // One template is reused to build every goal-row label.
        var textTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Fonts/Arial Rounded MT Bold/Regular")) };
        var contentService = instanceResolver.Resolve<IContentService>();
        // Row index: each goal moves its label and icon down by 56 pixels.
        var i = 0;
        foreach (var goal in ActiveGoals.Goals)
        {
            var textAmount = textTemplate.Build<Label>(instanceResolver);
            // The amount is turned into money text first, and that result is then rendered with
            // the invariant culture.
            textAmount.Text.Append(MoneyToStringConverter.ConvertMoneyAmountToString(goal.Amount).ToString(CultureInfo.InvariantCulture));
            textAmount.Scale = new Vector2(1.5f, 1.5f);
            // Centres the label on x = 325, using the width scaled by 1.5 by hand. For example,
            // TextSize.X = 40 gives 325 - 30 = 295, and row i = 2 sits at y = 143 + 112 = 255.
            textAmount.Position = new Vector2(325 - (1.5f * textAmount.TextSize.X / 2), 143 + (56 * i));
            canvas.Children.Add(textAmount);
            children.Add(textAmount);

            // GoalIconName is used both as the sprite-sheet asset name and as the name of the
            // state to show from that sheet.
            var spriteSheet = contentService.Load<SpriteSheet>(goal.GoalIconName);
            var previewSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
            // Enumerable.First throws InvalidOperationException if the sheet has no state with
            // that name, which aborts the whole build.
            previewSprite.CurrentState = System.Linq.Enumerable.First(previewSprite.States, state => state.Name == goal.GoalIconName);

            previewSprite.LayerId = SpriteLayerId.Dialog;
            previewSprite.LayerDepth = 1f;
            // Centres the icon on x = 230 from its frame width times its horizontal scale. For
            // example, FrameWidth 48 at scale 1 gives x = 206.
            var x = 230 - (previewSprite.CurrentState.FrameWidth * previewSprite.CurrentState.Scale.X / 2);
            previewSprite.Position = new Vector2(x, 142 + (56 * i));
            // The sprite is attached as a functionality rather than a child control, so this
            // binding makes it show and hide together with the canvas.
            previewSprite.SetBinding(Drawable.VisibilityProperty, canvas, Control.ActualVisibilityProperty);
            canvas.Functionalities.Add(previewSprite);
            children.Add(previewSprite);
            i++;
        }

        // Holds the background, window, every caption and label, and each icon sprite.
        return children;
    }

    /// <summary>
    /// Builds the prize and time texts of <see cref="LevelGoalsDialog"/>.
    /// </summary>
    /// <param name="instanceResolver">The instance resolver to resolve dependencies.</param>
    /// <param name="children">The collection of removable children.</param>
    /// <param name="canvas">The canvas.</param>
    /// <param name="levelGoals">The level goals to show.</param>
    private static void BuildTexts([NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<System.IDisposable> children, [NotNull] GameObject canvas, [NotNull] LevelGoals levelGoals)
    {
        // One label template serves all five texts below.
        var textTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Fonts/Arial Rounded MT Bold/Regular")) };

        var textAmount = textTemplate.Build<Label>(instanceResolver);
        // The base prize is centred on x = 465 at scale 1.5, in the same way as the goal rows.
        textAmount.Text.Append(MoneyToStringConverter.ConvertMoneyAmountToString(levelGoals.GetPrize()).ToString(CultureInfo.InvariantCulture));
        textAmount.Scale = new Vector2(1.5f, 1.5f);
        textAmount.Position = new Vector2(465 - (1.5f * textAmount.TextSize.X / 2), 145);
        canvas.Children.Add(textAmount);
        children.Add(textAmount);

        var textTimeMoney = textTemplate.Build<Label>(instanceResolver);
        // The gold prize is centred on x = 575 and tinted yellow below.
        textTimeMoney.Text.Append(MoneyToStringConverter.ConvertMoneyAmountToString(levelGoals.GetGoldPrize()).ToString(CultureInfo.InvariantCulture));
        textTimeMoney.Scale = new Vector2(1.5f, 1.5f);
        textTimeMoney.Position = new Vector2(575 - (1.5f * textTimeMoney.TextSize.X / 2), 188);
        textTimeMoney.Color = new Color(255, 240, 0);
        canvas.Children.Add(textTimeMoney);
        children.Add(textTimeMoney);

        var textTimeRemained = textTemplate.Build<Label>(instanceResolver);
        // Only the Minutes and Seconds parts are shown, so any hours are dropped. A 90-second time
        // prints "01:30", while 1:05:30 prints "05:30".
        textTimeRemained.Text.Append(string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", levelGoals.GetGoldTime().Minutes, levelGoals.GetGoldTime().Seconds));
        textTimeRemained.Scale = new Vector2(1.2f, 1.2f);
        // The time labels use scale 1.2, so their centring uses 1.2 rather than 1.5.
        textTimeRemained.Position = new Vector2(465 - (1.2f * textTimeRemained.TextSize.X / 2), 230);
        canvas.Children.Add(textTimeRemained);
        children.Add(textTimeRemained);

        var textStickerMoney = textTemplate.Build<Label>(instanceResolver);
        // The silver prize uses the same x = 575 centring as the gold prize, but in the default
        // colour.
        textStickerMoney.Text.Append(MoneyToStringConverter.ConvertMoneyAmountToString(levelGoals.GetSilverPrize()).ToString(CultureInfo.InvariantCulture));
        textStickerMoney.Scale = new Vector2(1.5f, 1.5f);
        textStickerMoney.Position = new Vector2(575 - (1.5f * textStickerMoney.TextSize.X / 2), 270);
        canvas.Children.Add(textStickerMoney);
        children.Add(textStickerMoney);

        var textStickerTime = textTemplate.Build<Label>(instanceResolver);
        // Formatted like the gold time, so the same rule of dropping hours applies.
        textStickerTime.Text.Append(string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", levelGoals.GetSilverTime().Minutes, levelGoals.GetSilverTime().Seconds));
        textStickerTime.Scale = new Vector2(1.2f, 1.2f);
        textStickerTime.Position = new Vector2(465 - (1.2f * textStickerTime.TextSize.X / 2), 315);
        canvas.Children.Add(textStickerTime);
        children.Add(textStickerTime);
    }

    /// <summary>
    /// Builds the background, the window and the captions of <see cref="LevelGoalsDialog"/>.
    /// </summary>
    /// <param name="dialog">The dialog to fill.</param>
    /// <param name="instanceResolver">The instance resolver to resolve dependencies.</param>
    /// <param name="children">The collection of removable children.</param>
    /// <returns>The canvas of the window.</returns>
    [NotNull]
    private static Canvas BuildContent([NotNull] Dialog dialog, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<System.IDisposable> children)
    {
        // The background is a button so that a click anywhere on it can close the dialog.
        var backgroundTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144775627), 800, 480) };

        var background = backgroundTemplate.Build(instanceResolver);
        background.Name = StringTable.GetString(-144775678);
        // Stretched to 800 by 480 and drawn half-transparent black, so whatever lies behind the
        // dialog shows through dimmed.
        background.SkinSprite.Scale = new Vector2(800, 480);
        background.SkinSprite.Color = new Color(0f, 0f, 0f, 0.5f);
        background.LayerDepth = 0f;
        background.LayerId = SpriteLayerId.Dialog;
        // Any click on the background, including one on the window it contains, closes the dialog.
        background.Click += (sender, args) => dialog.Close();
        // Registers the gamepad Back key as an input gesture of the background button.
        background.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
        // Only the background goes directly into the dialog; the window and everything on it hang
        // beneath it.
        dialog.Children.Add(background);
        children.Add(background);

        var windowTemplate = new CanvasTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144773488)) };

        var window = windowTemplate.Build<Canvas>(instanceResolver);
        window.Name = StringTable.GetString(-144773382);
        // The window is offset by (140, 20), and the coordinates used in the other methods are
        // positions inside this window.
        window.Position = new Vector2(140, 20);
        // A depth of 0.1 over the background's 0 keeps the window in front of the dimming layer on
        // the same dialog layer.
        window.LayerDepth = 0.1f;
        window.LayerId = SpriteLayerId.Dialog;
        background.Children.Add(window);
        children.Add(window);

        // A 380 by 100 box centred near the bottom of the window holds the tap-to-continue text.
        var tapCanvas = new Canvas
        {
            Size = new Vector2(380, 100),
            HorizontalAlignment = Alignment.Centre,
            VerticalAlignment = Alignment.Centre,
            Position = new Vector2(200, 365)
        };
        window.Children.Add(tapCanvas);
        children.Add(tapCanvas);

        var tapTextTemplate = new StaticTextTemplate
        {
            Skin = new FontSkin(LocalizationHelper.Localize("Fonts/Arial Rounded MT Bold/Regular")),
            Text = GlobalResources.TapToContinue,
            Width = 380
        };

        // The static text is built with a width of 380 so that it fills the box and can be centred
        // inside it.
        var tapStack = tapTextTemplate.Build(instanceResolver);
        tapStack.HorizontalAlignment = Alignment.Centre;
        tapCanvas.Children.Add(tapStack);
        children.Add(tapStack);

        var titleTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Fonts/Arial Rounded MT Bold/Regular")) };

        var title = titleTemplate.Build<Label>(instanceResolver);
        title.Text.Append(GlobalResources.Goals);
        title.Scale = new Vector2(1.5f, 1.5f);
        // Centred on x = 400 at scale 1.5, with a maximum width of 120 set next.
        title.Position = new Vector2(400 - (1.5f * title.TextSize.X / 2), 25);
        title.MaxSize = new Vector2(120, float.NaN);
        window.Children.Add(title);
        children.Add(title);

        // Adds the two caption blocks above the reward columns. The window returned next becomes
        // the canvas for BuildTexts and the goal rows.
        BuildStarExterior(instanceResolver, children, window);
        BuildStarsExterior(instanceResolver, children, window);
        return window;
    }

    /// <summary>
    /// Builds the stars interface of <see cref="LevelGoalsDialog"/>.
    /// </summary>
    /// <param name="instanceResolver">The instance resolver to resolve dependencies.</param>
    /// <param name="children">The collection of removable children.</param>
    /// <param name="canvas">The canvas.</param>
    private static void BuildStarsExterior([NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<System.IDisposable> children, [NotNull] Canvas canvas)
    {
        // The template has no skin, so the canvas acts only as a layout box.
        var warningCanvasTemplate = new CanvasTemplate();

        var totalStarsCanvas = warningCanvasTemplate.Build(instanceResolver);
        // A 200 by 40 box at (390, 85), with its content aligned to the bottom.
        totalStarsCanvas.Position = new Vector2(390, 85);
        totalStarsCanvas.Size = new Vector2(200, 40);
        totalStarsCanvas.VerticalAlignment = Alignment.End;
        totalStarsCanvas.HorizontalAlignment = Alignment.Centre;

        var textTemplate = new StaticTextTemplate
        {
            Skin = new FontSkin(LocalizationHelper.Localize("Fonts/Arial Rounded MT Bold/Regular")),
            Text = GlobalResources.ForCompleting,
            Width = 250
        };

        // Builds the completion caption with a width of 250 and centres it in the box.
        var starsStack = textTemplate.Build(instanceResolver);
        starsStack.Gap = -10;
        starsStack.HorizontalAlignment = Alignment.Centre;
        totalStarsCanvas.Children.Add(starsStack);

        canvas.Children.Add(totalStarsCanvas);
        // Both the text and its box are recorded so that both appear in the returned children.
        children.Add(starsStack);
        children.Add(totalStarsCanvas);
    }

    /// <summary>
    /// Builds the stars interface of <see cref="LevelGoalsDialog"/>.
    /// </summary>
    /// <param name="instanceResolver">The instance resolver to resolve dependencies.</param>
    /// <param name="children">The collection of removable children.</param>
    /// <param name="canvas">The canvas.</param>
    private static void BuildStarExterior([NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<System.IDisposable> children, [NotNull] Canvas canvas)
    {
        // Another unskinned layout canvas, this one for the caption over the goal column.
        var warningCanvasTemplate = new CanvasTemplate();

        var starsCanvas = warningCanvasTemplate.Build(instanceResolver);
        // A 150 by 40 box at (195, 85), to the left of the completion caption.
        starsCanvas.Position = new Vector2(195, 85);
        starsCanvas.Size = new Vector2(150, 40);
        starsCanvas.VerticalAlignment = Alignment.End;
        starsCanvas.HorizontalAlignment = Alignment.Centre;

        var textTemplate = new StaticTextTemplate
        {
            Skin = new FontSkin(LocalizationHelper.Localize("Fonts/Arial Rounded MT Bold/Regular")),
            Text = GlobalResources.Collect,
            Width = 150
        };

        // The collect caption is built with a width of 150 so that it wraps within its box.
        var starsStack = textTemplate.Build(instanceResolver);
        // The same -10 gap as the other caption keeps their line spacing alike.
        starsStack.Gap = -10;
        starsStack.HorizontalAlignment = Alignment.Centre;
        starsCanvas.Children.Add(starsStack);

        canvas.Children.Add(starsCanvas);
        // The text and its box are both recorded so that both appear in the returned children.
        children.Add(starsStack);
        children.Add(starsCanvas);
    }
}
