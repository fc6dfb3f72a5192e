/*
 * Converts a bear's full runtime state to and from a binary stream. The bear's own fields come
 * first and the fields of its animal base come after, in a fixed order that Deserialize repeats
 * read for read. Time spans and 2D vectors go through private wrappers around the shared
 * TimeSpanSerializer and Vector2Serializer, so their byte layout is defined there and not here.
 * Nothing marks where one field ends, so any change to the order, count or width of a field on one
 * side must be made on the other as well, or every later field is misread.
 */
using System;
using System.IO;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;

using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;

using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class BearSerializer
    {
        public static void Serialize(Bear bear, [NotNull] BinaryWriter binaryWriter)
        {
            // The bear type goes first, so a reader can get the kind of bear before anything else.
            binaryWriter.Write((int)bear.BearType);
            binaryWriter.Write(bear.CageBuildProgress);
            SerializeTimeSpan(bear.LandDelay, binaryWriter);
            binaryWriter.Write(bear.LandingSpeed);
            binaryWriter.Write(bear.RotationDirection);
            SerializeTimeSpan(bear.TimeTillCageBreak, binaryWriter);
            binaryWriter.Write(bear.WasHuntedByADog);
            // base
            binaryWriter.Write(bear.CanChangeDirection);
            binaryWriter.Write(bear.CurrentSpeed);
            SerializeVector2(bear.Direction, binaryWriter);
            binaryWriter.Write(bear.DirectionAngle);
            binaryWriter.Write(bear.IsInitialized);
            SerializeVector2(bear.LandingPosition, binaryWriter);
            SerializeVector2(bear.Position, binaryWriter);
            binaryWriter.Write(bear.Rotation);
            binaryWriter.Write(bear.Scale);
            binaryWriter.Write((int)bear.State);
            SerializeTimeSpan(bear.TimeElapsedSinceLastTurn, binaryWriter);
        }

        /// <summary>
        /// Each field is assigned straight from the stream after a default construction, so it
        /// depends on the bear type allowing a parameterless constructor and settable properties.
        /// </summary>
        public static Bear Deserialize([NotNull] BinaryReader binaryReader)
        {
            var bear = new Bear();
            bear.BearType = (AnimalType)binaryReader.ReadInt32();
            bear.CageBuildProgress = binaryReader.ReadInt32();
            bear.LandDelay = DeserializeTimeSpan(binaryReader);
            bear.LandingSpeed = binaryReader.ReadSingle();
            // The rotation direction is stored as a 4-byte integer, not a float like the rotation
            // itself.
            bear.RotationDirection = binaryReader.ReadInt32();
            bear.TimeTillCageBreak = DeserializeTimeSpan(binaryReader);
            bear.WasHuntedByADog = binaryReader.ReadBoolean();
            // base
            bear.CanChangeDirection = binaryReader.ReadBoolean();
            bear.CurrentSpeed = binaryReader.ReadSingle();
            bear.Direction = DeserializeVector2(binaryReader);
            // The direction angle takes 8 bytes as a double, while rotation and scale below take 4
            // bytes each as singles; the reader must use these exact widths.
            bear.DirectionAngle = binaryReader.ReadDouble();
            bear.IsInitialized = binaryReader.ReadBoolean();
            bear.LandingPosition = DeserializeVector2(binaryReader);
            bear.Position = DeserializeVector2(binaryReader);
            bear.Rotation = binaryReader.ReadSingle();
            bear.Scale = binaryReader.ReadSingle();
            // The state is restored from its enum number, so the numeric values of AnimalState
            // members are part of the saved format.
            bear.State = (AnimalState)binaryReader.ReadInt32();
            bear.TimeElapsedSinceLastTurn = DeserializeTimeSpan(binaryReader);
            return bear;
        }

        /// <summary>
        /// These four wrappers hand off to the shared serializers, so a change to the time span or
        /// vector layout there changes this format too.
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
