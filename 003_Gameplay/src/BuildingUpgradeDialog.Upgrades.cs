using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

/// <summary>
/// The shop: one cell for each building the player has or has met on the open levels, with the
/// building's level and a button that buys its next level for the bank's money.
/// </summary>
internal sealed partial class BuildingUpgradeDialog
{
	private static readonly Vector2 CellSize = new Vector2(140f, 95f);

	/// <summary>
	/// Gets the sprite sheet that shows the building at the level; its icon state is
	/// GlobalResources.BuildingIconPlaceholder.
	/// </summary>
	[NotNull]
	public static string GetBuildingIcon(UpgradeableBuildingType buildingType, int level)
	{
		return GetLevelProperties(buildingType, level).SpriteFileName + level;
	}

	/// <summary>
	/// Gets what the next level after the given one costs: the upgrade price of that level. A
	/// building at its top level has nothing left to buy. Example: a well at level 1 costs the
	/// upgrade price of well level 2.
	/// </summary>
	public static int GetUpgradeCost(int level, UpgradeableBuildingType buildingType)
	{
		if (level >= buildingType.GetMaximumLevel())
		{
			return 0;
		}

		return GetLevelProperties(buildingType, level + 1).UpgradePrice;
	}

	public void SetGameData([CanBeNull] GameData gameData)
	{
		this._gameData = gameData;
	}

	public void SetMapModel([CanBeNull] MapModel mapModel)
	{
		this._mapModel = mapModel;
	}

	[NotNull]
	private static BuildingPropertiesBase GetLevelProperties(UpgradeableBuildingType buildingType, int level)
	{
		switch (buildingType)
		{
			case UpgradeableBuildingType.Well:
				return BuildingProperties.WellProperties[level];
			case UpgradeableBuildingType.Storehouse:
				return BuildingProperties.StorehouseProperties[level];
			case UpgradeableBuildingType.Car:
				return BuildingProperties.CarProperties[level];
			case UpgradeableBuildingType.Airplane:
				return BuildingProperties.AirplaneProperties[level];
			case UpgradeableBuildingType.Cage:
				return BuildingProperties.CageProperties[level];
			default:
				return BuildingProperties.ProducingBuildingProperties[buildingType.ConvertToProducingBuildingType()][level];
		}
	}

	/// <summary>
	/// Lists the buildings of the shop: those the player has upgrade levels for, and the producing
	/// buildings that stand on the open levels of the map.
	/// </summary>
	private void RefreshUpgradeLevels()
	{
		var upgradeLevels = this._gameData.PlayerData.BuildingUpgradeLevels.ToList();
		foreach (var level in this._mapModel.CurrentAvailableLevels)
		{
			foreach (var site in level.Buildings)
			{
				foreach (var buildingType in new[] { site.BuildingType, site.SecondaryBuildingType })
				{
					// The producing types come first in UpgradeableBuildingType, in the same order.
					var upgradeableType = (UpgradeableBuildingType)buildingType;
					if (!upgradeLevels.Any(upgradeLevel => upgradeLevel.BuildingType == upgradeableType))
					{
						upgradeLevels.Add(new BuildingUpgradeLevel { BuildingType = upgradeableType, Level = 0 });
					}
				}
			}
		}

		this._upgradeLevels.Clear();
		this._upgradeLevels.AddRange(upgradeLevels);
	}

