using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using Dalvetra.FarmFrenzy2;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Start
{
    public class GameDataTests
    {
        /// <summary>
        /// Set once per test process by the module initializer. The test looks here for the save
        /// file.
        /// </summary>
        private static string dataHome;

        /// <summary>
        /// Isolated storage fixes its folder at its first use in the process, so every save of this test process goes
        /// to a temporary XDG_DATA_HOME from the start.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataHome()
        {
            dataHome = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        [Fact]
        public void SavedGameDataAndLevelLoadBackTheSame()
        {
            var saved = new GameDataManager(null);
            saved.CreateTestGameData();
            saved.GameData.MusicVolume = 0.25f;
            saved.GameData.VibrateOnTouch = false;
            saved.GameData.RunUnderALockedScreen = true;
            saved.GameData.IsInTrialMode = false;
            saved.GameData.PlayerData.CoinsCount = 1234;
            saved.SaveGameData();
            saved.SaveCurrentPlayerGameState(new GameLevel { LevelId = "1_2", Playtime = TimeSpan.FromSeconds(42) });
            // Exactly one save file under the temporary folder shows that saves went there and
            // nowhere else.
            Assert.Single(Directory.GetFiles(dataHome, "GameData_v10.bin", SearchOption.AllDirectories));

            // A new manager loaded from storage, so nothing checked below can come from the saving
            // manager's memory.
            GameDataManager loaded = Restart();
            GameData data = loaded.GameData;
            PlayerData player = data.PlayerData;
            PlayerData savedPlayer = saved.GameData.PlayerData;
            Assert.Equal((0.25f, false, true), (data.MusicVolume, data.VibrateOnTouch, data.RunUnderALockedScreen));
            // The trial state itself is not kept: a loaded game starts in trial until the guide says otherwise.
            Assert.Equal((true, false), (data.IsInTrialMode, data.WasInTrialMode));
            Assert.Equal((savedPlayer.Id, "PerformanceTest", 1234), (player.Id, player.PlayerName, player.CoinsCount));
            Assert.Equal(savedPlayer.ShownHelpPopups, player.ShownHelpPopups);
            Assert.Equal(
                savedPlayer.CompletedLevels.Select(level => (level.LevelId, level.Result)),
                player.CompletedLevels.Select(level => (level.LevelId, level.Result)));
            Assert.Equal(
                savedPlayer.BuildingUpgradeLevels.Select(building => (building.BuildingType, building.Level)),
                player.BuildingUpgradeLevels.Select(building => (building.BuildingType, building.Level)));

            GameLevel level = loaded.LoadCurrentPlayerGameState();
            Assert.Equal(("1_2", TimeSpan.FromSeconds(42)), (level.LevelId, level.Playtime));
            loaded.DeleteCurrentPlayerGameState();
            // Once the level state is deleted, a fresh load finds none.
            Assert.Null(Restart().LoadCurrentPlayerGameState());

            // Unreadable game data counts as none: a new player starts.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream file = store.OpenFile("GameData_v10.bin", FileMode.Create))
            {
                // Three bytes overwrite the save, which is too short to read back as game data.
                file.Write(new byte[] { 1, 2, 3 });
            }

            PlayerData newPlayer = Restart().GameData.PlayerData;
            Assert.Equal("Player", newPlayer.PlayerName);
            // The new player gets an Id of its own, not the one read from the old save.
            Assert.NotEqual(savedPlayer.Id, newPlayer.Id);
        }

        /// <summary>
        /// Builds a new manager and loads it from storage, the way a restarted game would.
        /// </summary>
        private static GameDataManager Restart()
        {
            var manager = new GameDataManager(null);
            manager.LoadGameData();
            return manager;
        }
    }
}
