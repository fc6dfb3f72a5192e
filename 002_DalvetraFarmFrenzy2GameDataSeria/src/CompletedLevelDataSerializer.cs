/*
 * Writes and reads one completed-level record as a fixed, untagged sequence on a binary stream:
 * the level id, then the result enum as an Int32, then the playtime through the shared TimeSpan
 * serializer. Deserialize has to read in exactly the order Serialize writes, because nothing on
 * the stream marks which value is which.
 */
using System.IO;
using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay;

using CSLib.Net.Annotations;


namespace Dalvetra.FarmFrenzy2.GameDataSerializers
{
    public static class CompletedLevelDataSerializer
    {
        public static void Serialize(CompletedLevelData completedLevelData, [NotNull] BinaryWriter binaryWriter)
        {
            // BinaryWriter writes a string with a length prefix, and a null LevelId throws
            // ArgumentNullException here.
            binaryWriter.Write(completedLevelData.LevelId);
            binaryWriter.Write((int)completedLevelData.Result);
            SerializeTimeSpan(completedLevelData.Playtime, binaryWriter);
        }
        
        public static CompletedLevelData Deserialize([NotNull] BinaryReader binaryReader)
        {
            var completedLevelData = new CompletedLevelData();

            completedLevelData.LevelId = binaryReader.ReadString();
            // The cast accepts any Int32, so a stored value that names no CompletedLevelResult
            // member passes through unchecked.
            completedLevelData.Result = (CompletedLevelResult)binaryReader.ReadInt32();
            completedLevelData.Playtime = DeserializeTimeSpan(binaryReader);

            return completedLevelData;
        }

        private static void SerializeTimeSpan(System.TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static System.TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }
    }
}
