/*
 * Builds a modal dialog listing the building upgrades a level requires. A half-transparent black
 * button covers the screen and cancels the dialog, and a skinned panel on top of it holds a
 * tap-to-continue label and a vertical list with one popup per required building. The panel's
 * height is scaled to the number of list items. Every control built here is added to the returned
 * list so it can be disposed at unload. LevelDescription and GameData must be set before
 * BuildGameObject runs, because the list comes from the level's RequiredBuildings and each item's
 * tick comes from the player's owned upgrade levels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Localization;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Map.Shop
{
    /// <summary>
    /// Represents a template of the <see cref="Dialog"/> object that shows
    /// the building upgrades required by the level.
    /// </summary>
    public class RequiredShopItemDialogTemplate :
      GameObjectTemplate<Dialog>
    {
        #region Fields
        private LevelDescription levelDescription;
        private GameData gameData;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the level description.
        /// </summary>
        /// <value>The level description.</value>
        public LevelDescription LevelDescription
        {
            get { return this.levelDescription; }
            set { this.levelDescription = value; }
        }

        /// <summary>
        /// Gets or sets the game data.
        /// </summary>
        /// <value>The game data.</value>
        public GameData GameData
        {
            get { return this.gameData; }
            set { this.gameData = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// When implemented in derived classes, builds the instance of the game object.
        /// </summary>
        /// <param name="gameObject">The game object instance that should be initialized.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <returns>Objects that should be disposed at the unload time.</returns>
        [SuppressMessage("Microsoft.Maintainability",
                         "CA1506:AvoidExcessiveClassCoupling",
                         Justification = "As designed.")]
        [SuppressMessage("Microsoft.Reliability",
                         "CA2000:Dispose objects before losing scope",
                         Justification = "Will be disposed later.")]
        protected override IEnumerable<IDisposable> BuildGameObject(Dialog gameObject, IInstanceResolver instanceResolver)
        {
            // Collects every control built below, including those built by AddTapToContinue and
            // AddShopItem, so the caller can dispose them at unload time.
            List<IDisposable> result = new List<IDisposable>();

            var blackBackgroundTemplate = new ButtonTemplate()
                                           {
                                               Skin = new SpriteSheetSkin(GlobalResources.TransparentTexture, 800, 480)
                                           };
            var blackBackground = blackBackgroundTemplate.Build(instanceResolver);
            blackBackground.Name = "DialogFade";
            // Scaling the transparent sprite to 800x480 and tinting it black at 0.5 alpha
            // stretches the backdrop across the screen, dimming everything beneath the dialog.
            blackBackground.SkinSprite.Scale = new Vector2(800f, 480f);
            blackBackground.SkinSprite.Color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            blackBackground.LayerDepth = 0.0f;
            blackBackground.Position = new Vector2(0f, 0f);
            blackBackground.LayerId = SpriteLayerId.Dialog;
            // The backdrop is a button, so a click anywhere on it, including outside the panel,
            // cancels the whole dialog.
            blackBackground.Click += (o, e) => gameObject.Cancel();
            // Registers the gamepad Back key press as an input gesture of the same backdrop
            // button.
            blackBackground.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
            blackBackground.VerticalAlignment = Alignment.Near;
            blackBackground.HorizontalAlignment = Alignment.Near;

            gameObject.Children.Add(blackBackground);
            result.Add(blackBackground);

            var dialog = new CanvasTemplate
                         {
                             Skin = new SpriteSheetSkin(GlobalResources.RequiredAddonsDialogSkin, 400, 240)
                         }.Build<Canvas>(instanceResolver);
            dialog.VerticalAlignment = Alignment.Center;
            dialog.HorizontalAlignment = Alignment.Near;
            result.Add(dialog);
            // The panel is a child of the backdrop rather than of the dialog itself, so it is
            // aligned inside the backdrop: centred vertically and flush to the left edge.
            blackBackground.Children.Add(dialog);

            // Adds the tap-to-continue label to the panel before the items list, so it comes first
            // in the panel's children.
            AddTapToContinue(dialog, instanceResolver, result);

            // The 80-unit bottom margin keeps the list clear of the bottom area of the panel.
            var itemsStackPanel = new VerticalStackPanel()
            {
                Margin = new Thickness(0, 0, 0, 80),
                HorizontalAlignment = Alignment.Near
            };
            // Counts the required buildings while they are added, because the panel height below
            // depends on that count.
            int itemsCount = 0;
            foreach (var bu in this.LevelDescription.RequiredBuildings)
            {
                AddShopItem(instanceResolver, result, itemsStackPanel, bu, gameData);
                ++itemsCount;
            }

            // The first item takes 220 units and each extra item adds 125, so one item gives 220
            // and three items give 220 + 2 * 125 = 470. An empty list gives 220 - 125 = 95.
            int dialogHeight = 220 + 125 * (itemsCount - 1);
            // The vertical scale is the computed height divided by 61, for example 220 / 61 ≈ 3.61
            // for one item. The horizontal scale is fixed at 800 / 118 ≈ 6.78.
            dialog.Scale = new Vector2(800f/118f, (float)dialogHeight/61);
            result.Add(itemsStackPanel);
            dialog.Children.Add(itemsStackPanel);

            return result;
        }

        /// <summary>
        /// Builds one popup for a required upgrade and adds it to the given parent. The popup holds
        /// a level label, a localized building name, the building icon and, if the player already
        /// has this exact upgrade, a tick. Every control is recorded in result.
        /// </summary>
        private static void AddShopItem([NotNull] IInstanceResolver instanceResolver,
                                        [NotNull] ICollection<IDisposable> result,
                                        [NotNull] GameObject gameObject,
                                        [NotNull] Buildings.BuildingUpgradeLevel bu,
                                        [NotNull] GameData gameData)
        {
            var itemNamePopupTemplate = new CanvasTemplate
                              {
                                  Skin = new SpriteSheetSkin(GlobalResources.ShopItemNamePopup, 360, 120)
                              };
            var itemNamePopup = itemNamePopupTemplate.Build<Canvas>(instanceResolver);
            itemNamePopup.Margin = new Thickness(0, 0, 0, 10);
            gameObject.Children.Add(itemNamePopup);

            var itemNameTextTemplate = new LabelTemplate()
                                   {
                                       Skin = new FontSkin(LocalizationHelper.Localize(GlobalResources.ShopItemNamePopupFont))
                                   };
            var gameLevelNameText = itemNameTextTemplate.Build<Label>(instanceResolver);
            // Level is shown one-based after a "#", so an upgrade with Level 0 is labelled with
            // "#1".
            gameLevelNameText.Text.Append(
                GlobalResources.DefaultGameLevel + @"#" + (bu.Level + 1).ToString(CultureInfo.InvariantCulture));
            gameLevelNameText.Margin = new Thickness(130, 60, 0, 0);
            itemNamePopup.Children.Add(gameLevelNameText);
            result.Add(itemNamePopup);
            result.Add(gameLevelNameText);

            // Reuses the same label template, so the building name gets the same localized font as
            // the level label.
            var buildingTypeText = itemNameTextTemplate.Build<Label>(instanceResolver);
            // Looks up the display name using the building type's enum name as the resource key. A
            // missing key yields an empty label instead of null.
            buildingTypeText.Text.Append(GlobalResources.ResourceManager.GetString(bu.BuildingType.ToString(),
                                                                                   GlobalResources.Culture) ??
                                         string.Empty);
            buildingTypeText.Margin = new Thickness(130, 10, 0, 0);
            // Caps the label's width at 220 so long building names stay within the popup.
            buildingTypeText.MaxSize = new Vector2(220, float.NaN);
            result.Add(buildingTypeText);
            itemNamePopup.Children.Add(buildingTypeText);

            var buildingIconTemplate = new CanvasTemplate()
                           {
                               Skin = new SpriteSheetSkin(BuildingUpgradeDialog.GetBuildingIcon(bu.BuildingType, bu.Level),
                                                          GlobalResources.BuildingIconPlaceholder)
                           };
            var buildingIcon = buildingIconTemplate.Build<Canvas>(instanceResolver);
            buildingIcon.Margin = new Thickness(60, 20, 0, 0);
            itemNamePopup.Children.Add(buildingIcon);
            result.Add(buildingIcon);

            // Both the type and the level must match an entry the player owns, so owning a
            // different level of the same building shows no tick.
            if (gameData.PlayerData.BuildingUpgradeLevels.Any(bul => bul.BuildingType == bu.BuildingType && bul.Level == bu.Level))
            {
                var tickTemplate = new CanvasTemplate
                                  {
                                      Skin = new SpriteSheetSkin(GlobalResources.DefaultTick)
                                  };
                var tick = tickTemplate.Build<Canvas>(instanceResolver);
                tick.Margin = new Thickness(15, 40, 0, 0);
                // The tick is drawn at 1.5 times its sprite size near the popup's left edge.
                tick.Scale = new Vector2(1.5f, 1.5f);
                itemNamePopup.Children.Add(tick);
                result.Add(tick);
            }
        }

        /// <summary>
        /// Adds a gold label using the localized TapToClose font, with the text from
        /// GlobalResources.TapToContinue and a 10-unit bottom margin. The label is both parented to
        /// the dialog and recorded for disposal.
        /// </summary>
        private static void AddTapToContinue([NotNull] GameObject dialog,
                                             [NotNull] IInstanceResolver instanceResolver,
                                             [NotNull] ICollection<IDisposable> result)
        {
            var tapToContinueTemplate = new LabelTemplate()
                                        {
                                            Skin = new FontSkin(LocalizationHelper.Localize(TextResources.TapToClose))
                                        };
            var tapToContinue = tapToContinueTemplate.Build<Label>(instanceResolver);
            tapToContinue.Margin = new Thickness(0f, 0f, 0f, 10f);
            tapToContinue.Color = Color.Gold;
            tapToContinue.Text.Append(GlobalResources.TapToContinue);
            result.Add(tapToContinue);
            dialog.Children.Add(tapToContinue);
        }
        #endregion
    }
}
