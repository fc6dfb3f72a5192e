/*
 * Holds fixed per-tier settings tables for the farm's buildings: airplane and car delivery
 * services, cages, twelve producing buildings, the storehouse and the well. The static constructor
 * builds every table once, and the runtime runs it before the first read of any property. After
 * that, each property returns the same instance every time. Each list entry carries its own list
 * position as its first constructor argument. Producing-building tiers are keyed by building type,
 * so a caller picks a type first and then indexes into its five tiers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

namespace Dalvetra.FarmFrenzy2.Gameplay.Buildings
{
	/// <summary>
	/// Static only, with no instance state, so every reader shares one set of tables built on first
	/// use of the class.
	/// </summary>
	public static class BuildingProperties
	{
		#region Static Fields and Constants


		/// <summary>
		/// Four airplane entries. They pass null as their last argument where the matching car
		/// entries pass spawn point arrays.
		/// </summary>
		private static readonly ReadOnlyCollection<DeliveryServiceProperties> airplaneProperties;
		/// <summary>
		/// Spawn positions for the car entry at index 0. This array and the three below hold 2, 3,
		/// 5 and 7 points, one array per car entry in order. As field initializers they run in
		/// textual order before the static constructor body, so they are already set when the car
		/// list reads them.
		/// </summary>
		private static readonly Vector2[] carLvl1SpawnPoints = new[] { new Vector2(544.45f, 228.77f), new Vector2(599.25f, 228.77f) };
		private static readonly Vector2[] carLvl2SpawnPoints = new[] { new Vector2(492.39f, 231.51f), new Vector2(547.19f, 231.51f), new Vector2(604.73f, 231.51f) };
		/// <summary>
		/// Two rows: three points at y 236.99 and two at y 182.19, with each second-row x falling
		/// between two first-row x values.
		/// </summary>
		private static readonly Vector2[] carLvl3SpawnPoints = new[] { new Vector2(519.79f, 236.99f), new Vector2(575.96f, 236.99f), new Vector2(630.76f, 236.99f), new Vector2(548.56f, 182.19f), new Vector2(603.36f, 182.19f) };
		/// <summary>
		/// Seven points: three at y 234.25 and three at y 180.82 sharing the same x values, plus
		/// one at y 126.02 on the middle x, 593.77.
		/// </summary>
		private static readonly Vector2[] carLvl4SpawnPoints = new[] { new Vector2(537.6f, 234.25f), new Vector2(593.77f, 234.25f), new Vector2(649.94f, 234.25f), new Vector2(537.6f, 180.82f), new Vector2(593.77f, 180.82f), new Vector2(649.94f, 180.82f), new Vector2(593.77f, 126.02f) };
		private static readonly ReadOnlyCollection<CageProperties> cageProperties;
		private static readonly ReadOnlyCollection<DeliveryServiceProperties> carProperties;
		/// <summary>
		/// Plain Dictionary keyed by producing building type; each value is a read-only list of
		/// five tiers.
		/// </summary>
		private static readonly Dictionary<ProducingBuildingType, ReadOnlyCollection<ProducingBuildingProperties>> producingBuildingProperties;
		private static readonly ReadOnlyCollection<StorehouseProperties> storehouseProperties;
		private static readonly ReadOnlyCollection<WellProperties> wellProperties;


		#endregion
		#region Static Constructors


		static BuildingProperties()
		{
			// All four airplane entries use the same two string lookups and differ only in their
			// numeric arguments.
			List<DeliveryServiceProperties> airplane = new List<DeliveryServiceProperties>();
			// The first argument equals the entry's position in the list (0 to 3), so keep the two
			// in step when inserting or removing an entry.
			airplane.Add(new DeliveryServiceProperties(0, StringTable.GetString(-144772447), StringTable.GetString(-144772475), 0, 2, 20, 0, null));
			airplane.Add(new DeliveryServiceProperties(1, StringTable.GetString(-144772447), StringTable.GetString(-144772475), 300, 3, 15, 100, null));
			airplane.Add(new DeliveryServiceProperties(2, StringTable.GetString(-144772447), StringTable.GetString(-144772475), 800, 5, 10, 500, null));
			airplane.Add(new DeliveryServiceProperties(3, StringTable.GetString(-144772447), StringTable.GetString(-144772475), 1500, 7, 5, 2000, null));
			// ReadOnlyCollection wraps the list rather than copying it. The local list is held
			// nowhere else, so after construction its contents are reachable only through this
			// wrapper.
			airplaneProperties = new ReadOnlyCollection<DeliveryServiceProperties>(airplane);
			List<CageProperties> cage = new List<CageProperties>();
			// As the first argument runs 0 to 3, the third falls 5, 4, 3, 2 while the fourth rises
			// 2, 3, 4, 5. The second goes 0, 100, 500, 5000, a tenfold jump on the last step.
			cage.Add(new CageProperties(0, 0, 5, 2));
			cage.Add(new CageProperties(1, 100, 4, 3));
			cage.Add(new CageProperties(2, 500, 3, 4));
			cage.Add(new CageProperties(3, 5000, 2, 5));
			cageProperties = new ReadOnlyCollection<CageProperties>(cage);
			List<DeliveryServiceProperties> car = new List<DeliveryServiceProperties>();
			// Car entries repeat the airplane numbers exactly, from 0/2/20/0 up to 1500/7/5/2000,
			// but use their own two strings and attach the spawn arrays. A change to one list's
			// numbers does not carry into the other.
			car.Add(new DeliveryServiceProperties(0, StringTable.GetString(-144772375), StringTable.GetString(-144772410), 0, 2, 20, 0, carLvl1SpawnPoints));
			car.Add(new DeliveryServiceProperties(1, StringTable.GetString(-144772375), StringTable.GetString(-144772410), 300, 3, 15, 100, carLvl2SpawnPoints));
			car.Add(new DeliveryServiceProperties(2, StringTable.GetString(-144772375), StringTable.GetString(-144772410), 800, 5, 10, 500, carLvl3SpawnPoints));
			car.Add(new DeliveryServiceProperties(3, StringTable.GetString(-144772375), StringTable.GetString(-144772410), 1500, 7, 5, 2000, carLvl4SpawnPoints));
			carProperties = new ReadOnlyCollection<DeliveryServiceProperties>(car);
			// Built in a local and stored only after all twelve types are added. Dictionary.Add
			// throws ArgumentException on a repeated key; inside a static constructor that
			// surfaces as TypeInitializationException and leaves the whole class unusable.
			Dictionary<ProducingBuildingType, ReadOnlyCollection<ProducingBuildingProperties>> productionBuilding = new Dictionary<ProducingBuildingType, ReadOnlyCollection<ProducingBuildingProperties>>();
			// Every type gets five tiers with first argument 0 to 4. The float falls 15, 14, 13,
			// 11 and then to a final value: 8.0 for the butter, cake, carnival dress, cheese and
			// dried eggs houses, 7.0 for the sirloin house and 7.5 for the rest. The int beside it
			// rises 1 to 5.
			productionBuilding.Add(ProducingBuildingType.ButterHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772563), 15.0f, 1, new List<ProductType>() { ProductType.SourCream }, ProductType.Butter, 12500, 10000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772563), 14.0f, 2, new List<ProductType>() { ProductType.SourCream }, ProductType.Butter, 15000, 12000),
					new ProducingBuildingProperties(2, StringTable.GetString(-144772563), 13.0f, 3, new List<ProductType>() { ProductType.SourCream }, ProductType.Butter, 17500, 13000),
					new ProducingBuildingProperties(3, StringTable.GetString(-144772563), 11.0f, 4, new List<ProductType>() { ProductType.SourCream }, ProductType.Butter, 20000, 14000),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772563), 8.0f, 5, new List<ProductType>() { ProductType.SourCream }, ProductType.Butter, 22500, 15000)
				}));
			// Consumes DriedEggs, which DriedEggsHouse makes from Egg, and its Cake output feeds
			// FlouryCakeHouse. Its last two numbers (200/120 at tier 0) are far smaller than the
			// dairy buildings' values.
			productionBuilding.Add(ProducingBuildingType.CakeHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772593), 15.0f, 1, new List<ProductType>() { ProductType.DriedEggs }, ProductType.Cake, 200, 120),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772593), 14.0f, 2, new List<ProductType>() { ProductType.DriedEggs }, ProductType.Cake, 300, 130),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772593), 13.0f, 3, new List<ProductType>() { ProductType.DriedEggs }, ProductType.Cake, 400, 140),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772593), 11.0f, 4, new List<ProductType>() { ProductType.DriedEggs }, ProductType.Cake, 500, 150),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772593), 8.0f, 5, new List<ProductType>() { ProductType.DriedEggs }, ProductType.Cake, 600, 160)
				}));
			// Sits at the end of the Plume and Hat to PlumedHat to CarnivalDress chain. PlumedHat
			// comes from PlumedHatHouse, while no entry here produces Textile.
			productionBuilding.Add(ProducingBuildingType.CarnivalDressHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772497), 15.0f, 1, new List<ProductType>() { ProductType.PlumedHat, ProductType.Textile }, ProductType.CarnivalDress, 30000, 12000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772497), 14.0f, 2, new List<ProductType>() { ProductType.PlumedHat, ProductType.Textile }, ProductType.CarnivalDress, 35000, 13000),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772497), 13.0f, 3, new List<ProductType>() { ProductType.PlumedHat, ProductType.Textile }, ProductType.CarnivalDress, 40000, 14000),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772497), 11.0f, 4, new List<ProductType>() { ProductType.PlumedHat, ProductType.Textile }, ProductType.CarnivalDress, 45000, 15000),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772497), 8.0f, 5, new List<ProductType>() { ProductType.PlumedHat, ProductType.Textile }, ProductType.CarnivalDress, 50000, 16000)
				}));
			// Takes Butter from ButterHouse plus CheeseFerment. Across tiers the second-to-last
			// number rises by 2500 (15000 to 25000) and the last by 1000 (12000 to 16000).
			productionBuilding.Add(ProducingBuildingType.CheeseHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772522), 15.0f, 1, new List<ProductType>() { ProductType.Butter, ProductType.CheeseFerment }, ProductType.Cheese, 15000, 12000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772522), 14.0f, 2, new List<ProductType>() { ProductType.Butter, ProductType.CheeseFerment }, ProductType.Cheese, 17500, 13000),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772522), 13.0f, 3, new List<ProductType>() { ProductType.Butter, ProductType.CheeseFerment }, ProductType.Cheese, 20000, 14000),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772522), 11.0f, 4, new List<ProductType>() { ProductType.Butter, ProductType.CheeseFerment }, ProductType.Cheese, 22500, 15000),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772522), 8.0f, 5, new List<ProductType>() { ProductType.Butter, ProductType.CheeseFerment }, ProductType.Cheese, 25000, 16000)
				}));
			// Head of the egg chain: Egg becomes DriedEggs here, which CakeHouse turns into Cake.
			// Its pairs run 150/100, 250/120 and so on up to 550/150.
			productionBuilding.Add(ProducingBuildingType.DriedEggsHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772168), 15.0f, 1, new List<ProductType>() { ProductType.Egg }, ProductType.DriedEggs, 150, 100),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772168), 14.0f, 2, new List<ProductType>() { ProductType.Egg }, ProductType.DriedEggs, 250, 120),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772168), 13.0f, 3, new List<ProductType>() { ProductType.Egg }, ProductType.DriedEggs, 350, 130),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772168), 11.0f, 4, new List<ProductType>() { ProductType.Egg }, ProductType.DriedEggs, 450, 140),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772168), 8.0f, 5, new List<ProductType>() { ProductType.Egg }, ProductType.DriedEggs, 550, 150)
				}));
			// Shares its only input, Plume, with PlumedHatHouse, and no entry here produces Plume.
			productionBuilding.Add(ProducingBuildingType.FanHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772193), 15.0f, 1, new List<ProductType>() { ProductType.Plume }, ProductType.Fan, 20000, 10000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772193), 14.0f, 2, new List<ProductType>() { ProductType.Plume }, ProductType.Fan, 25000, 12000),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772193), 13.0f, 3, new List<ProductType>() { ProductType.Plume }, ProductType.Fan, 30000, 13000),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772193), 11.0f, 4, new List<ProductType>() { ProductType.Plume }, ProductType.Fan, 35000, 14000),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772193), 7.5f, 5, new List<ProductType>() { ProductType.Plume }, ProductType.Fan, 40000, 15000)
				}));
			// Combines Cake from CakeHouse with Flour. No entry in this table outputs Flour.
			productionBuilding.Add(ProducingBuildingType.FlouryCakeHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772100), 15.0f, 1, new List<ProductType>() { ProductType.Cake, ProductType.Flour }, ProductType.FlouryCake, 400, 120),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772100), 14.0f, 2, new List<ProductType>() { ProductType.Cake, ProductType.Flour }, ProductType.FlouryCake, 500, 130),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772100), 13.0f, 3, new List<ProductType>() { ProductType.Cake, ProductType.Flour }, ProductType.FlouryCake, 600, 140),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772100), 11.0f, 4, new List<ProductType>() { ProductType.Cake, ProductType.Flour }, ProductType.FlouryCake, 700, 150),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772100), 7.5f, 5, new List<ProductType>() { ProductType.Cake, ProductType.Flour }, ProductType.FlouryCake, 800, 160)
				}));
			// Only building whose top tier drops to 7.0. It turns Meat into MeatSirloin, which
			// MeatBaconHouse consumes.
			productionBuilding.Add(ProducingBuildingType.MeatSirloinHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772318), 15.0f, 1, new List<ProductType>() { ProductType.Meat }, ProductType.MeatSirloin, 1500, 1000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772318), 14.0f, 2, new List<ProductType>() { ProductType.Meat }, ProductType.MeatSirloin, 2500, 1200),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772318), 13.0f, 3, new List<ProductType>() { ProductType.Meat }, ProductType.MeatSirloin, 3500, 1300),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772318), 11.0f, 4, new List<ProductType>() { ProductType.Meat }, ProductType.MeatSirloin, 4500, 1400),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772318), 7.0f, 5, new List<ProductType>() { ProductType.Meat }, ProductType.MeatSirloin, 5500, 1500)
				}));
			// Added before MeatBaconHouse even though it consumes MeatBacon. Dictionary insertion
			// order has no bearing on lookups by key.
			productionBuilding.Add(ProducingBuildingType.MeatPacketHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772341), 15.0f, 1, new List<ProductType>() { ProductType.MeatBacon, ProductType.MeatPack }, ProductType.MeatPacket, 4000, 1200),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772341), 14.0f, 2, new List<ProductType>() { ProductType.MeatBacon, ProductType.MeatPack }, ProductType.MeatPacket, 5000, 1300),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772341), 13.0f, 3, new List<ProductType>() { ProductType.MeatBacon, ProductType.MeatPack }, ProductType.MeatPacket, 6000, 1400),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772341), 11.0f, 4, new List<ProductType>() { ProductType.MeatBacon, ProductType.MeatPack }, ProductType.MeatPacket, 7000, 1500),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772341), 7.5f, 5, new List<ProductType>() { ProductType.MeatBacon, ProductType.MeatPack }, ProductType.MeatPacket, 8000, 1600)
				}));
			// Middle step of the Meat to MeatSirloin to MeatBacon to MeatPacket chain.
			productionBuilding.Add(ProducingBuildingType.MeatBaconHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772239), 15.0f, 1, new List<ProductType>() { ProductType.MeatSirloin }, ProductType.MeatBacon, 2000, 1200),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772239), 14.0f, 2, new List<ProductType>() { ProductType.MeatSirloin }, ProductType.MeatBacon, 3000, 1300),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772239), 13.0f, 3, new List<ProductType>() { ProductType.MeatSirloin }, ProductType.MeatBacon, 4000, 1400),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772239), 11.0f, 4, new List<ProductType>() { ProductType.MeatSirloin }, ProductType.MeatBacon, 5000, 1500),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772239), 7.5f, 5, new List<ProductType>() { ProductType.MeatSirloin }, ProductType.MeatBacon, 6000, 1600)
				}));
			// Combines Plume and Hat, and its PlumedHat output is in turn an input of
			// CarnivalDressHouse.
			productionBuilding.Add(ProducingBuildingType.PlumedHatHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144772268), 15.0f, 1, new List<ProductType>() { ProductType.Plume, ProductType.Hat }, ProductType.PlumedHat, 25000, 10000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144772268), 14.0f, 2, new List<ProductType>() { ProductType.Plume, ProductType.Hat }, ProductType.PlumedHat, 30000, 12000),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144772268), 13.0f, 3, new List<ProductType>() { ProductType.Plume, ProductType.Hat }, ProductType.PlumedHat, 35000, 13000),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144772268), 11.0f, 4, new List<ProductType>() { ProductType.Plume, ProductType.Hat }, ProductType.PlumedHat, 40000, 14000),
					new ProducingBuildingProperties(4, StringTable.GetString(-144772268), 7.5f, 5, new List<ProductType>() { ProductType.Plume, ProductType.Hat }, ProductType.PlumedHat, 45000, 15000)
				}));
			// Head of the dairy chain: Milk becomes SourCream, which ButterHouse consumes. Its
			// tier 0 pair is 10000/10000, the only one whose two numbers are equal.
			productionBuilding.Add(ProducingBuildingType.SourCreamHouse, new ReadOnlyCollection<ProducingBuildingProperties>(
				new List<ProducingBuildingProperties>()
				{
					new ProducingBuildingProperties(0,  StringTable.GetString(-144769861), 15.0f, 1, new List<ProductType>() { ProductType.Milk }, ProductType.SourCream, 10000, 10000),
					new ProducingBuildingProperties(1, StringTable.GetString(-144769861), 14.0f, 2, new List<ProductType>() { ProductType.Milk }, ProductType.SourCream, 12500, 12000),
					new ProducingBuildingProperties(2,  StringTable.GetString(-144769861), 13.0f, 3, new List<ProductType>() { ProductType.Milk }, ProductType.SourCream, 15000, 13000),
					new ProducingBuildingProperties(3,  StringTable.GetString(-144769861), 11.0f, 4, new List<ProductType>() { ProductType.Milk }, ProductType.SourCream, 17500, 14000),
					new ProducingBuildingProperties(4, StringTable.GetString(-144769861), 7.5f, 5, new List<ProductType>() { ProductType.Milk }, ProductType.SourCream, 20000, 15000)
				}));
			// Assigned as is, without a read-only wrapper around the dictionary itself.
			producingBuildingProperties = productionBuilding;
			List<StorehouseProperties> storehouse = new List<StorehouseProperties>();
			// Storehouse entries use a single string lookup. Their third argument rises 60, 100,
			// 200, 800, and the last two start at 0 for tier 0.
			storehouse.Add(new StorehouseProperties(0, StringTable.GetString(-144769890), 60, 0, 0));
			storehouse.Add(new StorehouseProperties(1, StringTable.GetString(-144769890), 100, 150, 150));
			storehouse.Add(new StorehouseProperties(2, StringTable.GetString(-144769890), 200, 500, 300));
			storehouse.Add(new StorehouseProperties(3, StringTable.GetString(-144769890), 800, 1000, 2000));
			storehouseProperties = new ReadOnlyCollection<StorehouseProperties>(storehouse);
			List<WellProperties> well = new List<WellProperties>();
			// The first three well tiers share 3 and false. Tier 3 breaks the pattern with 1, 7,
			// 7, true and the largest fifth value, 8000.
			well.Add(new WellProperties(0, StringTable.GetString(-144769852), 3, 20, 19, 0, 0, false));
			well.Add(new WellProperties(1, StringTable.GetString(-144769852), 3, 15, 17, 300, 200, false));
			well.Add(new WellProperties(2, StringTable.GetString(-144769852), 3, 10, 15, 600, 400, false));
			well.Add(new WellProperties(3, StringTable.GetString(-144769852), 1, 7, 7, 1200, 8000, true));
			wellProperties = new ReadOnlyCollection<WellProperties>(well);
		}


		#endregion
		#region Static Properties


		/// <summary>
		/// NotNull holds because the static constructor assigns every field before any property can
		/// be read. If that constructor throws, reading a property raises
		/// TypeInitializationException rather than returning null.
		/// </summary>
		[NotNull]
		public static ReadOnlyCollection<DeliveryServiceProperties> AirplaneProperties
		{
			// Returns the shared wrapper. Valid indexes are 0 to 3, and 4 or above throws
			// ArgumentOutOfRangeException.
			get { return airplaneProperties; }
		}

		
		[NotNull]
		public static ReadOnlyCollection<CageProperties> CageProperties
		{
			get { return cageProperties; }
		}

		
		/// <summary>
		/// Entry i carries the spawn array whose field name ends in Lvl(i+1), so [2] has five spawn
		/// points.
		/// </summary>
		[NotNull]
		public static ReadOnlyCollection<DeliveryServiceProperties> CarProperties
		{
			get { return carProperties; }
		}

		
		/// <summary>
		/// SuppressMessage only silences a code-analysis rule about the nested generic type in this
		/// signature. It has no runtime effect.
		/// </summary>
		[NotNull]
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
		public static Dictionary<ProducingBuildingType, ReadOnlyCollection<ProducingBuildingProperties>> ProducingBuildingProperties
		{
			// Returns the dictionary itself, not a copy. For example,
			// [ProducingBuildingType.FanHouse][4] gives the entry with 7.5, 5, input Plume, output
			// Fan, 40000 and 15000. A type with no entry makes the indexer throw
			// KeyNotFoundException, so use TryGetValue when a type may be absent.
			get { return producingBuildingProperties; }
		}

		
		[NotNull]
		public static ReadOnlyCollection<StorehouseProperties> StorehouseProperties
		{
			// Four tiers, indexed 0 to 3, matching each entry's first argument.
			get { return storehouseProperties; }
		}
		
		
		[NotNull]
		public static ReadOnlyCollection<WellProperties> WellProperties
		{
			// Four tiers; only index 3 passes true as its last argument.
			get { return wellProperties; }
		}


		#endregion
	}
}
