/*
 * Stores a grass patch as its current amount, then its maximum amount, then its position, and
 * reads them back in that order into a new Grass.
 */
using System.IO;
using CYVEREX.Framework.Serialization;

using Dalvetra.FarmFrenzy2.Gameplay.Level;

using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;


namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class GrassSerializer
    {
        public static void Serialize(Grass grass, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(grass.CurrentAmount);
            binaryWriter.Write(grass.MaximumAmount);
            SerializeVector2(grass.Position, binaryWriter);
        }

        public static Grass Deserialize([NotNull] BinaryReader binaryReader)
        {
            var grass = new Grass();

            // Both amounts are read as singles of 4 bytes each, ahead of the position. Nothing
            // compares CurrentAmount with MaximumAmount, so the saved values come back exactly as
            // written.
            grass.CurrentAmount = binaryReader.ReadSingle();
            grass.MaximumAmount = binaryReader.ReadSingle();
            grass.Position = DeserializeVector2(binaryReader);

            return grass;
        }

        private static void SerializeVector2(Vector2 vector2, BinaryWriter binaryWriter)
        {
            Vector2Serializer.Serialize(vector2, binaryWriter);
        }

        private static Vector2 DeserializeVector2(BinaryReader binaryReader)
        {
            return Vector2Serializer.Deserialize(binaryReader);
        }
    }
}
