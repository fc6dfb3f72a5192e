/*
 * Stores a DateTime as 12 bytes, its tick count as an Int64 and then its Kind as an Int32, and
 * Deserialize reads them back in that same order.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;

    public static class DateTimeSerializer
    {
        public static DateTime Deserialize([NotNull] BinaryReader binaryReader)
        {
            return new DateTime(binaryReader.ReadInt64(), (DateTimeKind)binaryReader.ReadInt32());
        }

        public static void Serialize(DateTime dateTime, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(dateTime.Ticks);
            binaryWriter.Write((int)dateTime.Kind);
        }
    }
}
