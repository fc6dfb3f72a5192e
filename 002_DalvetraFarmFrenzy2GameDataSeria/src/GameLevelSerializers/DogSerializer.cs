/*
 * Writes a Dog's movement state to a binary stream as a fixed sequence of fields and rebuilds a
 * new Dog from it. Unlike the cow and ostrich layouts, there is no health or production block, and
 * the stream begins directly with the direction-change flag. Vectors and time spans are passed to
 * Vector2Serializer and TimeSpanSerializer through private forwarders. The initializer in
 * Deserialize reads in the same order Serialize writes.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Animals;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class DogSerializer
    {
        public static void Serialize(Dog dog, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(dog.CanChangeDirection);
            binaryWriter.Write(dog.CurrentSpeed);
            SerializeVector2(dog.Direction, binaryWriter);
            // DirectionAngle is paired with ReadDouble, so it takes eight bytes, while Rotation
            // and Scale are four-byte single-precision values.
            binaryWriter.Write(dog.DirectionAngle);
            binaryWriter.Write(dog.IsInitialized);
            SerializeVector2(dog.LandingPosition, binaryWriter);
            SerializeVector2(dog.Position, binaryWriter);
            binaryWriter.Write(dog.Rotation);
            binaryWriter.Write(dog.Scale);
            // Stored as an int. Any int read back is cast to AnimalState without a check.
            binaryWriter.Write((int)dog.State);
            SerializeTimeSpan(dog.TimeElapsedSinceLastTurn, binaryWriter);
        }

        public static Dog Deserialize([NotNull] BinaryReader binaryReader)
        {
            // Initializer members are evaluated in textual order, which is what makes this layout
            // match the writer. Reordering lines here would corrupt every later field.
            var dog = new Dog
            {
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

            return dog;
        }

        private static void SerializeVector2(Vector2 vector2, BinaryWriter binaryWriter)
        {
            Vector2Serializer.Serialize(vector2, binaryWriter);
        }

        private static Vector2 DeserializeVector2(BinaryReader binaryReader)
        {
            return Vector2Serializer.Deserialize(binaryReader);
        }

        private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }
    }
}
