/*
 * Saves and restores a whole game level as one binary stream. Serialize writes the level's parts
 * in a fixed order: the airplane, car, goals, id, meadow, money, playtime, producing building
 * sites, storehouse and well, and then the score flags and counters. Deserialize reads them back
 * in the same order. Each object part is written behind a one-byte presence flag, so a null part
 * costs one byte and comes back as null. Each part's own layout lives in its serializer, so this
 * class only fixes the order and the null handling, and both methods must be changed together.
 */
using System;
using System.IO;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

using CSLib.Net.Annotations;

using CYVEREX.Framework.Serialization;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
    public static class GameLevelSerializer
    {
        /// <summary>
        /// Field order here is the file format; inserting, removing or moving a line without doing
        /// the same in Deserialize misaligns every value after it.
        /// </summary>
        public static void Serialize(GameLevel gameLevel, [NotNull] BinaryWriter binaryWriter)
        {
            SerializeAirplane(gameLevel.Airplane, binaryWriter);
            SerializeCar(gameLevel.Car, binaryWriter);
            SerializeLevelGoals(gameLevel.LevelGoals, binaryWriter);
            // The level id is written as a length-prefixed string, which ReadString reads back.
            binaryWriter.Write(gameLevel.LevelId);
            SerializeMeadow(gameLevel.Meadow, binaryWriter);
            SerializeMoney(gameLevel.Money, binaryWriter);
            SerializeTimeSpan(gameLevel.Playtime, binaryWriter);
            // The whole level is passed in, not the collection, because the reading side fills the
            // collection that the new level already holds.
            SerializeProducingBuildings(gameLevel, binaryWriter);
            SerializeStorehouse(gameLevel.Storehouse, binaryWriter);
            SerializeWell(gameLevel.Well, binaryWriter);
            
            // This tri-state flag keeps its unset state by writing a presence byte before the
            // value.
            SerializeNullableBoolean(gameLevel.AllBearsWereHuntedByADog, binaryWriter);
            // The four flags take one byte each, and the two counters below are read back as
            // 4-byte integers.
            binaryWriter.Write(gameLevel.ExpedientProduction);
            binaryWriter.Write(gameLevel.NoClicksWereDone);
            binaryWriter.Write(gameLevel.NoFailArrowsWereShown);
            binaryWriter.Write(gameLevel.NoAnimalsWereLost);
            binaryWriter.Write(gameLevel.FlyingProductsCaught);
            binaryWriter.Write(gameLevel.ProductsCollected);
        }

        /// <summary>
        /// A new level is built first and then filled, so the reads must follow the order Serialize
        /// used.
        /// </summary>
        public static GameLevel Deserialize([NotNull] BinaryReader binaryReader)
        {
            var gameLevel = new GameLevel();
            gameLevel.Airplane = DeserializeAirplane(binaryReader);
            gameLevel.Car = DeserializeCar(binaryReader);
            gameLevel.LevelGoals = DeserializeLevelGoals(binaryReader);
            gameLevel.LevelId = binaryReader.ReadString();
            gameLevel.Meadow = DeserializeMeadow(binaryReader);
            gameLevel.Money = DeserializeMoney(binaryReader);
            gameLevel.Playtime = DeserializeTimeSpan(binaryReader);
            // This fills gameLevel.ProducingBuildings in place rather than assigning it, so it
            // relies on the constructor above leaving that collection non-null.
            DeserializeProducingBuildings(gameLevel, binaryReader);
            gameLevel.Storehouse = DeserializeStorehouse(binaryReader);
            gameLevel.Well = DeserializeWell(binaryReader);
            
            gameLevel.AllBearsWereHuntedByADog = DeserializeNullableBoolean(binaryReader);
            gameLevel.ExpedientProduction = binaryReader.ReadBoolean();
            gameLevel.NoClicksWereDone = binaryReader.ReadBoolean();
            gameLevel.NoFailArrowsWereShown = binaryReader.ReadBoolean();
            gameLevel.NoAnimalsWereLost = binaryReader.ReadBoolean();
            gameLevel.FlyingProductsCaught = binaryReader.ReadInt32();
            gameLevel.ProductsCollected = binaryReader.ReadInt32();
            return gameLevel;
        }
        
        /// <summary>
        /// Each pair of object helpers below uses the same layout: a false byte for null, or a true
        /// byte followed by the object's own serialized form.
        /// </summary>
        private static void SerializeAirplane(Airplane airplane, BinaryWriter binaryWriter)
        {
            if (airplane == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            AirplaneSerializer.Serialize(airplane, binaryWriter);
        }

        /// <summary>
        /// The flag is read first; the part's serializer runs only when the flag is true, otherwise
        /// the result is null and no further bytes are read.
        /// </summary>
        private static Airplane DeserializeAirplane(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? AirplaneSerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeCar(Car car, BinaryWriter binaryWriter)
        {
            if (car == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            CarSerializer.Serialize(car, binaryWriter);
        }

        private static Car DeserializeCar(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? CarSerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeLevelGoals(LevelGoals levelGoals, BinaryWriter binaryWriter)
        {
            if (levelGoals == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            LevelGoalsSerializer.Serialize(levelGoals, binaryWriter);
        }

        private static LevelGoals DeserializeLevelGoals(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? LevelGoalsSerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeMeadow(Meadow meadow, BinaryWriter binaryWriter)
        {
            if (meadow == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            MeadowSerializer.Serialize(meadow, binaryWriter);
        }

        private static Meadow DeserializeMeadow(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? MeadowSerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeMoney(Money money, BinaryWriter binaryWriter)
        {
            if (money == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            MoneySerializer.Serialize(money, binaryWriter);
        }

        private static Money DeserializeMoney(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? MoneySerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
        {
            TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
        }

        private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
        {
            return TimeSpanSerializer.Deserialize(binaryReader);
        }

        /// <summary>
        /// The count is written before the sites so the reader knows how many entries to read; an
        /// empty list writes just the count 0.
        /// </summary>
        private static void SerializeProducingBuildings(GameLevel gameLevel, BinaryWriter binaryWriter)
        {
            binaryWriter.Write(gameLevel.ProducingBuildings.Count);
            foreach (ProducingBuildingSite buildingSite in gameLevel.ProducingBuildings)
            {
                SerializeProducingBuildingSite(buildingSite, binaryWriter);
            }
        }

        /// <summary>
        /// For example, a stream holding count 2, then true with a site, then false, adds one real
        /// site and one null entry, keeping two entries as written.
        /// </summary>
        private static void DeserializeProducingBuildings(GameLevel gameLevel, BinaryReader binaryReader)
        {
            int producingBuildingsCount = binaryReader.ReadInt32();
            for (int i = 0; i < producingBuildingsCount; i++)
            {
                ProducingBuildingSite producingBuildingSite = DeserializeProducingBuildingSite(binaryReader);
                // Sites are appended, so this expects the collection to start empty, as on a newly
                // built level.
                gameLevel.ProducingBuildings.Add(producingBuildingSite);
            }
        }

        /// <summary>
        /// Each site has its own presence flag, so null entries in the list survive a round trip.
        /// </summary>
        private static void SerializeProducingBuildingSite(ProducingBuildingSite producingBuildingSite, BinaryWriter binaryWriter)
        {
            if (producingBuildingSite == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            ProducingBuildingSiteSerializer.Serialize(producingBuildingSite, binaryWriter);
        }

        private static ProducingBuildingSite DeserializeProducingBuildingSite(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? ProducingBuildingSiteSerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeStorehouse(Storehouse storehouse, BinaryWriter binaryWriter)
        {
            if (storehouse == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            StorehouseSerializer.Serialize(storehouse, binaryWriter);
        }

        private static Storehouse DeserializeStorehouse(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? StorehouseSerializer.Deserialize(binaryReader) : null;
        }

        private static void SerializeWell(Well well, BinaryWriter binaryWriter)
        {
            if (well == null)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            WellSerializer.Serialize(well, binaryWriter);
        }

        private static Well DeserializeWell(BinaryReader binaryReader)
        {
            return binaryReader.ReadBoolean() ? WellSerializer.Deserialize(binaryReader) : null;
        }

        /// <summary>
        /// A null value writes one false byte; a set value writes true and then the value, so true
        /// becomes the bytes true, true and false becomes true, false.
        /// </summary>
        private static void SerializeNullableBoolean(bool? value, BinaryWriter binaryWriter)
        {
            if (!value.HasValue)
            {
                binaryWriter.Write(false);
                return;
            }
            binaryWriter.Write(true);
            binaryWriter.Write(value.Value);
        }

        private static bool? DeserializeNullableBoolean(BinaryReader binaryReader)
        {
            // The cast to bool? is needed so the conditional has one type that can also hold null.
            return binaryReader.ReadBoolean() ? (bool?)binaryReader.ReadBoolean() : null;
        }
    }
}
