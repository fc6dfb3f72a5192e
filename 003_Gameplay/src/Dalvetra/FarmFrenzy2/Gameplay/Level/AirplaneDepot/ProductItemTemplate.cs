/*
 * Builds one 342 by 50 pixel row for a ProductItem: a product icon, a label with the single-unit
 * cost, and buttons that buy one, five or ten units. Each button's Enabled state comes from a
 * LambdaConverter bound to the item's Money amount, comparing it with the unit cost times the
 * button's count, and each click calls ProductItem.Dispatch with that count. ProductItem and its
 * Money must be set before building, because the cost, the icon and all three bindings read them.
 * Every control and converter created is collected in the returned list for the caller to dispose.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Dalvetra.FarmFrenzy2.Gameplay.Content;
    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Templates;
    using CYVEREX.Framework.UI;
    using CYVEREX.Framework.UI.Controls;
    using CYVEREX.Framework.UI.Skins;
    using CYVEREX.Framework.UI.Templates;

    /// <summary>
    /// Represent product item template.
    /// </summary>
    public class ProductItemTemplate : GameObjectTemplate<Control>
    {
        /// <summary>
        /// Gets or sets ProductItem.
        /// </summary>
        private ProductItem productItem;

        /// <summary>
        /// Gets or sets ProductItem.
        /// </summary>
        public ProductItem ProductItem
        {
            get { return this.productItem; }
            set { this.productItem = value; }
        }

        #region Protected methods
        /// <summary>
        /// Builds game object.
        /// </summary>
        /// <param name="gameObject">Game object.</param>
        /// <param name="instanceResolver">Instance resolver.</param>
        /// <returns>Objects to dispose after using.</returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
        {
            var disposableObjects = new List<IDisposable>();

            gameObject.Size = new Vector2(342f, 50f);

            // The icon skin uses the product's own sprite sheet from ProductDescriptions, with a
            // state name taken from StringTable.
            var imageTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(ProductDescriptions.GetProductProperties(this.ProductItem.ProductType).SpriteSheetFileName, StringTable.GetString(-144775505)) };

            var productIconCanvas = imageTemplate.Build<Button>(instanceResolver);
            // The icon is built as a Button only for its skin; it is disabled and gets no Click
            // handler, so it serves as a picture only.
            productIconCanvas.Enabled = false;
            // Centres the icon in a 60 by 50 area at the left of the row: a 40 by 40 frame at
            // scale 1 gives margins of (60 - 40) / 2 = 10 and (50 - 40) / 2 = 5.
            productIconCanvas.Margin = new Thickness((60f - (productIconCanvas.SkinSprite.CurrentState.Scale.X * productIconCanvas.SkinSprite.CurrentState.FrameWidth)) / 2, (50f - (productIconCanvas.SkinSprite.CurrentState.Scale.Y * productIconCanvas.SkinSprite.CurrentState.FrameHeight)) / 2, 0f, 0f);

            disposableObjects.Add(productIconCanvas);
            gameObject.Children.Add(productIconCanvas);

            // select one product button
            var oneProductPriceLabelTemplate = new LabelTemplate { Skin = new FontSkin(StringTable.GetString(-144777111)) };
            var oneProductPriceLabel = oneProductPriceLabelTemplate.Build<Label>(instanceResolver);
            oneProductPriceLabel.Margin = new Thickness(72, 10);
            // The unit cost is read once here and captured by all three converters below, so a
            // later change to the product's cost does not reach a row that is already built.
            var priceOne = ProductDescriptions.GetProductProperties(this.ProductItem.ProductType).Cost;
            // Invariant culture keeps the number free of culture-specific group separators.
            oneProductPriceLabel.Text.Append(priceOne.ToString(CultureInfo.InvariantCulture));
            disposableObjects.Add(oneProductPriceLabel);
            gameObject.Children.Add(oneProductPriceLabel);

            var oneProductButtonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 79, 44), ClickSound = StringTable.GetString(-144775260) };
            var oneProductButton = oneProductButtonTemplate.Build<Button>(instanceResolver);
            // The three buttons sit at left margins 110, 187 and 263, about 77 pixels apart, to
            // the right of the price label at 72.
            oneProductButton.Margin = new Thickness(110, 3);
            oneProductButton.VerticalAlignment = Alignment.Center;
            oneProductButton.HorizontalAlignment = Alignment.Center;
            oneProductButton.Click += this.HandleOneProductButtonClick;

            // Enabled is true only when the money amount is at least the unit cost: with a cost of
            // 20, an amount of 19 disables the button and 20 enables it.
            var oneProductButtonConverter1 = new LambdaConverter<int, bool>(money => money >= priceOne, null);
            // Binding the converter's input to Money.AmountProperty lets the button's Enabled
            // value follow changes of the amount, not just its value at build time.
            oneProductButtonConverter1.SetBinding(ValueConverterBase<int, bool>.InputValueProperty, this.ProductItem.Money, Money.AmountProperty);
            oneProductButton.SetBinding(Control.EnabledProperty, oneProductButtonConverter1, LambdaConverter<int, bool>.OutputValueProperty);
            // The converter is not a child control, so only this list ties it to the row's
            // disposal.
            disposableObjects.Add(oneProductButtonConverter1);

            var oneProductButtonCharLabelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) };
            var oneProductButtonCharLabel = oneProductButtonCharLabelTemplate.Build<Label>(instanceResolver);
            // The caption comes from GlobalResources.One, while the font skin name is passed
            // through LocalizationHelper.
            oneProductButtonCharLabel.Text.Append(GlobalResources.One);
            disposableObjects.Add(oneProductButtonCharLabel);
            oneProductButton.Children.Add(oneProductButtonCharLabel);

            disposableObjects.Add(oneProductButton);
            gameObject.Children.Add(oneProductButton);

            // select five products button
            var fiveProductButtonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 79, 44), ClickSound = StringTable.GetString(-144775260) };
            var fiveProductButton = fiveProductButtonTemplate.Build<Button>(instanceResolver);
            fiveProductButton.Margin = new Thickness(187, 3);
            fiveProductButton.VerticalAlignment = Alignment.Center;
            fiveProductButton.HorizontalAlignment = Alignment.Center;
            fiveProductButton.Click += this.HandleFiveProductsButtonClick;

            // Five units need five times the unit cost: with cost 20 and amount 150, the five
            // button is enabled (150 >= 100) while the ten button below stays disabled (150 <
            // 200).
            var fiveProductButtonConverter1 = new LambdaConverter<int, bool>(money => money >= priceOne * 5, null);
            fiveProductButtonConverter1.SetBinding(ValueConverterBase<int, bool>.InputValueProperty, this.ProductItem.Money, Money.AmountProperty);
            fiveProductButton.SetBinding(Control.EnabledProperty, fiveProductButtonConverter1, LambdaConverter<int, bool>.OutputValueProperty);
            disposableObjects.Add(fiveProductButtonConverter1);

            var fiveProductButtonCharLabelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) };
            var fiveProductButtonCharLabel = fiveProductButtonCharLabelTemplate.Build<Label>(instanceResolver);
            fiveProductButtonCharLabel.Text.Append(GlobalResources.Five);
            disposableObjects.Add(fiveProductButtonCharLabel);
            fiveProductButton.Children.Add(fiveProductButtonCharLabel);

            disposableObjects.Add(fiveProductButton);
            gameObject.Children.Add(fiveProductButton);

            // select ten products button
            var tenProductButtonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 79, 44), ClickSound = StringTable.GetString(-144775260) };
            var tenProductButton = tenProductButtonTemplate.Build<Button>(instanceResolver);
            tenProductButton.Margin = new Thickness(263, 3);
            tenProductButton.VerticalAlignment = Alignment.Center;
            tenProductButton.HorizontalAlignment = Alignment.Center;
            tenProductButton.Click += this.HandleTenProductsButtonClick;

            // Same rule as the other buttons, with a factor of ten.
            var tenProductButtonConverter1 = new LambdaConverter<int, bool>(money => money >= priceOne * 10, null);
            tenProductButtonConverter1.SetBinding(ValueConverterBase<int, bool>.InputValueProperty, this.ProductItem.Money, Money.AmountProperty);
            tenProductButton.SetBinding(Control.EnabledProperty, tenProductButtonConverter1, LambdaConverter<int, bool>.OutputValueProperty);
            disposableObjects.Add(tenProductButtonConverter1);

            var tenProductButtonCharLabelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) };
            var tenProductButtonCharLabel = tenProductButtonCharLabelTemplate.Build<Label>(instanceResolver);
            tenProductButtonCharLabel.Text.Append(GlobalResources.Ten);
            disposableObjects.Add(tenProductButtonCharLabel);
            tenProductButton.Children.Add(tenProductButtonCharLabel);

            disposableObjects.Add(tenProductButton);
            gameObject.Children.Add(tenProductButton);

            return disposableObjects;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Handles the one product button click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void HandleOneProductButtonClick(object sender, EventArgs e)
        {
            // Passes the count straight to Dispatch; only the Enabled binding relates the count to
            // the available money.
            this.ProductItem.Dispatch(1);
        }

        /// <summary>
        /// Handles the five products button click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void HandleFiveProductsButtonClick(object sender, EventArgs e)
        {
            // Five units per click, matching the factor in the five button's converter.
            this.ProductItem.Dispatch(5);
        }

        /// <summary>
        /// Handles the ten products button click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        private void HandleTenProductsButtonClick(object sender, EventArgs e)
        {
            // Ten units per click, matching the factor in the ten button's converter.
            this.ProductItem.Dispatch(10);
        }
        #endregion
    }
}
