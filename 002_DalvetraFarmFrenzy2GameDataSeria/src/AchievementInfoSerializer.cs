/*
 * Writes an achievement record to a binary stream and reads it back into a new AchievementInfo.
 * The earned time goes first through DateTimeSerializer, then the id as a 32-bit integer, then the
 * earned flag as one byte. Deserialize must read in exactly this order, so a field added to one
 * method must go at the same position in the other.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay;
    using Gameplay.XBoxLiveServices;

    public static class AchievementInfoSerializer
    {
        public static void Serialize(AchievementInfo achievementInfo, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeDateTime(achievementInfo.EarnedDateTime, binaryWriter);
            // The enum is stored as its underlying int. On reading, the cast accepts any integer,
            // including values that no AchievementId member defines.
            binaryWriter.Write((int)achievementInfo.Id);
            binaryWriter.Write(achievementInfo.IsEarned);
        }

        public static AchievementInfo Deserialize([NotNull] BinaryReader binaryReader)
        {
            var achievementInfo = new AchievementInfo
                                      {
                                          EarnedDateTime = DeserializeDateTime(binaryReader),
                                          Id = (AchievementId)binaryReader.ReadInt32(),
                                          IsEarned = binaryReader.ReadBoolean()
                                      };

            return achievementInfo;
        }

        private static void SerializeDateTime(DateTime dateTime, BinaryWriter binaryWriter)
        {
            DateTimeSerializer.Serialize(dateTime, binaryWriter);
        }

        private static DateTime DeserializeDateTime(BinaryReader binaryReader)
        {
            return DateTimeSerializer.Deserialize(binaryReader);
        }
    }
}
