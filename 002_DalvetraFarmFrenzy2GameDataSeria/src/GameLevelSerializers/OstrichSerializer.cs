/*
 * Saves an Ostrich as a flat binary record and builds a new Ostrich from one, using the same field
 * layout as CowSerializer: a health and production block followed by the movement block. Plain
 * values go straight through BinaryWriter and BinaryReader. TimeSpan and Vector2 values go through
 * private helpers that call TimeSpanSerializer and Vector2Serializer. No field tags or lengths are
 * written, so reading works only when Deserialize consumes exactly the sequence Serialize
 * produced.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Animals;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class OstrichSerializer
    {
        public static void Serialize(Ostrich ostrich, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(ostrich.CurrentHealth);
            // Remaining production time and time since last meal are TimeSpan values, so both go
            // through TimeSpanSerializer rather than a raw write.
            SerializeTimeSpan(ostrich.ProductProductionRemainingTime, binaryWriter);
            binaryWriter.Write(ostrich.RestoreFullHealth);
            SerializeTimeSpan(ostrich.TimeElapsedSinceLastMeal, binaryWriter);
            binaryWriter.Write(ostrich.CanChangeDirection);
            binaryWriter.Write(ostrich.CurrentSpeed);
            SerializeVector2(ostrich.Direction, binaryWriter);
            // This must stay a double to match ReadDouble on the reading side. A float would write
            // four bytes and misalign everything after it.
            binaryWriter.Write(ostrich.DirectionAngle);
            binaryWriter.Write(ostrich.IsInitialized);
            SerializeVector2(ostrich.LandingPosition, binaryWriter);
            SerializeVector2(ostrich.Position, binaryWriter);
            binaryWriter.Write(ostrich.Rotation);
            binaryWriter.Write(ostrich.Scale);
            // The enum is stored by value, and reading casts any int to AnimalState without
            // validation.
            binaryWriter.Write((int)ostrich.State);
            SerializeTimeSpan(ostrich.TimeElapsedSinceLastTurn, binaryWriter);
        }

        public static Ostrich Deserialize([NotNull] BinaryReader binaryReader)
        {
            // Assignments in this initializer run top to bottom, so their order is the stream
            // order.
            var ostrich = new Ostrich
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
            return ostrich;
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
