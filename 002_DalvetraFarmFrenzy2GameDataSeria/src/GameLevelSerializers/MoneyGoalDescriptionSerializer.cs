/*
 * Stores a MoneyGoalDescription as only its Amount and rebuilds a new description from that value.
 * The reader takes Amount as an Int32, so it must be written as one.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay.Map;
    using CSLib.Net.Annotations;

    public static class MoneyGoalDescriptionSerializer
    {
        public static void Serialize(MoneyGoalDescription moneyGoalDescription, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write(moneyGoalDescription.Amount);
        }

        public static MoneyGoalDescription Deserialize([NotNull] BinaryReader binaryReader)
        {
            var description = new MoneyGoalDescription();
            description.Amount = binaryReader.ReadInt32();
            return description;
        }
    }
}
