/*
 * Stores a map picture as its Id string, four 32-bit integers for position and size, the AssetName
 * string and a float layer depth. It rebuilds a new Picture by reading the same sequence.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Map;

    public static class PictureSerializer
    {
        public static void Serialize(Picture picture, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(picture.Id);
            binaryWriter.Write(picture.PositionX);
            binaryWriter.Write(picture.PositionY);
            binaryWriter.Write(picture.Width);
            binaryWriter.Write(picture.Height);
            // BinaryWriter.Write(string) writes a length prefix and then the characters, and
            // throws ArgumentNullException on null. Id and AssetName must therefore be non-null
            // before saving.
            binaryWriter.Write(picture.AssetName);
            binaryWriter.Write(picture.LayerDepth);
        }

        public static Picture Deserialize([NotNull] BinaryReader binaryReader)
        {
            var picture = new Picture
                              {
                                  Id = binaryReader.ReadString(),
                                  PositionX = binaryReader.ReadInt32(),
                                  PositionY = binaryReader.ReadInt32(),
                                  Width = binaryReader.ReadInt32(),
                                  Height = binaryReader.ReadInt32(),
                                  AssetName = binaryReader.ReadString(),
                                  LayerDepth = binaryReader.ReadSingle()
                              };

            return picture;
        }
    }
}
