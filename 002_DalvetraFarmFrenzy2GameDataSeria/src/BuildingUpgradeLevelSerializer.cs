/*
 * Writes a building upgrade level as two 4-byte integers, the building type's numeric value and
 * then the level, and reads them back in the same order into a new instance.
 */
using System.IO;

using Dalvetra.FarmFrenzy2.Gameplay.Buildings;

using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers
{
    public static class BuildingUpgradeLevelSerializer
    {
        public static void Serialize(BuildingUpgradeLevel buildingUpgradeLevel, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((int)buildingUpgradeLevel.BuildingType);
            binaryWriter.Write(buildingUpgradeLevel.Level);
        }

        public static BuildingUpgradeLevel Deserialize([NotNull] BinaryReader binaryReader)
        {
            var buildingUpgradeLevel = new BuildingUpgradeLevel();
            // The enum comes back from its stored number, so renumbering the enum's members
            // changes what existing saved data means.
            buildingUpgradeLevel.BuildingType = (UpgradeableBuildingType)binaryReader.ReadInt32();
            buildingUpgradeLevel.Level = binaryReader.ReadInt32();
            return buildingUpgradeLevel;
        }
    }
}
