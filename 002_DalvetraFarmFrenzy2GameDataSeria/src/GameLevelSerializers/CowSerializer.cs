/*
 * Converts a Cow's health, production and movement state to a fixed sequence of binary fields and
 * rebuilds a new Cow from them. BinaryWriter writes the floats, booleans, the double angle and the
 * state enum directly. TimeSpan and Vector2 values go through private helpers to
 * TimeSpanSerializer and Vector2Serializer. The object initializer in Deserialize evaluates its
 * assignments top to bottom, so its order is the stream order and must match Serialize line for
 * line.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Animals;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class CowSerializer
    {
        public static void Serialize(Cow cow, [NotNull] BinaryWriter binaryWriter)
        {
            // The first four fields are health, production timer, full-health flag and time since
            // last meal. The remaining fields follow the same movement layout, in the same order,
            // that DogSerializer writes for a Dog.
            binaryWriter.Write(cow.CurrentHealth);
            SerializeTimeSpan(cow.ProductProductionRemainingTime, binaryWriter);
            binaryWriter.Write(cow.RestoreFullHealth);
            SerializeTimeSpan(cow.TimeElapsedSinceLastMeal, binaryWriter);
            binaryWriter.Write(cow.CanChangeDirection);
            binaryWriter.Write(cow.CurrentSpeed);
            SerializeVector2(cow.Direction, binaryWriter);
            // This is read back with ReadDouble, so DirectionAngle must stay a double for Write to
            // emit the matching eight bytes.
            binaryWriter.Write(cow.DirectionAngle);
            binaryWriter.Write(cow.IsInitialized);
            SerializeVector2(cow.LandingPosition, binaryWriter);
            SerializeVector2(cow.Position, binaryWriter);
            binaryWriter.Write(cow.Rotation);
            binaryWriter.Write(cow.Scale);
            // The state is stored as its int value, and the cast on reading does no range check
            // against AnimalState.
            binaryWriter.Write((int)cow.State);
            SerializeTimeSpan(cow.TimeElapsedSinceLastTurn, binaryWriter);
        }

        public static Cow Deserialize([NotNull] BinaryReader binaryReader)
        {
            var cow = new Cow
                              {
                                  CurrentHealth = binaryReader.ReadSingle(),
                                  ProductProductionRemainingTime = DeserializeTimeSpan(binaryReader),
                                  RestoreFullHealth = binaryReader.ReadBoolean(),
                                  TimeElapsedSinceLastMeal = DeserializeTimeSpan(binaryReader),
                                  CanChangeDirection = binaryReader.ReadBoolean(),
                                  CurrentSpeed = binaryReader.ReadSingle(),
                                  Direction = DeserializeVector2(binaryReader),
                                  DirectionAngle = binaryReader.ReadDouble(),
                                  IsInitialized = binaryReader.ReadBoolean(),
                                  LandingPosition = DeserializeVector2(binaryReader),
                                  Position = DeserializeVector2(binaryReader),
                                  Rotation = binaryReader.ReadSingle(),
                                  Scale = binaryReader.ReadSingle(),
                                  State = (AnimalState) binaryReader.ReadInt32(),
                                  TimeElapsedSinceLastTurn = DeserializeTimeSpan(binaryReader)
                              };
            return cow;
        }

        private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }

        /// <summary>
        /// Forwards to Vector2Serializer, so the vector layout is defined there and shared with the
        /// other level serializers.
        /// </summary>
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
