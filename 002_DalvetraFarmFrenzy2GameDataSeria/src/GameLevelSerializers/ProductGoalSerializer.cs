/*
 * Stores a ProductGoal as three Int32 values: the product type, the target Amount and the
 * CurrentAmount. It reads them back in that same order into a new ProductGoal, so saved progress
 * toward the goal is restored along with the target.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Level;
    using Dalvetra.FarmFrenzy2.Gameplay.Map;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;
    using CSLib.Net.Annotations;

    public static class ProductGoalSerializer
    {
        public static void Serialize(ProductGoal productGoal, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((Int32) productGoal.ProductType);
            binaryWriter.Write(productGoal.Amount);
            binaryWriter.Write(productGoal.CurrentAmount);
        }

        public static ProductGoal Deserialize([NotNull] BinaryReader binaryReader)
        {
            var productGoal = new ProductGoal();
            // Casting the Int32 back to ProductType does not check it, so an unknown number loads
            // without error.
            productGoal.ProductType = (ProductType) binaryReader.ReadInt32();
            productGoal.Amount = binaryReader.ReadInt32();
            productGoal.CurrentAmount = binaryReader.ReadInt32();
            
            return productGoal;
        }
    }
}
