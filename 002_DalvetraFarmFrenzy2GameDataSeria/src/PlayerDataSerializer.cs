/*
 * Saves a player's profile to a binary stream and loads it back into a new PlayerData. The profile
 * covers the id, trial-mode achievements, cached achievement info, building upgrade levels,
 * counters, completed levels, name, shown help popups, stars and total play time. Deserialize
 * reads the sections in exactly the order Serialize writes them, with no markers between them, so
 * a change on one side must be mirrored on the other. Each list is stored as an Int32 count
 * followed by its entries. Enum lists store one Int32 per value, while object lists put a presence
 * flag before each entry and pass present entries to their own serializer.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers
{
    using System;
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay;
    using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
    using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
    using CSLib.Net.Annotations;
    using Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers;
    using CYVEREX.Framework.Serialization;

    public static class PlayerDataSerializer
    {
        public static void Serialize(PlayerData playerData, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeGuid(playerData.Id, binaryWriter);
            SerializeTrialModeAchievements(playerData, binaryWriter);
            SerializeAchievementCache(playerData, binaryWriter);
            SerializeBuildingUpgradeLevels(playerData, binaryWriter);
            // CoinsCount, the completed-levels counter and ProductsCollected are read back with
            // ReadInt32, so each must be written as an Int32.
            binaryWriter.Write(playerData.CoinsCount);
            binaryWriter.Write(playerData.LevelsCompletedWithoutLoosingSingleAnimal);
            binaryWriter.Write(playerData.ProductsCollected);
            SerializeCompletedLevels(playerData, binaryWriter);
            // BinaryWriter.Write(string) throws on null, so PlayerName must be set before saving.
            // The string is length-prefixed, which lets ReadString find where it ends.
            binaryWriter.Write(playerData.PlayerName);
            SerializeShownHelpPopups(playerData, binaryWriter);
            binaryWriter.Write(playerData.StarsCount);
            SerializeTimeSpan(playerData.TotalPlaytime, binaryWriter);
        }

        /// <summary>
        /// Each step reads from the position the previous step left off. If a nested serializer
        /// reads a different number of bytes than it writes, every later field is misread.
        /// </summary>
        public static PlayerData Deserialize([NotNull] BinaryReader binaryReader)
        {
            var playerData = new PlayerData();
            playerData.Id = DeserializeGuid(binaryReader);
            DeserializeTrialModeAchievements(playerData, binaryReader);
            DeserializeAchievementCache(playerData, binaryReader);
            DeserializeBuildingUpgradeLevels(playerData, binaryReader);
            playerData.CoinsCount = binaryReader.ReadInt32();
            playerData.LevelsCompletedWithoutLoosingSingleAnimal = binaryReader.ReadInt32();
            playerData.ProductsCollected = binaryReader.ReadInt32();
            // The player name is read right after the completed levels. Any mismatch inside
            // CompletedLevelDataSerializer's layout would therefore corrupt PlayerName and
            // everything after it.
            DeserializeCompletedLevels(playerData, binaryReader);
            playerData.PlayerName = binaryReader.ReadString();
            DeserializeShownHelpPopups(playerData, binaryReader);
            playerData.StarsCount = binaryReader.ReadInt32();
            playerData.TotalPlaytime = DeserializeTimeSpan(binaryReader);
            return playerData;
        }

        private static void SerializeGuid(Guid guid, BinaryWriter binaryWriter)
        {
            GuidSerializer.Serialize(guid, binaryWriter);
        }

        private static Guid DeserializeGuid(BinaryReader binaryReader)
        {
            return GuidSerializer.Deserialize(binaryReader);
        }

        private static void SerializeTrialModeAchievements(PlayerData playerData, BinaryWriter binaryWriter)
        {
            // For example, two trial achievements write the count 2 and then two Int32 ids, 12
            // bytes in all. An empty list writes only the count 0.
            binaryWriter.Write(playerData.TrialModeAchievements.Count);
            foreach (var achievementId in playerData.TrialModeAchievements)
            {
                binaryWriter.Write((Int32) achievementId);
            }
        }

        private static void DeserializeTrialModeAchievements(PlayerData playerData, BinaryReader binaryReader)
        {
            var achievementIdCount = binaryReader.ReadInt32();
            for (var achievementIdIndex = 0; achievementIdIndex < achievementIdCount; achievementIdIndex++)
            {
                // The cast does not check the value, so a number with no AchievementId member
                // still loads without error.
                var achievementId = (AchievementId) binaryReader.ReadInt32();
                playerData.TrialModeAchievements.Add(achievementId);
            }
        }

        private static void SerializeAchievementCache(PlayerData playerData, BinaryWriter binaryWriter)
        {
            // The count includes null entries, because SerializeAchievementInfo still writes a
            // false flag for each one.
            binaryWriter.Write(playerData.AchievementCache.Count);
            foreach (var cachedAchievement in playerData.AchievementCache)
            {
                SerializeAchievementInfo(cachedAchievement, binaryWriter);
            }
        }

        private static void DeserializeAchievementCache(PlayerData playerData, BinaryReader binaryReader)
        {
            var cachedAchievementCount = binaryReader.ReadInt32();
            for (var cachedAchievementIndex = 0; cachedAchievementIndex < cachedAchievementCount; cachedAchievementIndex++)
            {
                var cachedAchievement = DeserializeAchievementInfo(binaryReader);
                // Entries are appended in the order they were written, including null ones.
                playerData.AchievementCache.Add(cachedAchievement);
            }
        }

        private static void SerializeAchievementInfo(AchievementInfo achievementInfo, BinaryWriter binaryWriter)
        {
            // A null entry is stored as one false byte and nothing else. A present entry is a true
            // byte followed by AchievementInfoSerializer's data.
            if (achievementInfo == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);
            AchievementInfoSerializer.Serialize(achievementInfo, binaryWriter);
        }

        private static AchievementInfo DeserializeAchievementInfo(BinaryReader binaryReader)
        {
            // A false flag means the entry was null when saved, so no AchievementInfo data follows
            // it.
            var objectIsNull = !binaryReader.ReadBoolean();
            if (objectIsNull)
            {
                return null;
            }

            return AchievementInfoSerializer.Deserialize(binaryReader);
        }

        private static void SerializeBuildingUpgradeLevels(PlayerData playerData, BinaryWriter binaryWriter)
        {
            // Building upgrade levels use the same format as the achievement cache: a count, then
            // a flagged record for each entry, null ones included.
            binaryWriter.Write(playerData.BuildingUpgradeLevels.Count);
            foreach (var buildingUpgradeLevel in playerData.BuildingUpgradeLevels)
            {
                SerializeBuildingUpgradeLevel(buildingUpgradeLevel, binaryWriter);
            }
        }

        private static void DeserializeBuildingUpgradeLevels(PlayerData playerData, BinaryReader binaryReader)
        {
            var buildingUpgradeLevelCount = binaryReader.ReadInt32();
            for (var buildingUpgradeLevelIndex = 0; buildingUpgradeLevelIndex < buildingUpgradeLevelCount; buildingUpgradeLevelIndex++)
            {
                var buildingUpgradeLevel = DeserializeBuildingUpgradeLevel(binaryReader);
                // Null upgrade levels are added as null, so the list keeps the length that was
                // saved.
                playerData.BuildingUpgradeLevels.Add(buildingUpgradeLevel);
            }
        }

        private static void SerializeBuildingUpgradeLevel(BuildingUpgradeLevel buildingUpgradeLevel, BinaryWriter binaryWriter)
        {
            // A null level writes only the false flag, and DeserializeBuildingUpgradeLevel turns
            // that flag back into null.
            if (buildingUpgradeLevel == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);
            BuildingUpgradeLevelSerializer.Serialize(buildingUpgradeLevel, binaryWriter);
        }

        private static BuildingUpgradeLevel DeserializeBuildingUpgradeLevel(BinaryReader binaryReader)
        {
            var objectIsNull = !binaryReader.ReadBoolean();
            if (objectIsNull)
            {
                return null;
            }

            return BuildingUpgradeLevelSerializer.Deserialize(binaryReader);
        }

        private static void SerializeCompletedLevels(PlayerData playerData, BinaryWriter binaryWriter)
        {
            // The count covers every entry, including nulls, which are written as a lone false
            // byte.
            binaryWriter.Write(playerData.CompletedLevels.Count);
            foreach (var completedLevel in playerData.CompletedLevels)
            {
                SerializeCompletedLevelData(completedLevel, binaryWriter);
            }
        }

        private static void DeserializeCompletedLevels(PlayerData playerData, BinaryReader binaryReader)
        {
            var completedLevelCount = binaryReader.ReadInt32();
            for (var completedLevelIndex = 0; completedLevelIndex < completedLevelCount; completedLevelIndex++)
            {
                var completedLevel = DeserializeCompletedLevelData(binaryReader);
                playerData.CompletedLevels.Add(completedLevel);
            }
        }

        private static void SerializeCompletedLevelData(CompletedLevelData completedLevelData, BinaryWriter binaryWriter)
        {
            // A present entry is a true byte followed by CompletedLevelDataSerializer's data. A
            // null entry is only the false byte.
            if (completedLevelData == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);
            CompletedLevelDataSerializer.Serialize(completedLevelData, binaryWriter);
        }

        private static CompletedLevelData DeserializeCompletedLevelData(BinaryReader binaryReader)
        {
            // A false flag ends this entry, and the next read starts the following entry or the
            // player name.
            var objectIsNull = !binaryReader.ReadBoolean();
            if (objectIsNull)
            {
                return null;
            }

            return CompletedLevelDataSerializer.Deserialize(binaryReader);
        }

        private static void SerializeShownHelpPopups(PlayerData playerData, BinaryWriter binaryWriter)
        {
            // Help popups are stored as a count plus one Int32 per id. Three shown popups take 4 +
            // 3 × 4 = 16 bytes.
            binaryWriter.Write(playerData.ShownHelpPopups.Count);
            foreach (var helpPopupId in playerData.ShownHelpPopups)
            {
                binaryWriter.Write((Int32) helpPopupId);
            }
        }

        private static void DeserializeShownHelpPopups(PlayerData playerData, BinaryReader binaryReader)
        {
            var shownHelpPopupCount = binaryReader.ReadInt32();
            for (var shownHelpPopupIndex = 0; shownHelpPopupIndex < shownHelpPopupCount; shownHelpPopupIndex++)
            {
                // As with achievement ids, the cast accepts any number, so undefined HelpPopupId
                // values load without error.
                var shownHelpPopupId = (HelpPopupId) binaryReader.ReadInt32();
                playerData.ShownHelpPopups.Add(shownHelpPopupId);
            }
        }

        /// <summary>
        /// Total play time is the last section of the profile. TimeSpanSerializer decides its
        /// encoding, and DeserializeTimeSpan reads it back with the same helper.
        /// </summary>
        private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }
    }
}
