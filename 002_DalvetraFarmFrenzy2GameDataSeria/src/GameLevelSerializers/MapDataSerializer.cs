/*
 * Saves and restores map data as two length-prefixed lists: first the initially shown pictures,
 * then the level descriptions. Each list is written as an Int32 count followed by its entries.
 * Each entry starts with a bool that is false for a null element, so nulls keep their positions
 * through a round trip. PictureSerializer and LevelDescriptionSerializer handle the entry
 * contents. Deserialize must read the two lists in the same order they were written.
 */
using System.IO;

using Dalvetra.FarmFrenzy2.Gameplay.Map;

using CSLib.Net.Annotations;


namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class MapDataSerializer
    {
        public static void Serialize(MapData mapData, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeInitiallyShownPictures(mapData, binaryWriter);
            SerializeLevels(mapData, binaryWriter);
        }
        
        public static MapData Deserialize([NotNull] BinaryReader binaryReader)
        {
            var mapData = new MapData();

            DeserializeInitiallyShownPictures(mapData, binaryReader);
            DeserializeLevels(mapData, binaryReader);

            return mapData;
        }

        private static void SerializeInitiallyShownPictures(MapData mapData, BinaryWriter binaryWriter)
        {
            // For example, the list [picture, null] writes the count 2, then true followed by the
            // picture's bytes, then a lone false.
            binaryWriter.Write(mapData.InitiallyShownPictures.Count);
            foreach (Picture picture in mapData.InitiallyShownPictures)
            {
                SerializePicture(picture, binaryWriter);
            }
        }

        private static void DeserializeInitiallyShownPictures(MapData mapData, BinaryReader binaryReader)
        {
            // A count of zero reads nothing more, and a negative count also skips the loop and
            // leaves the list untouched.
            int count = binaryReader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                Picture picture = DeserializePicture(binaryReader);
                // Entries are appended with Add, null ones included, which keeps the saved order.
                mapData.InitiallyShownPictures.Add(picture);
            }
        }

        private static void SerializePicture(Picture picture, BinaryWriter binaryWriter)
        {
            // A null entry takes a single false byte and no picture data.
            if (picture == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);
            PictureSerializer.Serialize(picture, binaryWriter);
        }

        private static Picture DeserializePicture(BinaryReader binaryReader)
        {
            // Reading this flag consumes one byte, and its value decides whether PictureSerializer
            // runs at all.
            bool pictureExists = binaryReader.ReadBoolean();
            if (!pictureExists)
            {
                return null;
            }

            return PictureSerializer.Deserialize(binaryReader);
        }

        private static void SerializeLevels(MapData mapData, BinaryWriter binaryWriter)
        {
            // The levels follow the picture list, so the reader must consume every picture before
            // it reaches this count.
            binaryWriter.Write(mapData.Levels.Count);
            foreach (LevelDescription levelDescription in mapData.Levels)
            {
                SerializeLevelDescription(levelDescription, binaryWriter);
            }
        }

        private static void DeserializeLevels(MapData mapData, BinaryReader binaryReader)
        {
            int count = binaryReader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                LevelDescription levelDescription = DeserializeLevelDescription(binaryReader);
                mapData.Levels.Add(levelDescription);
            }
        }

        private static void SerializeLevelDescription(LevelDescription levelDescription, BinaryWriter binaryWriter)
        {
            // This uses the same presence-flag scheme as the pictures: a false byte stands for a
            // null level description.
            if (levelDescription == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);
            LevelDescriptionSerializer.Serialize(levelDescription, binaryWriter);
        }

        private static LevelDescription DeserializeLevelDescription(BinaryReader binaryReader)
        {
            bool levelDescriptionExists = binaryReader.ReadBoolean();
            if (!levelDescriptionExists)
            {
                return null;
            }

            return LevelDescriptionSerializer.Deserialize(binaryReader);
        }
    }
}
