/*
 * Saves a storehouse's stored products and building state and restores them into a new Storehouse.
 * The product list comes first, as a count followed by one int per product type. Then come the
 * fill flag, level, progress, built flag, position and building state. Deserialize creates the
 * object first and fills it step by step, because products are added to its existing Products
 * collection rather than assigned.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Buildings;
    using Gameplay.Products;
    using Microsoft.Xna.Framework;
    using CYVEREX.Framework.Serialization;

    public static class StorehouseSerializer
    {
        public static void Serialize(Storehouse storehouse, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeProducts(storehouse, binaryWriter);

            binaryWriter.Write(storehouse.WasFull);
            binaryWriter.Write(storehouse.CurrentLevel);
            binaryWriter.Write(storehouse.CurrentProgress);
            binaryWriter.Write(storehouse.IsBuilt);
            SerializeVector2(storehouse.Position, binaryWriter);
            binaryWriter.Write((int)storehouse.State);
        }

        public static Storehouse Deserialize([NotNull] BinaryReader binaryReader)
        {
            var storehouse = new Storehouse();

            DeserializeProducts(storehouse, binaryReader);

            storehouse.WasFull = binaryReader.ReadBoolean();
            storehouse.CurrentLevel = binaryReader.ReadInt32();
            storehouse.CurrentProgress = binaryReader.ReadSingle();
            storehouse.IsBuilt = binaryReader.ReadBoolean();
            storehouse.Position = DeserializeVector2(binaryReader);
            storehouse.State = (BuildingState)binaryReader.ReadInt32();

            return storehouse;
        }

        private static void SerializeProducts(Storehouse storehouse, BinaryWriter binaryWriter)
        {
            // Example: three entries, two of the same type, write the count 3 and then three ints.
            // Duplicates are stored one by one, written in enumeration order and added back in
            // that order.
            binaryWriter.Write(storehouse.Products.Count);
            foreach (ProductType productType in storehouse.Products)
            {
                binaryWriter.Write((int)productType);
            }
        }

        private static void DeserializeProducts(Storehouse storehouse, BinaryReader binaryReader)
        {
            var countOfProducts = binaryReader.ReadInt32();

            // A count of zero reads nothing more, and the loop also runs zero times for a negative
            // count.
            for (var i = 0; i < countOfProducts; i++)
            {
                var productType = (ProductType)binaryReader.ReadInt32();
                storehouse.Products.Add(productType);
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
