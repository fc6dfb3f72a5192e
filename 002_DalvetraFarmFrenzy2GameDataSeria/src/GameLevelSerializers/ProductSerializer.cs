/*
 * Saves a Product's movement, timing, visibility, type and state to a binary stream and rebuilds a
 * new Product from it. Both methods share one fixed field order: destination, flicker time,
 * visibility, lifetime, position, type, speed, state. The fields include two Vector2 values and
 * two TimeSpan values, and each pair uses the same encoding. Reordering those fields on only one
 * side would therefore load wrong data without any error, so every change must be mirrored.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class ProductSerializer
    {
        public static void Serialize(Product product, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeVector2(product.DestinationPosition, binaryWriter);
            SerializeTimeSpan(product.FlickerTime, binaryWriter);
            binaryWriter.Write(product.IsVisible);
            SerializeTimeSpan(product.Lifetime, binaryWriter);
            SerializeVector2(product.Position, binaryWriter);
            binaryWriter.Write((Int32) product.ProductType);
            // Deserialize reads Speed with ReadSingle, so it must be written as a 4-byte float.
            binaryWriter.Write(product.Speed);
            binaryWriter.Write((Int32) product.State);
        }

        public static Product Deserialize([NotNull] BinaryReader binaryReader)
        {
            var product = new Product();
            product.DestinationPosition = DeserializeVector2(binaryReader);
            product.FlickerTime = DeserializeTimeSpan(binaryReader);
            product.IsVisible = binaryReader.ReadBoolean();
            product.Lifetime = DeserializeTimeSpan(binaryReader);
            product.Position = DeserializeVector2(binaryReader);
            product.ProductType = (ProductType) binaryReader.ReadInt32();
            product.Speed = binaryReader.ReadSingle();
            // State is stored as its Int32 value. A number with no ProductState member loads as an
            // undefined value rather than raising an error.
            product.State = (ProductState) binaryReader.ReadInt32();
            return product;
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
