/*
 * Manages instance factories for four animal types, grass and products. The four animal factories
 * share one AnimalTemplate, and product factories are created lazily, one per ProductType, in a
 * dictionary. PrepareLevel fills the pools once from a level description. The Create methods take
 * instances out, the CreateXObject methods wrap a model in a TemplatedGameObject, and the Return
 * methods put an instance back unless its factory already contains it. Dispose releases every
 * factory.
 */
using System;
using System.Collections.Generic;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Dalvetra.FarmFrenzy2.Gameplay.Map;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

// ReSharper disable CheckNamespace
#pragma warning disable 109

// ==================================================
internal sealed class ProductionManager : IDisposable
{
  // ------------------------------------------------
  public ProductionManager([NotNull] IInstanceResolver instanceResolver)
  {
    // The resolver is kept because product factories are created later, on demand, in
    // GetProductFactory.
    this.instanceResolver = instanceResolver;

    // One template object is shared by all four animal factories.
    var template = new AnimalTemplate();
    chickenFactory = new AnimalInstanceFactory<Chicken>(template, instanceResolver, ReturnChickenToPool);
    cowFactory = new AnimalInstanceFactory<Cow>(template, instanceResolver, ReturnCowToPool);
    ostrichFactory = new AnimalInstanceFactory<Ostrich>(template, instanceResolver, ReturnOstrichToPool);
    pigFactory = new AnimalInstanceFactory<Pig>(template, instanceResolver, ReturnPigToPool);

    grassFactory = new GrassInstanceFactory(instanceResolver);
  }

  // ------------------------------------------------
  public void ReturnAnimal([NotNull] AnimalBase animal)
  {
    // If the matching factory already contains the animal, nothing is added, so a second return
    // does not put it in the pool twice; an animal of any other type already throws from
    // IsAnimalTracked here.
    if (IsAnimalTracked(animal))
      return;

    var chicken = animal as Chicken;
    if (chicken != null)
    {
      // The animal is hidden before it goes back into the pool; the same pattern repeats for each
      // type below.
      chicken.Disappear();
      chickenFactory.AddExistingInstance(chicken);
      return;
    }

    var cow = animal as Cow;
    if (cow != null)
    {
      cow.Disappear();
      cowFactory.AddExistingInstance(cow);
      return;
    }

    var pig = animal as Pig;
    if (pig != null)
    {
      pig.Disappear();
      pigFactory.AddExistingInstance(pig);
      return;
    }

    var ostrich = animal as Ostrich;
    if (ostrich != null)
    {
      ostrich.Disappear();
      ostrichFactory.AddExistingInstance(ostrich);
      return;
    }

    throw new InvalidOperationException("Неподдерживаемый тип животного!");
  }

  // ------------------------------------------------
  public void ReturnGrass([NotNull] Grass sprite)
  {
    if (IsGrassTracked(sprite))
      return;

    // The sprite is added first and its frame refreshed afterwards.
    grassFactory.AddExistingInstance(sprite);
    sprite.RefreshFrame();
  }

  // ------------------------------------------------
  public void ReturnProduct([NotNull] Product product)
  {
    if (IsProductTracked(product))
      return;

    // A product type that has no factory yet gets a new one here, so the returned product becomes
    // that factory's first instance.
    var factory = GetProductFactory(product.ProductType);
    factory.AddExistingInstance(product);
  }

  #region INIT
  /// <summary>
  /// This is never reset, so only the first PrepareLevel call fills the pools; later levels reuse
  /// what exists.
  /// </summary>
  private bool isInited;

