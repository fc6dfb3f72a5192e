/*
 * Saves a LevelGoals collection as a count followed by one record per goal, and reads it back into
 * a new LevelGoals. Each record starts with a presence flag. A present goal then carries an Int32
 * type id that selects the goal serializer for the rest of the record: 0 for AnimalGoal, 1 for
 * MoneyGoal and 2 for ProductGoal. The ids written in SerializeLevelGoal and the cases in
 * DeserializeLevelGoal's switch must agree, or a record is handed to the wrong reader.
 */
namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    using System;
    using System.IO;
    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Level;
    using CSLib.Net.Annotations;

    public static class LevelGoalsSerializer
    {
        public static void Serialize(LevelGoals levelGoals, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeGoals(levelGoals, binaryWriter);
        }

        public static LevelGoals Deserialize([NotNull] BinaryReader binaryReader)
        {
            var levelGoals = new LevelGoals();
            DeserializeGoals(levelGoals, binaryReader);
            return levelGoals;
        }

        private static void SerializeGoals(LevelGoals levelGoals, BinaryWriter binaryWriter)
        {
            // The count includes null goals, because each one still writes its own flag byte.
            binaryWriter.Write(levelGoals.Goals.Count);
            foreach (var levelGoal in levelGoals.Goals)
            {
                SerializeLevelGoal(levelGoal, binaryWriter);
            }
        }

        private static void DeserializeGoals(LevelGoals levelGoals, BinaryReader binaryReader)
        {
            var levelGoalsCount = binaryReader.ReadInt32();
            for (var goalIndex = 0; goalIndex < levelGoalsCount; goalIndex++)
            {
                var levelGoal = DeserializeLevelGoal(binaryReader);
                // A null record comes back as null and is still added, so the number of goals read
                // matches the count written.
                levelGoals.Goals.Add(levelGoal);
            }
        }

        private static void SerializeLevelGoal(LevelGoal levelGoal, BinaryWriter binaryWriter)
        {
            // A null goal is written as a single false byte with no type id. DeserializeLevelGoal
            // returns null when it reads that byte.
            if (levelGoal == null)
            {
                binaryWriter.Write(false);
                return;
            }

            binaryWriter.Write(true);

            if (levelGoal is AnimalGoal)
            {
                // For example, an AnimalGoal becomes the byte true, then the Int32 0, then
                // whatever AnimalGoalSerializer writes for it.
                binaryWriter.Write((Int32) 0);
                AnimalGoalSerializer.Serialize((AnimalGoal) levelGoal, binaryWriter);
            }

            if (levelGoal is MoneyGoal)
            {
                binaryWriter.Write((Int32) 1);
                MoneyGoalSerializer.Serialize((MoneyGoal) levelGoal, binaryWriter);
            }

            if (levelGoal is ProductGoal)
            {
                binaryWriter.Write((Int32) 2);
                ProductGoalSerializer.Serialize((ProductGoal) levelGoal, binaryWriter);
            }
        }

        private static LevelGoal DeserializeLevelGoal(BinaryReader binaryReader)
        {
            // The flag comes before the type id, so a false byte ends the record here and no id is
            // read.
            var objectIsNull = !binaryReader.ReadBoolean();
            if (objectIsNull)
            {
                return null;
            }

            var goalTypeId = binaryReader.ReadInt32();
            switch (goalTypeId)
            {
                case 0:
                    return AnimalGoalSerializer.Deserialize(binaryReader);
                case 1:
                    return MoneyGoalSerializer.Deserialize(binaryReader);
                case 2:
                    return ProductGoalSerializer.Deserialize(binaryReader);
                // An id outside 0–2 means the bytes are not in this layout or the reader is out of
                // step. Reading stops with an exception rather than guessing a goal type.
                default:
                    throw new InvalidOperationException("Serialization failed. Unexpected type id.");
            }
        }
    }
}
