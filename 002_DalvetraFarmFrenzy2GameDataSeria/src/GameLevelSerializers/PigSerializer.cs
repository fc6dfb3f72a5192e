/*
 * Saves and restores a pig's feeding and production state, followed by the same movement fields
 * the cat uses, as an untagged binary sequence. TimeSpan and Vector2 values are handled by the
 * framework serializers. The first four values are health, remaining production time, the
 * full-health flag and the time since the last meal, and they come before the movement block.
 * Deserialize reads them back into a new Pig in the identical order, so any change to the order in
 * one method must be repeated in the other.
 */
using System.IO;
using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;

using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;


namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class PigSerializer
    {
        public static void Serialize(Pig pig, [NotNull] BinaryWriter binaryWriter)
        {
            // CurrentHealth is read back with ReadSingle, which takes 4 bytes, so the written
            // value must be a float to keep the fields after it aligned.
            binaryWriter.Write(pig.CurrentHealth);
            SerializeTimeSpan(pig.ProductProductionRemainingTime, binaryWriter);
            binaryWriter.Write(pig.RestoreFullHealth);
            SerializeTimeSpan(pig.TimeElapsedSinceLastMeal, binaryWriter);
            binaryWriter.Write(pig.CanChangeDirection);
            binaryWriter.Write(pig.CurrentSpeed);
            SerializeVector2(pig.Direction, binaryWriter);
            binaryWriter.Write(pig.DirectionAngle);
            binaryWriter.Write(pig.IsInitialized);
            SerializeVector2(pig.LandingPosition, binaryWriter);
            SerializeVector2(pig.Position, binaryWriter);
            binaryWriter.Write(pig.Rotation);
            binaryWriter.Write(pig.Scale);
            // The enum is written as an Int32, and on load the cast accepts any value, whether or
            // not it is defined.
            binaryWriter.Write((int)pig.State);
            SerializeTimeSpan(pig.TimeElapsedSinceLastTurn, binaryWriter);
        }

        public static Pig Deserialize([NotNull] BinaryReader binaryReader)
        {
            var pig = new Pig();

            pig.CurrentHealth = binaryReader.ReadSingle();
            pig.ProductProductionRemainingTime = DeserializeTimeSpan(binaryReader);
            pig.RestoreFullHealth = binaryReader.ReadBoolean();
            pig.TimeElapsedSinceLastMeal = DeserializeTimeSpan(binaryReader);
            pig.CanChangeDirection = binaryReader.ReadBoolean();
            pig.CurrentSpeed = binaryReader.ReadSingle();
            pig.Direction = DeserializeVector2(binaryReader);
            // DirectionAngle is read with ReadDouble, so writing a float here would misalign every
            // later field.
            pig.DirectionAngle = binaryReader.ReadDouble();
            pig.IsInitialized = binaryReader.ReadBoolean();
            pig.LandingPosition = DeserializeVector2(binaryReader);
            pig.Position = DeserializeVector2(binaryReader);
            pig.Rotation = binaryReader.ReadSingle();
            pig.Scale = binaryReader.ReadSingle();
            pig.State = (AnimalState)binaryReader.ReadInt32();
            pig.TimeElapsedSinceLastTurn = DeserializeTimeSpan(binaryReader);

            return pig;
        }

        private static void SerializeTimeSpan(System.TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static System.TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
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
