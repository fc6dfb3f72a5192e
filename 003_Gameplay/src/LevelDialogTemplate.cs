using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

internal sealed partial class LevelDialogTemplate : CYVEREX.Framework.Templates.GameObjectTemplate<CYVEREX.Framework.UI.Controls.Dialog>
{
    private LevelDescription mLevel;

    public LevelDescription GetLevel()
    {
        return mLevel;
    }

    public void SetLevel(LevelDescription level)
    {
        mLevel = level;
    }

    #region Overrides of GameObjectTemplate

    /// <summary>
    /// Returns every control it creates, child before or after its parent, so the caller can
    /// dispose them all together.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
    protected override IEnumerable<IDisposable> BuildGameObject(CYVEREX.Framework.UI.Controls.Dialog dialog, CYVEREX.Framework.DependencyInjection.IInstanceResolver resolver)
    {
        var context = new DialogContext();
        context.Dialog = dialog;
        context.Template = this;
        var children = new List<IDisposable>();
        CYVEREX.Framework.UI.Templates.CanvasTemplate overlayTemplate;
        overlayTemplate = new CYVEREX.Framework.UI.Templates.CanvasTemplate();
        // A white sprite stretched to 800 by 480 and tinted black at alpha 0.5 dims the screen
        // behind the dialog.
        overlayTemplate.Skin = new CYVEREX.Framework.UI.Skins.SpriteSheetSkin("white", 800, 480);
        var overlay = overlayTemplate.Build(resolver);
        // Keep this name unchanged; the full-screen overlay is tagged with it, and the name by its
        // wording marks the layer that disables events beneath.
        overlay.Name = "DISABLEEVENTS";
        overlay.SkinSprite.Scale = new Microsoft.Xna.Framework.Vector2(800, 480);
        overlay.SkinSprite.Color = new Microsoft.Xna.Framework.Color(0f, 0f, 0f, 0.5f);
        overlay.LayerDepth = 0.5f;
        overlay.Position = new Microsoft.Xna.Framework.Vector2(0, 0);
        overlay.LayerId = SpriteLayerId.Dialog;
        overlay.VerticalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        overlay.HorizontalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        context.Dialog.Children.Add(overlay);
        children.Add(overlay);
        CYVEREX.Framework.UI.Templates.CanvasTemplate panelTemplate;
        panelTemplate = new CYVEREX.Framework.UI.Templates.CanvasTemplate();
        panelTemplate.Skin = new CYVEREX.Framework.UI.Skins.SpriteSheetSkin("dialog");
        var panel = panelTemplate.Build<CYVEREX.Framework.UI.Controls.Canvas>(resolver);
        panel.HorizontalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        children.Add(panel);
        // The panel sits inside the overlay, so the labels and buttons draw above the dimmed
        // layer.
        overlay.Children.Add(panel);
        CYVEREX.Framework.UI.Templates.LabelTemplate labelTemplate;
        labelTemplate = new CYVEREX.Framework.UI.Templates.LabelTemplate();

        // All labels below come from this one template and share this skin; only text, colour and
        // margin differ between them.
        labelTemplate.Skin = new CYVEREX.Framework.UI.Skins.FontSkin(LocalizationHelper.Localize("LavaBroken"));

        var levelNameLabel = labelTemplate.Build(resolver);
        // GetLevel must already return a level before the dialog is built, or reading NameId
        // fails.
        var levelName = GlobalResources.ResourceManager.GetString(GetLevel().NameId, GlobalResources.Culture);
        // A missing resource string leaves the label empty rather than passing null to Append.
        if (levelName == null)
        {
            levelName = string.Empty;
        }
        levelNameLabel.Text.Append(levelName);
        levelNameLabel.Color = GameColors.LabelOnDialogBackgroundColor;
        levelNameLabel.Margin = new CYVEREX.Framework.UI.Thickness(0, 20, 0, 0);
        panel.Children.Add(levelNameLabel);
        children.Add(levelNameLabel);
        var startGameLabel = labelTemplate.Build(resolver);
        startGameLabel.Text.Append(GlobalResources.DefaultStartGame);
        // The 80 offset sets the prompt below the level name, which sits 20 down.
        startGameLabel.Margin = new CYVEREX.Framework.UI.Thickness(0, 80, 0, 0);
        startGameLabel.Color = GameColors.LabelOnDialogBackgroundColor;
        panel.Children.Add(startGameLabel);
        children.Add(startGameLabel);
        CYVEREX.Framework.UI.Templates.ButtonTemplate buttonTemplate;
        buttonTemplate = new CYVEREX.Framework.UI.Templates.ButtonTemplate();
        buttonTemplate.Skin = new CYVEREX.Framework.UI.Skins.SpriteSheetSkin("dialogbutton", 150, 55);
        buttonTemplate.ClickSound = "button";
        var yesButton = buttonTemplate.Build(resolver);
        yesButton.HorizontalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        yesButton.VerticalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        // Yes at x 240 and No at x 410 leave a 20-pixel gap between the 150-wide buttons.
        yesButton.Position = new Microsoft.Xna.Framework.Vector2(240, 280);
        yesButton.Click += context.OnYesClick;
        panel.Children.Add(yesButton);
        children.Add(yesButton);
        var yesLabel = labelTemplate.Build(resolver);
        yesLabel.Text.Append(GlobalResources.Yes);
        yesButton.Children.Add(yesLabel);
        children.Add(yesLabel);
        var noButton = buttonTemplate.Build(resolver);
        noButton.Position = new Microsoft.Xna.Framework.Vector2(410, 280);
        noButton.HorizontalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        noButton.VerticalAlignment = CYVEREX.Framework.UI.Alignment.Center;
        // The gamepad Back button, on release, acts as a press of No, so backing out of the dialog
        // declines it.
        noButton.InputGestures.Add(new CYVEREX.Framework.Input.Gestures.GamepadKeyGesture(Microsoft.Xna.Framework.Input.Buttons.Back, CYVEREX.Framework.Input.Gestures.KeyGestureType.KeyUp));
        panel.Children.Add(noButton);
        children.Add(noButton);
        noButton.Click += context.OnNoClick;
        var noLabel = labelTemplate.Build(resolver);
        noLabel.Text.Append(GlobalResources.No);
        noButton.Children.Add(noLabel);
        children.Add(noLabel);
        return children;
    }

    #endregion

    private sealed partial class DialogContext
    {
        /// <summary>
        /// Holds the template and dialog so the Yes and No click handlers can reach both.
        /// </summary>
        public LevelDialogTemplate Template;
        public CYVEREX.Framework.UI.Controls.Dialog Dialog;
    }
}
