namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    using System.Xml.Serialization;
    using Dalvetra.FarmFrenzy2.Gameplay.Animals;
    using CSLib.Net.Annotations;
    using CYVEREX.Framework.Serialization;

    /// <summary>
    /// Represent a goal to take animals with specified animal type.
    /// </summary>
    [Serializer("AnimalGoalSerializer")]
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.WithMembers)]
    public sealed class AnimalGoal : LevelGoal
    {
        #region Constants and Fields
        /// <summary>
        /// Animal type.
        /// </summary>
        private AnimalType animalType;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets animal type.
        /// </summary>
        [XmlAttribute("Type")]
        public AnimalType AnimalType
        {
            get
            {
                return this.animalType;
            }

            set
            {
                this.animalType = value;
            }
        }

        /// <summary>
        /// Gets goal dialog sprite state name.
        /// </summary>
        public override string GoalDialogIconStateName
        {
            get
            {
                // This uses the same state name that ProductItemTemplate uses for its row icon.
                return StringTable.GetString(-144775505);
            }
        }

        /// <summary>
        /// Gets goal icon name.
        /// </summary>
        public override string GoalIconName
        {
            get
            {
                // The icon comes from the animal catalog entry for AnimalType, so that type must
                // have producing properties.
                return AnimalCatalog.GetProducingProperties(this.AnimalType).IconFileName;
            }
        }

        /// <summary>
        /// Gets goal icon state name.
        /// </summary>
        public override string GoalIconStateName
        {
            get
            {
                // This uses the same state name that BoxTemplate uses for the product icon.
                return StringTable.GetString(-144775550);
            }
        }
        #endregion
    }
}