  // ------------------------------------------------
  public void PrepareLevel([NotNull] LevelDescription level)
  {
    if (isInited)
      return;

    isInited = true;

    // These are fixed pre-created counts: 10 chickens, 5 each of cows, ostriches and pigs, and 30
    // grass.
    chickenFactory.CreateInstances(10);
    cowFactory.CreateInstances(5);
    ostrichFactory.CreateInstances(5);
    pigFactory.CreateInstances(5);

    grassFactory.CreateInstances(30);

    this.RegisterProductAvailability(ProductType.Egg, 15);
    this.RegisterProductAvailability(ProductType.Milk, 10);
    this.RegisterProductAvailability(ProductType.Plume, 10);
    this.RegisterProductAvailability(ProductType.Meat, 10);
    // There is one call per bear entry, so three entries of the same bear type make three calls of
    // one instance each.
    foreach (BearAppearTime time in level.BearAppearTimes)
    {
      ProductType productType = time.BearType.ToProductType();
      this.RegisterProductAvailability(productType, 1);
    }

    foreach (ProducingBuildingSiteDescription description in level.Buildings)
    {
      // Only the product of entry [0] of the building type's property list is pooled, 5 instances
      // per site.
      ProductType firstSiteProduct = BuildingProperties.ProducingBuildingProperties[description.BuildingType][0].ProductType;
      this.RegisterProductAvailability(firstSiteProduct, 5);

      // The secondary type is nullable, and a site that has one pools 5 instances of that type's
      // first product too.
      if (description.SecondaryBuildingType != null)
      {
        ProductType secondSiteProduct = BuildingProperties.ProducingBuildingProperties[description.SecondaryBuildingType.Value][0].ProductType;
        this.RegisterProductAvailability(secondSiteProduct, 5);
      }
    }
  }
  #endregion

  // ------------------------------------------------
  ~ProductionManager()
  {
    // Dispose(false) returns at once, so the finalizer releases nothing; the factories are freed
    // only through Dispose().
    this.Dispose(false);
  }
  
  // ------------------------------------------------
  public bool IsAnimalTracked([NotNull] AnimalBase animal)
  {
    // The type dispatch matches ReturnAnimal, and any unlisted AnimalBase subtype throws.
    var chicken = animal as Chicken;
    if (chicken != null)
    {
      return chickenFactory.Contains(chicken);
    }

    var cow = animal as Cow;
    if (cow != null)
    {
      return cowFactory.Contains(cow);
    }

    var pig = animal as Pig;
    if (pig != null)
    {
      return pigFactory.Contains(pig);
    }

    var ostrich = animal as Ostrich;
    if (ostrich != null)
    {
      return ostrichFactory.Contains(ostrich);
    }

    throw new InvalidOperationException("Неподдерживаемый тип животного!");
  }

  // ------------------------------------------------
  public bool IsGrassTracked([NotNull] Grass sprite) => grassFactory.Contains(sprite);

  // ------------------------------------------------
  public bool IsProductTracked([NotNull] Product product)
  {
    // Because it goes through GetProductFactory, even a query can create and register an empty
    // factory for a new product type.
    var factory = GetProductFactory(product.ProductType);
    return factory.Contains(product);
  }

  // ------------------------------------------------
  [NotNull]
  public TemplatedGameObject CreateAnimalObject([NotNull] AnimalBase animal)
  {
    var chicken = animal as Chicken;
    if (chicken != null)
    {
      return chickenFactory.CreateGameObject(chicken);
    }

    var cow = animal as Cow;
    if (cow != null)
    {
      return cowFactory.CreateGameObject(cow);
    }

    var pig = animal as Pig;
    if (pig != null)
    {
      return pigFactory.CreateGameObject(pig);
    }

    var ostrich = animal as Ostrich;
    if (ostrich != null)
    {
      return ostrichFactory.CreateGameObject(ostrich);
    }

    throw new InvalidOperationException("Неподдерживаемый тип животного!");
  }

  // ------------------------------------------------
  [NotNull]
  public TemplatedGameObject CreateGrassObject([NotNull] Grass sprite) => grassFactory.CreateGameObject(sprite);

  // ------------------------------------------------
  [NotNull]
  public TemplatedGameObject CreateProductObject([NotNull] Product product)
  {
    var factory = this.GetProductFactory(product.ProductType);
    return factory.CreateGameObject(product);
  }

