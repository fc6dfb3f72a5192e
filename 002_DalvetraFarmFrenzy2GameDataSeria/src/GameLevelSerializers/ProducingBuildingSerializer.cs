/*
 * Saves a ProducingBuilding's type, production counters, timers, level, construction state and
 * position to a binary stream, and rebuilds a new ProducingBuilding from it. Deserialize reads
 * exactly the sequence Serialize writes, with no markers between fields, so the two lists must
 * change together. Time spans and positions go through the shared TimeSpanSerializer and
 * Vector2Serializer helpers.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class ProducingBuildingSerializer
    {
        public static void Serialize(ProducingBuilding producingBuilding, [NotNull] BinaryWriter binaryWriter)
        {
            // The building type comes first as an Int32. The cast back accepts any number, so an
            // unknown value loads as an undefined ProducingBuildingType instead of raising an
            // error.
            binaryWriter.Write((Int32) producingBuilding.BuildingType);
            binaryWriter.Write(producingBuilding.ProducedProductsCount);
            // WorkingDuration must be read before IdleTime in the same order it is written here.
            // Both use the same encoding, so swapping them on one side would load the wrong values
            // without any error.
            SerializeTimeSpan(producingBuilding.WorkingDuration, binaryWriter);
            SerializeTimeSpan(producingBuilding.IdleTime, binaryWriter);
            binaryWriter.Write(producingBuilding.ExpedientProductionCount);
            // CurrentLevel is read back with ReadInt32 and CurrentProgress with ReadSingle, so
            // these writes must produce an Int32 and a 4-byte float.
            binaryWriter.Write(producingBuilding.CurrentLevel);
            binaryWriter.Write(producingBuilding.CurrentProgress);
            binaryWriter.Write(producingBuilding.IsBuilt);
            SerializeVector2(producingBuilding.Position, binaryWriter);
            // State is the last field, stored as its Int32 value and cast back to BuildingState
            // without a range check.
            binaryWriter.Write((Int32) producingBuilding.State);
        }

        public static ProducingBuilding Deserialize([NotNull] BinaryReader binaryReader)
        {
            var producingBuilding = new ProducingBuilding();
            producingBuilding.BuildingType = (ProducingBuildingType) binaryReader.ReadInt32();
            producingBuilding.ProducedProductsCount = binaryReader.ReadInt32();
            producingBuilding.WorkingDuration = DeserializeTimeSpan(binaryReader);
            producingBuilding.IdleTime = DeserializeTimeSpan(binaryReader);
            producingBuilding.ExpedientProductionCount = binaryReader.ReadInt32();
            producingBuilding.CurrentLevel = binaryReader.ReadInt32();
            producingBuilding.CurrentProgress = binaryReader.ReadSingle();
            producingBuilding.IsBuilt = binaryReader.ReadBoolean();
            producingBuilding.Position = DeserializeVector2(binaryReader);
            producingBuilding.State = (BuildingState) binaryReader.ReadInt32();
            return producingBuilding;
        }

        private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }

        private static void SerializeVector2(Vector2 vector2, BinaryWriter binaryWriter)
        {
            Vector2Serializer.Serialize(vector2, binaryWriter);
        }

        private static Vector2 DeserializeVector2(BinaryReader binaryReader)
        {
            return Vector2Serializer.Deserialize(binaryReader);
        }
    }
}
