/*
 * Holds a level's goal list and prize settings, and tracks progress toward the goals from game
 * events. LoadGoals turns the level description's goal entries into money, animal and product
 * goals. Initialize stores the prizes and time limits, then subscribes to the meadow's animals,
 * the storehouse's products and the money amount. Each handler updates the matching goal's
 * CurrentAmount and calls CheckCompleted, which raises Completed when every goal has reached its
 * Amount. ResetGoals zeroes progress on the existing goals without rebuilding them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Serialization;
using CYVEREX.Framework.Templates;

#endregion

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
    [Serializer("LevelGoalsSerializer")]
    public sealed class LevelGoals : GameObjectModel
    {
        #region Constants and Fields

        /// <summary>
        /// Prize and time thresholds are written only by Initialize, through the private setters,
        /// and read through the internal getters.
        /// </summary>
        private Int32 goldPrize;

        private TimeSpan goldTime;

        private Int32 prize;

        private Int32 silverPrize;

        private TimeSpan silverTime;

        #endregion

        #region Constructors and Destructors

        public LevelGoals()
        {
            Goals = new Collection<LevelGoal>();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by CheckCompleted whenever a tracked change leaves every goal met, so it can fire
        /// more than once.
        /// </summary>
        public event EventHandler Completed;

        #endregion

        #region Properties

        [NotNull]
        public Collection<LevelGoal> Goals { get; private set; }

        #endregion

        #region Methods

        internal Int32 GetGoldPrize()
        {
            return goldPrize;
        }

        private void SetGoldPrize(Int32 value)
        {
            goldPrize = value;
        }

        internal TimeSpan GetGoldTime()
        {
            return goldTime;
        }

        private void SetGoldTime(TimeSpan value)
        {
            goldTime = value;
        }

        internal Int32 GetPrize()
        {
            return prize;
        }

        private void SetPrize(Int32 value)
        {
            prize = value;
        }

        internal Int32 GetSilverPrize()
        {
            return silverPrize;
        }

        private void SetSilverPrize(Int32 value)
        {
            silverPrize = value;
        }

        internal TimeSpan GetSilverTime()
        {
            return silverTime;
        }

        private void SetSilverTime(TimeSpan value)
        {
            silverTime = value;
        }

        internal void LoadGoals([NotNull] LevelDescription levelDescription)
        {
            // Replaces the list, so goals from an earlier load are dropped; entries of any other
            // description type add nothing.
            Goals = new Collection<LevelGoal>();

            foreach (LevelGoalDescription goal in levelDescription.Goals)
            {
                var moneyGoal = goal as MoneyGoalDescription;
                var animalGoal = goal as AnimalGoalDescription;
                var productGoal = goal as ProductGoalDescription;

                // A money goal's CurrentAmount is left at its default here and is only set when
                // the money amount changes.
                if (moneyGoal != null)
                {
                    Goals.Add(new MoneyGoal { Amount = moneyGoal.Amount });
                }

                // An animal goal starts at the number of animals of its type already listed in the
                // description; for example, two matching entries give a starting CurrentAmount of
                // 2.
                if (animalGoal != null)
                {
                    Goals.Add(
                        new AnimalGoal
                        {
                            Amount = animalGoal.Amount,
                            CurrentAmount = levelDescription.Animals.Count(x => x == animalGoal.AnimalType),
                            AnimalType = animalGoal.AnimalType
                        });
                }

                if (productGoal != null)
                {
                    Goals.Add(
                        new ProductGoal()
                        {
                            Amount = productGoal.Amount,
                            CurrentAmount = 0,
                            ProductType = productGoal.ProductType
                        });
                }
            }
        }

        /// <summary>
        /// Clears completion and sets every goal's progress to zero, including animal goals that
        /// LoadGoals seeded from the description's animal list.
        /// </summary>
        internal void ResetGoals([NotNull] LevelDescription levelDescription)
        {
            foreach (LevelGoal goal in Goals)
            {
                goal.IsComplete = false;
                goal.CurrentAmount = 0;
            }
        }

        /// <summary>
        /// Time limits arrive in seconds. Each call adds another subscription to all three sources,
        /// so calling it twice would make every change count twice.
        /// </summary>
        internal void Initialize([NotNull] LevelDescription levelDescription, [NotNull] Storehouse storehouse, [NotNull] Meadow meadow, [NotNull] Money money)
        {
            SetPrize(levelDescription.Prize);
            SetSilverPrize(levelDescription.SilverPrize);
            SetSilverTime(TimeSpan.FromSeconds(levelDescription.SilverTime));
            SetGoldPrize(levelDescription.GoldPrize);
            SetGoldTime(TimeSpan.FromSeconds(levelDescription.GoldTime));

            meadow.Animals.CollectionChanged += Animals_CollectionChanged;
            storehouse.Products.CollectionChanged += Storehouse_CollectionChanged;
            money.AmountChanged += Money_AmountChanged;
        }

        internal void RaiseCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each added animal increments, and each removed animal decrements, the first animal goal
        /// of that animal's type. Other collection actions change no counts but still trigger the
        /// completion check.
        /// </summary>
        private void Animals_CollectionChanged([NotNull] Object sender, [NotNull] NotifyCollectionChangedEventArgs<ProducingAnimal> e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ProducingAnimal animal in e.NewItems)
                {
                    ProducingAnimal tempAnimal = animal;

                    AnimalGoal goal = Goals.OfType<AnimalGoal>().Where(x => x.AnimalType == tempAnimal.Type).FirstOrDefault();

                    if (goal != null)
                    {
                        goal.CurrentAmount++;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ProducingAnimal animal in e.OldItems)
                {
                    ProducingAnimal tempAnimal = animal;

                    AnimalGoal goal = Goals.OfType<AnimalGoal>().Where(x => x.AnimalType == tempAnimal.Type).FirstOrDefault();

                    if (goal != null)
                    {
                        goal.CurrentAmount--;
                    }
                }
            }

            CheckCompleted();
        }

        private void CheckCompleted()
        {
            // Example: amounts 3 and 5 with progress 3 and 4 give one met goal out of two, so
            // nothing is raised. An empty goal list gives 0 == 0, so any tracked change raises
            // Completed.
            Int32 completedGoalsCount = Goals.Where(x => x.CurrentAmount >= x.Amount).Count();

            if (completedGoalsCount == Goals.Count)
            {
                RaiseCompleted();
            }
        }

        private void Money_AmountChanged([NotNull] Object sender, [NotNull] EventArgs e)
        {
            // The sender is cast to Money, so this handler must be subscribed only to a Money
            // instance.
            var money = (Money)sender;
            var moneyGoal = Goals.OfType<MoneyGoal>().FirstOrDefault();

            // Without a money goal, the change is ignored and no completion check runs.
            if (moneyGoal == null)
            {
                return;
            }

            // Progress mirrors the current balance rather than accumulating it, so spending lowers
            // it again.
            moneyGoal.CurrentAmount = money.Amount;
            CheckCompleted();
        }

        private void Storehouse_CollectionChanged([NotNull] Object sender, [NotNull] NotifyCollectionChangedEventArgs<ProductType> e)
        {
            // Only additions count: removing products never lowers a product goal and skips the
            // completion check, so progress reflects products ever stored.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (ProductType productType in e.NewItems)
            {
                ProductType tempProduct = productType;

                ProductGoal goal = Goals.OfType<ProductGoal>().Where(x => x.ProductType == tempProduct).FirstOrDefault();

                if (goal != null)
                {
                    goal.CurrentAmount++;
                }
            }

            CheckCompleted();
        }

        #endregion
    }
}
