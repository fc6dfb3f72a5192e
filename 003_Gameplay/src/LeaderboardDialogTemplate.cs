/*
 * Builds a modal dialog that shows the details of one leaderboard entry. BuildGameObject makes a
 * full-screen dimming button that closes the dialog, nests a 640x255 board inside it, and then
 * fills the board with BuildBody followed by BuildGameLogo. Each control is added to its parent's
 * Children and also to the shared list that BuildGameObject returns. Entry has to be assigned
 * before the dialog is built, because BuildBody reads its name, score, completed levels and total
 * game time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Leaderboard;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

internal sealed class LeaderboardDialogTemplate : GameObjectTemplate<Dialog>
{
    private LeaderboardEntry leaderboardEntry;

    /// <summary>
    /// The entry on display; BuildBody reads it only while the dialog is being built.
    /// </summary>
    public LeaderboardEntry Entry
    {
        get { return this.leaderboardEntry; }
        set { this.leaderboardEntry = value; }
    }

    protected override IEnumerable<IDisposable> BuildGameObject([NotNull] Dialog gameObject, [NotNull] IInstanceResolver instanceResolver)
    {
        var children = new List<IDisposable>();

        // Dimming
        var border = new ButtonTemplate { Skin = new SpriteSheetSkin("UIDummyBackground", 800, 480) }.Build(instanceResolver);
        border.Name = "btnDimming";
        border.SkinSprite.Scale = new Vector2(800, 480);
        // Black at half opacity, so the screen behind the dialog shows through dimmed.
        border.SkinSprite.Color = new Color(0, 0, 0, 0.5f);
        border.LayerDepth = 0.9f;
        border.Position = new Vector2(0, 0);
        ((Control)border).LayerId = SpriteLayerId.Dialog;
        // A tap anywhere or the Back key closes the dialog.
        border.Click += (sender, e) => gameObject.Close();
        border.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
        border.VerticalAlignment = Alignment.Mid;
        border.HorizontalAlignment = Alignment.Mid;
        // The dialog's hierarchy holds the border, and the returned list also carries it so it can
        // be disposed along with everything else.
        gameObject.Children.Add(border);
        children.Add(border);


        // The board is a child of the dimming button, so it draws on top of the dimmed layer. It
        // sits on the Min edge vertically and is centred horizontally.
        var dialogPanel = new CanvasTemplate { Skin = new SpriteSheetSkin("DialogBoard2", 640, 255) }.Build<Canvas>(instanceResolver);
        dialogPanel.VerticalAlignment = Alignment.Min;
        dialogPanel.HorizontalAlignment = Alignment.Mid;
        children.Add(dialogPanel);
        border.Children.Add(dialogPanel);

        // BuildBody runs first, so the body panel comes before the hint panel in the board's
        // Children.
        BuildBody(dialogPanel, instanceResolver, children);
        BuildGameLogo(dialogPanel, instanceResolver, children);
        return children;
    }

    /// <summary>
    /// Adds a 640x250 canvas on the board's Max vertical edge and puts a gold TapToContinue label
    /// in it. Only the label's width is capped, at 640, because its height is NaN.
    /// </summary>
    private static void BuildGameLogo([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> children)
    {
        var panel = new CanvasTemplate().Build<Canvas>(instanceResolver);
        panel.VerticalAlignment = Alignment.Max;
        panel.HorizontalAlignment = Alignment.Mid;
        panel.Size = new Vector2(640, 250);
        children.Add(panel);
        gameObject.Children.Add(panel);
        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")) }.Build<Label>(instanceResolver);
        label.Color = Color.Gold;
        label.Text.Append(GlobalResources.TapToContinue);
        label.MaxSize = new Vector2(640, float.NaN);
        children.Add(label);
        panel.Children.Add(label);
    }

    /// <summary>
    /// Builds a centred 600x120 panel that holds four lines, each 600 wide. The gamer name sits at
    /// the top, and the score, levels and time lines use top margins of 120, 160 and 200, so they
    /// are spaced 40 apart. NaN on the other margin sides leaves those sides unset.
    /// </summary>
    private void BuildBody([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> children)
    {
        var panel = new CanvasTemplate().Build<Canvas>(instanceResolver);
        panel.Margin = new Thickness(float.NaN, 10, float.NaN, float.NaN);
        panel.Size = new Vector2(600, 120);
        panel.HorizontalAlignment = Alignment.Mid;
        panel.VerticalAlignment = Alignment.Mid;

        var label1 = new StaticTextTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")), Text = this.Entry.GamerName, Width = 600f }.Build(instanceResolver);
        label1.HorizontalAlignment = Alignment.Mid;
        children.Add(label1);
        panel.Children.Add(label1);

        // The text is the localized GamerScore caption, then ": ", then the score as text. A score
        // of 1500 gives that caption followed by ": 1500". This line alone uses the highlight
        // colour.
        var label2 = new StaticTextTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")), Text = GlobalResources.GamerScore + ": " + this.Entry.Score.ToString(CultureInfo.CurrentCulture), Width = 600f, Color = GameColors.HighlightLabelColor }.Build(instanceResolver);
        label2.HorizontalAlignment = Alignment.Mid;
        label2.Margin = new Thickness(float.NaN, 120, float.NaN, float.NaN);
        children.Add(label2);
        panel.Children.Add(label2);

        var label4 = new StaticTextTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")), Text = GlobalResources.GamerLevels + ": " + this.Entry.LevelsComplete.ToString(CultureInfo.CurrentCulture), Width = 600f }.Build(instanceResolver);
        label4.HorizontalAlignment = Alignment.Mid;
        label4.Margin = new Thickness(float.NaN, 160, float.NaN, float.NaN);
        children.Add(label4);
        panel.Children.Add(label4);

        // LeaderboardEntryTemplate.ConvertTime turns the total game time into display text.
        var label3 = new StaticTextTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")), Text = GlobalResources.GamerTimeInGame + ": " + LeaderboardEntryTemplate.ConvertTime(this.Entry.TotalGameTime), Width = 600f }.Build(instanceResolver);
        label3.HorizontalAlignment = Alignment.Mid;
        label3.Margin = new Thickness(float.NaN, 200, float.NaN, float.NaN);
        children.Add(label3);
        panel.Children.Add(label3);

        // The panel joins the list after its labels and is attached to the board last.
        children.Add(panel);
        gameObject.Children.Add(panel);
    }
}
