/*
 * Stores a product goal as two 32-bit integers, the product type's enum value followed by the
 * required Amount, and reads them back in that order.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Map;

    public static class ProductGoalDescriptionSerializer
    {
        public static void Serialize(ProductGoalDescription productGoalDescription, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((int)productGoalDescription.ProductType);
            binaryWriter.Write(productGoalDescription.Amount);
        }

        public static ProductGoalDescription Deserialize([NotNull] BinaryReader binaryReader)
        {
            // The product type int is cast back without checking that it names a defined
            // ProductType member.
            var productGoalDescription = new ProductGoalDescription
                                             {
                                                 ProductType =
                                                     (Gameplay.Products.ProductType) binaryReader.ReadInt32(),
                                                 Amount = binaryReader.ReadInt32()
                                             };

            return productGoalDescription;
        }
    }
}
