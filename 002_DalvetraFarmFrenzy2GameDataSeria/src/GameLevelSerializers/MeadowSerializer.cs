/*
 * Saves and restores what lies on a meadow: producing animals, bears, cats, dogs, grass and
 * products, in that fixed order. Each group is an Int32 count followed by entries that start with
 * a one-byte presence flag, and each non-null entry goes to the serializer for its kind of object.
 * Producing animals also carry an Int32 type id so Deserialize can build the right subclass.
 * Nothing in the stream marks where one group ends, so the read order must match the write order
 * exactly.
 */
using System.IO;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using System;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
	public static class MeadowSerializer
	{
		/// <summary>
		/// The six group writers run in this order, which is the order Deserialize expects them
		/// back.
		/// </summary>
		public static void Serialize(Meadow meadow, [NotNull] BinaryWriter binaryWriter)
		{
			SerializeAnimals(meadow, binaryWriter);
			SerializeBears(meadow, binaryWriter);
			SerializeCats(meadow, binaryWriter);
			SerializeDogs(meadow, binaryWriter);
			SerializeGrass(meadow, binaryWriter);
			SerializeProducts(meadow, binaryWriter);
		}

		/// <summary>
		/// Each reader appends to a collection on the new meadow, so those collections must already
		/// exist once Meadow is constructed.
		/// </summary>
		public static Meadow Deserialize([NotNull] BinaryReader binaryReader)
		{
			Meadow meadow = new Meadow();
			DeserializeAnimals(meadow, binaryReader);
			DeserializeBears(meadow, binaryReader);
			DeserializeCats(meadow, binaryReader);
			DeserializeDogs(meadow, binaryReader);
			DeserializeGrass(meadow, binaryReader);
			DeserializeProducts(meadow, binaryReader);
			return meadow;
		}

		private static void SerializeAnimals(Meadow meadow, BinaryWriter binaryWriter)
		{
			// The count is taken from the collection as it is, so null animals are counted and
			// written as false flags rather than skipped.
			binaryWriter.Write(meadow.Animals.Count);
			foreach (var item in meadow.Animals)
			{
				SerializeProducingAnimal(item, binaryWriter);
			}
		}

		private static void DeserializeAnimals(Meadow meadow, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeProducingAnimal(binaryReader);
				meadow.Animals.Add(item);
			}
		}

		/// <summary>
		/// After the presence flag comes an Int32 type id: 0 for chicken, 1 for cow, 2 for ostrich
		/// and 3 for pig, then that animal's own payload.
		/// </summary>
		private static void SerializeProducingAnimal(ProducingAnimal producingAnimal, BinaryWriter binaryWriter)
		{
			if (producingAnimal == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);

			// These ids must stay in step with the switch in DeserializeProducingAnimal; for
			// example, swapping 0 and 1 on one side only would read saved chickens as cows.
			if (producingAnimal is Chicken)
			{
				binaryWriter.Write(0);
				ChickenSerializer.Serialize((Chicken)producingAnimal, binaryWriter);
			}
			if (producingAnimal is Cow)
			{
				binaryWriter.Write(1);
				CowSerializer.Serialize((Cow)producingAnimal, binaryWriter);
			}
			if (producingAnimal is Ostrich)
			{
				binaryWriter.Write(2);
				OstrichSerializer.Serialize((Ostrich)producingAnimal, binaryWriter);
			}
			if (producingAnimal is Pig)
			{
				binaryWriter.Write(3);
				PigSerializer.Serialize((Pig)producingAnimal, binaryWriter);
			}
		}

		private static ProducingAnimal DeserializeProducingAnimal(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			// The id picks which animal serializer consumes the rest of the entry and which
			// subclass is returned.
			var typeId = binaryReader.ReadInt32();
			switch (typeId)
			{
				case 0:
				{
					return ChickenSerializer.Deserialize(binaryReader);
				}
				case 1:
				{
					return CowSerializer.Deserialize(binaryReader);
				}
				case 2:
				{
					return OstrichSerializer.Deserialize(binaryReader);
				}
				case 3:
				{
					return PigSerializer.Deserialize(binaryReader);
				}

				// An id outside 0 to 3 ends the whole meadow read with InvalidOperationException,
				// leaving the stream just past the id.
				default:
					throw new InvalidOperationException("Serialization failed. Unexpected type id.");
			}
		}

		private static void SerializeBears(Meadow meadow, BinaryWriter binaryWriter)
		{
			// Bears have a single type, so their entries carry only the presence flag before
			// BearSerializer's payload.
			binaryWriter.Write(meadow.Bears.Count);
			foreach (var item in meadow.Bears)
			{
				SerializeBear(item, binaryWriter);
			}
		}

		private static void DeserializeBears(Meadow meadow, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeBear(binaryReader);
				meadow.Bears.Add(item);
			}
		}

		private static void SerializeBear(Bear bear, BinaryWriter binaryWriter)
		{
			if (bear == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			BearSerializer.Serialize(bear, binaryWriter);
		}

		/// <summary>
		/// A false flag gives a null bear, keeping the list the same length it had when it was
		/// written.
		/// </summary>
		private static Bear DeserializeBear(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var bear = BearSerializer.Deserialize(binaryReader);
			return bear;
		}

		private static void SerializeCats(Meadow meadow, BinaryWriter binaryWriter)
		{
			// Cats follow the bear layout: count, then a flag and a CatSerializer payload for each
			// entry.
			binaryWriter.Write(meadow.Cats.Count);
			foreach (var item in meadow.Cats)
			{
				SerializeCat(item, binaryWriter);
			}
		}

		private static void DeserializeCats(Meadow meadow, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeCat(binaryReader);
				meadow.Cats.Add(item);
			}
		}

		private static void SerializeCat(Cat cat, BinaryWriter binaryWriter)
		{
			if (cat == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			CatSerializer.Serialize(cat, binaryWriter);
		}

		private static Cat DeserializeCat(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var cat = CatSerializer.Deserialize(binaryReader);
			return cat;
		}

		private static void SerializeDogs(Meadow meadow, BinaryWriter binaryWriter)
		{
			// Dogs follow the same layout, with DogSerializer writing each non-null entry.
			binaryWriter.Write(meadow.Dogs.Count);
			foreach (var item in meadow.Dogs)
			{
				SerializeDog(item, binaryWriter);
			}
		}

		private static void DeserializeDogs(Meadow meadow, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeDog(binaryReader);
				meadow.Dogs.Add(item);
			}
		}

		private static void SerializeDog(Dog dog, BinaryWriter binaryWriter)
		{
			if (dog == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			DogSerializer.Serialize(dog, binaryWriter);
		}

		private static Dog DeserializeDog(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var dog = DogSerializer.Deserialize(binaryReader);
			return dog;
		}

		/// <summary>
		/// This overload takes the meadow and writes the whole grass list; the overload taking a
		/// single Grass is chosen by parameter type inside the loop.
		/// </summary>
		private static void SerializeGrass(Meadow meadow, BinaryWriter binaryWriter)
		{
			binaryWriter.Write(meadow.Grass.Count);
			foreach (var item in meadow.Grass)
			{
				SerializeGrass(item, binaryWriter);
			}
		}

		/// <summary>
		/// The reader overload likewise differs only by parameters: this one takes the meadow and
		/// fills its list, while the one-argument version reads a single entry.
		/// </summary>
		private static void DeserializeGrass(Meadow meadow, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeGrass(binaryReader);
				meadow.Grass.Add(item);
			}
		}

		private static void SerializeGrass(Grass grass, BinaryWriter binaryWriter)
		{
			if (grass == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			GrassSerializer.Serialize(grass, binaryWriter);
		}

		/// <summary>
		/// A single grass entry reads back as null when its flag is false, otherwise
		/// GrassSerializer builds it.
		/// </summary>
		private static Grass DeserializeGrass(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var grass = GrassSerializer.Deserialize(binaryReader);
			return grass;
		}

		private static void SerializeProducts(Meadow meadow, BinaryWriter binaryWriter)
		{
			// Products are the last group in the meadow format, so nothing follows them in this
			// record.
			binaryWriter.Write(meadow.Products.Count);
			foreach (var item in meadow.Products)
			{
				SerializeProduct(item, binaryWriter);
			}
		}

		private static void DeserializeProducts(Meadow meadow, BinaryReader binaryReader)
		{
			var length = binaryReader.ReadInt32();
			for (var i = 0; i < length; i++)
			{
				var item = DeserializeProduct(binaryReader);
				meadow.Products.Add(item);
			}
		}

		private static void SerializeProduct(Product product, BinaryWriter binaryWriter)
		{
			if (product == null)
			{
				binaryWriter.Write(false);
				return;
			}

			binaryWriter.Write(true);
			ProductSerializer.Serialize(product, binaryWriter);
		}

		/// <summary>
		/// A null product read here is still added to the list, keeping entry positions as they
		/// were written.
		/// </summary>
		private static Product DeserializeProduct(BinaryReader binaryReader)
		{
			if (!binaryReader.ReadBoolean())
			{
				return null;
			}

			var product = ProductSerializer.Deserialize(binaryReader);
			return product;
		}
	}
}
