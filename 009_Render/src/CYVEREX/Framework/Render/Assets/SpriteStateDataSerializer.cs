/*
 * Converts a SpriteStateData to and from a binary stream as a fixed sequence of fields, with no
 * header or length marker. Serialize writes fourteen fields in alphabetical property order and
 * Deserialize reads them back in that same order into a new instance, so the two methods must
 * always change together. Rectangles and vectors go through the private overloads, which hand off
 * to RectangleSerializer and Vector2Serializer.
 */
using System.IO;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Render.Content;
using CYVEREX.Framework.Serialization;

namespace CYVEREX.Framework.Render.Assets
{
    public static class SpriteStateDataSerializer
    {
        /// <summary>
        /// Enums are written as their Int32 values and strings with the BinaryWriter length prefix.
        /// A null ImageFileName or Name makes BinaryWriter throw ArgumentNullException after the
        /// earlier fields are already written. Adding, removing or reordering a write changes the
        /// format, so streams written before can no longer be read.
        /// </summary>
        public static void Serialize(SpriteStateData spriteStateData, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(spriteStateData.AnimationDuration);
            binaryWriter.Write((int) spriteStateData.Effects);
            binaryWriter.Write(spriteStateData.EndFrame);
            binaryWriter.Write((int) spriteStateData.FrameLayout);
            binaryWriter.Write(spriteStateData.ImageFileName);
            binaryWriter.Write(spriteStateData.IsLooped);
            binaryWriter.Write(spriteStateData.Name);
            Serialize(spriteStateData.NineGridRectangle, binaryWriter);
            binaryWriter.Write(spriteStateData.NumberOfFramesPerRow);
            binaryWriter.Write(spriteStateData.NumberOfRows);
            Serialize(spriteStateData.Origin, binaryWriter);
            Serialize(spriteStateData.Scale, binaryWriter);
            Serialize(spriteStateData.SourceRectangle, binaryWriter);
            binaryWriter.Write(spriteStateData.StartFrame);
        }

        /// <summary>
        /// Reads the fields in exactly the order Serialize wrote them. The int casts to
        /// SpriteEffects and SpriteFrameLayout accept any value, defined or not, and a stream that
        /// ends early makes BinaryReader throw EndOfStreamException.
        /// </summary>
        public static SpriteStateData Deserialize([NotNull] BinaryReader binaryReader)
        {
            SpriteStateData spriteStateData = new SpriteStateData();

            spriteStateData.AnimationDuration = binaryReader.ReadSingle();
            spriteStateData.Effects = (Microsoft.Xna.Framework.Graphics.SpriteEffects) binaryReader.ReadInt32();
            spriteStateData.EndFrame = binaryReader.ReadInt32();
            spriteStateData.FrameLayout = (SpriteFrameLayout) binaryReader.ReadInt32();
            spriteStateData.ImageFileName = binaryReader.ReadString();
            spriteStateData.IsLooped = binaryReader.ReadBoolean();
            spriteStateData.Name = binaryReader.ReadString();
            spriteStateData.NineGridRectangle = DeserializeRectangle(binaryReader);
            spriteStateData.NumberOfFramesPerRow = binaryReader.ReadInt32();
            spriteStateData.NumberOfRows = binaryReader.ReadInt32();
            spriteStateData.Origin = DeserializeVector2(binaryReader);
            spriteStateData.Scale = DeserializeVector2(binaryReader);
            spriteStateData.SourceRectangle = DeserializeRectangle(binaryReader);
            spriteStateData.StartFrame = binaryReader.ReadInt32();

            return spriteStateData;
        }

        /// <summary>
        /// The overloads named by argument type let Serialize treat rectangles and vectors like the
        /// primitive writes. Reading needs distinct names, because return types alone cannot select
        /// an overload.
        /// </summary>
        private static void Serialize(Microsoft.Xna.Framework.Rectangle rect, BinaryWriter binaryWriter)
        {
            RectangleSerializer.Serialize(rect, binaryWriter);
        }

        private static Microsoft.Xna.Framework.Rectangle DeserializeRectangle(BinaryReader binaryReader)
        {
            return RectangleSerializer.Deserialize(binaryReader);
        }

        private static void Serialize(Microsoft.Xna.Framework.Vector2 v, BinaryWriter binaryWriter)
        {
            Vector2Serializer.Serialize(v, binaryWriter);
        }

        private static Microsoft.Xna.Framework.Vector2 DeserializeVector2(BinaryReader binaryReader)
        {
            return Vector2Serializer.Deserialize(binaryReader);
        }
    }
}
