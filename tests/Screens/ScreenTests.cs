using System;
using System.Linq;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.MainMenu;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Microsoft.Xna.Framework;
using Tests.Render;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Screens
{
    // Needs a display and OpenAL: run under xvfb-run with ALSOFT_DRIVERS=null.
    public class ScreenTests
    {
        /// <summary>The map's canvas, as MapScreenTemplate names it (a hidden string's id).</summary>
        private const string MapCanvas = "-144771412";

        /// <summary>Three levels in a row; the second needs the well at level 1 from the shop.</summary>
        private static MapData Map()
        {
            var map = new MapData();
            map.Levels.Add(Level("1_1", 100, 100, "1_2"));
            map.Levels.Add(Level("1_2", 200, 150, "1_3"));
            map.Levels[1].RequiredBuildings.Add(new BuildingUpgradeLevel { BuildingType = UpgradeableBuildingType.Well, Level = 1 });
            map.Levels.Add(Level("1_3", 300, 200));
            return map;
        }

        private static LevelDescription Level(string id, int x, int y, params string[] next)
        {
            var level = new LevelDescription { Id = id, NameId = "Level" + id, LevelPositionX = x, LevelPositionY = y, StartMoney = 100, GoldTime = 60, SilverTime = 120 };
            level.Goals.Add(new MoneyGoalDescription { Amount = 1000 });
            foreach (string nextId in next)
            {
                level.NextLevelIdentifiers.Add(nextId);
            }

            return level;
        }

        /// <summary>Closes the hints and the goals a screen opens with, by Back once they take input.</summary>
        private static void Dismiss(ScreenHost host)
        {
            for (int i = 0; i < 30 && host.Controls.OfType<Dialog>().Any(d => d.Visibility); i++)
            {
                host.Update(TimeSpan.FromSeconds(2));
                host.Back();
            }

            Assert.DoesNotContain(host.Controls.OfType<Dialog>(), d => d.Visibility);
        }

        private static Button[] LevelButtons(ScreenHost host) => host.Find<Canvas>(MapCanvas).Children.OfType<Button>().ToArray();

        [Fact]
        public void EachScreenHandsOnToTheNextOnItsUsersAction()
        {
            RenderHost.Run(render =>
            {
                using (var host = new ScreenHost(render, Map()))
                {
                    host.Start();

                    // The logo slides wait out their time; a tap skips each of them.
                    for (int i = 0; i < 10; i++)
                    {
                        host.Update();
                    }

                    Assert.Same(host.Loader, host.Current);
                    host.SkipLogo.Tapped = true;
                    var menu = host.RunTo<MainMenuGameScreen>(10);

                    // Start goes through the loading screen, which drops the menu, to the map.
                    host.Tap(host.Find<Button>("StartButton"));
                    var map = host.RunTo<MapGameScreen>();
                    Assert.Null(menu.Scene);

                    // A level of the map asks first; Yes starts it.
                    Dismiss(host);
                    host.Tap(LevelButtons(host)[0]);
                    host.Tap(new Vector2(315, 307));
                    var level = host.RunTo<GameLevelScreen>();
                    Assert.Null(map.Scene);
                    Assert.Equal("1_1", level.GameLevel.LevelId);

                    // The game menu's quit to the map waits for the player's yes.
                    Dismiss(host);
                    host.Back();
                    host.Guide.Answer = null;
                    host.Tap(host.Find<Button>("LevelMap"));
                    host.Update();
                    Assert.Same(level, host.Current);
                    host.Guide.Answer = 0;
                    host.Tap(host.Find<Button>("LevelMap"));
                    host.RunTo<MapGameScreen>();

                    // The game menu's quit to the main menu.
                    host.Tap(LevelButtons(host)[0]);
                    host.Tap(new Vector2(315, 307));
                    host.RunTo<GameLevelScreen>();
                    Dismiss(host);
                    host.Back();
                    host.Tap(host.Find<Button>("MainMenu"));
                    host.RunTo<MainMenuGameScreen>();

                    // Back on the map goes to the menu; Back on the menu ends the game.
                    host.Tap(host.Find<Button>("StartButton"));
                    host.RunTo<MapGameScreen>();
                    Dismiss(host);
                    host.Back();
                    host.RunTo<MainMenuGameScreen>();
                    host.Back();
                    host.Update();
                    Assert.True(host.Exited);
                }
            });
        }

        [Fact]
        public void TheMapShowsEachLevelFromThePlayersCompletedLevels()
        {
            RenderHost.Run(render =>
            {
                using (var host = new ScreenHost(render, Map()))
                {
                    host.Data.GameData.PlayerData.CompletedLevels.Add(new CompletedLevelData { LevelId = "1_1", Result = CompletedLevelResult.Gold });
                    host.Show(new MapGameScreen(host.Container));
                    host.Update();
                    Dismiss(host);

                    // The completed level and the one it leads to; the second still needs the shop's well.
                    Assert.Equal(2, LevelButtons(host).Length);
                    Assert.Equal(new[] { "GoalPics/gold_star", "GoalPics/star_empty", "GoalPics/star_gray" }, host.Loaded.Where(name => name.StartsWith("GoalPics/")));

                    // Tapping it shows what it needs from the shop instead of starting it.
                    host.Tap(LevelButtons(host)[1]);
                    host.Update();
                    Assert.True(host.Find<Button>("DialogFade").ActualVisibility);
                    Assert.DoesNotContain(host.Controls, c => c.Name == "DISABLEEVENTS");
                }
            });
        }

        [Fact]
        public void TheShopsUpgradeTakesTheBanksMoneyAndOpensTheLevelThatNeedsIt()
        {
            RenderHost.Run(render =>
            {
                using (var host = new ScreenHost(render, Map()))
                {
                    var player = host.Data.GameData.PlayerData;
                    player.CompletedLevels.Add(new CompletedLevelData { LevelId = "1_1", Result = CompletedLevelResult.Normal });
                    player.StarsCount = 1000;
                    host.Show(new MapGameScreen(host.Container));
                    host.Update();
                    Dismiss(host);

                    host.Tap(host.Find<Button>("-144771341"));
                    host.Update();
                    Button upgrade() => host.Find<Canvas>("Well").Children.OfType<Button>().Single(b => b.Name == "Upgrade");
                    host.Tap(upgrade());
                    Assert.Equal(1000 - BuildingProperties.WellProperties[1].UpgradePrice, player.StarsCount);
                    Assert.Equal(1, player.BuildingUpgradeLevels.Single(level => level.BuildingType == UpgradeableBuildingType.Well).Level);

                    // Less than the next level costs buys nothing.
                    player.StarsCount = BuildingProperties.WellProperties[2].UpgradePrice - 1;
                    host.Update();
                    host.Tap(upgrade());
                    Assert.Equal(BuildingProperties.WellProperties[2].UpgradePrice - 1, player.StarsCount);
                    Assert.Equal(1, player.BuildingUpgradeLevels.Single(level => level.BuildingType == UpgradeableBuildingType.Well).Level);

                    // With the well bought, the level that needed it asks to be started.
                    host.Back();
                    host.Update();
                    host.Tap(LevelButtons(host)[1]);
                    host.Update();
                    Assert.True(host.Find<Canvas>("DISABLEEVENTS").ActualVisibility);
                }
            });
        }

        [Fact]
        public void ANewGameFromTheMenuDropsTheProgressOnlyOnYes()
        {
            RenderHost.Run(render =>
            {
                using (var host = new ScreenHost(render, Map()))
                {
                    var player = host.Data.GameData.PlayerData;
                    player.CompletedLevels.Add(new CompletedLevelData { LevelId = "1_1", Result = CompletedLevelResult.Silver });
                    host.Show(new MainMenuGameScreen(host.Container));
                    host.Update();

                    host.Guide.Answer = 1;
                    host.Tap(host.Find<Button>("NewGameHint"));
                    host.Update();
                    Assert.IsType<MainMenuGameScreen>(host.Current);
                    Assert.Single(player.CompletedLevels);

                    host.Guide.Answer = 0;
                    host.Tap(host.Find<Button>("NewGameHint"));
                    Assert.Empty(player.CompletedLevels);
                }
            });
        }
    }
}
