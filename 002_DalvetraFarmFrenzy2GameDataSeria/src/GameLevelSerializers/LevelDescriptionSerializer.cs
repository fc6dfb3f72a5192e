/*
 * Converts a level description to and from a binary stream as a flat run of scalars and counted
 * lists, with no field names or tags. Each list is an Int32 count followed by its items. Object
 * items carry a one-byte presence flag so null entries survive the round trip, and goal items add
 * an Int32 type id that picks the concrete goal serializer on read. Deserialize fills a new
 * description by calling the matching reader for each field in the order Serialize writes them, so
 * any added or moved field must change in both methods.
 */
using System.IO;
using CSLib.Net.Annotations;
using System;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Products;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
	public static class LevelDescriptionSerializer
	{
		/// <summary>
		/// The order of calls here is the stream format itself; if it differs from Deserialize,
		/// every later field is read from the wrong offset.
		/// </summary>
		public static void Serialize(LevelDescription levelDescription, [NotNull] BinaryWriter binaryWriter)
		{
			SerializeAccessibleAirplaneProducts(levelDescription, binaryWriter);
			SerializeAnimals(levelDescription, binaryWriter);
			SerializeBearAppearTimes(levelDescription, binaryWriter);
			binaryWriter.Write(levelDescription.BearKillingNumber);
			SerializeBuildings(levelDescription, binaryWriter);
			SerializeGoals(levelDescription, binaryWriter);
			binaryWriter.Write(levelDescription.GoldPrize);
			binaryWriter.Write(levelDescription.GoldTime);
			binaryWriter.Write(levelDescription.Id);
			binaryWriter.Write(levelDescription.LevelPositionX);
			binaryWriter.Write(levelDescription.LevelPositionY);
			SerializeNextLevelIdentifiers(levelDescription, binaryWriter);
			SerializePictureIdentifiersToHide(levelDescription, binaryWriter);
			SerializePicturesToShow(levelDescription, binaryWriter);
			binaryWriter.Write(levelDescription.Prize);
			SerializeRequiredBuildings(levelDescription, binaryWriter);
			binaryWriter.Write(levelDescription.SilverPrize);
			binaryWriter.Write(levelDescription.SilverTime);
			binaryWriter.Write(levelDescription.StartMoney);
			binaryWriter.Write(levelDescription.NameId);
		}

		/// <summary>
		/// List items are appended to the collections of the new description rather than assigned,
		/// so those collections must already exist once LevelDescription is constructed.
		/// </summary>
		public static LevelDescription Deserialize([NotNull] BinaryReader binaryReader)
		{
			LevelDescription levelDescription = new LevelDescription();
			DeserializeAccessibleAirplaneProducts(levelDescription, binaryReader);
			DeserializeAnimals(levelDescription, binaryReader);
			DeserializeBearAppearTimes(levelDescription, binaryReader);
			levelDescription.BearKillingNumber = binaryReader.ReadInt32();
			DeserializeBuildings(levelDescription, binaryReader);
			DeserializeGoals(levelDescription, binaryReader);
			levelDescription.GoldPrize = binaryReader.ReadInt32();
			levelDescription.GoldTime = binaryReader.ReadInt32();
			// Id and NameId are length-prefixed strings, which matches BinaryWriter.Write(string)
			// on the write side.
			levelDescription.Id = binaryReader.ReadString();
			levelDescription.LevelPositionX = binaryReader.ReadInt32();
			levelDescription.LevelPositionY = binaryReader.ReadInt32();
			DeserializeNextLevelIdentifiers(levelDescription, binaryReader);
			DeserializePictureIdentifiersToHide(levelDescription, binaryReader);
			DeserializePicturesToShow(levelDescription, binaryReader);
			levelDescription.Prize = binaryReader.ReadInt32();
			DeserializeRequiredBuildings(levelDescription, binaryReader);
			levelDescription.SilverPrize = binaryReader.ReadInt32();
			levelDescription.SilverTime = binaryReader.ReadInt32();
			levelDescription.StartMoney = binaryReader.ReadInt32();
			levelDescription.NameId = binaryReader.ReadString();
			return levelDescription;
		}

		private static void SerializeAccessibleAirplaneProducts(
			LevelDescription levelDescription,
			BinaryWriter binaryWriter)
		{
			// Products are enum values stored as Int32 with no presence flag; for example, two
			// products write the count 2 and two Int32 values, 12 bytes in all.
			binaryWriter.Write(levelDescription.AccessibleAirplaneProducts.Count);
			foreach (var item in levelDescription.AccessibleAirplaneProducts)
			{
				binaryWriter.Write((Int32)item);
			}
		}

		private static void DeserializeAccessibleAirplaneProducts(
			LevelDescription levelDescription,
			BinaryReader binaryReader)
		{
			// The count read first bounds the loop; a count of zero adds nothing and leaves the
			// collection as it was after construction.
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = (ProductType)binaryReader.ReadInt32();
				levelDescription.AccessibleAirplaneProducts.Add(item);
			}
		}

		private static void SerializeAnimals(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Animals use the same count-then-Int32 layout as the airplane products, each value
			// cast from AnimalType.
			binaryWriter.Write(levelDescription.Animals.Count);
			foreach (var item in levelDescription.Animals)
			{
				binaryWriter.Write((Int32)item);
			}
		}

		private static void DeserializeAnimals(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = (AnimalType)binaryReader.ReadInt32();
				levelDescription.Animals.Add(item);
			}
		}

		/// <summary>
		/// Unlike the enum lists, each bear time entry carries its own presence flag ahead of its
		/// data.
		/// </summary>
		private static void SerializeBearAppearTimes(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			binaryWriter.Write(levelDescription.BearAppearTimes.Count);
			foreach (var item in levelDescription.BearAppearTimes)
			{
				SerializeBearAppearTime(item, binaryWriter);
			}
		}

		private static void DeserializeBearAppearTimes(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeBearAppearTime(binaryReader);
				levelDescription.BearAppearTimes.Add(item);
			}
		}

		/// <summary>
		/// A null entry costs one false byte and no payload; for example, a list holding a single
		/// null writes the count 1 and then false, 5 bytes in all.
		/// </summary>
		private static void SerializeBearAppearTime(BearAppearTime bearAppearTime, BinaryWriter binaryWriter)
		{
			if (bearAppearTime == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			BearAppearTimeSerializer.Serialize(bearAppearTime, binaryWriter);
		}

		/// <summary>
		/// A false flag yields null, so a null that was written out reads back as a null list entry
		/// rather than being dropped, and the list keeps its length.
		/// </summary>
		private static BearAppearTime DeserializeBearAppearTime(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var bearAppearTime = BearAppearTimeSerializer.Deserialize(binaryReader);
			return bearAppearTime;
		}

		private static void SerializeBuildings(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Each building site goes through the flag-then-payload helper below; its own fields
			// are written by ProducingBuildingSiteDescriptionSerializer.
			binaryWriter.Write(levelDescription.Buildings.Count);
			foreach (var item in levelDescription.Buildings)
			{
				SerializeProducingBuildingSiteDescription(item, binaryWriter);
			}
		}

		private static void DeserializeBuildings(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeProducingBuildingSiteDescription(binaryReader);
				levelDescription.Buildings.Add(item);
			}
		}

		private static void SerializeProducingBuildingSiteDescription(ProducingBuildingSiteDescription producingBuildingSiteDescription, BinaryWriter binaryWriter)
		{
			if (producingBuildingSiteDescription == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			ProducingBuildingSiteDescriptionSerializer.Serialize(producingBuildingSiteDescription, binaryWriter);
		}

		private static ProducingBuildingSiteDescription DeserializeProducingBuildingSiteDescription(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var producingBuildingSiteDescription = ProducingBuildingSiteDescriptionSerializer.Deserialize(binaryReader);
			return producingBuildingSiteDescription;
		}

		private static void SerializeGoals(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Goals are the one list in this class whose items can be several subclasses, so each
			// needs a type id as well as the presence flag.
			binaryWriter.Write(levelDescription.Goals.Count);
			foreach (var item in levelDescription.Goals)
			{
				SerializeLevelGoalDescription(item, binaryWriter);
			}
		}

		private static void DeserializeGoals(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeLevelGoalDescription(binaryReader);
				levelDescription.Goals.Add(item);
			}
		}

		/// <summary>
		/// After the presence flag, the goal's concrete type is tagged with an Int32 id before its
		/// payload: 0 for animal, 1 for money and 2 for product goals.
		/// </summary>
		private static void SerializeLevelGoalDescription(LevelGoalDescription levelGoalDescription, BinaryWriter binaryWriter)
		{
			if (levelGoalDescription == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);

			// These ids are the contract with the switch in DeserializeLevelGoalDescription;
			// changing one side without the other makes saved goals decode as the wrong type.
			if (levelGoalDescription is AnimalGoalDescription)
			{
				binaryWriter.Write(0);
				AnimalGoalDescriptionSerializer.Serialize((AnimalGoalDescription)levelGoalDescription, binaryWriter);
			}
			if (levelGoalDescription is MoneyGoalDescription)
			{
				binaryWriter.Write(1);
				MoneyGoalDescriptionSerializer.Serialize((MoneyGoalDescription)levelGoalDescription, binaryWriter);
			}
			if (levelGoalDescription is ProductGoalDescription)
			{
				binaryWriter.Write(2);
				ProductGoalDescriptionSerializer.Serialize((ProductGoalDescription)levelGoalDescription, binaryWriter);
			}
		}

		private static LevelGoalDescription DeserializeLevelGoalDescription(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			// The type id decides which goal serializer consumes the rest of this entry's bytes;
			// for example, id 1 hands the stream to MoneyGoalDescriptionSerializer.
			var typeId = binaryReader.ReadInt32();
			switch (typeId)
			{
				case 0:
				{
					return AnimalGoalDescriptionSerializer.Deserialize(binaryReader);
				}
				case 1:
				{
					return MoneyGoalDescriptionSerializer.Deserialize(binaryReader);
				}
				case 2:
				{
					return ProductGoalDescriptionSerializer.Deserialize(binaryReader);
				}

				// An id outside 0 to 2 stops the whole level read with InvalidOperationException;
				// by then the flag and the id have already been consumed from the stream.
				default:
					throw new InvalidOperationException("Serialization failed. Unexpected type id.");
			}
		}

		private static void SerializeNextLevelIdentifiers(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Next level identifiers are plain strings with no presence flag, each length-prefixed
			// by BinaryWriter.
			binaryWriter.Write(levelDescription.NextLevelIdentifiers.Count);
			foreach (var item in levelDescription.NextLevelIdentifiers)
			{
				binaryWriter.Write(item);
			}
		}

		private static void DeserializeNextLevelIdentifiers(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				// Strings are read back in the order they were written, so the order of next
				// levels is kept.
				var item = binaryReader.ReadString();
				levelDescription.NextLevelIdentifiers.Add(item);
			}
		}

		private static void SerializePictureIdentifiersToHide(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Hidden picture identifiers share the plain string layout of the next level list.
			binaryWriter.Write(levelDescription.PictureIdentifiersToHide.Count);
			foreach (var item in levelDescription.PictureIdentifiersToHide)
			{
				binaryWriter.Write(item);
			}
		}

		private static void DeserializePictureIdentifiersToHide(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = binaryReader.ReadString();
				levelDescription.PictureIdentifiersToHide.Add(item);
			}
		}

		private static void SerializePicturesToShow(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Pictures use the same flag-then-payload pattern as the other object lists, with
			// PictureSerializer writing each picture's fields.
			binaryWriter.Write(levelDescription.PicturesToShow.Count);
			foreach (var item in levelDescription.PicturesToShow)
			{
				SerializePicture(item, binaryWriter);
			}
		}

		private static void DeserializePicturesToShow(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				// A null picture written out comes back as a null entry in PicturesToShow.
				var item = DeserializePicture(binaryReader);
				levelDescription.PicturesToShow.Add(item);
			}
		}

		private static void SerializePicture(Picture picture, BinaryWriter binaryWriter)
		{
			if (picture == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			PictureSerializer.Serialize(picture, binaryWriter);
		}

		private static Picture DeserializePicture(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var picture = PictureSerializer.Deserialize(binaryReader);
			return picture;
		}

		private static void SerializeRequiredBuildings(LevelDescription levelDescription, BinaryWriter binaryWriter)
		{
			// Each required building is an upgrade level entry that starts with a presence flag
			// and is then written by BuildingUpgradeLevelSerializer.
			binaryWriter.Write(levelDescription.RequiredBuildings.Count);
			foreach (var item in levelDescription.RequiredBuildings)
			{
				SerializeBuildingUpgradeLevel(item, binaryWriter);
			}
		}

		private static void DeserializeRequiredBuildings(LevelDescription levelDescription, BinaryReader binaryReader)
		{
			// This is the last list in the format; after it the stream holds only the silver
			// prize, silver time, start money and name id scalars.
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeBuildingUpgradeLevel(binaryReader);
				levelDescription.RequiredBuildings.Add(item);
			}
		}

		private static void SerializeBuildingUpgradeLevel(BuildingUpgradeLevel buildingUpgradeLevel, BinaryWriter binaryWriter)
		{
			if (buildingUpgradeLevel == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			BuildingUpgradeLevelSerializer.Serialize(buildingUpgradeLevel, binaryWriter);
		}

		private static BuildingUpgradeLevel DeserializeBuildingUpgradeLevel(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var buildingUpgradeLevel = BuildingUpgradeLevelSerializer.Deserialize(binaryReader);
			return buildingUpgradeLevel;
		}
	}
}
