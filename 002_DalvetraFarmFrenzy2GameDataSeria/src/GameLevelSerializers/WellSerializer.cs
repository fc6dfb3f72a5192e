/*
 * Saves a well's refill timer and building state to a binary stream and builds a new Well from the
 * same sequence. The refill time comes first through TimeSpanSerializer. Then come level,
 * progress, built flag, position and state, in the same order StorehouseSerializer uses for those
 * fields.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Buildings;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class WellSerializer
    {
        public static void Serialize(Well well, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeTimeSpan(well.RefillTime, binaryWriter);

            // Level is a 32-bit int and progress a 32-bit float, matching ReadInt32 and ReadSingle
            // in Deserialize.
            binaryWriter.Write(well.CurrentLevel);
            binaryWriter.Write(well.CurrentProgress);
            binaryWriter.Write(well.IsBuilt);
            SerializeVector2(well.Position, binaryWriter);
            // BuildingState is stored as its int value and cast back without validation.
            binaryWriter.Write((int)well.State);
        }

        public static Well Deserialize([NotNull] BinaryReader binaryReader)
        {
            var well = new Well
                              {
                                  RefillTime = DeserializeTimeSpan(binaryReader),
                                  CurrentLevel = binaryReader.ReadInt32(),
                                  CurrentProgress = binaryReader.ReadSingle(),
                                  IsBuilt = binaryReader.ReadBoolean(),
                                  Position = DeserializeVector2(binaryReader),
                                  State = (BuildingState)binaryReader.ReadInt32()
                              };

            return well;
        }

        /// <summary>
        /// Forwards to the shared serializers, so the time span and vector formats are defined in
        /// one place together with the other serializers here.
        /// </summary>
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
