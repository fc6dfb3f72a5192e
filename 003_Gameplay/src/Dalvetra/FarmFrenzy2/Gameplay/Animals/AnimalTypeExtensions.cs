/*
 * Classifies AnimalType values. Four types count as bears. Producing types are all types except
 * Cat, Dog and the bears. Each bear type maps to its matching ProductType.
 */
using System;
using Dalvetra.FarmFrenzy2.Gameplay.Products;

namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
	public static class AnimalTypeExtensions
	{
		public static bool IsBearType(this AnimalType animalType)
		{
			return animalType == AnimalType.Panda
				|| animalType == AnimalType.BrownBear
				|| animalType == AnimalType.Grizzly
				|| animalType == AnimalType.WhiteBear;
		}

		/// <summary>
		/// The rule is written as exclusions, so any other enum value, including one added later,
		/// counts as producing.
		/// </summary>
		public static bool IsProducingAnimalType(this AnimalType animalType)
		{
			return animalType != AnimalType.Cat
				&& animalType != AnimalType.Dog
				&& !IsBearType(animalType);
		}

		public static ProductType ToProductType(this AnimalType animalType)
		{
			switch (animalType)
			{
			case AnimalType.Panda:
				return ProductType.Panda;
			case AnimalType.BrownBear:
				return ProductType.BrownBear;
			case AnimalType.Grizzly:
				return ProductType.Grizzly;
			case AnimalType.WhiteBear:
				return ProductType.WhiteBear;
			}

			// Any type that is not a bear, for example Cat, ends up here and throws
			// ArgumentOutOfRangeException.
			var msg = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} is not a bear type.", animalType);
			throw new ArgumentOutOfRangeException("animalType", msg);
		}
	}
}
