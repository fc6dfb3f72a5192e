/*
 * Loads and saves the global game data and each player's in-progress level as binary files in
 * isolated storage, and lazily loads the shared map data through the content manager. A player's
 * level file is named after the player's Id, and a per-Id dictionary caches whether that file
 * exists; Save and Delete update the cache so later existence checks skip storage. Load and save
 * failures are swallowed: a failed global load falls back to a fresh GameData with a default
 * player, and a failed level load returns null. Saving the global data also records the current
 * trial flag that BusinessIntelligence later compares against.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.GameDataSerializers;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Content;

namespace Dalvetra.FarmFrenzy2
{
    internal sealed class GameDataManager : IGameDataManager
    {
        /// <summary>
        /// The single file that holds the global GameData; it is opened with FileMode.Create on
        /// save, so each save replaces the whole file.
        /// </summary>
        private const string _gameDataFileName = "GameData_v10.bin";

        [NotNull]
        private readonly IContentManager _contentService;
        /// <summary>
        /// Static, so every instance shares one MapData, loaded on first access.
        /// </summary>
        private static MapData _mapData;

        /// <summary>
        /// Player Id to whether that player's level file exists; it is filled on the first check
        /// and kept in step by Save and Delete rather than rereading storage.
        /// </summary>
        [NotNull]
        private readonly Dictionary<Guid, bool> _playerGameStateExistance = new Dictionary<Guid, bool>();

        public GameDataManager([NotNull] IContentManager contentService)
        {
            _contentService = contentService;
        }

        public GameData GameData { get; private set; }

        public MapData MapData => _mapData ?? (_mapData = LoadMapData());

        /// <summary>
        /// The level file is deleted first because its name comes from the current player's Id,
        /// which must still be available.
        /// </summary>
        public void ClearPlayerData()
        {
            DeleteCurrentPlayerGameState();
            GameData.PlayerData.Clear();
        }

        /// <summary>
        /// Builds a fully progressed player in memory without touching storage: every building at
        /// its maximum level, every help popup marked shown, and levels "0" to "89" completed with
        /// Gold.
        /// </summary>
        public void CreateTestGameData()
        {
            GameData = new GameData();
            PlayerData playerData = new PlayerData { PlayerName = "PerformanceTest" };
            int id = 0;
            // Walks enum values upward from 0 and stops at the first undefined value, so any
            // values after a gap in the numbering are skipped.
            while (Enum.IsDefined(typeof(UpgradeableBuildingType), id))
            {
                var buildingType = (UpgradeableBuildingType) id;
                var buildingUpgradeLevel = new BuildingUpgradeLevel { BuildingType = buildingType, Level = buildingType.GetMaximumLevel() };
                playerData.BuildingUpgradeLevels.Add(buildingUpgradeLevel);
                id++;
            }

            id = 1;
            // Starts at 1, so a HelpPopupId value of 0 is never added.
            while (Enum.IsDefined(typeof(HelpPopupId), id))
            {
                var shownHelpPopupId = (HelpPopupId) id;
                id++;
                playerData.ShownHelpPopups.Add(shownHelpPopupId);
            }

            for (int levelId = 0; levelId < 90; levelId++)
            {
                var completedLevelData = new CompletedLevelData { LevelId = levelId.ToString(CultureInfo.InvariantCulture), Result = CompletedLevelResult.Gold };
                playerData.CompletedLevels.Add(completedLevelData);
            }
            GameData.PlayerData = playerData;
        }

        /// <summary>
        /// The first call for a player checks isolated storage and caches the answer; later calls
        /// return the cached value even if the file was changed by code outside this class.
        /// </summary>
        public bool CurrentPlayerGameStateExists()
        {
            bool exists;
            Guid playerId = GameData.PlayerData.Id;
            if (_playerGameStateExistance.TryGetValue(playerId, out exists))
            {
                return exists;
            }

            string fileName = GetGameStateFileName();
            using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                exists = isoStore.FileExists(fileName);
            }
            _playerGameStateExistance.Add(playerId, exists);
            return exists;
        }

        /// <summary>
        /// Storage errors are ignored, but the finally block still records the file as absent for
        /// the current player.
        /// </summary>
        public void DeleteCurrentPlayerGameState()
        {
            string fileName = GetGameStateFileName();
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isoStore.FileExists(fileName))
                    {
                        isoStore.DeleteFile(fileName);
                    }
                }
            }
            catch
            {
                // Can't do anything here.
            }
            finally
            {
                // Add or overwrite, because a prior existence check may or may not have created
                // the entry.
                Guid playerId = GameData.PlayerData.Id;
                if (!_playerGameStateExistance.ContainsKey(playerId))
                {
                    _playerGameStateExistance.Add(playerId, false);
                }
                else
                {
                    _playerGameStateExistance[playerId] = false;
                }
            }
        }

        /// <summary>
        /// Returns null when the cache says no file exists, or when opening or deserializing fails
        /// for any reason.
        /// </summary>
        [CanBeNull]
        public GameLevel LoadCurrentPlayerGameState()
        {
            string fileName = GetGameStateFileName();

            if (!CurrentPlayerGameStateExists())
            {
                return null;
            }

            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = isoStore.OpenFile(fileName, FileMode.Open))
                    {
                        return DeserializeGameState(fileStream);
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces GameData only when the file exists and deserializes successfully; any exception
        /// sets it to null, and the default-player fallback below then runs.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The application must work in any case and we cannot handle exceptions here.")]
        public void LoadGameData()
        {
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isoStore.FileExists(_gameDataFileName))
                    {
                        using (IsolatedStorageFileStream fileStream = isoStore.OpenFile(_gameDataFileName, FileMode.Open))
                        {
                            DeserializeGameData(fileStream);
                        }
                    }
                }
            }
            catch
            {
                GameData = null;
            }

            // Also returns when the file is absent but GameData was already set by an earlier
            // call, keeping that earlier object.
            if (GameData != null)
            {
                return;
            }

            // There is no saved game
            GameData = new GameData();

            {
                // Create new player
                var playerData = new PlayerData { PlayerName = "Player" };

                GameData.PlayerData = playerData;
            }
        }

        public void SaveCurrentPlayerGameState(GameLevel gameLevel)
        {
            // Same name as GetGameStateFileName. The existence cache is marked present once the
            // save succeeds.
            string fileName = GameData.PlayerData.Id.ToString();
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = isoStore.OpenFile(fileName, FileMode.Create))
                    {
                        SerializeGameState(fileStream, gameLevel);
                    }
                }
                // Reached only if serialization completed without an exception, so a failed save
                // never marks the file as present.
                _playerGameStateExistance[GameData.PlayerData.Id] = true;
            }
            catch
            {
                // Ignore any exception here.
            }
        }

        /// <summary>
        /// Failures trigger a debug-only assertion and are otherwise silent; the previous file
        /// contents are not preserved, because FileMode.Create truncates the file before writing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "The application must work in any case and we cannot handle exceptions here.")]
        public void SaveGameData()
        {
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = isoStore.OpenFile(_gameDataFileName, FileMode.Create))
                    {
                        SerializeGameData(fileStream);
                    }
                }
            }
            catch
            {
                // Suppress any exception in Release mode.
                System.Diagnostics.Debug.Assert(false, "Save game failed!");
            }
        }

        /// <summary>
        /// Stores the preference and then applies it right away.
        /// </summary>
        public void SetApplicationIdleDetectionMode(bool runUnderALockedScreen)
        {
            GameData.RunUnderALockedScreen = runUnderALockedScreen;
            UpdateApplicationIdleDetectionMode();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Can't do anything here.")]
        public void UpdateApplicationIdleDetectionMode()
        {
            try
            {
                var mode = IdleDetectionMode.Enabled;
                // A null preference counts as false, which leaves idle detection enabled;
                // disabling it lets the app keep running under the lock screen.
                if (GameData.RunUnderALockedScreen ?? false)
                {
                    mode = IdleDetectionMode.Disabled;
                }
                // Assigns only when the mode differs from the current one.
                if (PhoneApplicationService.Current.ApplicationIdleDetectionMode != mode)
                {
                    PhoneApplicationService.Current.ApplicationIdleDetectionMode = mode;
                }
            }
            catch
            {
                // old devices do not support this functionality
            }
        }

        [NotNull]
        private static GameLevel DeserializeGameState([NotNull] Stream fileStream)
        {
            using (var reader = new BinaryReader(fileStream))
            {
                return GameDataSerializers.GameLevelSerializers.GameLevelSerializer.Deserialize(reader);
            }
        }

        private static void SerializeGameState([NotNull] Stream fileStream, [NotNull] GameLevel gameLevel)
        {
            using (var writer = new BinaryWriter(fileStream))
            {
                GameDataSerializers.GameLevelSerializers.GameLevelSerializer.Serialize(gameLevel, writer);
            }
        }

        private void DeserializeGameData([NotNull] Stream fileStream)
        {
            using (var reader = new BinaryReader(fileStream))
            {
                GameData = GameDataSerializer.Deserialize(reader);
            }
        }

        [NotNull]
        private string GetGameStateFileName()
        {
            return GameData.PlayerData.Id.ToString();
        }

        [NotNull]
        private MapData LoadMapData()
        {
            var mapDataReader = new MapDataReader();
            // Consistency check that the content reader targets a type named MapData before
            // loading the asset with that name.
            if (mapDataReader.TargetType.Name != nameof(MapData))
            {
                throw new InvalidOperationException("This exception should never be thrown.");
            }
            return _contentService.Load<MapData>(nameof(MapData));
        }

        private void SerializeGameData([NotNull] Stream fileStream)
        {
            // Copies the live trial flag into WasInTrialMode before writing, so the saved data
            // always carries the mode that was current at save time.
            GameData.WasInTrialMode = GameData.IsInTrialMode;

            using (var writer = new BinaryWriter(fileStream))
            {
                GameDataSerializer.Serialize(GameData, writer);
            }
        }
    }
}
