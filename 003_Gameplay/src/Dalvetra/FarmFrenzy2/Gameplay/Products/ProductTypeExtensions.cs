/*
 * Extension methods that group ProductType values: one picks out the four bear types, the other
 * the five product types counted as delivered goods. Both compare against a fixed list, so a new
 * type must be added here by hand.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{
    public static class ProductTypeExtensions
    {
        [SuppressMessage(
            "Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode",
            Justification = "Remove when implemented.")]
        public static bool IsBearProduct(this ProductType productType)
        {
            // True only for BrownBear, Grizzly, Panda and WhiteBear.
            return productType == ProductType.BrownBear
                || productType == ProductType.Grizzly
                || productType == ProductType.Panda
                || productType == ProductType.WhiteBear;
        }

        public static bool IsDeliveredProduct(this ProductType productType)
        {
            // True only for Flour, CheeseFerment, MeatPack, Hat and Textile.
            return productType == ProductType.Flour
                || productType == ProductType.CheeseFerment
                || productType == ProductType.MeatPack
                || productType == ProductType.Hat
                || productType == ProductType.Textile;
        }
    }
}
