/*
 * Builds a fixed, in-memory table of animal settings once, in the static constructor, before any
 * member is used. Four producing animals are each described by two parameter objects, which are
 * merged and stored in a dictionary keyed by AnimalType. Four bear kinds are generated from one
 * shared template into a second dictionary. The dog and cat helper settings are kept in two single
 * fields. The public getters only read this state, so lookups for types that were never registered
 * fail rather than return defaults.
 */
using System;
using System.Collections.Generic;

using CSLib.Net.Annotations;

using Dalvetra.FarmFrenzy2.Gameplay.Animals;

/// <summary>
/// Properties that are common for different types of animals.
/// </summary>
static class AnimalCatalog
{
	/// <summary>
	/// Initializes static members by performing default settings.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline",
	    Justification = "As designed.")]
    static AnimalCatalog()
	{
		// The chicken uses the same HungryHealthPart, TimeBetweenMeals, Appetite and
		// ProductionTime as the other producing animals; it differs mainly in lower health and
		// hunger speed.
		ProducingAnimalParameters chickenAnimalParameters = new ProducingAnimalParameters
		{
			HungryMovingSpeed = 110,
			HungerSpeed = 3,
			Health = 50,
			HungryHealthPart = 0.4f,
			TimeBetweenMeals = TimeSpan.FromSeconds(2),
			Appetite = 10,
			ProductionTime = TimeSpan.FromSeconds(20),
			IconFileName = "icon_chicken"
		};

		GeneralAnimalParameters chickenGeneralAnimalParameters = new GeneralAnimalParameters
		{
			SpriteFileName = "Chicken",
			Speed = 50.0f,
            DeathSound = "SOUND_CHICKEN_DEATH",
            PanicSound = "SOUND_CHICKEN_STANDUP",
            LandingSound = "SOUND_CHICKEN_STANDUP",
            KilledSound = "SOUND_ANIMAL_KILLED",
            AnimalType = AnimalType.Chicken,
            SellPrice = 50,
	        CarSize = 5,
		};

        // Registration goes through Dictionary.Add, so each AnimalType may be registered only
        // once; a second call for the same type throws ArgumentException and aborts the static
        // constructor.
        SetAnimalProperties(AnimalType.Chicken,
		                    chickenGeneralAnimalParameters,
		                    chickenAnimalParameters);

		ProducingAnimalParameters cowAnimalParameters = new ProducingAnimalParameters
		{
			HungryMovingSpeed = 80,
			HungerSpeed = 20,
			Health = 500,
			HungryHealthPart = 0.4f,
			TimeBetweenMeals = TimeSpan.FromSeconds(2),
			Appetite = 10,
			ProductionTime = TimeSpan.FromSeconds(20),
			IconFileName = "icon_cow"
		};

		GeneralAnimalParameters cowGeneralAnimalParameters = new GeneralAnimalParameters
		{
			SpriteFileName = "Cow",
			Speed = 40.0f,
            DeathSound = "SOUND_COW_DEATH",
            PanicSound = "SOUND_COW_STANDUP",
            LandingSound = "SOUND_COW_STANDUP",
            KilledSound = "SOUND_COWS_KILLED",
            AnimalType = AnimalType.Cow,
            SellPrice = 5000,
	        CarSize = 1,
		};

		// The cow is registered by the same path as the chicken, so
		// GetProducingProperties(AnimalType.Cow) works only after this call.
		SetAnimalProperties(AnimalType.Cow,
		                    cowGeneralAnimalParameters,
		                    cowAnimalParameters);

		ProducingAnimalParameters ostrichAnimalParameters = new ProducingAnimalParameters
		{
			HungryMovingSpeed = 110,
			HungerSpeed = 20,
			Health = 500,
			HungryHealthPart = 0.4f,
			TimeBetweenMeals = TimeSpan.FromSeconds(2),
			Appetite = 10,
			ProductionTime = TimeSpan.FromSeconds(20),
			IconFileName = "icon_ostrich"
		};

		GeneralAnimalParameters ostrichGeneralAnimalParameters = new GeneralAnimalParameters
		{
			SpriteFileName = "Ostrich",
			Speed = 55.0f,
            DeathSound = "SOUND_OSTRICH_DEATH",
            PanicSound = "SOUND_OSTRICH_STANDUP",
            LandingSound = "SOUND_OSTRICH_STANDUP",
            KilledSound = "SOUND_OSTRICH_KILLED",
            AnimalType = AnimalType.Ostrich,
            SellPrice = 35000,
	        CarSize = 1,
		};

		SetAnimalProperties(AnimalType.Ostrich,
		                    ostrichGeneralAnimalParameters,
		                    ostrichAnimalParameters);

		// The pig's health and hunger speed (200, 10) sit between the chicken's (50, 3) and those
		// of the cow and ostrich (500, 20).
		ProducingAnimalParameters pigAnimalParameters = new ProducingAnimalParameters
		{
			HungryMovingSpeed = 110,
			HungerSpeed = 10,
			Health = 200,
			HungryHealthPart = 0.4f,
			TimeBetweenMeals = TimeSpan.FromSeconds(2),
			Appetite = 10,
			ProductionTime = TimeSpan.FromSeconds(20),
			IconFileName = "icon_pig"
		};

		GeneralAnimalParameters pigGeneralAnimalParameters = new GeneralAnimalParameters
		{
			SpriteFileName = "Pig",
			Speed = 50.0f,
            DeathSound = "SOUND_PIG_DEATH",
            PanicSound = "SOUND_PIG_STANDUP",
            LandingSound = "SOUND_PIG_STANDUP",
            KilledSound = "SOUND_PIGS_KILLED",
            AnimalType = AnimalType.Pig,
            SellPrice = 500,
	        CarSize = 2,
		};

		SetAnimalProperties(AnimalType.Pig,
		                    pigGeneralAnimalParameters,
		                    pigAnimalParameters);

		// Bear names are built from the enum name, so AnimalType.Grizzly yields the sprite
		// "Bear_Grizzly" and the idle sound "SOUND_BEAR_Grizzly_IDLE"; renaming an enum member
		// changes the asset names it looks for.
		SetBearProperties(AnimalType.Panda);
		SetBearProperties(AnimalType.BrownBear);
		SetBearProperties(AnimalType.Grizzly);
		SetBearProperties(AnimalType.WhiteBear);

		// Helper animals set only sprite, speed, sounds and type; SellPrice and CarSize keep their
		// default values.
		GeneralAnimalParameters dogAnimalParameters = new GeneralAnimalParameters
		{
			SpriteFileName = "Dog",
			Speed = 50.0f,
            LandingSound = "SOUND_DOG_APPEARENCE",
            WorkingSound = "SOUND_DOG_APPEARENCE",
            AnimalType = AnimalType.Dog,
		};

		// The dog passes a fixed 200.0f as the second argument, unlike the cat below, which reuses
		// its own Speed of 50.
		SetDogHelper(new HelperAnimalProperties(dogAnimalParameters, 200.0f));

		GeneralAnimalParameters catAnimalParameters = new GeneralAnimalParameters
		{
			SpriteFileName = "Cat",
			Speed = 50.0f,
            LandingSound = "SOUND_APPEAR_CAT",
            KilledSound = "SOUND_FAIL_CAT",
            AnimalType = AnimalType.Cat,
		};

		SetCatHelper(new HelperAnimalProperties(catAnimalParameters, catAnimalParameters.Speed));
	}

	/// <summary>
	/// Gets properties of helper animal of the Dog type.
	/// </summary>
	public static HelperAnimalProperties GetDogHelper()
	{
		// dogProperties is assigned in the static constructor, which runs before this method can
		// execute, so the getter sees the configured value.
		return dogProperties;
	}

	/// <summary>
	/// Sets properties of helper animal of the Dog type.
	/// </summary>
	private static void SetDogHelper(HelperAnimalProperties properties)
	{
		dogProperties = properties;
	}
	private static HelperAnimalProperties dogProperties;

	/// <summary>
	/// Gets properties of helper animal of the Cat type.
	/// </summary>
	public static HelperAnimalProperties GetCatHelper()
	{
		return catProperties;
	}

	/// <summary>
	/// Sets properties of helper animal of the Cat type.
	/// </summary>
	private static void SetCatHelper(HelperAnimalProperties properties)
	{
		catProperties = properties;
	}
	private static HelperAnimalProperties catProperties;

	/// <summary>
	/// Returns properties of the producing animal of the given type.
	/// </summary>
    [NotNull]
	public static ProducingAnimalProperties GetProducingProperties(AnimalType type)
	{
		// The Dictionary indexer throws KeyNotFoundException for any type not registered here,
		// such as Dog, Cat or any bear.
		return animalProperties[type];
	}

	/// <summary>
	/// Returns properties of the bear of the given type.
	/// </summary>
    [NotNull]
	public static BearProperties GetBearProperties(AnimalType type)
	{
		// Only Panda, BrownBear, Grizzly and WhiteBear are present; any other type, such as
		// Chicken, throws KeyNotFoundException.
		return bearProperties[type];
	}

	/// <summary>
	/// Sets properties of bear of the given type.
	/// </summary>
    [NotNull]
	private static void SetBearProperties(AnimalType type)
	{
		// Every bear shares speed 37.5 and the panic, landing and flee sounds; only the sprite and
		// idle sound vary with the type.
		GeneralAnimalParameters animalParameters = new GeneralAnimalParameters
		{
			AnimalType = type,
			Speed = 37.5f,
            SpriteFileName = "Bear_" + type,
            PanicSound = "SOUND_BEAR_APPEARENCE",
            LandingSound = "SOUND_BEAR_STAND_UP",
            FleeSound = "SOUND_BEAR_FLEE",
            IdleSound = "SOUND_BEAR_" + type + "_IDLE"
		};
		BearProperties bearProperties = new BearProperties(animalParameters, 500.0f, 10, 3);
		// The class-qualified name is needed because the local variable bearProperties hides the
		// static field of the same name.
		AnimalCatalog.bearProperties.Add(bearProperties.AnimalType, bearProperties);
	}

	/// <summary>
	/// Sets properties of animal of the given type.
	/// </summary>
    [NotNull]
	private static void SetAnimalProperties(AnimalType type, [NotNull] GeneralAnimalParameters parameters, [NotNull] ProducingAnimalParameters producingParameters)
	{
		// The two parameter objects are merged into one ProducingAnimalProperties before storage,
		// so callers receive a single object per type.
		ProducingAnimalProperties properties = new ProducingAnimalProperties(parameters, producingParameters);

		animalProperties.Add(type, properties);
	}

	/// <summary>
	/// Static field initializers run before the static constructor body, so both dictionaries
	/// already exist when the registration calls above add to them.
	/// </summary>
	private static readonly Dictionary<AnimalType, ProducingAnimalProperties> animalProperties = new Dictionary<AnimalType, ProducingAnimalProperties>();
	private static readonly Dictionary<AnimalType, BearProperties> bearProperties = new Dictionary<AnimalType, BearProperties>();
}
