/*
 * Saves and restores the top-level game settings and progress as one flat sequence of binary
 * fields. Optional values use a one-byte presence flag, followed by the value only when it exists.
 * The nullable-boolean pair handles the trial-mode and locked-screen flags this way, and the
 * player-data pair wraps PlayerDataSerializer the same way. The stream holds no names or
 * separators, so Serialize and Deserialize must keep the same field order.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers
{
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay;

    public static class GameDataSerializer
    {
        public static void Serialize(GameData gameData, [NotNull] BinaryWriter binaryWriter)
        {
            // gameData is read without a null check, so callers must pass an instance.
            SerializeNullableBoolean(gameData.WasInTrialMode, binaryWriter);
            SerializePlayerData(gameData.PlayerData, binaryWriter);
            binaryWriter.Write(gameData.MusicVolume);
            binaryWriter.Write(gameData.VibrateOnTouch);
            SerializeNullableBoolean(gameData.RunUnderALockedScreen, binaryWriter);
            binaryWriter.Write(gameData.SoundEffectsVolume);
        }

        public static GameData Deserialize([NotNull] BinaryReader binaryReader)
        {
            var gameData = new GameData
            {
                WasInTrialMode = DeserializeNullableBoolean(binaryReader),
                PlayerData = DeserializePlayerData(binaryReader),
                MusicVolume = binaryReader.ReadSingle(),
                VibrateOnTouch = binaryReader.ReadBoolean(),
                RunUnderALockedScreen = DeserializeNullableBoolean(binaryReader),
                SoundEffectsVolume = binaryReader.ReadSingle()
            };

            return gameData;
        }

        private static void SerializeNullableBoolean(bool? value, BinaryWriter binaryWriter)
        {
            // Example: null writes the single byte false; true writes true, true; false writes
            // true, false. A present value therefore costs two bytes.
            bool boolValue = value != null;
            binaryWriter.Write(boolValue);
            if (value != null)
            {
                binaryWriter.Write(value.GetValueOrDefault());
            }
        }

        private static bool? DeserializeNullableBoolean(BinaryReader binaryReader)
        {
            bool hasBoolValue = binaryReader.ReadBoolean();

            // The second byte is read only when the flag was set, mirroring the writer. Reading it
            // unconditionally would shift every later field.
            return hasBoolValue ? (bool?)binaryReader.ReadBoolean() : null;
        }

        private static void SerializePlayerData(PlayerData playerData, BinaryWriter binaryWriter)
        {
            if (playerData == null)
            {
                // A lone false byte marks a missing player, and the reader then returns null
                // without calling PlayerDataSerializer.
                binaryWriter.Write(false);
            }
            else
            {
                binaryWriter.Write(true);
                PlayerDataSerializer.Serialize(playerData, binaryWriter);
            }
        }

        private static PlayerData DeserializePlayerData(BinaryReader binaryReader)
        {
            bool hasPlayerData = binaryReader.ReadBoolean();

            return hasPlayerData ? PlayerDataSerializer.Deserialize(binaryReader) : null;
        }
    }
}
