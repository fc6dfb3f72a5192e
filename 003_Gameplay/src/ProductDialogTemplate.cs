/*
 * Builds a modal dialog with a title, a message, an optional row of product pack frames, and a
 * hint to tap to continue. BuildGameObject makes a dimming button that closes the dialog on a tap
 * or on gamepad Back, puts a 400x240 board inside it, and then calls BuildCaption.
 * BuildRecommended runs only when Products is not null, and BuildGameLogo runs last. Each control
 * goes into its parent's Children and into the returned disposable list. BuildCaption and
 * BuildRecommended read the properties, so they must be set before building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

internal sealed class ProductDialogTemplate : GameObjectTemplate<Dialog>
{
    private IEnumerable<ProductType> featureProducts;
    private string gameName;
    private string gameText;
    private ProductType recommendedProduct;

    public IEnumerable<ProductType> Products
    {
        get { return featureProducts; }
        set { featureProducts = value; }
    }

    /// <summary>
    /// Kept in the gameName field. BuildCaption shows it as the wrapped body text.
    /// </summary>
    public string Message
    {
        get { return gameName; }
        set { gameName = value; }
    }

    /// <summary>
    /// Kept in the gameText field. BuildCaption draws it with the Font28White skin.
    /// </summary>
    public string Title
    {
        get { return gameText; }
        set { gameText = value; }
    }

    /// <summary>
    /// BuildRecommended looks this product up whenever Products is not null, so it must have
    /// product properties even if it is not in Products.
    /// </summary>
    public ProductType SelectedProduct
    {
        get { return recommendedProduct; }
        set { recommendedProduct = value; }
    }

    protected override IEnumerable<IDisposable> BuildGameObject([NotNull] Dialog gameObject, [NotNull] IInstanceResolver instanceResolver)
    {
        var children = new List<IDisposable>();

        // Dimming
        var border = new ButtonTemplate { Skin = new SpriteSheetSkin("UIDummyBackground", 800, 480) }.Build(instanceResolver);
        border.Name = "btnDimming";
        border.SkinSprite.Scale = new Vector2(800, 480);
        border.SkinSprite.Color = new Color(0, 0, 0, 0.5f);
        border.LayerDepth = 0.5f;
        border.Position = new Vector2(0, 0);
        ((Control)border).LayerId = SpriteLayerId.Dialog;
        border.Click += (sender, e) => gameObject.Close();
        border.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
        border.VerticalAlignment = Alignment.Mid;
        border.HorizontalAlignment = Alignment.Mid;
        gameObject.Children.Add(border);
        children.Add(border);


        // No alignment is set here, so the board keeps the template's default placement inside the
        // dimming button.
        var dialogPanel = new CanvasTemplate { Skin = new SpriteSheetSkin("DialogBoard2", 400, 240) }.Build<Canvas>(instanceResolver);
        children.Add(dialogPanel);
        border.Children.Add(dialogPanel);

        BuildCaption(dialogPanel, instanceResolver, children);
        if (this.Products != null)
        {
            BuildRecommended(dialogPanel, instanceResolver, children);
        }
        BuildGameLogo(dialogPanel, instanceResolver, children);

        return children;
    }

    private static void BuildGameLogo([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> children)
    {
        var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")) }.Build<Label>(instanceResolver);
        label.Color = Color.Gold;
        label.Text.Append(GlobalResources.TapToContinue);
        // The left margin centres the label on the 400-wide board. TextSize is read after the text
        // has been appended, so it measures the real text. Text 160 wide gives a left margin of
        // 120, and the label spans 120 to 280. A top margin of 200 places it near the bottom of
        // the 240-high board.
        label.Margin = new Thickness(200 - label.TextSize.X / 2, 200, 0, 0);
        children.Add(label);
        gameObject.Children.Add(label);
    }

    /// <summary>
    /// Fills a 400x100 panel, 10 below the board's top. The title is capped at 380 wide. The
    /// message wraps at 380 and starts 50 down with 10 of side margin, so it sits under the title.
    /// The message label is added before the title.
    /// </summary>
    private void BuildCaption([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> children)
    {
        var panel = new CanvasTemplate().Build<Canvas>(instanceResolver);
        panel.Margin = new Thickness(0, 10, 0, 0);
        panel.Size = new Vector2(400, 100);
        panel.HorizontalAlignment = Alignment.Mid;

        var label1 = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font28White")) }.Build<Label>(instanceResolver);
        label1.Text.Append(Title);
        label1.Margin = new Thickness(0, 0, 0, 0);
        label1.MaxSize = new Vector2(380, float.NaN);

        var label = new StaticTextTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Font16White")), Text = Message, Width = 380f }.Build(instanceResolver);
        label.Margin = new Thickness(10, 50, 10, 0);
        label.HorizontalAlignment = Alignment.Mid;
        children.Add(label);
        panel.Children.Add(label);

        children.Add(label1);
        panel.Children.Add(label1);

        children.Add(panel);
        gameObject.Children.Add(panel);
    }

    /// <summary>
    /// Builds a 400x100 panel 120 below the board's top. It holds a PurchaseScreenElements
    /// background, one pack frame for each product, and the selected product's frame. The panel is
    /// attached to the board after all its children have been added.
    /// </summary>
    private void BuildRecommended(Canvas gameObject, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> children)
    {
        var productPanel = new CanvasTemplate().Build<Canvas>(instanceResolver);
        productPanel.Margin = new Thickness(0, 120, 0, 0);
        productPanel.Size = new Vector2(400, 100);

        var bk = new CanvasTemplate { Skin = new SpriteSheetSkin("PurchaseScreenElements") }.Build<Canvas>(instanceResolver);
        bk.Margin = new Thickness(200, 0);
        children.Add(bk);
        productPanel.Children.Add(bk);

        // Because i starts at 1, the left margins run 140, 80, 20, -40 and so on, moving 60
        // further left for each product. An empty sequence adds no frames.
        int i = 1;
        foreach (var featureProduct in Products)
        {
            var spriteSheetFileName = ProductDescriptions.GetProductProperties(featureProduct).SpriteSheetFileName;
            var f = new CanvasTemplate { Skin = new SpriteSheetSkin(spriteSheetFileName, "UIPackFrame") }.Build<Canvas>(instanceResolver);
            f.Margin = new Thickness(200 - i * 60, 0);
            i += 1;
            children.Add(f);
            productPanel.Children.Add(f);
        }

        // The selected frame goes at a margin of 250, to the right of the background at 200 and of
        // every product frame.
        var recommendedSpriteSheetFileName = ProductDescriptions.GetProductProperties(SelectedProduct).SpriteSheetFileName;

        var recommendedGraphical = new CanvasTemplate { Skin = new SpriteSheetSkin(recommendedSpriteSheetFileName, "UIPackFrame") }.Build<Canvas>(instanceResolver);
        recommendedGraphical.Margin = new Thickness(250, 0);
        children.Add(recommendedGraphical);
        productPanel.Children.Add(recommendedGraphical);

        children.Add(productPanel);
        gameObject.Children.Add(productPanel);
    }
}
