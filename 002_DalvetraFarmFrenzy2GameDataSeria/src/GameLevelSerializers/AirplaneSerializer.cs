/*
 * Saves an Airplane's state to a binary stream and rebuilds a new Airplane from it, one field at a
 * time in a fixed order. Serialize and Deserialize must stay mirrored, because each value
 * Serialize writes is read back by the matching step in Deserialize. Adding, removing or
 * reordering a field on only one side shifts every later read. Time spans and positions go through
 * the shared TimeSpanSerializer and Vector2Serializer helpers. The product list is stored as a
 * count followed by one Int32 per entry.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class AirplaneSerializer
    {
        public static void Serialize(Airplane airplane, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeTimeSpan(airplane.DeliveryTime, binaryWriter);
            SerializeProducts(airplane, binaryWriter);
            // Deserialize reads CurrentLevel with ReadInt32 and CurrentProgress with ReadSingle,
            // so these two writes must produce an Int32 and a 4-byte float.
            binaryWriter.Write(airplane.CurrentLevel);
            binaryWriter.Write(airplane.CurrentProgress);
            binaryWriter.Write(airplane.IsBuilt);
            SerializeVector2(airplane.Position, binaryWriter);
            // The enum is stored as its Int32 value. The cast back to BuildingState accepts any
            // number, including one that no member defines, without raising an error.
            binaryWriter.Write((Int32)airplane.State);
        }

        public static Airplane Deserialize([NotNull] BinaryReader binaryReader)
        {
            var  airplane = new Airplane();
            airplane.DeliveryTime = DeserializeTimeSpan(binaryReader);
            DeserializeProducts(airplane, binaryReader);
            airplane.CurrentLevel = binaryReader.ReadInt32();
            airplane.CurrentProgress = binaryReader.ReadSingle();
            airplane.IsBuilt = binaryReader.ReadBoolean();
            airplane.Position = DeserializeVector2(binaryReader);
            airplane.State = (BuildingState) binaryReader.ReadInt32();
            return airplane;
        }

        private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }

        private static void SerializeProducts(Airplane airplane, BinaryWriter binaryWriter)
        {
            // The count is written first so the reader knows how many entries follow. For two
            // products the section is 4 bytes of count plus 2 × 4 bytes, 12 bytes in all. An empty
            // list writes only the count 0.
            binaryWriter.Write(airplane.Products.Count);
            foreach (var productType in airplane.Products)
            {
                binaryWriter.Write((Int32) productType);
            }
        }

        private static void DeserializeProducts(Airplane airplane, BinaryReader binaryReader)
        {
            var productsCount = binaryReader.ReadInt32();
            for (var productIndex = 0; productIndex < productsCount; productIndex++)
            {
                // Products are appended to airplane.Products in the order they were written.
                var productType = (ProductType) binaryReader.ReadInt32();
                airplane.Products.Add(productType);
            }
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