	private void BuildUpgradeControls([NotNull] Dialog dialog, [NotNull] IInstanceResolver instanceResolver, [NotNull] List<IDisposable> result)
	{
		var context = new BuildDialogContext
		{
			achievementTracker = instanceResolver.Resolve<AchievementTracker>(),
			dialog = dialog,
			resolver = instanceResolver,
			disposables = result,
			gameData = this._gameData
		};

		var background = new CanvasTemplate { Skin = new SpriteSheetSkin("ModalWindow/bg", 800, 480) }.Build<Canvas>(instanceResolver);
		background.Name = "ShopBackground";
		background.SkinSprite.Scale = new Vector2(800f, 480f);
		background.SkinSprite.Color = new Color(0f, 0f, 0f, 0.8f);
		background.Position = Vector2.Zero;
		background.LayerId = SpriteLayerId.Dialog;
		background.LayerDepth = 0f;
		dialog.Children.Add(background);
		result.Add(background);

		// OK, or Back, closes the shop.
		var okButton = new ButtonTemplate { Skin = new SpriteSheetSkin("dialogbutton", 150, 55), ClickSound = "button" }.Build<Button>(instanceResolver);
		okButton.Name = "ShopOk";
		okButton.Position = new Vector2(623f, 420f);
		okButton.LayerId = SpriteLayerId.Dialog;
		okButton.LayerDepth = 0.2f;
		okButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
		okButton.Click += (sender, e) => dialog.Close();
		background.Children.Add(okButton);
		result.Add(okButton);

		var labelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize("Default_bold")) };

		var okLabel = labelTemplate.Build<Label>(instanceResolver);
		okLabel.Text.Append(GlobalResources.OK);
		okLabel.HorizontalAlignment = Alignment.Center;
		okLabel.VerticalAlignment = Alignment.Center;
		result.Add(okLabel);
		okButton.Children.Add(okLabel);

		var bankLabel = labelTemplate.Build<Label>(instanceResolver);
		bankLabel.Name = "Bank";
		bankLabel.Position = new Vector2(39f, 5f);
		bankLabel.Color = Color.Gold;
		var bankConverter = new ValueToStringConverter<int>((builder, stars) => builder.Append(GlobalResources.Bank).Append(": ").Append(stars));
		bankLabel.SetBinding(Label.TextProperty, this._gameData.PlayerData, PlayerData.StarsCountProperty, bankConverter);
		result.Add(bankConverter);
		result.Add(bankLabel);
		background.Children.Add(bankLabel);

		foreach (var buildingPosition in BuildingPositions)
		{
			this.BuildBuildingCell(background, buildingPosition.Key, buildingPosition.Value, labelTemplate, context);
		}
	}

	private void BuildBuildingCell([NotNull] Control parent, UpgradeableBuildingType buildingType, Vector2 position, [NotNull] LabelTemplate labelTemplate, [NotNull] BuildDialogContext context)
	{
		var resolver = context.resolver;
		var result = context.disposables;

		var upgradeLevel = context.gameData.PlayerData.BuildingUpgradeLevels.FirstOrDefault(level => level.BuildingType == buildingType)
			?? new BuildingUpgradeLevel { BuildingType = buildingType, Level = 0 };
		var state = new BuildingUpgradeState
		{
			buildingType = buildingType,
			currentLevel = upgradeLevel.Level,
			gameData = context.gameData,
			upgradeValue = new ReactiveObject<UpgradeLevelViewModel, int>(new UpgradeLevelViewModel(upgradeLevel), "Level", viewModel => viewModel.Level, null)
		};
		result.Add(state.upgradeValue);

		var cell = new CanvasTemplate().Build<Canvas>(resolver);
		cell.Name = buildingType.ToString();
		cell.Position = position;
		cell.Size = CellSize;
		cell.LayerId = SpriteLayerId.Dialog;
		cell.LayerDepth = 0.1f;
		result.Add(cell);
		parent.Children.Add(cell);

		// The cell shows while the shop lists the building.
		var visibility = new BuildingVisibilityBinding { buildingType = buildingType, canvas = cell, owner = this };
		this._upgradeLevels.CollectionChanged += visibility.OnUpgradesChanged;
		visibility.OnUpgradesChanged(this._upgradeLevels, null);
		result.Add(new ActionDisposable(() => this._upgradeLevels.CollectionChanged -= visibility.OnUpgradesChanged));

		var icon = new CanvasTemplate { Skin = new SpriteSheetSkin(GetBuildingIcon(buildingType, upgradeLevel.Level), GlobalResources.BuildingIconPlaceholder) }.Build<Canvas>(resolver);
		icon.Name = "Icon";
		icon.Margin = new Thickness(0f, 20f, 0f, 0f);
		icon.Size = new Vector2(70f, 70f);
		result.Add(icon);
		cell.Children.Add(icon);

		var nameLabel = labelTemplate.Build<Label>(resolver);
		nameLabel.Name = "Name";
		nameLabel.Text.Append(GlobalResources.ResourceManager.GetString(buildingType.ToString(), GlobalResources.Culture) ?? string.Empty);
		nameLabel.MaxSize = new Vector2(CellSize.X, float.NaN);
		result.Add(nameLabel);
		cell.Children.Add(nameLabel);

		// The level as the player counts it, one-based, over the top level.
		var levelLabel = labelTemplate.Build<Label>(resolver);
		levelLabel.Name = "Level";
		levelLabel.Margin = new Thickness(75f, 20f, 0f, 0f);
		var maximumLevel = buildingType.GetMaximumLevel();
		var levelConverter = new ValueToStringConverter<int>((builder, level) => builder.Append(level + 1).Append('/').Append(maximumLevel + 1));
		levelLabel.SetBinding(Label.TextProperty, state.upgradeValue, ReactiveObject<UpgradeLevelViewModel, int>.ValueProperty, levelConverter);
		result.Add(levelConverter);
		result.Add(levelLabel);
		cell.Children.Add(levelLabel);

		var upgradeButton = new ButtonTemplate { Skin = new SpriteSheetSkin("Buildings/Buttons/Misc/buttonUpgrade"), ClickSound = "Sounds/UI/button_push" }.Build<Button>(resolver);
		upgradeButton.Name = "Upgrade";
		upgradeButton.Margin = new Thickness(75f, 40f, 0f, 0f);
		// The button is there while a level is left to buy, and takes taps while the bank covers it.
		upgradeButton.SetBinding(Control.VisibilityProperty, state.upgradeValue, ReactiveObject<UpgradeLevelViewModel, int>.ValueProperty, (int level) => level < maximumLevel);
		var stars = context.gameData.PlayerData.GetDependencyPropertyValue(PlayerData.StarsCountProperty);
		PropertyValueChangedCallback<int> updateEnabled = (oldValue, newValue) => upgradeButton.Enabled = state.CanAfford(stars.Value);
		stars.AddValueChangedCallback(updateEnabled);
		state.upgradeValue.GetDependencyPropertyValue(ReactiveObject<UpgradeLevelViewModel, int>.ValueProperty).AddValueChangedCallback(updateEnabled);
		updateEnabled(0, 0);
		result.Add(new ActionDisposable(() => stars.RemoveValueChangedCallback(updateEnabled)));
		upgradeButton.Click += state.OnUpgradeClicked;
		upgradeButton.Click += (sender, e) => context.achievementTracker.VerifyShopAchievements();
		result.Add(upgradeButton);
		cell.Children.Add(upgradeButton);

		var costLabel = labelTemplate.Build<Label>(resolver);
		costLabel.Name = "Cost";
		costLabel.Color = Color.Gold;
		var costConverter = new ValueToStringConverter<int>(state.AppendCost);
		costLabel.SetBinding(Label.TextProperty, state.upgradeValue, ReactiveObject<UpgradeLevelViewModel, int>.ValueProperty, costConverter);
		costLabel.SetBinding(Control.VisibilityProperty, upgradeButton, Control.VisibilityProperty);
		result.Add(costConverter);
		result.Add(costLabel);
		upgradeButton.Children.Add(costLabel);
	}

	private sealed partial class UpgradeLevelViewModel
	{
		/// <summary>
		/// Gets or sets the level of the building; a change is announced as "Level".
		/// </summary>
		public int Level
		{
			get
			{
				return this._upgradeLevel.Level;
			}

			set
			{
				this._upgradeLevel.Level = value;
				NotifyPropertyChanged("Level");
			}
		}

		[NotNull]
		public BuildingUpgradeLevel ToBuildingUpgradeLevel()
		{
			return this._upgradeLevel;
		}
	}

	private sealed partial class BuildingUpgradeState
	{
		internal sealed partial class UpgradeStepContext
		{
			public bool IsSameBuilding([NotNull] BuildingUpgradeLevel level)
			{
				return level.BuildingType == this.state.buildingType;
			}
		}
	}
}
