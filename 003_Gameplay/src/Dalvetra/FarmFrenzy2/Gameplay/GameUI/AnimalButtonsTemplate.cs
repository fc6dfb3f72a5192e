using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
    /// <summary>
    /// Builds the bar of <see cref="AnimalButtons"/> along the top left of the screen: one button
    /// with the animal's icon and price for each animal, enabled while the animal can be bought.
    /// </summary>
    public class AnimalButtonsTemplate : GameObjectTemplate<Control>
    {
        private static readonly Vector2 ButtonSize = new Vector2(60, 58);

        [NotNull]
        public AnimalButtons AnimalButtons { get; set; }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Control gameObject, IInstanceResolver instanceResolver)
        {
            var disposables = new List<IDisposable>();
            var animalButtons = this.AnimalButtons;
            var canBuyConverters = new CanBuyConverterFactory(animalButtons.Pricelist, animalButtons.AvailableAnimals, animalButtons);
            var priceLabelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Default_bold")) };

            // A button is made for every animal of ButtonOrder, including those the level does not
            // offer. Those buttons stay disabled, because CanBuy needs the animal to be available.
            for (var index = 0; index < AnimalButtons.ButtonOrder.Count; index++)
            {
                // Declared inside the loop, so each Click handler below captures its own animal,
                // not the last one.
                var animalType = AnimalButtons.ButtonOrder[index];

                var button = new ButtonTemplate
                {
                    Skin = new SpriteSheetSkin(GetIconFileName(animalType), (int)ButtonSize.X, (int)ButtonSize.Y),
                    ClickSound = "Sounds/UI/button_push"
                }.Build<Button>(instanceResolver);
                button.Name = animalType.ToString();
                // Buttons sit side by side from the left edge. For example, the Cow at index 2
                // starts at x = 2 * 60 = 120.
                button.Position = new Vector2(index * ButtonSize.X, 0f);
                button.LayerId = SpriteLayerId.UI;
                button.LayerDepth = 0.1f;
                // Buy's result is dropped; a refused buy leaves the button as it was.
                button.Click += (sender, e) => animalButtons.Buy(animalType);

                // Each button gets its own converter. It goes into the returned disposables, so it
                // is let go together with the button.
                var canBuyConverter = canBuyConverters.CreateCanBuyConverter(animalType);
                button.SetBinding(Control.EnabledProperty, canBuyConverter, CanBuyConverter.CanBuyProperty);
                disposables.Add(canBuyConverter);

                var priceLabel = priceLabelTemplate.Build<Label>(instanceResolver);
                priceLabel.Name = animalType + "Price";
                // The price text is written once at build time. A later change to the price list
                // is not shown.
                priceLabel.Text.Append(animalButtons.Pricelist[animalType].ToString(CultureInfo.CurrentCulture));
                priceLabel.Color = Color.Yellow;
                // The top margin puts the label 16 px above the button's bottom edge: 58 - 16 =
                // 42.
                priceLabel.Margin = new Thickness(0f, ButtonSize.Y - 16f, 0f, 0f);
                priceLabel.HorizontalAlignment = Alignment.Center;

                disposables.Add(button);
                disposables.Add(priceLabel);
                button.Children.Add(priceLabel);
                gameObject.Children.Add(button);
            }

            return disposables;
        }

        /// <summary>
        /// The icon sheets are named after the animal, as the catalog names those of the producing
        /// animals: "icon_chicken", "icon_cat".
        /// </summary>
        [NotNull]
        private static string GetIconFileName(AnimalType animalType)
        {
            return animalType.IsProducingAnimalType()
                ? AnimalCatalog.GetProducingProperties(animalType).IconFileName
                : "icon_" + animalType.ToString().ToLowerInvariant();
        }
    }
}
