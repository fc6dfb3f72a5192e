/*
 * Builds a fixed catalogue of product properties (storehouse size, car size, airplane size and
 * cost) once, when the static class is first touched, and exposes each entry both as a named
 * static property and through a lookup by ProductType. The static constructor passes each
 * ProductParameters bag to CreateProductDescription, which wraps it in a ProductProperties and
 * records it in a shared dictionary keyed by type. ProductProperties is a read-only view over its
 * parameters bag; its constructor also fills in the sprite sheet file name from the product type.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{

    /// <summary>
    /// The attribute marks the class and its members as used implicitly, so static analysis does
    /// not flag the private setters or the properties as unused.
    /// </summary>
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature,
        ImplicitUseTargetFlags.WithMembers)]
    public static class ProductDescriptions
    {
        /// <summary>
        /// Maps each registered ProductType to its single ProductProperties instance. It is filled
        /// only by CreateProductDescription, so it holds exactly the products created in the static
        /// constructor.
        /// </summary>
        private static readonly Dictionary<ProductType, ProductProperties> _productNameDict;

        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification =
            "Not possible."
            )]
        static ProductDescriptions()
        {
            // The dictionary must exist before the first CreateProductDescription call, because
            // that method adds to it; moving this line below any registration would cause a
            // NullReferenceException during type initialisation.
            _productNameDict = new Dictionary<ProductType, ProductProperties>();
            // Empty is registered with an all-default parameter bag, so its sizes and cost are 0
            // and its sound file names stay null.
            var empty = CreateProductDescription(ProductType.Empty, new ProductParameters());

            Empty = empty;

            // Values given here are copied into the properties at construction; any setting left
            // out keeps its type default, so a float size or an int cost becomes 0.
            Textile = CreateProductDescription(ProductType.Textile, new ProductParameters
            {
                StorehouseSize = 5,
                CarSize = 5,
                AirplaneSize = 5,
                Cost = 40,
            });

            // No AirplaneSize is given, so PlumedHat reports 0. Only Textile, Hat, MeatPack,
            // CheeseFerment and Flour set AirplaneSize; every other entry keeps 0.
            PlumedHat = CreateProductDescription(ProductType.PlumedHat, new ProductParameters
            {
                StorehouseSize = 12,
                CarSize = 1,
                Cost = 30000,
            });

            Hat = CreateProductDescription(ProductType.Hat, new ProductParameters
            {
                StorehouseSize = 5,
                CarSize = 3,
                AirplaneSize = 3,
                Cost = 35,
            });

            MeatPack = CreateProductDescription(ProductType.MeatPack, new ProductParameters
            {
                StorehouseSize = 5,
                CarSize = 10,
                AirplaneSize = 10,
                Cost = 20,
            });

            CheeseFerment = CreateProductDescription(ProductType.CheeseFerment, new ProductParameters
            {
                StorehouseSize = 10,
                CarSize = 15,
                AirplaneSize = 15,
                Cost = 30,
            });

            Flour = CreateProductDescription(ProductType.Flour, new ProductParameters
            {
                StorehouseSize = 2,
                CarSize = 1,
                AirplaneSize = 5,
                Cost = 10,
            });

            SourCream = CreateProductDescription(ProductType.SourCream, new ProductParameters
            {
                StorehouseSize = 40,
                CarSize = 10,
                Cost = 1500,
            });

            Plume = CreateProductDescription(ProductType.Plume, new ProductParameters
            {
                StorehouseSize = 5,
                CarSize = 10,
                Cost = 7000,
            });

            Milk = CreateProductDescription(ProductType.Milk, new ProductParameters
            {
                StorehouseSize = 40,
                CarSize = 2,
                Cost = 1000,
            });

            MeatSirloin = CreateProductDescription(ProductType.MeatSirloin, new ProductParameters
            {
                StorehouseSize = 10,
                CarSize = 5,
                Cost = 250,
            });

            MeatPacket = CreateProductDescription(ProductType.MeatPacket, new ProductParameters
            {
                StorehouseSize = 10,
                CarSize = 5,
                Cost = 500,
            });

            MeatBacon = CreateProductDescription(ProductType.MeatBacon, new ProductParameters
            {
                StorehouseSize = 10,
                CarSize = 5,
                Cost = 350,
            });

            Meat = CreateProductDescription(ProductType.Meat, new ProductParameters
            {
                StorehouseSize = 8,
                CarSize = 5,
                Cost = 200,
            });

            FlouryCake = CreateProductDescription(ProductType.FlouryCake, new ProductParameters
            {
                StorehouseSize = 5,
                CarSize = 3,
                Cost = 120,
            });

            Fan = CreateProductDescription(ProductType.Fan, new ProductParameters
            {
                StorehouseSize = 8,
                CarSize = 1,
                Cost = 14000,
            });

            Egg = CreateProductDescription(ProductType.Egg, new ProductParameters
            {
                StorehouseSize = 1,
                CarSize = 5,
                Cost = 10,
            });

            DriedEggs = CreateProductDescription(ProductType.DriedEggs, new ProductParameters
            {
                StorehouseSize = 2,
                CarSize = 10,
                Cost = 40,
            });

            Cheese = CreateProductDescription(ProductType.Cheese, new ProductParameters
            {
                StorehouseSize = 20,
                CarSize = 5,
                Cost = 5000,
            });

            CarnivalDress = CreateProductDescription(ProductType.CarnivalDress, new ProductParameters
            {
                StorehouseSize = 16,
                CarSize = 1,
                Cost = 60000,
            });

            Cake = CreateProductDescription(ProductType.Cake, new ProductParameters
            {
                StorehouseSize = 3,
                CarSize = 15,
                Cost = 80,
            });

            Butter = CreateProductDescription(ProductType.Butter, new ProductParameters
            {
                StorehouseSize = 30,
                CarSize = 5,
                Cost = 2500,
            });

            // The bear entries are ordered by rising storehouse size and cost: Panda 25/60,
            // BrownBear 35/120, Grizzly 40/180, WhiteBear 45/240, each with car size 1.
            Panda = CreateProductDescription(ProductType.Panda, new ProductParameters
            {
                StorehouseSize = 25,
                CarSize = 1,
                Cost = 60,
            });

            BrownBear = CreateProductDescription(ProductType.BrownBear, new ProductParameters
            {
                StorehouseSize = 35,
                CarSize = 1,
                Cost = 120,
            });

            Grizzly = CreateProductDescription(ProductType.Grizzly, new ProductParameters
            {
                StorehouseSize = 40,
                CarSize = 1,
                Cost = 180,
            });

            WhiteBear = CreateProductDescription(ProductType.WhiteBear, new ProductParameters
            {
                StorehouseSize = 45,
                CarSize = 1,
                Cost = 240,
            });
        }

        /// <summary>
        /// Each named property holds the same instance that the dictionary stores for that type, so
        /// BrownBear and GetProductProperties(ProductType.BrownBear) return one shared object.
        /// </summary>
        public static ProductProperties BrownBear { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Butter { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Cake { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties CarnivalDress { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Cheese { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties CheeseFerment { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties DriedEggs { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Egg { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Fan { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Flour { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties FlouryCake { get; [UsedImplicitly] private set; }

        public static ProductProperties Grizzly { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Hat { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Meat { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties MeatBacon { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties MeatPack { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties MeatPacket { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties MeatSirloin { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Milk { get; [UsedImplicitly] private set; }

        public static ProductProperties Panda { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Plume { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties PlumedHat { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties SourCream { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Empty { get; [UsedImplicitly] private set; }

        [NotNull]
        public static ProductProperties Textile { get; [UsedImplicitly] private set; }

        public static ProductProperties WhiteBear { get; [UsedImplicitly] private set; }

        /// <summary>
        /// Looks the type up in the dictionary filled by the static constructor. For example,
        /// ProductType.Egg returns the Egg instance with storehouse size 1, car size 5, cost 10 and
        /// airplane size 0. A type that was never registered makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        [NotNull]
        public static ProductProperties GetProductProperties(ProductType productType)
        {
            return _productNameDict[productType];
        }

        [NotNull]
        private static ProductProperties CreateProductDescription(ProductType productType,
                                                                  [NotNull] ProductParameters parameters)
        {
            // Construction also writes SpriteSheetFileName into the parameters bag, so the bag is
            // changed by this call.
            var productProperties = new ProductProperties(productType, parameters);
            // Dictionary.Add throws ArgumentException on a duplicate key, so registering the same
            // ProductType twice in the static constructor fails type initialisation, and the whole
            // class then becomes unusable.
            _productNameDict.Add(productType, productProperties);
            return productProperties;
        }
    }

    /// <summary>
    /// A mutable settings bag filled with object initialisers in the static constructor. After it
    /// is wrapped, ProductProperties reads from it on every access instead of keeping its own copy.
    /// </summary>
    public class ProductParameters
    {
        /// <summary>
        /// The storehouse and car sizes are float while the airplane size and cost are int;
        /// ProductProperties exposes each one with the same type.
        /// </summary>
        public float StorehouseSize { get; set; }
        public float CarSize { get; set; }
        public int AirplaneSize { get; set; }
        /// <summary>
        /// Neither sound file name is assigned by any entry in the catalogue, so both keep the
        /// value of a new bag.
        /// </summary>
        public string ClickSoundFileName { get; set; }
        public int Cost { get; set; }
        public string DestroySoundFileName { get; set; }
        public string SpriteSheetFileName { get; set; }
    }

    /// <summary>
    /// Read-only wrapper that pairs a ProductType with its parameter bag. Every getter forwards to
    /// the bag at the time it is called, so any change made to the bag later through another
    /// reference would show up here.
    /// </summary>
    public class ProductProperties
    {
        /// <summary>
        /// Holds the reference passed in, not a copy. The static constructor creates each bag
        /// inline, so no other code keeps a reference to it.
        /// </summary>
        private readonly ProductParameters parameters;
        private readonly ProductType productType;

        public ProductProperties(ProductType productType, [NotNull] ProductParameters parameters)
        {
            this.productType = productType;
            this.parameters = parameters;
            // Overwrites any sprite sheet name the caller set. A format string taken from
            // StringTable gets the product type as its argument, and InvariantCulture keeps the
            // result independent of the current locale. Because the enum is formatted, the name
            // follows the enum member (for example, Egg), so renaming a ProductType member changes
            // the file name produced.
            parameters.SpriteSheetFileName = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(-144770838), productType);
        }

        /// <summary>
        /// This getter and the others below return whatever the bag holds when they are called,
        /// with no defaulting or validation, so an entry that omitted a field reports 0 or null.
        /// </summary>
        public float StorehouseSize
        {
            get { return parameters.StorehouseSize; }
        }

        public float CarSize
        {
            get { return parameters.CarSize; }
        }

        public int AirplaneSize
        {
            get { return parameters.AirplaneSize; }
        }

        [NotNull]
        public string ClickSoundFileName
        {
            get { return parameters.ClickSoundFileName; }
        }

        public int Cost
        {
            get { return parameters.Cost; }
        }

        [NotNull]
        public string DestroySoundFileName
        {
            get { return parameters.DestroySoundFileName; }
        }

        /// <summary>
        /// Returns the type captured at construction, which is also the dictionary key under which
        /// this instance was registered.
        /// </summary>
        public ProductType ProductType
        {
            get { return productType; }
        }

        /// <summary>
        /// Always set by the constructor, unlike the sound file names, because the constructor
        /// assigns it before any caller can read it.
        /// </summary>
        [NotNull]
        public string SpriteSheetFileName
        {
            get { return this.parameters.SpriteSheetFileName; }
        }
    }
}
