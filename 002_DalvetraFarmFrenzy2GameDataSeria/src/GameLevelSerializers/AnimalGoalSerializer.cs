/*
 * Stores an animal goal as three 4-byte integers: the animal type's enum number, the target amount
 * and the current amount. Deserialization reads them in that order into a fresh instance, so a
 * level's goal progress comes back along with its target.
 */
using System.IO;

using CSLib.Net.Annotations;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class AnimalGoalSerializer
    {
        public static void Serialize(AnimalGoal animalGoal, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((int)animalGoal.AnimalType);
            binaryWriter.Write(animalGoal.Amount);
            binaryWriter.Write(animalGoal.CurrentAmount);
        }

        public static AnimalGoal Deserialize([NotNull] BinaryReader binaryReader)
        {
            var animalGoal = new AnimalGoal();
            animalGoal.AnimalType = (AnimalType)binaryReader.ReadInt32();
            animalGoal.Amount = binaryReader.ReadInt32();
            // Any reordering here has to match the writer exactly, or the target and current
            // counts swap silently.
            animalGoal.CurrentAmount = binaryReader.ReadInt32();
            return animalGoal;
        }
    }
}
