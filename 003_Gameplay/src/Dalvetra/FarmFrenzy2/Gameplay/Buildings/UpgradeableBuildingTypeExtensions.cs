/*
 * Maps upgradeable building types to their producing building types and to their top levels.
 * ConvertToProducingBuildingType translates the twelve production houses one to one and throws
 * ArgumentOutOfRangeException for anything else. IsProducingBuildingType returns true for the same
 * twelve, so it can be asked before converting. GetMaximumLevel gives the top level per type and
 * throws for types it does not list. The three switches must stay in step when a type is added.
 */
using System;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;

namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	public static class UpgradeableBuildingTypeExtensions
	{
		/// <summary>
		/// Each case returns the producing type of the same name. The exception message includes
		/// the unmapped value.
		/// </summary>
		public static ProducingBuildingType ConvertToProducingBuildingType(this UpgradeableBuildingType type)
		{
			switch (type)
			{
				case UpgradeableBuildingType.ButterHouse:
					return ProducingBuildingType.ButterHouse;
					
				case UpgradeableBuildingType.CakeHouse:
					return ProducingBuildingType.CakeHouse;
					
				case UpgradeableBuildingType.CarnivalDressHouse:
					return ProducingBuildingType.CarnivalDressHouse;
					
				case UpgradeableBuildingType.CheeseHouse:
					return ProducingBuildingType.CheeseHouse;
					
				case UpgradeableBuildingType.DriedEggsHouse:
					return ProducingBuildingType.DriedEggsHouse;
					
				case UpgradeableBuildingType.FanHouse:
					return ProducingBuildingType.FanHouse;
					
				case UpgradeableBuildingType.FlouryCakeHouse:
					return ProducingBuildingType.FlouryCakeHouse;
					
				case UpgradeableBuildingType.MeatBaconHouse:
					return ProducingBuildingType.MeatBaconHouse;
					
				case UpgradeableBuildingType.MeatPacketHouse:
					return ProducingBuildingType.MeatPacketHouse;
					
				case UpgradeableBuildingType.MeatSirloinHouse:
					return ProducingBuildingType.MeatSirloinHouse;
					
				case UpgradeableBuildingType.PlumedHatHouse:
					return ProducingBuildingType.PlumedHatHouse;
					
				case UpgradeableBuildingType.SourCreamHouse:
					return ProducingBuildingType.SourCreamHouse;
					
				default:
					string message = string.Format(CultureInfo.InvariantCulture, "Could not convert upgradeable building type {0} to producing building type", type);
					throw new ArgumentOutOfRangeException("UpgradeableBuildingTypeExtensions.ConvertToProducingBuildingType", message);
			}
		}
		
		/// <summary>
		/// The stacked case labels fall through to one return, so all twelve production houses
		/// answer true. Every other value, including Well and Storehouse, answers false.
		/// </summary>
		public static bool IsProducingBuildingType(this UpgradeableBuildingType type)
		{
			switch (type)
			{
			    case UpgradeableBuildingType.ButterHouse:

			    case UpgradeableBuildingType.CakeHouse:

			    case UpgradeableBuildingType.CarnivalDressHouse:

			    case UpgradeableBuildingType.CheeseHouse:

			    case UpgradeableBuildingType.DriedEggsHouse:

			    case UpgradeableBuildingType.FanHouse:

			    case UpgradeableBuildingType.FlouryCakeHouse:

			    case UpgradeableBuildingType.MeatBaconHouse:

			    case UpgradeableBuildingType.MeatPacketHouse:

			    case UpgradeableBuildingType.MeatSirloinHouse:

			    case UpgradeableBuildingType.PlumedHatHouse:

			    case UpgradeableBuildingType.SourCreamHouse:
					return true;
					
				default:
					return false;
			}
		}

		/// <summary>
		/// The production houses top out at 4, and Well, Storehouse, Car, Airplane and Cage at 3. A
		/// type in neither list throws rather than getting a default.
		/// </summary>
		public static int GetMaximumLevel(this UpgradeableBuildingType buildingType)
		{
			switch (buildingType)
			{
				case UpgradeableBuildingType.ButterHouse:
				case UpgradeableBuildingType.CakeHouse:
				case UpgradeableBuildingType.CarnivalDressHouse:
				case UpgradeableBuildingType.CheeseHouse:
				case UpgradeableBuildingType.DriedEggsHouse:
				case UpgradeableBuildingType.FanHouse:
				case UpgradeableBuildingType.FlouryCakeHouse:
				case UpgradeableBuildingType.MeatBaconHouse:
				case UpgradeableBuildingType.MeatPacketHouse:
				case UpgradeableBuildingType.MeatSirloinHouse:
				case UpgradeableBuildingType.PlumedHatHouse:
				case UpgradeableBuildingType.SourCreamHouse:
					return 4;
					
				case UpgradeableBuildingType.Well:
				case UpgradeableBuildingType.Storehouse:
				case UpgradeableBuildingType.Car:
				case UpgradeableBuildingType.Airplane:
				case UpgradeableBuildingType.Cage:
					return 3;
					
				default:
					throw new ArgumentOutOfRangeException("UpgradeableBuildingTypeExtensions.GetMaximumLevel");
			}
		}
	}
}
