/*
 * Writes when a bear of a given type appears: the type's enum number as a 4-byte integer, then the
 * time in seconds. It reads both back in the same order.
 */
using System.IO;

using CSLib.Net.Annotations;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class BearAppearTimeSerializer
    {
        public static void Serialize(BearAppearTime bearAppearTime, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((int)bearAppearTime.BearType);
            binaryWriter.Write(bearAppearTime.TimeInSeconds);
        }

        public static BearAppearTime Deserialize([NotNull] BinaryReader binaryReader)
        {
            var bearAppearTime = new BearAppearTime();
            bearAppearTime.BearType = (AnimalType)binaryReader.ReadInt32();
            // The time is read as a 4-byte float, so the value written on the other side has to
            // stay a single-precision float for the byte counts to match.
            bearAppearTime.TimeInSeconds = binaryReader.ReadSingle();
            return bearAppearTime;
        }
    }
}
