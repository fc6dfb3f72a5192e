using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Templates;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
    /// <summary>
    /// The bar of buttons that buy animals on a level: the level sells a bought animal for its
    /// price, and it lands on the meadow. Every animal of <see cref="ButtonOrder"/> has a button; only
    /// the animals of the level can be bought, each for its price in <see cref="Pricelist"/>.
    /// </summary>
    public sealed class AnimalButtons : GameObjectModel
    {
        #region Constants and Fields

        /// <summary>
        /// Identifies the money of the level, which the bar follows.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<int> MoneyProperty = DependencyProperty.Register<int>("Money", typeof(AnimalButtons));

        /// <summary>
        /// The animals of the bar, from its left end.
        /// </summary>
        public static readonly IList<AnimalType> ButtonOrder = new[]
        {
            AnimalType.Chicken, AnimalType.Pig, AnimalType.Cow, AnimalType.Ostrich, AnimalType.Cat, AnimalType.Dog
        };

        /// <summary>
        /// The price of each animal: a producing animal costs twice what the car gets for it.
        /// </summary>
        private static readonly Dictionary<AnimalType, int> Prices = new Dictionary<AnimalType, int>
        {
            { AnimalType.Chicken, 100 },
            { AnimalType.Pig, 1000 },
            { AnimalType.Cow, 10000 },
            { AnimalType.Ostrich, 70000 },
            { AnimalType.Cat, 1000 },
            { AnimalType.Dog, 2000 }
        };

        private readonly ObservableCollection<AnimalType> availableAnimals;
        private readonly GameLevel level;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Makes the bar of a level. The animals that can be bought are those the level starts
        /// with and those its goals ask for.
        /// </summary>
        public AnimalButtons([NotNull] GameLevel level)
        {
            this.level = level;

            var description = level.GetLevelInfo();
            var animals = description.Animals.Concat(description.Goals.OfType<AnimalGoalDescription>().Select(goal => goal.AnimalType));
            this.availableAnimals = new ObservableCollection<AnimalType>(ButtonOrder.Where(animals.Contains).ToList());

            this.SetBinding(MoneyProperty, level.Money, GameUI.Money.AmountProperty);
        }

        #endregion

        #region Properties

        [NotNull]
        public Dictionary<AnimalType, int> Pricelist
        {
            get { return Prices; }
        }

        [NotNull]
        public ObservableCollection<AnimalType> AvailableAnimals
        {
            get { return this.availableAnimals; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Buys an animal from the level for its price. An animal the level does not offer is not
        /// bought.
        /// </summary>
        /// <returns>True when the animal was bought.</returns>
        public bool Buy(AnimalType animalType)
        {
            return this.availableAnimals.Contains(animalType) && this.level.BuyAnimal(animalType, Prices[animalType]);
        }

        #endregion
    }
}
