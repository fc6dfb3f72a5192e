/*
 * Converts a chicken's state to and from a binary stream. The chicken's own fields come first,
 * health, production timer, a full-health flag and time since its last meal, and the same base
 * animal fields as the bear follow, in the same order and widths. Unlike the bear format, no
 * animal type is written, so whoever reads the stream must already know a chicken comes next. Time
 * spans and vectors use the shared serializers through private wrappers, and Deserialize has to
 * mirror Serialize exactly because the values carry no tags.
 */
using System;
using System.IO;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class ChickenSerializer
    {
        public static void Serialize(Chicken chicken, [NotNull] BinaryWriter binaryWriter)
        {
            // The health is read back with ReadSingle, so it takes 4 bytes as a float.
            binaryWriter.Write(chicken.CurrentHealth);
            SerializeTimeSpan(chicken.ProductProductionRemainingTime, binaryWriter);
            binaryWriter.Write(chicken.RestoreFullHealth);
            SerializeTimeSpan(chicken.TimeElapsedSinceLastMeal, binaryWriter);
            // base
            binaryWriter.Write(chicken.CanChangeDirection);
            binaryWriter.Write(chicken.CurrentSpeed);
            SerializeVector2(chicken.Direction, binaryWriter);
            binaryWriter.Write(chicken.DirectionAngle);
            binaryWriter.Write(chicken.IsInitialized);
            SerializeVector2(chicken.LandingPosition, binaryWriter);
            SerializeVector2(chicken.Position, binaryWriter);
            binaryWriter.Write(chicken.Rotation);
            binaryWriter.Write(chicken.Scale);
            binaryWriter.Write((int)chicken.State);
            SerializeTimeSpan(chicken.TimeElapsedSinceLastTurn, binaryWriter);
        }
        
        /// <summary>
        /// The chicken is built with its parameterless constructor and then filled field by field,
        /// in the exact order Serialize wrote them.
        /// </summary>
        public static Chicken Deserialize([NotNull] BinaryReader binaryReader)
        {
            var chicken = new Chicken();
            chicken.CurrentHealth = binaryReader.ReadSingle();
            chicken.ProductProductionRemainingTime = DeserializeTimeSpan(binaryReader);
            chicken.RestoreFullHealth = binaryReader.ReadBoolean();
            chicken.TimeElapsedSinceLastMeal = DeserializeTimeSpan(binaryReader);
            // base
            chicken.CanChangeDirection = binaryReader.ReadBoolean();
            chicken.CurrentSpeed = binaryReader.ReadSingle();
            chicken.Direction = DeserializeVector2(binaryReader);
            // The direction angle is an 8-byte double, unlike the other floating values here,
            // which are 4-byte singles.
            chicken.DirectionAngle = binaryReader.ReadDouble();
            chicken.IsInitialized = binaryReader.ReadBoolean();
            chicken.LandingPosition = DeserializeVector2(binaryReader);
            chicken.Position = DeserializeVector2(binaryReader);
            chicken.Rotation = binaryReader.ReadSingle();
            chicken.Scale = binaryReader.ReadSingle();
            // The state is cast back from its stored number, so the numeric values of the
            // AnimalState members are fixed by saved data.
            chicken.State = (AnimalState)binaryReader.ReadInt32();
            chicken.TimeElapsedSinceLastTurn = DeserializeTimeSpan(binaryReader);
            return chicken;
        }

        /// <summary>
        /// These wrappers forward to TimeSpanSerializer and Vector2Serializer, which decide how
        /// many bytes each time span and vector takes.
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
