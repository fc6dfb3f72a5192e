/*
 * Writes an animal goal description as the animal type's numeric value followed by the amount,
 * both as 4-byte integers. It reads them back in the same order into a new instance.
 */
using System.IO;

using CSLib.Net.Annotations;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Map;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class AnimalGoalDescriptionSerializer
    {
        public static void Serialize(AnimalGoalDescription animalGoalDescription, [NotNull] BinaryWriter binaryWriter)
        {
            binaryWriter.Write((int)animalGoalDescription.AnimalType);
            binaryWriter.Write(animalGoalDescription.Amount);
        }

        public static AnimalGoalDescription Deserialize([NotNull] BinaryReader binaryReader)
        {
            var animalGoalDescription = new AnimalGoalDescription();
            // The reads must stay in the same order as the writes, because the stream holds no
            // field names, only values one after another.
            animalGoalDescription.AnimalType = (AnimalType)binaryReader.ReadInt32();
            animalGoalDescription.Amount = binaryReader.ReadInt32();
            return animalGoalDescription;
        }
    }
}
