/*
 * Modal dialog listing building upgrades on an 800x480 canvas, with one tile per upgradeable
 * building at a fixed grid position. BuildGameObject builds the controls, refreshes the upgrade
 * list, then clears the game data and map model. Per-building state objects compute costs from the
 * current upgrade level. They deduct stars and record new levels when an upgrade is clicked. A
 * visibility binding shows a building's canvas only while the observable upgrade list holds an
 * entry for that building type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

internal sealed partial class BuildingUpgradeDialog : GameObjectTemplate<Dialog>
{
	/// <summary>
	/// There are 17 tiles in rows at y 40, 140, 240 and 340, with columns at x 39, 184, 330, 476
	/// and 623. The third row has no tile at x 330, and the fourth row has none at x 330 or 623.
	/// </summary>
	private static readonly Dictionary<UpgradeableBuildingType, Vector2> BuildingPositions = new Dictionary<UpgradeableBuildingType, Vector2>
	{
		{ UpgradeableBuildingType.DriedEggsHouse, new Vector2(39f, 40f) },
		{ UpgradeableBuildingType.CakeHouse, new Vector2(184f, 40f) },
		{ UpgradeableBuildingType.FlouryCakeHouse, new Vector2(330f, 40f) },
		{ UpgradeableBuildingType.MeatSirloinHouse, new Vector2(476f, 40f) },
		{ UpgradeableBuildingType.MeatBaconHouse, new Vector2(623f, 40f) },
		{ UpgradeableBuildingType.MeatPacketHouse, new Vector2(39f, 140f) },
		{ UpgradeableBuildingType.SourCreamHouse, new Vector2(184f, 140f) },
		{ UpgradeableBuildingType.ButterHouse, new Vector2(330f, 140f) },
		{ UpgradeableBuildingType.CheeseHouse, new Vector2(476f, 140f) },
		{ UpgradeableBuildingType.FanHouse, new Vector2(623f, 140f) },
		{ UpgradeableBuildingType.PlumedHatHouse, new Vector2(39f, 240f) },
		{ UpgradeableBuildingType.CarnivalDressHouse, new Vector2(184f, 240f) },
		{ UpgradeableBuildingType.Well, new Vector2(476f, 240f) },
		{ UpgradeableBuildingType.Storehouse, new Vector2(623f, 240f) },
		{ UpgradeableBuildingType.Car, new Vector2(39f, 340f) },
		{ UpgradeableBuildingType.Airplane, new Vector2(184f, 340f) },
		{ UpgradeableBuildingType.Cage, new Vector2(476f, 340f) }
	};

	/// <summary>
	/// This list is observed by BuildingVisibilityBinding, so changes to it update the tile
	/// visibility.
	/// </summary>
	private readonly ObservableCollection<BuildingUpgradeLevel> _upgradeLevels = new ObservableCollection<BuildingUpgradeLevel>();

	private GameData _gameData;

	private MapModel _mapModel;

	protected override IEnumerable<IDisposable> BuildGameObject(Dialog gameObject, IInstanceResolver instanceResolver)
	{
		var result = new List<IDisposable>();
		gameObject.Position = new Vector2(0f, 0f);
		gameObject.Size = new Vector2(800f, 480f);
		this.BuildUpgradeControls(gameObject, instanceResolver, result);
		// The list is refreshed after the controls exist, so their change handlers see the initial
		// contents.
		RefreshUpgradeLevels();
		this.SetGameData(null);
		this.SetMapModel(null);
		return result;
	}

	private sealed partial class UpgradeLevelViewModel : ObservableObject
	{
		private readonly BuildingUpgradeLevel _upgradeLevel;

		public UpgradeLevelViewModel([NotNull] BuildingUpgradeLevel upgradeLevel)
		{
			this._upgradeLevel = upgradeLevel;
		}
	}

	private sealed class DialogLauncher
	{
		public Dialog dialog;

		/// <summary>
		/// This is an event handler that opens the stored dialog modally with null arguments. Set
		/// dialog before subscribing the handler.
		/// </summary>
		public void ShowDialog(object sender, EventArgs e)
		{
			this.dialog.ShowModal(null, null);
		}
	}

	private sealed partial class BuildingUpgradeState
	{
		public int currentLevel;

		public ReactiveObject<UpgradeLevelViewModel, int> upgradeValue;

		public UpgradeableBuildingType buildingType;

		public GameData gameData;

		/// <summary>
		/// This is a strict comparison. With currentLevel 3, levels 0 to 2 are below and level 3 is
		/// not.
		/// </summary>
		public bool IsLevelBelowCurrent(int level)
		{
			return level < this.currentLevel;
		}

		public void AppendCost(ObservableStringBuilder builder, int value)
		{
			// The cost is computed from upgradeValue.Value and the building type. The value
			// parameter is not read.
			builder.Append(GetUpgradeCost(this.upgradeValue.Value, this.buildingType));
		}

		public bool CanAfford(int starsCount)
		{
			// Equality counts as affordable. With a cost of 5, a count of 5 returns true and a
			// count of 4 returns false.
			return starsCount >= GetUpgradeCost(this.upgradeValue.Value, this.buildingType);
		}

		public void OnUpgradeClicked(object sender, EventArgs e)
		{
			var context = new UpgradeStepContext();
			context.state = this;
			// Stars are deducted before the level is raised, so the price is the one for the level
			// shown when the button was clicked.
			this.gameData.PlayerData.StarsCount -= GetUpgradeCost(this.upgradeValue.Value, this.buildingType);
			context.level = this.upgradeValue.Target;
			var viewModel = context.level;
			// The view model's level is incremented in place.
			viewModel.Level = viewModel.Level + 1;
			// A record is added only for a non-negative level when no existing entry matches the
			// context's IsSameBuilding predicate. This keeps at most one added entry per matching
			// building.
			if (context.level.Level >= 0 && !this.gameData.PlayerData.BuildingUpgradeLevels.Any(context.IsSameBuilding))
			{
				this.gameData.PlayerData.BuildingUpgradeLevels.Add(context.level.ToBuildingUpgradeLevel());
			}
		}

		internal sealed partial class UpgradeStepContext
		{
			public BuildingUpgradeState state;

			public UpgradeLevelViewModel level;
		}
	}

	private sealed class BuildingVisibilityBinding
	{
		public UpgradeableBuildingType buildingType;

		public Canvas canvas;

		public BuildingUpgradeDialog owner;

		public bool MatchesBuildingType(BuildingUpgradeLevel level)
		{
			return level.BuildingType == this.buildingType;
		}

		/// <summary>
		/// The canvas is visible exactly when any entry in the owner's upgrade list has this
		/// building type. This is recomputed on every collection change, whatever its kind.
		/// </summary>
		public void OnUpgradesChanged(object sender, NotifyCollectionChangedEventArgs<BuildingUpgradeLevel> e)
		{
			this.canvas.Visibility = this.owner._upgradeLevels.Select(level => level.BuildingType).Contains(this.buildingType);
		}
	}

	private sealed class BuildDialogContext
	{
		public AchievementTracker achievementTracker;

		public Dialog dialog;

		public IInstanceResolver resolver;

		public ICollection<IDisposable> disposables;

		public GameData gameData;
	}

	private sealed class CountHolder
	{
		public int count;
	}

	private sealed class IndexHolder
	{
		public int index;
	}

	private sealed class PairCapture
	{
		public CountHolder counter;

		public int step;
	}

	private sealed class ValueHolder
	{
		public int value;
	}

	private sealed class NestedCapture
	{
		public ValueHolder inner;

		public int offset;
	}
}
