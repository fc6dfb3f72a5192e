/*
 * Saves and restores a cat's movement and state as a flat, untagged run of values on a binary
 * stream. Vector2 and TimeSpan values go to the framework serializers through small private
 * wrappers. Deserialize builds a fresh Cat and assigns its properties in the same order Serialize
 * wrote them. Adding, removing or reordering a field on one side needs the same change on the
 * other, and data saved before such a change would then be misread.
 */
using System.IO;
using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;

using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;


namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class CatSerializer
    {
        public static void Serialize(Cat cat, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(cat.DistanceToProduct);
            binaryWriter.Write(cat.CanChangeDirection);
            binaryWriter.Write(cat.CurrentSpeed);
            // Direction and DirectionAngle are both stored, so loading restores each as saved
            // rather than deriving one from the other.
            SerializeVector2(cat.Direction, binaryWriter);
            binaryWriter.Write(cat.DirectionAngle);
            binaryWriter.Write(cat.IsInitialized);
            SerializeVector2(cat.LandingPosition, binaryWriter);
            SerializeVector2(cat.Position, binaryWriter);
            binaryWriter.Write(cat.Rotation);
            binaryWriter.Write(cat.Scale);
            // State goes out as its Int32 value and is cast back on load without a range check.
            binaryWriter.Write((int)cat.State);
            SerializeTimeSpan(cat.TimeElapsedSinceLastTurn, binaryWriter);
        }

        public static Cat Deserialize([NotNull] BinaryReader binaryReader)
        {
            // Properties are set one by one after construction, so every saved field overwrites
            // whatever default the constructor gave it.
            var cat = new Cat();

            cat.DistanceToProduct = binaryReader.ReadSingle();
            cat.CanChangeDirection = binaryReader.ReadBoolean();
            cat.CurrentSpeed = binaryReader.ReadSingle();
            cat.Direction = DeserializeVector2(binaryReader);
            // ReadDouble consumes 8 bytes, so the written DirectionAngle must be a double or every
            // field after it shifts.
            cat.DirectionAngle = binaryReader.ReadDouble();
            cat.IsInitialized = binaryReader.ReadBoolean();
            cat.LandingPosition = DeserializeVector2(binaryReader);
            cat.Position = DeserializeVector2(binaryReader);
            cat.Rotation = binaryReader.ReadSingle();
            cat.Scale = binaryReader.ReadSingle();
            cat.State = (AnimalState)binaryReader.ReadInt32();
            cat.TimeElapsedSinceLastTurn = DeserializeTimeSpan(binaryReader);

            return cat;
        }

        private static void SerializeVector2(Vector2 vector2, BinaryWriter binaryWriter)
        {
            Vector2Serializer.Serialize(vector2, binaryWriter);
        }

        private static Vector2 DeserializeVector2(BinaryReader binaryReader)
        {
            return Vector2Serializer.Deserialize(binaryReader);
        }

        private static void SerializeTimeSpan(System.TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static System.TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }
    }
}
