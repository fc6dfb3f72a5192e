/*
 * Stores a money goal as two 32-bit integers, the target Amount followed by CurrentAmount, and
 * reads them back in that order into a new MoneyGoal. Swapping the order on either side would
 * exchange target and progress.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System.IO;
    using CSLib.Net.Annotations;
    using Gameplay.Level;

    public static class MoneyGoalSerializer
    {
        public static void Serialize(MoneyGoal moneyGoal, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(moneyGoal.Amount);
            binaryWriter.Write(moneyGoal.CurrentAmount);
        }

        public static MoneyGoal Deserialize([NotNull] BinaryReader binaryReader)
        {
            var moneyGoal = new MoneyGoal
                                {
                                    Amount = binaryReader.ReadInt32(),
                                    CurrentAmount = binaryReader.ReadInt32()
                                };

            return moneyGoal;
        }
    }
}
