/*
 * Writes and reads sprite sheet data in a binary layout: the default state name as a string, then
 * an Int32 state count, then for each state a boolean presence flag followed, when true, by that
 * state's own serialized fields. Deserialize must read in exactly the order Serialize writes,
 * since the stream holds no field names.
 */
using System.IO;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Render.Content;

namespace CYVEREX.Framework.Render.Assets
{
    public static class SpriteSheetDataSerializer
    {
        public static void Serialize(SpriteSheetData spriteSheetData, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(spriteSheetData.DefaultStateName);

            SerializeStates(spriteSheetData, binaryWriter);
        }

        public static SpriteSheetData Deserialize([NotNull] BinaryReader binaryReader)
        {
            var spriteSheetData = new SpriteSheetData();

            spriteSheetData.DefaultStateName = binaryReader.ReadString();

            DeserializeStates(spriteSheetData, binaryReader);
            return spriteSheetData;
        }

        private static void SerializeStates(SpriteSheetData spriteSheetData, BinaryWriter binaryWriter)
        {
            // The count goes first so the reader knows how many entries to consume; zero states
            // writes only the count.
            binaryWriter.Write(spriteSheetData.States.Count);
            foreach (SpriteStateData spriteStateData in spriteSheetData.States)
            {
                SerializeState(spriteStateData, binaryWriter);
            }
        }

        private static void DeserializeStates(SpriteSheetData spriteSheetData, BinaryReader binaryReader)
        {
            // Each iteration reads one flag and, if set, one state, adding nulls too so entries
            // keep their written positions.
            int count = binaryReader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                SpriteStateData spriteStateData = DeserializeState(binaryReader);
                spriteSheetData.States.Add(spriteStateData);
            }
        }

        private static void SerializeState(SpriteStateData spriteStateData, BinaryWriter binaryWriter)
        {
            // A null state is stored as a false flag with no payload and comes back as null.
            if (spriteStateData == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);
            SpriteStateDataSerializer.Serialize(spriteStateData, binaryWriter);
        }

        private static SpriteStateData DeserializeState(BinaryReader binaryReader)
        {
            if (!binaryReader.ReadBoolean())
            {
                return null;
            }

            return SpriteStateDataSerializer.Deserialize(binaryReader);
        }
    }
}
