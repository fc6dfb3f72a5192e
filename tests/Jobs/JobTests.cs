using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CYVEREX.Framework.UI.Controls;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.MainMenu;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using Microsoft.Xna.Framework;
using Tests.Render;
using Tests.Screens;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Jobs
{
    // Needs a display and OpenAL: run under xvfb-run with ALSOFT_DRIVERS=null.
    public class JobTests
    {
        /// <summary>The level the trial keeps locked (a hidden string's id, as MapScreenTemplate names it).</summary>
        private const string TrialLevel = "-144771456";

        /// <summary>"1_1" is won by one chicken and leads to the trial's level, which asks for money.</summary>
        private static MapData Map()
        {
            var map = new MapData();
            var first = new LevelDescription { Id = "1_1", NameId = "1_1", LevelPositionX = 100, LevelPositionY = 100, StartMoney = 100, GoldTime = 60, SilverTime = 120 };
            first.Goals.Add(new AnimalGoalDescription { AnimalType = AnimalType.Chicken, Amount = 1 });
            first.NextLevelIdentifiers.Add(TrialLevel);
            var second = new LevelDescription { Id = TrialLevel, NameId = "1_2", LevelPositionX = 200, LevelPositionY = 150, StartMoney = 100, GoldTime = 60, SilverTime = 120 };
            second.Goals.Add(new MoneyGoalDescription { Amount = 1000 });
            map.Levels.Add(first);
            map.Levels.Add(second);
            return map;
        }

        /// <summary>Closes the hints and the goals a screen opens with, by Back once they take input.</summary>
        private static void Dismiss(ScreenHost host)
        {
            for (int i = 0; i < 20 && host.Controls.OfType<Dialog>().Any(d => d.Visibility); i++)
            {
                host.Update(TimeSpan.FromSeconds(2));
                host.Back();
            }
        }

        /// <summary>Shows the screen in place of the current one, which goes first, as the loading screen does it.</summary>
        private static T Replace<T>(RenderHost render, ScreenHost host, T screen) where T : GameScreen
        {
            if (host.Current != null)
            {
                render.Scenes.Scenes.Remove(host.Current.Scene);
                host.Current.Dispose();
            }

            host.Show(screen);
            host.Update();
            return screen;
        }

        private static void ShowMenu(RenderHost render, ScreenHost host) => Replace(render, host, new MainMenuGameScreen(host.Container));

        private static GameLevel StartLevel(RenderHost render, ScreenHost host, int index)
        {
            GameLevel level = Replace(render, host, new GameLevelScreen(host.Container, host.Data.MapData.Levels[index])).GameLevel;
            Dismiss(host);
            return level;
        }

        /// <summary>Starts the trial's level, buys a chicken for 50 of its 100 and closes the hints that come with it.</summary>
        private static GameLevel StartLevelWithABoughtChicken(RenderHost render, ScreenHost host)
        {
            GameLevel level = StartLevel(render, host, 1);
            Assert.True(level.BuyAnimal(AnimalType.Chicken, 50));
            host.Update(TimeSpan.FromSeconds(3));
            Dismiss(host);
            return level;
        }

        /// <summary>Wins "1_1" on a new level screen after the time given, by the chicken its goal asks for.</summary>
        private static void WinLevel(RenderHost render, ScreenHost host, double seconds)
        {
            GameLevel level = StartLevel(render, host, 0);
            host.Update(TimeSpan.FromSeconds(seconds));
            Assert.True(level.BuyAnimal(AnimalType.Chicken, 50));
            host.Update();
            Assert.True(level.IsSuccess());
        }

        [Fact]
        public void OptionsSetTheVolumesAndTheLockedScreenInTheGameData()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                ShowMenu(render, host);
                host.Tap(host.Find<Button>("OptionsButton"));
                host.Update();
                Slider[] sliders = host.Controls.OfType<Slider>().ToArray();
                host.Tap(sliders[0]);
                host.Tap(sliders[1], new Vector2(-sliders[1].ActualSize.X / 4, 0));
                host.Tap(host.Find<Toggle>("-144775939"));

                GameData data = host.Data.GameData;
                Assert.Equal(0.5f, data.SoundEffectsVolume, 1);
                Assert.Equal(0.25f, data.MusicVolume, 1);
                Assert.Equal(data.MusicVolume, BackgroundMusicPlayer.Volume);
                Assert.True(data.RunUnderALockedScreen);
                Assert.Contains("RunUnderALockedScreenConfirmationTitle", host.Guide.Shown);

                // The next menu's options show what the game data keeps.
                ShowMenu(render, host);
                Assert.Equal(new[] { data.SoundEffectsVolume, data.MusicVolume }, host.Controls.OfType<Slider>().Select(s => s.Value));
                Assert.True(host.Find<Toggle>("-144775939").Toggled);
            });
        }

        [Fact]
        public void TheGameMenuContinuesTheLevelOrRestartsItOnYes()
        {
            RenderHost.Run(render =>
            {
                MapData map = Map();
                map.Levels[1].Buildings.Add(new ProducingBuildingSiteDescription { BuildingType = ProducingBuildingType.DriedEggsHouse, IsBuilt = true, Place = ProducingBuildingPlace.TopLeft });
                using var host = new ScreenHost(render, map);
                GameLevel level = StartLevelWithABoughtChicken(render, host);

                host.Back();
                Assert.True(level.IsPaused);
                host.Tap(host.Find<Button>("Continue"));
                Assert.False(level.IsPaused);
                Assert.False(host.Find<Dialog>("Dialog").Visibility);

                host.Back();
                host.Guide.Answer = 1;
                host.Tap(host.Find<Button>("RestartLevel"));
                Assert.Equal(50, level.Money.Amount);
                host.Guide.Answer = 0;
                host.Tap(host.Find<Button>("RestartLevel"));
                Assert.Equal(100, level.Money.Amount);
                Assert.Empty(level.Meadow.Animals);
                Assert.True(level.Playtime < TimeSpan.FromSeconds(1));
                Assert.True(level.ProducingBuildings.Single().PrimaryBuilding.IsBuilt);

                // The goals show again, and closing them lets the level run.
                Assert.True(level.IsPaused);
                Dismiss(host);
                Assert.False(level.IsPaused);
                host.Update(TimeSpan.FromSeconds(2));
                Assert.True(level.Playtime > TimeSpan.FromSeconds(1));
            });
        }

        [Fact]
        public void TheDepotsAnimalsTabLoadsAnAnimalOntoTheCarThatSellsIt()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                GameLevel level = StartLevelWithABoughtChicken(render, host);
                host.Tap(level.Car.GetBounds().Center.ToVector2());
                host.Update();

                // Each tab shows the list its caption names, and the one not shown can be tapped.
                Toggle Tab(string caption) => host.Controls.OfType<Toggle>().First(t => t.Children.OfType<Label>().Single().Text.ToString() == caption);
                host.Tap(Tab("Animals"));
                host.Update();
                var animals = host.Find<Control>("AnimalsScroll");
                Assert.True(animals.Visibility);
                Assert.False(host.Find<Control>("ProductsScroll").Visibility);
                host.Tap(host.Controls.SkipWhile(c => c != animals).OfType<Button>().First(b => b.Enabled));
                host.Update();
                host.Tap(host.Controls.OfType<Button>().First(b => b.Children.OfType<Label>().Any(l => l.Text.ToString() == "OK")));
                host.Update();
                Assert.Empty(level.Meadow.Animals);
                host.Update(TimeSpan.FromSeconds(21));
                Assert.Equal(50 + AnimalCatalog.GetProducingProperties(AnimalType.Chicken).SellPrice, level.Money.Amount);

                host.Tap(level.Car.GetBounds().Center.ToVector2());
                host.Tap(Tab("Goods"));
                Assert.True(host.Find<Control>("ProductsScroll").Visibility);
                Assert.False(animals.Visibility);
            });
        }

        [Fact]
        public void EachHelpHintShowsOnceAndThePlayerDataRemembersIt()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                var tracker = host.Container.Resolve<HelpPopupTracker>();
                var shown = new List<HelpPopupId>();
                GameLevel PlayLevel()
                {
                    GameLevel level = Replace(render, host, new GameLevelScreen(host.Container, host.Data.MapData.Levels[0])).GameLevel;
                    tracker.PopupShown += (sender, e) => shown.Add(e.PopupId);
                    Dismiss(host);
                    return level;
                }

                PlayLevel();
                Assert.NotEmpty(shown);
                Assert.Equal(shown, host.Data.GameData.PlayerData.ShownHelpPopups);

                // The level played again shows none of them.
                PlayLevel();
                Assert.Equal(shown, host.Data.GameData.PlayerData.ShownHelpPopups);

                // A player who has seen every other hint still gets an animal's hint when one is bought.
                Collection<HelpPopupId> seen = host.Data.GameData.PlayerData.ShownHelpPopups;
                foreach (HelpPopupId id in new[] { HelpPopupId.WellHint, HelpPopupId.NoMoneyHint, HelpPopupId.AnimalsBuyButtonHint, HelpPopupId.DepotHint, HelpPopupId.DepotFullHint, HelpPopupId.GoalsHint }.Except(seen).ToList())
                {
                    seen.Add(id);
                }

                GameLevel level = PlayLevel();
                shown.Clear();
                Assert.True(level.BuyAnimal(AnimalType.Pig, 0));
                host.Update(TimeSpan.FromSeconds(3));
                host.Update();
                Assert.Equal(new[] { HelpPopupId.PigHint }, shown);
            });
        }

        [Fact]
        public void AchievementsWonInTrialAreHeldBackUntilBoughtAndListedEarnedOrHidden()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                var service = host.Container.Resolve<AchievementService>();
                PlayerData player = host.Data.GameData.PlayerData;
                bool Earned(AchievementId id) => service.Achievements.Single(a => a.Id == id).IsEarned;

                // Won without a tap or a hint: both are held back in trial, and the full version is offered.
                WinLevel(render, host, 5);
                var held = new[] { AchievementId.AwardsWithoutClick, AchievementId.AwardsWithoutHint };
                Assert.Equal(held, player.TrialModeAchievements.Intersect(held));
                Assert.Contains("TrialModeTitle", host.Guide.Shown);
                Assert.DoesNotContain(held, Earned);

                // Bought: a faster win's best time goes out, and the held-back ones with it.
                host.Data.GameData.IsInTrialMode = false;
                WinLevel(render, host, 0);
                Assert.Empty(player.TrialModeAchievements);
                Assert.All(held.Append(AchievementId.AwardsBestTime), id => Assert.True(Earned(id)));

                // The awards list shows each earned one and hides the others.
                ShowMenu(render, host);
                host.Tap(host.Find<Button>("AwardsButton"));
                host.Update();
                Button[] badges = host.Find<Canvas>("-144769681").Children.OfType<Button>().Skip(1).ToArray();
                for (int id = 0; id < 15; id++)
                {
                    Assert.Equal((Earned((AchievementId)id), !Earned((AchievementId)id)), (badges[2 * id].Visibility, badges[2 * id + 1].Visibility));
                }
            });
        }

        [Fact]
        public void TheAwardsAndLeaderboardOverAMenuTakeTheTapsInsideThem()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                host.Data.GameData.PlayerData.CompletedLevels.Add(new CompletedLevelData { LevelId = "1_1", Result = CompletedLevelResult.Gold });

                // Opens the dialog, taps where the menu's button lies under it (drawn below the dialog) or opens an award's
                // details, then taps the middle of the OK: the menu takes the next opener's tap.
                void OpenTapAndClose(string opener, string under = null, bool details = false)
                {
                    host.Tap(host.Find<Button>(opener));
                    host.Update();
                    Dialog dialog = host.Controls.OfType<Dialog>().First(d => d.Visibility && d.Name != "Dialog");
                    Button ok = host.Controls.SkipWhile(c => c != dialog).OfType<Button>().First(b => b.Children.OfType<Label>().Any(l => l.Text.ToString() == "OK"));
                    if (under != null)
                    {
                        host.Tap(host.Find<Button>(under));
                        Assert.True(dialog.Visibility);
                        Assert.True(host.Find<Button>(under).LayerDepth < ok.LayerDepth);
                    }

                    if (details)
                    {
                        int shown = host.Controls.OfType<Dialog>().Count(d => d.ActualVisibility);
                        host.Tap(host.Find<Canvas>("-144769681").Children.OfType<Button>().Skip(1).First(b => b.Visibility));
                        host.Update();
                        Assert.Equal(shown + 1, host.Controls.OfType<Dialog>().Count(d => d.ActualVisibility));
                    }

                    host.Tap(ok);
                    Assert.False(dialog.Visibility);
                }

                // The main menu's New game lies under both OK buttons.
                ShowMenu(render, host);
                OpenTapAndClose("AwardsButton", details: true);
                OpenTapAndClose("ExitButton");

                StartLevel(render, host, 0);
                host.Back();
                OpenTapAndClose("Awards", "LevelMap");
                OpenTapAndClose("Awards", details: true);
                OpenTapAndClose("Leaderboard", "LevelMap");
                Assert.True(host.Find<Dialog>("Dialog").Visibility);
                Assert.DoesNotContain("DefaultNewGame", host.Guide.Shown);
                Assert.DoesNotContain("LevelMap", host.Guide.Shown);
            });
        }

        [Fact]
        public void AWonLevelsScoreIsWrittenAndTheMenusLeaderboardReadsItsPage()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                WinLevel(render, host, 0);
                ShowMenu(render, host);
                host.Tap(host.Find<Button>("ExitButton"));
                host.Update();

                LeaderboardEntry entry = host.Container.Resolve<LeaderboardService>().CurrentPageEntries.Single();
                Assert.True(entry.IsCurrentGamerEntry);
                Assert.Equal((host.Data.GameData.PlayerData.CoinsCount, 1), (entry.Score, entry.LevelsComplete));
                Assert.Contains(host.Controls, c => c.Name == "BackShadow" && c.ActualVisibility);

                // A tap on the row opens its details.
                host.Tap(host.Controls.OfType<Button>().First(b => b.Size == new Vector2(800, 30)));
                host.Update();
                Assert.Contains(host.Controls, c => c.Name == "btnDimming" && c.ActualVisibility);
            });
        }

        [Fact]
        public void TheLeaderboardPagesFromItsCacheOnlyAFullPageAndShowsTheGamerWhereTheyAre()
        {
            using var watcher = new TestSignedInGamerWatcher(true);
            var guide = new Guide();

            // The gamer's page, asked for when the cache holds the gamer but not a full page after them, comes full from
            // the server.
            using (var leaderboard = new LeaderboardService(10, new TestLeaderboardDataProvider(false, false, 97, 250), watcher, guide))
            {
                leaderboard.GetTopRecordsPage();
                leaderboard.GetCurrentUserStatsPage();
                Assert.Equal(10, leaderboard.CurrentPageEntries.Count);
                Assert.True(leaderboard.IsCurrentUserVisible);
            }

            // Paging down past the cache carries its rest before the server's entries: the gamer is shown as visible on
            // the page that holds them, and only there.
            using (var leaderboard = new LeaderboardService(30, new TestLeaderboardDataProvider(false, false, 125, 250), watcher, guide))
            {
                leaderboard.GetTopRecordsPage();
                for (var page = 0; page < 4; page++)
                {
                    leaderboard.PageDown();
                    Assert.Equal(leaderboard.CurrentPageEntries.Any(e => e.IsCurrentGamerEntry), leaderboard.IsCurrentUserVisible);
                }
            }
        }

        [Fact]
        public void TheOnlineServicesComeUpWithTheStartsSignInAndStayOffAfterATitleUpdateNotice()
        {
            var data = new Data(Map());
            var guide = new Guide();
            using var watcher = new TestSignedInGamerWatcher(false);
            using var achievements = new AchievementService(data, new TestAchievementDataProvider(guide, false), watcher, guide, data);
            using var leaderboard = new LeaderboardService(10, new TestLeaderboardDataProvider(false, false, 0, 5), watcher, guide);
            achievements.Initialize();

            // Built before the start's sign-in, as Game builds them: no title update is asked for, and the sign-in brings them up.
            leaderboard.GetCurrentUserStatsPage();
            watcher.IsSignedIn = true;
            achievements.Synchronize();
            Assert.Equal((ServiceState.Ready, ServiceState.Ready), (achievements.State, leaderboard.State));
            Assert.Empty(guide.Shown);

            // Turned off after the title-update notice, as Game does it: the watcher's sign-out that follows leaves them off.
            achievements.Disable();
            leaderboard.Disable();
            watcher.Disable();
            achievements.Synchronize();
            leaderboard.GetCurrentUserStatsPage();
            Assert.Equal((ServiceState.Disabled, ServiceState.Disabled), (achievements.State, leaderboard.State));
            Assert.Equal(new[] { "TitleUpdate" }, guide.Shown);
        }

        [Fact]
        public void TrialOffersTheMarketplaceFromBuyAndTheLockedLevelUntilBought()
        {
            RenderHost.Run(render =>
            {
                using var host = new ScreenHost(render, Map());
                GameData data = host.Data.GameData;
                data.PlayerData.CompletedLevels.Add(new CompletedLevelData { LevelId = "1_1", Result = CompletedLevelResult.Gold });

                // Buy opens the marketplace and stays on the menu; a purchase hides it.
                ShowMenu(render, host);
                var output = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(output);
                try
                {
                    host.Tap(host.Find<Button>("-144773047"));
                    host.Update();
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.StartsWith("Marketplace", output.ToString());
                Assert.IsType<MainMenuGameScreen>(host.Current);
                data.IsInTrialMode = false;
                Assert.False(host.Find<Button>("-144773047").Visible);

                // In trial the locked level offers the full version; OK opens the marketplace.
                data.IsInTrialMode = true;
                Replace(render, host, new MapGameScreen(host.Container));
                Dismiss(host);
                host.Guide.Answer = 0;
                host.Tap(host.Find<Canvas>("-144771412").Children.OfType<Button>().Last());
                Assert.Equal(new[] { "TrialModeTitle", "Marketplace" }, host.Guide.Shown.TakeLast(2));
                Assert.DoesNotContain(host.Controls, c => c.Name == "DISABLEEVENTS" && c.ActualVisibility);
            });
        }
    }
}
