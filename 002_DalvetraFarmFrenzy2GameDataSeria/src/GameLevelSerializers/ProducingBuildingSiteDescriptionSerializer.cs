/*
 * Writes a building site description as building type, built flag, level, place and an optional
 * secondary building type, and reads these back into a new description in the same order. Both
 * enums are stored as Int32 values. The optional type is stored as a presence flag, followed by
 * its Int32 value only when it is set.
 */
using System.IO;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
	public static class ProducingBuildingSiteDescriptionSerializer
	{
		public static void Serialize(ProducingBuildingSiteDescription producingBuildingSiteDescription, [NotNull] BinaryWriter binaryWriter)
		{
			binaryWriter.Write((int)producingBuildingSiteDescription.BuildingType);
			binaryWriter.Write(producingBuildingSiteDescription.IsBuilt);
			binaryWriter.Write(producingBuildingSiteDescription.Level);
			binaryWriter.Write((int)producingBuildingSiteDescription.Place);
			SerializeNullableProducingBuildingType(producingBuildingSiteDescription.SecondaryBuildingType, binaryWriter);
		}

		public static ProducingBuildingSiteDescription Deserialize([NotNull] BinaryReader binaryReader)
		{
			ProducingBuildingSiteDescription producingBuildingSiteDescription = new ProducingBuildingSiteDescription();
			producingBuildingSiteDescription.BuildingType = (ProducingBuildingType)binaryReader.ReadInt32();
			producingBuildingSiteDescription.IsBuilt = binaryReader.ReadBoolean();
			producingBuildingSiteDescription.Level = binaryReader.ReadInt32();
			producingBuildingSiteDescription.Place = (ProducingBuildingPlace)binaryReader.ReadInt32();
			producingBuildingSiteDescription.SecondaryBuildingType = DeserializeNullableProducingBuildingType(binaryReader);
			return producingBuildingSiteDescription;
		}

		/// <summary>
		/// A site without a secondary type costs one false byte; one with it costs a true byte plus
		/// four bytes for the value, five in total.
		/// </summary>
		private static void SerializeNullableProducingBuildingType(ProducingBuildingType? value, BinaryWriter binaryWriter)
		{
			if (!value.HasValue)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			// HasValue was checked just above, so GetValueOrDefault returns the stored value here
			// and never the default.
			binaryWriter.Write((int)value.GetValueOrDefault());
		}

		private static ProducingBuildingType? DeserializeNullableProducingBuildingType(BinaryReader binaryReader)
		{
			// A false flag maps back to a null secondary type, so a site saved without one reads
			// back without one rather than getting the enum's zero value.
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var producingBuildingType = (ProducingBuildingType)binaryReader.ReadInt32();
			return producingBuildingType;
		}
	}
}
