/*
 * Saves and restores the money amount as a single Int32, which takes 4 bytes on the stream.
 */
using System.IO;

using Dalvetra.FarmFrenzy2.Gameplay.GameUI;

using CSLib.Net.Annotations;


namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class MoneySerializer
    {
        public static void Serialize(Money money, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(money.Amount);
        }

        public static Money Deserialize([NotNull] BinaryReader binaryReader)
        {
            // Only Amount is taken from the stream, and the rest of the new Money keeps its
            // constructed state.
            var money = new Money();

            money.Amount = binaryReader.ReadInt32();

            return money;
        }
    }
}
