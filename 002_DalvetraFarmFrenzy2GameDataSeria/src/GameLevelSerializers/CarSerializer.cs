/*
 * Writes a car's state to a binary stream and builds a new car back from it, one field at a time
 * in a fixed order: delivery time, target money, level, progress, built flag, position and state.
 * The stream has no field tags, so Deserialize must read in exactly the order Serialize writes.
 * Time spans and vectors go through their shared serializers via thin private wrappers.
 */
using System.IO;
using CSLib.Net.Annotations;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Serialization;
using System;

namespace Dalvetra.FarmFrenzy2.GameDataSerializers.GameLevelSerializers
{
	public static class CarSerializer
	{
		public static void Serialize(Car car, [NotNull] BinaryWriter binaryWriter)
		{
			SerializeTimeSpan(car.DeliveryTime, binaryWriter);
			binaryWriter.Write(car.TargetMoneyAmount);
			binaryWriter.Write(car.CurrentLevel);
			binaryWriter.Write(car.CurrentProgress);
			binaryWriter.Write(car.IsBuilt);
			SerializeVector2(car.Position, binaryWriter);
			// The state enum is stored as its Int32 value, so renumbering BuildingState members
			// changes how saved cars read back.
			binaryWriter.Write((Int32)car.State);
		}

		public static Car Deserialize([NotNull] BinaryReader binaryReader)
		{
			Car car = new Car();
			car.DeliveryTime = DeserializeTimeSpan(binaryReader);
			car.TargetMoneyAmount = binaryReader.ReadInt32();
			car.CurrentLevel = binaryReader.ReadInt32();
			// Progress is the only Single in the record; reading it with any other width would
			// shift the built flag, position and state that follow.
			car.CurrentProgress = binaryReader.ReadSingle();
			car.IsBuilt = binaryReader.ReadBoolean();
			car.Position = DeserializeVector2(binaryReader);
			car.State = (BuildingState)binaryReader.ReadInt32();
			return car;
		}

		private static void SerializeTimeSpan(TimeSpan timeSpan, BinaryWriter binaryWriter)
		{
			TimeSpanSerializer.Serialize(timeSpan, binaryWriter);
		}

		private static TimeSpan DeserializeTimeSpan(BinaryReader binaryReader)
		{
			return TimeSpanSerializer.Deserialize(binaryReader);
		}

		private static void SerializeVector2(Vector2 vector2, BinaryWriter binaryWriter)
		{
			Vector2Serializer.Serialize(vector2, binaryWriter);
		}

		private static Vector2 DeserializeVector2(BinaryReader binaryReader)
		{
			return Vector2Serializer.Deserialize(binaryReader);
		}
	}
}
