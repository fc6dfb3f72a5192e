using System;
using System.Linq;
using CYVEREX.Framework.Render;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using Microsoft.Xna.Framework;
using Tests.Render;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Level
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so they take turns on the render host.
    /// </summary>
    [Collection("Render")]
    public class GameLevelTests
    {
        /// <summary>
        /// One update step at 30 frames per second.
        /// </summary>
        private static readonly TimeSpan OneFrame = TimeSpan.FromSeconds(1.0 / 30);

        /// <summary>A spot in the middle of the meadow, clear of every building.</summary>
        private static readonly Vector2 Meadow = new Vector2(400, 300);

        /// <summary>
        /// Short form so the waits below read as plain seconds.
        /// </summary>
        private static TimeSpan Seconds(double seconds) => TimeSpan.FromSeconds(seconds);

        /// <summary>A level that is not won on the way: its money goal is out of reach.</summary>
        private static LevelDescription Description(params AnimalType[] animals)
        {
            // GoldTime 60 and SilverTime 120 are set only so the description is complete. No test
            // here uses this level to reach them.
            var description = new LevelDescription { Id = "test", StartMoney = 10000, GoldTime = 60, SilverTime = 120 };
            foreach (var animal in animals)
            {
                description.Animals.Add(animal);
            }

            // A million is far beyond StartMoney 10000. The money goal is never met, so no test
            // ends by winning part way through.
            description.Goals.Add(new MoneyGoalDescription { Amount = 1000000 });
            return description;
        }

        private static bool HasProduct(GameLevel level, ProductType type) => level.Meadow.Products.Any(x => x.ProductType == type);

        /// <summary>The middle of a sprite as it is drawn, where the player taps it.</summary>
        private static Vector2 Drawn(ImageSprite sprite) => sprite.Position - sprite.CurrentState.Origin
            + new Vector2(sprite.CurrentState.FrameWidth, sprite.CurrentState.FrameHeight) / 2;

        /// <summary>
        /// Each upgrade level has its own sprite, so the tap point follows CurrentLevel.
        /// </summary>
        private static Vector2 Drawn(Building building) => Drawn(building.GetSpritesByLevel()[building.CurrentLevel]);

        [Fact]
        public void FedChickenLaysOnTimeAndAStarvingOneDies()
        {
            RenderHost.Run(host =>
            {
                using (var game = new LevelHost(host))
                {
                    GameLevel level = game.Start(Description(AnimalType.Chicken));
                    // One tap on open meadow grows a single patch of grass.
                    game.Tap(Meadow);
                    game.Run(OneFrame);
                    Assert.Single(level.Meadow.Grass);

                    // It goes hungry at 10 s, walks to the grass and eats, and lays after 20 s of being fed.
                    TimeSpan laid = game.Run(Seconds(40), () => HasProduct(level, ProductType.Egg));
                    // The window allows for hunger at 10 s, the walk to the grass, and 20 s of
                    // feeding.
                    Assert.InRange(laid.TotalSeconds, 20, 30);
                    Assert.Single(level.Meadow.Animals);
                    Assert.True(level.NoAnimalsWereLost);
                }

                using (var game = new LevelHost(host))
                {
                    GameLevel level = game.Start(Description(AnimalType.Chicken));
                    // No grass is grown. By 16 s the chicken is hungry, past the 10 s mark.
                    game.Run(Seconds(16));
                    Assert.Equal(AnimalState.Hungry, level.Meadow.Animals.Single().State);
                    // The chicken dies within the next 4 s without ever laying.
                    game.Run(Seconds(4), () => HasProduct(level, ProductType.Egg));
                    Assert.Empty(level.Meadow.Animals);
                    Assert.False(HasProduct(level, ProductType.Egg));
                    // The death is recorded as a lost animal.
                    Assert.False(level.NoAnimalsWereLost);
                }
            });
        }

        [Fact]
        public void TappedBuildingsOpenTheirDepotsTheAirplaneDeliversTapsFillTheStorehouseAndTheCarSellsIt()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                LevelDescription description = Description();
                description.AccessibleAirplaneProducts.Add(ProductType.CheeseFerment);
                GameLevel level = game.Start(description);

                // The car and the storehouse open the depot, the airplane its own, where they are drawn.
                int depots = 0, airplaneDepots = 0;
                level.ShowDepot += (sender, e) => depots++;
                level.ShowAirplaneDepot += (sender, e) => airplaneDepots++;
                game.Tap(Drawn(level.Car));
                game.Tap(Drawn(level.Storehouse));
                game.Tap(Drawn(level.Airplane));
                Assert.Equal(2, depots);
                Assert.Equal(1, airplaneDepots);

                // Two boxes of 15 at 30 each; the depot's OK marks the plane, and the level pays and sends it.
                var order = level.AirplaneWarehouse.AvailableProducts.Single();
                order.Dispatch(15);
                order.Dispatch(15);
                // 30 units at 30 each.
                Assert.Equal(900, level.AirplaneWarehouse.TotalPrice);
                level.Airplane.Active = true;
                game.Run(OneFrame);
                // Paid on the first frame after Active is set: 10000 - 900 = 9100.
                Assert.Equal(9100, level.Money.Amount);
                Assert.Equal(BuildingState.Working, level.Airplane.State);
                // Nothing has landed 19 s after sending. By 21 s all 30 units are on the meadow.
                game.Run(Seconds(19));
                Assert.Empty(level.Meadow.Products);
                game.Run(Seconds(2));
                Assert.Equal(30, level.Meadow.Products.Count(x => x.ProductType == ProductType.CheeseFerment));
                game.Run(Seconds(5));

                // Six of size 10 fill the storehouse of 60; the seventh stays on the meadow.
                int fails = 0;
                level.Storehouse.Fail += (sender, e) => fails++;
                for (int i = 0; i < 7; i++)
                {
                    game.Tap(Drawn(level.Meadow.Products.First().GetSprite()));
                    game.Run(OneFrame);
                }

                Assert.Equal(6, level.Storehouse.Products.Count);
                // 30 delivered minus 6 stored leaves 24.
                Assert.Equal(24, level.Meadow.Products.Count);
                // Only the seventh tap fails, once the 60 of room is used up.
                Assert.Equal(1, fails);
                Assert.Equal(6, level.ProductsCollected);

                // Sold by the car: paid when it comes back from its 20 s trip.
                level.DepotPrice.UpdateGoods();
                level.DepotPrice.Products.Single().DispatchAll();
                // The six stored units at 30 each.
                Assert.Equal(180, level.DepotPrice.TotalPrice);
                level.DepotPrice.SellAll();
                Assert.Empty(level.Storehouse.Products);
                game.Run(Seconds(19));
                // Selling empties the storehouse at once, but the money is still 9100 before the
                // car returns.
                Assert.Equal(9100, level.Money.Amount);
                game.Run(Seconds(2));
                // 9100 + 180 = 9280 once the car is back.
                Assert.Equal(9280, level.Money.Amount);
                Assert.Equal(BuildingState.Idle, level.Car.State);
            });
        }

        [Fact]
        public void AnAirplaneOrderBeyondItsBoxesCostsWhatTheBoxesTook()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                LevelDescription description = Description();
                description.AccessibleAirplaneProducts.Add(ProductType.CheeseFerment);
                GameLevel level = game.Start(description);

                // One, then more than the two boxes of 15 have room for: 30 are paid at 30 each.
                var order = level.AirplaneWarehouse.AvailableProducts.Single();
                order.Dispatch(1);
                order.Dispatch(30);
                // 1 + 30 = 31 were asked for, but the two boxes hold only 30. The price is 30 × 30
                // = 900, not 31 × 30.
                Assert.Equal(900, level.AirplaneWarehouse.TotalPrice);
                level.Airplane.Active = true;
                game.Run(OneFrame);
                // 10000 - 900 = 9100. Only the boxed units are paid for.
                Assert.Equal(9100, level.Money.Amount);
            });
        }

        [Fact]
        public void ACatCarriesALaidEggIntoTheStorehouseAndTheLevelPlaysOn()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                GameLevel level = game.Start(Description(AnimalType.Chicken, AnimalType.Cat));
                game.Tap(Meadow);
                game.Run(Seconds(40), () => HasProduct(level, ProductType.Egg));
                Assert.True(HasProduct(level, ProductType.Egg));

                game.Run(Seconds(30), () => level.Storehouse.Products.Count > 0);
                // One more second after the egg first appears in the storehouse, so the cat's
                // delivery settles before the checks.
                game.Run(Seconds(1));
                Assert.Equal(ProductType.Egg, level.Storehouse.Products.Single());
                Assert.False(HasProduct(level, ProductType.Egg));
            });
        }

        [Fact]
        public void TheEmptiedWellFailsAndATapRefillsItForMoney()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                GameLevel level = game.Start(Description());
                int fails = 0;
                level.Well.Fail += (sender, e) => fails++;

                // Five taps of 20 empty the well of 100; the sixth grows nothing.
                for (int i = 0; i < 6; i++)
                {
                    // Each tap lands 30 apart along one row, so every tap is at a fresh point.
                    game.Tap(Meadow + new Vector2(30 * i, 0));
                    game.Run(OneFrame);
                }

                Assert.Equal(5, level.Meadow.Grass.Count);
                Assert.Equal(1, fails);

                // A tap on the well buys the refill of level 0 for 19; it is full again after 3 s.
                game.Tap(Drawn(level.Well));
                // 10000 - 19 = 9981, charged on the tap itself, before any frame runs.
                Assert.Equal(9981, level.Money.Amount);
                Assert.Equal(BuildingState.Working, level.Well.State);
                // 0.1 s of margin past the 3 s refill.
                game.Run(Seconds(3.1));
                Assert.Equal(BuildingState.Idle, level.Well.State);
                // A point away from the row of earlier taps, so this grass gets its own spot.
                game.Tap(Meadow - new Vector2(0, 40));
                game.Run(OneFrame);
                Assert.Equal(6, level.Meadow.Grass.Count);
            });
        }

        [Fact]
        public void TheWellUpgradedByItsButtonFallsBackOntoItsPlace()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                // Added before Start so the level is built with upgrade level 1 open to the well.
                game.Data.GameData.PlayerData.BuildingUpgradeLevels.Add(
                    new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Well, Level = 1 });
                GameLevel level = game.Start(Description());
                Vector2 place = level.Well.Position;

                // The button sits on the placeholder well; level 1 costs 300 and drops in from above.
                game.Tap(Drawn(level.Well));
                // 10000 - 300 = 9700.
                Assert.Equal(9700, level.Money.Amount);
                Assert.Equal(BuildingState.Upgrading, level.Well.State);
                game.Run(Seconds(1));
                Assert.Equal(1, level.Well.CurrentLevel);
                Assert.Equal(BuildingState.Idle, level.Well.State);
                // After dropping in, the well ends exactly where it stood before the upgrade.
                Assert.Equal(place, level.Well.Position);
            });
        }

        [Fact]
        public void DryingShedTurnsAStoredEggIntoDriedEggs()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                LevelDescription description = Description(AnimalType.Chicken);
                description.Buildings.Add(new ProducingBuildingSiteDescription
                {
                    BuildingType = ProducingBuildingType.DriedEggsHouse, IsBuilt = true, Place = ProducingBuildingPlace.TopLeft
                });
                GameLevel level = game.Start(description);
                game.Tap(Meadow);
                game.Run(Seconds(40), () => HasProduct(level, ProductType.Egg));
                game.Tap(level.Meadow.Products.Single().Position);
                game.Run(OneFrame);
                Assert.Equal(new[] { ProductType.Egg }, level.Storehouse.Products);

                game.Tap(Drawn(level.ProducingBuildings.Single().GetBuilding()));
                Assert.Empty(level.Storehouse.Products);
                // Measured from the tap, so the range checks only the shed's production time.
                TimeSpan started = level.Playtime;
                TimeSpan made = game.Run(Seconds(20), () => HasProduct(level, ProductType.DriedEggs));
                Assert.InRange((made - started).TotalSeconds, 15, 16);
            });
        }

        [Fact]
        public void BearLandsOnTimeADogHoldsItAndTapsCageIt()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                LevelDescription description = Description(AnimalType.Dog);
                description.BearAppearTimes.Add(new BearAppearTime { BearType = AnimalType.BrownBear, TimeInSeconds = 5 });
                GameLevel level = game.Start(description);

                // 4.9 s and then 0.2 s more bracket the bear's 5 s appear time.
                game.Run(Seconds(4.9));
                Assert.Empty(level.Meadow.Bears);
                game.Run(Seconds(0.2));
                Bear bear = level.Meadow.Bears.Single();
                Assert.Equal(AnimalState.Landing, bear.State);

                game.Run(Seconds(10), () => bear.State == AnimalState.HuntedDown);
                Assert.Equal(AnimalState.HuntedDown, bear.State);

                // Five taps build the cage of level 0; one more carries the caged bear to the storehouse.
                for (int i = 0; i < 5; i++)
                {
                    // Taps go 20 above Position, the same point for every tap.
                    game.Tap(bear.Position - new Vector2(0, 20));
                    game.Run(OneFrame);
                }

                Assert.Equal(AnimalState.Caged, bear.State);
                game.Tap(bear.Position - new Vector2(0, 20));
                game.Run(OneFrame);
                Assert.Empty(level.Meadow.Bears);
                Assert.Equal(new[] { ProductType.BrownBear }, level.Storehouse.Products);
                Assert.True(level.AllBearsWereHuntedByADog);
            });
        }

        [Fact]
        public void GoalsCountAndTheLevelIsWonWithTheResultItsTimeEarns()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                var description = new LevelDescription
                {
                    Id = "goals", StartMoney = 1000, Prize = 100, GoldPrize = 50, SilverPrize = 20, GoldTime = 10, SilverTime = 20
                };
                description.Animals.Add(AnimalType.Chicken);
                description.Goals.Add(new AnimalGoalDescription { AnimalType = AnimalType.Chicken, Amount = 2 });
                GameLevel level = game.Start(description);
                PlayerData player = game.Data.GameData.PlayerData;
                int completed = 0;
                level.Completed += (sender, e) => completed++;
                var goal = (AnimalGoal)level.LevelGoals.Goals.Single();
                // The chicken the description starts with already counts as 1.
                Assert.Equal(1, goal.CurrentAmount);

                // A second chicken bought within the gold time wins the level with gold.
                game.Run(Seconds(2));
                // Bought at about 2 s, well inside GoldTime 10. This makes 2 of the 2 chickens the
                // goal asks for.
                Assert.True(level.BuyAnimal(AnimalType.Chicken, 50));
                game.Run(OneFrame);
                Assert.True(level.IsSuccess());
                Assert.Equal(1, completed);
                Assert.Equal(CompletedLevelResult.Gold, player.CompletedLevels.Single().Result);
                Assert.Equal(150, player.StarsCount);
                TimeSpan wonAt = level.Playtime;
                game.Run(Seconds(6));
                // Playtime stops once the level is won, so six more seconds leave it unchanged.
                Assert.Equal(wonAt, level.Playtime);
                Assert.Equal(150, level.MetaLevel.CurrentBank, 2);
                Assert.True(level.MetaLevel.GoalsShowCompleted);

                // Played again past the silver time: no medal, and the record keeps its gold.
                level.RestartLevel();
                // Cleared so that the frames run below advance the restarted level.
                level.IsPaused = false;
                game.Run(OneFrame);
                Assert.False(level.IsSuccess());
                Assert.Equal(1, goal.CurrentAmount);
                // 21 s is past SilverTime 20, so this win earns no medal and no bonus.
                game.Run(Seconds(21));
                Assert.False(level.IsSuccess());
                Assert.True(level.BuyAnimal(AnimalType.Chicken, 50));
                Assert.True(level.BuyAnimal(AnimalType.Chicken, 50));
                game.Run(OneFrame);
                Assert.Equal(2, completed);
                Assert.Equal(0, level.MetaLevel.Bonus);
                Assert.Equal(CompletedLevelResult.Gold, player.CompletedLevels.Single().Result);
                // 150 from the gold win plus 100 from the medal-less win gives 250. The stored
                // result stays Gold because the later, worse result does not replace it.
                Assert.Equal(250, player.StarsCount);
            });
        }

        [Fact]
        public void SavedLevelLoadsThroughTheSerializerAndPlaysOn()
        {
            RenderHost.Run(host =>
            {
                using var game = new LevelHost(host);
                LevelDescription description = Description(AnimalType.Chicken);
                GameLevel level = game.Start(description);
                game.Tap(Meadow);
                // 14 s is past the 10 s hunger mark but before an egg, so the save holds a chicken
                // part way through production.
                game.Run(Seconds(14));
                ProducingAnimal chicken = level.Meadow.Animals.Single();
                float health = chicken.CurrentHealth;
                TimeSpan production = chicken.ProductProductionRemainingTime;
                TimeSpan playtime = level.Playtime;
                float water = level.Well.CurrentProgress;
                game.SaveAndClose();

                level = game.Start(description, game.Data.LoadCurrentPlayerGameState());
                Assert.Equal(playtime, level.Playtime);
                // Nothing was bought or sold, so the loaded money is still the start amount.
                Assert.Equal(10000, level.Money.Amount);
                Assert.Equal(water, level.Well.CurrentProgress);
                Assert.Single(level.Meadow.Grass);
                chicken = level.Meadow.Animals.Single();
                Assert.Equal(health, chicken.CurrentHealth);
                Assert.Equal(production, chicken.ProductProductionRemainingTime);

                TimeSpan laid = game.Run(Seconds(30), () => HasProduct(level, ProductType.Egg));
                Assert.InRange(laid.TotalSeconds, 20, 30);
                // The same loaded chicken lays, so no animal was replaced or added.
                Assert.Same(chicken, level.Meadow.Animals.Single());
            });
        }
    }
}
