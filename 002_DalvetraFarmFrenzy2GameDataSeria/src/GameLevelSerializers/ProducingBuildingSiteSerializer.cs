/*
 * Converts a producing building site, the place where a production building stands, to and from a
 * binary stream. Plain fields such as the building type, built flag, level and place are written
 * directly, enums as their 4-byte numbers. Optional parts, the built and secondary building types,
 * the primary and secondary buildings and the two upgrade levels, each get a one-byte presence
 * flag before their data. Buildings go through ProducingBuildingSerializer and upgrade levels
 * through BuildingUpgradeLevelSerializer. Deserialize reads in the same order as Serialize, and
 * the two must stay matched because no value is tagged.
 */
using System.IO;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class ProducingBuildingSiteSerializer
    {
        /// <summary>
        /// The order of the writes below defines the saved layout of a site, and the reader relies
        /// on every width and position being unchanged.
        /// </summary>
        public static void Serialize(ProducingBuildingSite producingBuildingSite, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((int)producingBuildingSite.BuildingType);
            binaryWriter.Write(producingBuildingSite.IsBuilt);
            // The built building type can be null, for example before anything is built, so it is
            // written as a flag and then the enum number when set.
            SerializeNullableProducingBuildingType(producingBuildingSite.BuiltBuildingType, binaryWriter);
            binaryWriter.Write(producingBuildingSite.Level);
            binaryWriter.Write((int)producingBuildingSite.Place);
            // The primary and secondary buildings are written in the same way, so a missing
            // secondary building costs one false byte.
            SerializeProducingBuilding(producingBuildingSite.PrimaryBuilding, binaryWriter);
            SerializeProducingBuilding(producingBuildingSite.SecondaryBuilding, binaryWriter);
            SerializeNullableProducingBuildingType(producingBuildingSite.SecondaryBuildingType, binaryWriter);
            // The secondary building's upgrade level is written before the site's own upgrade
            // level, and the reader takes them in that order.
            SerializeBuildingUpgradeLevel(producingBuildingSite.SecondaryBuildingUpgradeLevel, binaryWriter);
            SerializeBuildingUpgradeLevel(producingBuildingSite.UpgradeLevel, binaryWriter);
        }
        
        /// <summary>
        /// The site is created with its parameterless constructor and then filled property by
        /// property from the stream.
        /// </summary>
        public static ProducingBuildingSite Deserialize([NotNull] BinaryReader binaryReader)
        {
            var producingBuildingSite = new ProducingBuildingSite();
            producingBuildingSite.BuildingType = (ProducingBuildingType)binaryReader.ReadInt32();
            producingBuildingSite.IsBuilt = binaryReader.ReadBoolean();
            producingBuildingSite.BuiltBuildingType = DeserializeNullableProducingBuildingType(binaryReader);
            producingBuildingSite.Level = binaryReader.ReadInt32();
            producingBuildingSite.Place = (ProducingBuildingPlace)binaryReader.ReadInt32();
            producingBuildingSite.PrimaryBuilding = DeserializeProducingBuilding(binaryReader);
            producingBuildingSite.SecondaryBuilding = DeserializeProducingBuilding(binaryReader);
            producingBuildingSite.SecondaryBuildingType = DeserializeNullableProducingBuildingType(binaryReader);
            producingBuildingSite.SecondaryBuildingUpgradeLevel = DeserializeBuildingUpgradeLevel(binaryReader);
            producingBuildingSite.UpgradeLevel = DeserializeBuildingUpgradeLevel(binaryReader);
            return producingBuildingSite;
        }

        /// <summary>
        /// A null type writes only false; a set type writes true and then the enum as a 4-byte
        /// integer, 5 bytes in all.
        /// </summary>
        private static void SerializeNullableProducingBuildingType(ProducingBuildingType? value, BinaryWriter binaryWriter)
        {
            if (!value.HasValue)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            binaryWriter.Write((int)value.Value);
        }

        private static ProducingBuildingType? DeserializeNullableProducingBuildingType(BinaryReader binaryReader)
        {
            // The cast makes both branches bool-free nullable enums, so the null branch
            // type-checks; the int read is converted straight to the enum.
            return binaryReader.ReadBoolean() ? (ProducingBuildingType?)binaryReader.ReadInt32() : null;
        }

        /// <summary>
        /// A null building writes false and nothing more; otherwise true and the building's own
        /// serialized data follow.
        /// </summary>
        private static void SerializeProducingBuilding(ProducingBuilding producingBuilding, BinaryWriter binaryWriter)
        {
            if (producingBuilding == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            ProducingBuildingSerializer.Serialize(producingBuilding, binaryWriter);
        }

        private static ProducingBuilding DeserializeProducingBuilding(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? ProducingBuildingSerializer.Deserialize(binaryReader) : null;
        }

        /// <summary>
        /// The upgrade level is a nullable reference, so it follows the same pattern: a presence
        /// byte, then two integers from BuildingUpgradeLevelSerializer when present.
        /// </summary>
        private static void SerializeBuildingUpgradeLevel(BuildingUpgradeLevel buildingUpgradeLevel, BinaryWriter binaryWriter)
        {
            if (buildingUpgradeLevel == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            BuildingUpgradeLevelSerializer.Serialize(buildingUpgradeLevel, binaryWriter);
        }

        private static BuildingUpgradeLevel DeserializeBuildingUpgradeLevel(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? BuildingUpgradeLevelSerializer.Deserialize(binaryReader) : null;
        }
    }
}