  // ------------------------------------------------
  [NotNull]
  public Grass CreateGrass() => grassFactory.Create();

  // ------------------------------------------------
  [NotNull]
  public ProducingAnimal CreateAnimal(AnimalType animalType)
  {
    // Each case takes an instance from the matching pool; the caller sees it only as a
    // ProducingAnimal.
    switch (animalType)
    {
      case AnimalType.Chicken:
        return chickenFactory.Create();

      case AnimalType.Cow:
        return cowFactory.Create();

      case AnimalType.Pig:
        return pigFactory.Create();

      case AnimalType.Ostrich:
        return ostrichFactory.Create();

      default:
        // Any AnimalType without a case throws, with the message looked up from the string table.
        throw new ArgumentOutOfRangeException(StringTable.GetString(-144776616));
    }
  }

  // ------------------------------------------------
  [NotNull]
  public Product CreateProduct(ProductType productType)
  {
    ProductInstanceFactory factory = this.GetProductFactory(productType);
    return factory.Create();
  }

  // ------------------------------------------------
  public void Dispose()
  {
    Dispose(true);
    // Finalization is suppressed because the managed factories have just been disposed.
    GC.SuppressFinalize(this);
  }
  
  // ------------------------------------------------
  private void RegisterProductAvailability(ProductType productType, int count)
  {
    // Counts for the same type accumulate across calls, e.g. Egg gets 15 here plus whatever the
    // buildings register.
    ProductInstanceFactory productFactory = this.GetProductFactory(productType);
    productFactory.CreateInstances(count);
  }

  // ------------------------------------------------
  private void Dispose(bool disposing)
  {
    if (!disposing)
      return;

    chickenFactory.Dispose();
    cowFactory.Dispose();
    ostrichFactory.Dispose();
    pigFactory.Dispose();
    grassFactory.Dispose();

    // After clearing, a later GetProductFactory call would build a fresh factory, while the animal
    // and grass factories stay disposed.
    foreach (ProductInstanceFactory factory in productFactories.Values)
      factory.Dispose();
    productFactories.Clear();
  }
  
  // ------------------------------------------------
  [NotNull]
  private ProductInstanceFactory GetProductFactory(ProductType productType)
  {
    ProductInstanceFactory factory;
    // This is lazy creation: the first request for a type builds its factory and stores it for all
    // later calls.
    if (productFactories.ContainsKey(productType))
      factory = productFactories[productType];
    else
    {
      factory = new ProductInstanceFactory(instanceResolver, productType);
      productFactories.Add(productType, factory);
    }
    return factory;
  }

  // ------------------------------------------------
  private static void ReturnChickenToPool([NotNull] Chicken chicken)
  {
    // These four callbacks are given to the animal factories at construction and only hide the
    // animal.
    chicken.Disappear();
  }

  // ------------------------------------------------
  private static void ReturnCowToPool([NotNull] Cow cow)
  {
    cow.Disappear();
  }

  // ------------------------------------------------
  private static void ReturnOstrichToPool([NotNull] Ostrich ostrich)
  {
    ostrich.Disappear();
  }

  // ------------------------------------------------
  private static void ReturnPigToPool([NotNull] Pig pig)
  {
    pig.Disappear();
  }

  private readonly AnimalInstanceFactory<Chicken> chickenFactory;
  private readonly AnimalInstanceFactory<Cow> cowFactory;
  private readonly GrassInstanceFactory grassFactory;
  private readonly IInstanceResolver instanceResolver;
  /// <summary>
  /// Keyed by ProductType and filled only through GetProductFactory.
  /// </summary>
  private readonly Dictionary<ProductType, ProductInstanceFactory> productFactories = new Dictionary<ProductType, ProductInstanceFactory>();
  private readonly AnimalInstanceFactory<Ostrich> ostrichFactory;
  private readonly AnimalInstanceFactory<Pig> pigFactory;
}
#pragma warning restore 109
