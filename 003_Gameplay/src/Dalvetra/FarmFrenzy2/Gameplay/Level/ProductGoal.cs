namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    using System.Xml.Serialization;
    using CSLib.Net.Annotations;
    using CYVEREX.Framework.Serialization;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;

    /// <summary>
    /// Represent a goal to store products of the specified type; LevelGoals counts each one that
    /// reaches the storehouse.
    /// </summary>
    [Serializer("ProductGoalSerializer")]
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
    public sealed class ProductGoal : LevelGoal
    {
        private ProductType productType;

        /// <summary>
        /// Gets or sets product type.
        /// </summary>
        [XmlAttribute("Type")]
        public ProductType ProductType
        {
            get { return this.productType; }
            set { this.productType = value; }
        }

        /// <summary>
        /// Gets goal dialog sprite state name; the same state AnimalGoal uses.
        /// </summary>
        public override string GoalDialogIconStateName
        {
            get { return StringTable.GetString(-144775505); }
        }

        /// <summary>
        /// Gets goal icon name: the product's own sprite sheet.
        /// </summary>
        public override string GoalIconName
        {
            get { return ProductDescriptions.GetProductProperties(this.ProductType).SpriteSheetFileName; }
        }

        /// <summary>
        /// Gets goal icon state name; the same state AnimalGoal uses.
        /// </summary>
        public override string GoalIconStateName
        {
            get { return StringTable.GetString(-144775550); }
        }
    }
}
