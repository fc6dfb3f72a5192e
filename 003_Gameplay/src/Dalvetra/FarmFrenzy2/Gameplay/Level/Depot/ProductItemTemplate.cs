/*
 * Builds one row of the depot's product list as a tree of UI controls for a single ProductItem.
 * BuildGameObject sizes the row and then calls helpers in a fixed order. Each helper builds its
 * controls from templates through the instance resolver, attaches them to the row or to a nested
 * canvas or button, and records them in one shared disposables list that is returned. The quantity
 * label is bound to the item so it follows changes, while the price is written only once. The One
 * and All buttons forward their clicks to the item's dispatch methods.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
    /// <summary>
    /// Template whose build result is a Control holding the icon, quantity, price, dividers and
    /// dispatch buttons for one product.
    /// </summary>
    public class ProductItemTemplate : GameObjectTemplate<Control>
    {
        /// <summary>
        /// Must be assigned before building, because the helpers read its ProductType, bind to its
        /// Quantity and call its dispatch methods; a null value throws during the build.
        /// </summary>
        public ProductItem ProductItem { get; set; }

        /// <summary>
        /// Returns the list the helpers fill with every control and converter they create; a new
        /// list is returned, never null.
        /// </summary>
        [NotNull]
        protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
        {
            List<IDisposable> disposables = new List<IDisposable>();

            // Children are placed by margin offsets inside this 417 by 50 area, such as the icon
            // at 15, quantity at 75, price at 150, divider at 217, One at 258 and All at 337.
            gameObject.Size = new Microsoft.Xna.Framework.Vector2(417f, 50f);

            // Children are appended to the row in this call order, so the horizontal line's
            // background canvas ends up as the row's last child.
            BuildProductTypeButton(gameObject, instanceResolver, disposables);
            BuildProductQuntity(gameObject, instanceResolver, disposables);
            BuildVerticalLine(gameObject, instanceResolver, disposables);
            BuildButtonGroup(gameObject, instanceResolver, disposables);
            BuildHorizontalLine(gameObject, instanceResolver, disposables);

            return disposables;
        }

        /// <summary>
        /// Divider between the price and the buttons: a 32 by 32 canvas drawn from the dialog
        /// elements sprite sheet.
        /// </summary>
        private static void BuildVerticalLine(Control control, IInstanceResolver instanceResolver, List<IDisposable> disposables)
        {
            CanvasTemplate canvasTemplate = new CanvasTemplate();
            canvasTemplate.Skin = new SpriteSheetSkin(CYVEREX.Framework.Res.SpriteSheets.DialogElements);

            Canvas canvas = canvasTemplate.Build<Canvas>(instanceResolver);
            canvas.Margin = new CYVEREX.Framework.UI.Thickness(217, 7);
            canvas.Size = new Microsoft.Xna.Framework.Vector2(32, 32);
            disposables.Add(canvas);

            control.Children.Add(canvas);
        }

        /// <summary>
        /// The line has no position of its own; it sits inside an unskinned background canvas that
        /// is aligned to the row's bottom.
        /// </summary>
        private static void BuildHorizontalLine(Control control, IInstanceResolver instanceResolver, List<IDisposable> disposables)
        {
            CanvasTemplate backgroundTemplate = new CanvasTemplate();

            Canvas background = backgroundTemplate.Build<Canvas>(instanceResolver);
            background.VerticalAlignment = Alignment.Bottom;
            background.Name = "ProductItemTemplate.BuildHorizontalLine()";
            disposables.Add(background);

            control.Children.Add(background);

            // The visible 290 by 2 line is a child of the background, not of the row, so it is
            // placed through the background's alignment.
            CanvasTemplate canvasTemplate = new CanvasTemplate();
            canvasTemplate.Skin = new SpriteSheetSkin(CYVEREX.Framework.Res.SpriteSheets.DialogElements);

            Canvas canvas = canvasTemplate.Build<Canvas>(instanceResolver);
            canvas.Name = "ProductItemTemplate.BuildHorizontalLine().SpriteSheetSkin(YF.Framework.Res.SpriteSheets.DialogElements)";
            canvas.Size = new Microsoft.Xna.Framework.Vector2(290, 2);
            disposables.Add(canvas);

            background.Children.Add(canvas);
        }

        /// <summary>
        /// Product icon, taken from frame "0_button_0" of the product's own sprite sheet, which
        /// comes from its description.
        /// </summary>
        private void BuildProductTypeButton(Control control, IInstanceResolver instanceResolver, List<IDisposable> disposables)
        {
            ButtonTemplate buttonTemplate = new ButtonTemplate();
            buttonTemplate.Skin = new SpriteSheetSkin(Dalvetra.FarmFrenzy2.Gameplay.Products.ProductDescriptions.GetProductProperties(ProductItem.ProductType).SpriteSheetFileName, "0_button_0");

            Button button = buttonTemplate.Build<Button>(instanceResolver);
            // Disabled, and no click handler is attached, so it only shows the product.
            button.Enabled = false;
            button.Size = new Microsoft.Xna.Framework.Vector2(32, 27);
            button.Margin = new CYVEREX.Framework.UI.Thickness(15, 3);
            disposables.Add(button);

            control.Children.Add(button);
        }

        /// <summary>
        /// Builds two labels with the same font: a live quantity and a fixed unit cost.
        /// </summary>
        private void BuildProductQuntity(Control control, IInstanceResolver instanceResolver, List<IDisposable> disposables)
        {
            LabelTemplate quntityTemplate = new LabelTemplate();
            quntityTemplate.Skin = new FontSkin(CYVEREX.Framework.Res.Fonts.Font010);

            Label quntity = quntityTemplate.Build<Label>(instanceResolver);
            quntity.Margin = new CYVEREX.Framework.UI.Thickness(75, 10);
            // The converter is added to disposables along with the label, so it is released
            // together with the binding it serves.
            ValueToStringConverter<int> quntityConverter = new ValueToStringConverter<int>(ProductCountToString);
            // Binds the label's text to ProductItem's Quantity through ProductCountToString, so a
            // quantity of 3 is shown as " / 3".
            DependencyObjectExtensions.SetBinding<int, ObservableStringBuilder>(quntity, Label.TextProperty, ProductItem, ProductItem.QuantityProperty, quntityConverter);
            disposables.Add(quntityConverter);
            disposables.Add(quntity);

            control.Children.Add(quntity);

            LabelTemplate priceTemplate = new LabelTemplate();
            priceTemplate.Skin = new FontSkin(CYVEREX.Framework.Res.Fonts.Font010);

            Label price = priceTemplate.Build<Label>(instanceResolver);
            price.Margin = new CYVEREX.Framework.UI.Thickness(150, 10);
            // Written once with invariant culture, so a cost of 1500 shows as "1500" with no group
            // separator; later changes to the cost are not shown.
            price.Text.Append(Dalvetra.FarmFrenzy2.Gameplay.Products.ProductDescriptions.GetProductProperties(ProductItem.ProductType).Cost.ToString(CultureInfo.InvariantCulture));
            disposables.Add(price);

            control.Children.Add(price);
        }

        /// <summary>
        /// Builds the One and All buttons with the same 79, 44 dialog skin and click sound, each
        /// holding a localized text label as its child.
        /// </summary>
        private void BuildButtonGroup(Control gameObject, IInstanceResolver instanceResolver, List<IDisposable> list)
        {
            ButtonTemplate onbuttonTemplate = new ButtonTemplate();
            onbuttonTemplate.Skin = new SpriteSheetSkin(CYVEREX.Framework.Res.SpriteSheets.DialogElements, 79, 44);
            onbuttonTemplate.ClickSound = CYVEREX.Framework.Res.Sounds.click;
            Button oneButton = onbuttonTemplate.Build<Button>(instanceResolver);
            oneButton.Margin = new CYVEREX.Framework.UI.Thickness(258, 3);
            oneButton.VerticalAlignment = Alignment.Middle;
            oneButton.HorizontalAlignment = Alignment.Middle;
            oneButton.AllowDragClick = false;
            oneButton.AllowDownIfDown = false;
            oneButton.Click += OneButtonClick;

            LabelTemplate labelOneButtonTemplate = new LabelTemplate();
            labelOneButtonTemplate.Skin = new FontSkin(LocalizationHelper.Localize(CYVEREX.Framework.Res.Fonts.Font008));

            Label labelOne = labelOneButtonTemplate.Build<Label>(instanceResolver);
            labelOne.Text.Append(GlobalResources.One);
            list.Add(labelOne);

            // Each label is added to the list before its button, and the button is added to the
            // row only after it has its label.
            oneButton.Children.Add(labelOne);
            list.Add(oneButton);

            gameObject.Children.Add(oneButton);

            ButtonTemplate allbuttonTemplate = new ButtonTemplate();
            allbuttonTemplate.Skin = new SpriteSheetSkin(CYVEREX.Framework.Res.SpriteSheets.DialogElements, 79, 44);
            allbuttonTemplate.ClickSound = CYVEREX.Framework.Res.Sounds.click;
            Button allButton = allbuttonTemplate.Build<Button>(instanceResolver);
            allButton.Margin = new CYVEREX.Framework.UI.Thickness(337, 3);
            allButton.VerticalAlignment = Alignment.Middle;
            allButton.HorizontalAlignment = Alignment.Middle;
            allButton.AllowDragClick = false;
            allButton.AllowDownIfDown = false;
            allButton.Click += AllButtonClick;

            // Reuses the One label's template, so both labels share the same localized font skin.
            Label labelAll = labelOneButtonTemplate.Build<Label>(instanceResolver);
            labelAll.Text.Append(GlobalResources.All);
            list.Add(labelAll);

            allButton.Children.Add(labelAll);
            list.Add(allButton);

            gameObject.Children.Add(allButton);
        }

        /// <summary>
        /// Dispatches a single unit of this row's product.
        /// </summary>
        private void OneButtonClick(object sender, EventArgs e)
        {
            ProductItem.DispatchOne();
        }

        /// <summary>
        /// Dispatches the item's whole quantity through DispatchAll.
        /// </summary>
        private void AllButtonClick(object sender, EventArgs e)
        {
            ProductItem.DispatchAll();
        }

        /// <summary>
        /// Converter callback that appends the separator and then the count to the builder it is
        /// given.
        /// </summary>
        private static void ProductCountToString(ObservableStringBuilder builder, int count)
        {
            builder.Append(" / ");
            builder.Append(count);
        }
    }
}
