/*
 * Holds everything living on the farm field (producing animals, bears, cats, dogs, grass and
 * products) and advances it each frame. Until StartLevel runs, the spawn and add calls write
 * straight into the public observable collections. StartLevel subscribes to their
 * CollectionChanged events and wires every item already present. From then on, additions and
 * removals wait in the added/removed lists and are applied at the top of the next Update. The
 * CollectionChanged handlers are where items are linked to or detached from shared collections,
 * the pool and this class's handlers. Item events, such as a death, grass being eaten, a bear
 * running away or a product being destroyed or collected, come back through private handlers that
 * queue a removal or raise the public events.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
	using Microsoft.Xna.Framework;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using CYVEREX.Framework;
	using CYVEREX.Framework.Collections;
	using CYVEREX.Framework.Extensions;
	using CYVEREX.Framework.Templates;
	using CYVEREX.Framework.Serialization;
	using CSLib.Net.Annotations;
	using Dalvetra.FarmFrenzy2.Gameplay.Animals;
	using Dalvetra.FarmFrenzy2.Gameplay.Products;

	#region Serializer

	[Serializer("MeadowSerializer")]

	#endregion

	public sealed partial class Meadow : GameObjectModel
	{
		public Meadow()
		{
			// The pasture polygon is built from a copy of the static outline and then shrunk by a
			// factor of 0.85, so area tests use a smaller shape than PastureOutline itself.
			this.pasture = new Polygon(Meadow.PastureOutline);
			this.pasture.ScaleUniform(0.85f);
		}

		public event EventHandler AnimalHasDied;
		public event EventHandler ProductCollected;
		public event EventHandler<CancelEventArgs> ProductCollecting;

		#region Collections (Public)

		/// <summary>
		/// Each concrete producing-animal type gets its own named serializer entry.
		/// </summary>
		[Serializer("PigSerializer", SerializedType = typeof(Pig))]
		[Serializer("CowSerializer", SerializedType = typeof(Cow))]
		[Serializer("ChickenSerializer", SerializedType = typeof(Chicken))]
		[Serializer("OstrichSerializer", SerializedType = typeof(Ostrich))]
		[NotNull]
		public ObservableCollection<ProducingAnimal> Animals
		{
			// Returns the live field, not a copy; code that adds to it from outside skips the
			// queue, but once StartLevel has run the CollectionChanged handler still wires the new
			// item.
			get
			{
				return this.animalCollection;
			}
		}

		[NotNull]
		public ObservableCollection<Bear> Bears
		{
			get
			{
				return this.bearCollection;
			}
		}

		[NotNull]
		public ObservableCollection<Cat> Cats
		{
			get
			{
				return this.catCollection;
			}
		}

		[NotNull]
		public ObservableCollection<Dog> Dogs
		{
			get
			{
				return this.dogCollection;
			}
		}

		[NotNull]
		public ObservableCollection<Grass> Grass
		{
			get
			{
				return this.grassCollection;
			}
		}

		[NotNull]
		public ObservableCollection<Product> Products
		{
			get
			{
				return this.productCollection;
			}
		}

		#endregion

		#region Methods (Internal)

		internal static IList<Vector2> GetPastureOutline()
		{
			// ToList builds a new list each call, so callers can change the result without
			// touching the static outline; it is the unscaled outline, not the shrunk pasture.
			return Meadow.PastureOutline.ToList();
		}

		internal Rectangle GetPastureBounds()
		{
			// Bounds come from the scaled pasture polygon.
			return this.pasture.GetBounds();
		}

		/// <summary>
		/// Every created animal, grass tuft and product is taken from this pool, and wired animals
		/// receive it through SetPool.
		/// </summary>
		internal ProductionManager GetPool()
		{
			return this.factory;
		}

		internal void SetPool(ProductionManager pool)
		{
			this.factory = pool;
		}

		/// <summary>
		/// Any type that is not a producing animal, a cat or a dog is treated as a bear type and
		/// handed to AddBear. The new animal always starts in the Landing state.
		/// </summary>
		internal void SpawnAnimal(AnimalType animalType)
		{
			if (animalType.IsProducingAnimalType())
			{
				this.AddProducingAnimal(animalType, AnimalState.Landing);
			}
			else if (animalType == AnimalType.Cat)
			{
				this.AddCat(AnimalState.Landing);
			}
			else if (animalType == AnimalType.Dog)
			{
				this.AddDog(AnimalState.Landing);
			}
			else
			{
				this.AddBear(animalType);
			}

			// Setting the flag here is harmless when nothing was queued, because Update only
			// flushes non-empty lists.
			this.needsSetUp = true;
		}

		internal void SpawnGrass(Point location)
		{
			var grass = this.GetPool().CreateGrass();

			// The grass is placed exactly at the given point, unlike animals and products, which
			// get a random spot in productZone.
			grass.Position = location.ToVector();
			grass.PlayGrowAnimation();

			// After StartLevel, grass joins the collection only at the next Update flush; before
			// it, the grass is added at once and is not wired to OnGrassEaten until StartLevel
			// runs.
			if (this.isSavingProcessed)
			{
				this.addedGrass.Add(grass);
				this.needsSetUp = true;
			}
			else
			{
				this.grassCollection.Add(grass);
			}
		}

		/// <summary>
		/// Each product starts 400 units above a random spot in productZone and lands on it. For
		/// example, a destination of (415, 250) gives a starting position of (415, -150).
		/// </summary>
		internal void LandProducts([NotNull] ICollection<Product> products)
		{
			foreach (var product in products)
			{
				var destinationPosition = this.GenerateLocation();
				var position = new Vector2(destinationPosition.X, destinationPosition.Y - 400f);

				product.IsVisible = true;
				product.Position = position;
				product.DestinationPosition = destinationPosition;
				product.State = ProductState.Landing;
			}

			// Landing state and positions are set before the products are added, so a deferred add
			// still carries them.
			this.AddProducts(products);
		}

		/// <summary>
		/// The whole batch is either queued or added with one AddRange, depending on whether
		/// StartLevel has run.
		/// </summary>
		internal void AddProducts([NotNull] ICollection<Product> products)
		{
			if (this.isSavingProcessed)
			{
				this.addedProducts.AddRange(products);
				this.needsSetUp = true;
			}
			else
			{
				this.productCollection.AddRange(products);
			}
		}

		/// <summary>
		/// Disposes and empties every live and pending collection first, including grass and
		/// products, and then places the given animals in the Idle state at random spots. Bear
		/// types match none of the branches and are skipped.
		/// </summary>
		internal void AddAnimalsImmediately([NotNull] IEnumerable<AnimalType> animalTypes)
		{
			this.DisposeUnboundObjects(false);

			foreach (var animalType in animalTypes)
			{
				if (animalType.IsProducingAnimalType())
				{
					this.AddProducingAnimal(animalType, AnimalState.Idle);
				}
				else if (animalType == AnimalType.Cat)
				{
					this.AddCat(AnimalState.Idle);
				}
				else if (animalType == AnimalType.Dog)
				{
					this.AddDog(AnimalState.Idle);
				}
			}
		}

		#region Продукты (Internal)

		/// <summary>
		/// The query is lazy: the nearness test and the removal check run when the result is
		/// enumerated, so they see the state at that moment.
		/// </summary>
		[NotNull]
		internal IEnumerable<Product> FindProductsNear(Point location)
		{
			var filter = new ProductFilter();
			filter.Origin = location;
			filter.Owner = this;

			// Products already queued in removedProducts are left out even though they stay in
			// productCollection until the next flush.
			return this.productCollection.Where(filter.IsNear).Where(this.IsNotRemoved);
		}

		#endregion

		/// <summary>
		/// After this call every later add or removal is deferred to Update, and bears get the
		/// level passed here.
		/// </summary>
		internal void StartLevel(int level)
		{
			this.isSavingProcessed = true;
			// Stored before HandleAddedBearsForSave runs below, so bears that already exist
			// receive this level through ApplyCageLevel.
			this.cageLevel = level;

			// The handlers are attached before the existing items are wired, so items added from
			// here on are wired by the handlers and existing ones by the explicit calls below.
			this.animalCollection.CollectionChanged += this.OnAnimalCollectionChanged;
			this.bearCollection.CollectionChanged += this.OnBearCollectionChanged;
			this.catCollection.CollectionChanged += this.OnCatCollectionChanged;
			this.dogCollection.CollectionChanged += this.OnDogCollectionChanged;
			this.grassCollection.CollectionChanged += this.OnGrassCollectionChanged;
			this.productCollection.CollectionChanged += this.OnProductCollectionChanged;

			#region Зоопарк

			// Each existing animal and grass tuft is handed to ReturnAnimal or ReturnGrass and is
			// then wired by the matching HandleAdded method.
			foreach (ProducingAnimal producingAnimal in this.animalCollection)
			{
				this.GetPool().ReturnAnimal(producingAnimal);
			}

			foreach (Grass grass in this.grassCollection)
			{
				this.GetPool().ReturnGrass(grass);
			}

			this.HandleAddedProducingAnimalsForSave(this.Animals);
			this.HandleAddedBearsForSave(this.Bears);
			this.HandleAddedCatsForSave(this.Cats);
			this.HandleAddedDogsForSave(this.Dogs);
			this.HandleAddedGrassForSave(this.Grass);

			// Products go through the same sequence: ReturnProduct first, then their events are
			// hooked.
			foreach (var product in this.Products)
			{
				this.GetPool().ReturnProduct(product);
			}

			this.HandleAddedProductsForSave(this.Products);

			#endregion
		}

		internal bool IsInsideArea(Point location)
		{
			// The same zero vector is passed by reference for both extra arguments of
			// IsInsidePolygon.
			var personalSpace = Vector2.Zero;

			return this.pasture.IsInsidePolygon(
				location.ToVector(), ref personalSpace, ref personalSpace);
		}

		/// <summary>
		/// Unlike the add paths, removal is queued whether or not StartLevel has run, and it takes
		/// effect at the next Update.
		/// </summary>
		internal void QueueAnimalRemoval([NotNull] ProducingAnimal animal)
		{
			this.removedAnimals.Add(animal);
			this.needsSetUp = true;
		}

		internal void QueueAnimalsRemoval([NotNull] IEnumerable<ProducingAnimal> animals)
		{
			this.removedAnimals.AddRange(animals);
			this.needsSetUp = true;
		}

		internal void QueueBearRemoval([NotNull] Bear bear)
		{
			this.removedBears.Add(bear);
			this.needsSetUp = true;
		}

		internal void QueueCatRemoval([NotNull] Cat cat)
		{
			this.removedCats.Add(cat);
			this.needsSetUp = true;
		}

		/// <summary>
		/// Before StartLevel the product is removed at once; after it, the removal waits for the
		/// flush, and FindProductsNear hides the product until then.
		/// </summary>
		internal void RemoveProduct([NotNull] Product product)
		{
			if (this.isSavingProcessed)
			{
				this.removedProducts.Add(product);
				this.needsSetUp = true;
			}
			else
			{
				this.productCollection.Remove(product);
			}
		}

		/// <summary>
		/// Applies queued changes first and then advances every creature and product. This way the
		/// iteration loops below run over collections that already reflect the removals and
		/// additions asked for since the last frame.
		/// </summary>
		internal void Update([NotNull] GameTime gameTime)
		{
			if (this.needsSetUp)
			{
				// For each kind, removals are applied before additions, so an item sitting in both
				// lists ends up present. Each Remove or AddRange raises CollectionChanged, and the
				// handlers then detach and dispose the removed items or wire the new ones.
				if (this.removedGrass.Count > 0)
				{
					this.grassCollection.Remove(this.removedGrass);
					this.removedGrass.Clear();
				}

				if (this.addedGrass.Count > 0)
				{
					this.grassCollection.AddRange(this.addedGrass);
					this.addedGrass.Clear();
				}

				#region Зоопарк

				if (this.removedAnimals.Count > 0)
				{
					this.animalCollection.Remove(this.removedAnimals);
					this.removedAnimals.Clear();
				}

				if (this.addedAnimals.Count > 0)
				{
					this.animalCollection.AddRange(this.addedAnimals);
					this.addedAnimals.Clear();
				}

				if (this.removedBears.Count > 0)
				{
					this.bearCollection.Remove(this.removedBears);
					this.removedBears.Clear();
				}

				if (this.addedBears.Count > 0)
				{
					this.bearCollection.AddRange(this.addedBears);
					this.addedBears.Clear();
				}

				if (this.removedCats.Count > 0)
				{
					this.catCollection.Remove(this.removedCats);
					this.removedCats.Clear();
				}

				if (this.addedCats.Count > 0)
				{
					this.catCollection.AddRange(this.addedCats);
					this.addedCats.Clear();
				}

				if (this.removedDogs.Count > 0)
				{
					this.dogCollection.Remove(this.removedDogs);
					this.removedDogs.Clear();
				}

				if (this.addedDogs.Count > 0)
				{
					this.dogCollection.AddRange(this.addedDogs);
					this.addedDogs.Clear();
				}

				#endregion

				if (this.removedProducts.Count > 0)
				{
					this.productCollection.Remove(this.removedProducts);
					this.removedProducts.Clear();
				}

				if (this.addedProducts.Count > 0)
				{
					this.productCollection.AddRange(this.addedProducts);
					this.addedProducts.Clear();
				}

				// Cleared only after every list is flushed. A change queued during the next
				// movement or product updates sets the flag again and waits until the following
				// frame.
				this.needsSetUp = false;
			}

			#region Зоопарк

			// The producing-animal loop has no Count guard like the ones below, but a foreach over
			// an empty collection does nothing either way.
			foreach (ProducingAnimal animal in this.animalCollection)
			{
				animal.UpdateMovement(gameTime);
			}

			#region Мишка

			if (this.bearCollection.Count > 0)
			{
				foreach (var bear in this.bearCollection)
				{
					bear.UpdateMovement(gameTime);
				}
			}

			#endregion

			#region Кошки

			if (this.catCollection.Count > 0)
			{
				foreach (var cat in this.catCollection)
				{
					cat.UpdateMovement(gameTime);
				}
			}

			#endregion

			#region Пёс

			if (this.dogCollection.Count > 0)
			{
				foreach (var dog in this.dogCollection)
				{
					dog.UpdateMovement(gameTime);
				}
			}

			#endregion

			#endregion

			// Products are updated after all the animals have moved.
			foreach (var product in this.productCollection)
			{
				product.Update(gameTime);
			}
		}

		#endregion

		protected override void OnDisposed(bool disposing)
		{
			// The base is always notified. This class's own cleanup runs only on an explicit
			// dispose, and the disposed flag makes it run only once.
			base.OnDisposed(disposing);
			if (!disposing)
			{
				return;
			}
			if (this.disposed)
			{
				return;
			}
			this.disposed = true;
			// Clearing the public events drops every external subscriber at once.
			this.AnimalHasDied = null;
			this.ProductCollected = null;
			this.ProductCollecting = null;
			// The CollectionChanged handlers are detached before the items are disposed.
			this.animalCollection.CollectionChanged -= this.OnAnimalCollectionChanged;
			this.bearCollection.CollectionChanged -= this.OnBearCollectionChanged;
			this.catCollection.CollectionChanged -= this.OnCatCollectionChanged;
			this.dogCollection.CollectionChanged -= this.OnDogCollectionChanged;
			this.grassCollection.CollectionChanged -= this.OnGrassCollectionChanged;
			this.productCollection.CollectionChanged -= this.OnProductCollectionChanged;

			// With true, every item is disposed. The pending lists are emptied, while collections
			// of the ObservableCollection types keep their entries until those collections are
			// disposed below.
			this.DisposeUnboundObjects(true);

			// The pool is disposed after the items that came from it.
			this.GetPool().Dispose();

			this.animalCollection.Dispose();
			this.bearCollection.Dispose();
			this.catCollection.Dispose();
			this.dogCollection.Dispose();
			this.grassCollection.Dispose();
			this.productCollection.Dispose();
		}

		#region Обработчики событий (Private)

		/// <summary>
		/// Disposes every item. It then empties the collection, except when addToRemovedObjects is
		/// true and the collection is an ObservableCollection of the same item type; those keep
		/// their entries.
		/// </summary>
		private static void DisposeNotBoundObjects<TAnimal>(
			[NotNull] ICollection<TAnimal> animals, bool addToRemovedObjects)
			where TAnimal : AnimalBase
		{
			foreach (TAnimal animal in animals)
			{
				animal.Dispose();
			}

			if (addToRemovedObjects)
			{
				if (animals is ObservableCollection<TAnimal>)
				{
					return;
				}
			}

			// With false, observable collections are emptied too, which raises their change
			// notifications if handlers are attached.
			animals.Clear();
		}

		private static void DisposeNotBoundObjects(
			[NotNull] ICollection<Grass> grass, bool addToRemovedObjects)
		{
			foreach (var grassObject in grass)
			{
				grassObject.Dispose();
			}

			if (addToRemovedObjects)
			{
				if (grass is ObservableCollection<Grass>)
				{
					return;
				}
			}

			grass.Clear();
		}

		private static void DisposeNotBoundObjects(
			[NotNull] ICollection<Product> products, bool addToRemovedObjects)
		{
			foreach (var product in products)
			{
				product.Dispose();
			}

			if (addToRemovedObjects)
			{
				if (products is ObservableCollection<Product>)
				{
					return;
				}
			}

			products.Clear();
		}

		/// <summary>
		/// Dogs hold no subscription to this class's handlers, so removing one only clears its bear
		/// reference and disposes it; this is why the method needs no instance.
		/// </summary>
		private static void HandleRemovedDogsForSave([NotNull] IEnumerable<Dog> dogs)
		{
			foreach (var dog in dogs)
			{
				dog.SetHelpers((ObservableCollection<Bear>)null);
				dog.Dispose();
			}
		}

		/// <summary>
		/// Runs in the same order for every kind: live collection first, then its pending
		/// additions, then its pending removals.
		/// </summary>
		private void DisposeUnboundObjects(bool pClearRemovedCollections)
		{
			DisposeNotBoundObjects(this.grassCollection, pClearRemovedCollections);
			DisposeNotBoundObjects(this.addedGrass, pClearRemovedCollections);
			DisposeNotBoundObjects(this.removedGrass, pClearRemovedCollections);
			DisposeNotBoundObjects(this.animalCollection, pClearRemovedCollections);
			DisposeNotBoundObjects(this.addedAnimals, pClearRemovedCollections);
			DisposeNotBoundObjects(this.removedAnimals, pClearRemovedCollections);
			DisposeNotBoundObjects(this.dogCollection, pClearRemovedCollections);
			DisposeNotBoundObjects(this.addedDogs, pClearRemovedCollections);
			DisposeNotBoundObjects(this.removedDogs, pClearRemovedCollections);
			DisposeNotBoundObjects(this.bearCollection, pClearRemovedCollections);
			DisposeNotBoundObjects(this.addedBears, pClearRemovedCollections);
			DisposeNotBoundObjects(this.removedBears, pClearRemovedCollections);
			DisposeNotBoundObjects(this.catCollection, pClearRemovedCollections);
			DisposeNotBoundObjects(this.addedCats, pClearRemovedCollections);
			DisposeNotBoundObjects(this.removedCats, pClearRemovedCollections);
			DisposeNotBoundObjects(this.productCollection, pClearRemovedCollections);
			DisposeNotBoundObjects(this.addedProducts, pClearRemovedCollections);
			DisposeNotBoundObjects(this.removedProducts, pClearRemovedCollections);
		}

		/// <summary>
		/// Bears are created directly rather than through the pool. They always land on one of the
		/// fixed stable positions instead of a random spot in productZone.
		/// </summary>
		private void AddBear(AnimalType animalType)
		{
			var animal = new Bear();
			animal.BearType = animalType;
			// GetRandomStable is a static-list lookup driven by this instance's random field.
			animal.LandingPosition = GetRandomStable();
			animal.State = AnimalState.Landing;

			if (this.isSavingProcessed)
			{
				this.addedBears.Add(animal);
				this.needsSetUp = true;
			}
			else
			{
				this.Bears.Add(animal);
			}
		}

		private void AddCat(AnimalState state)
		{
			Vector2 position = GenerateLocation();

			var animal = new Cat { State = state };
			// In the Landing state the spot is the target of the landing, stored in
			// LandingPosition; otherwise the animal is placed there at once through Position.
			if (state == AnimalState.Landing)
			{
				animal.LandingPosition = position;
			}
			else
			{
				animal.Position = position;
			}

			if (this.isSavingProcessed)
			{
				this.addedCats.Add(animal);
				this.needsSetUp = true;
			}
			else
			{
				this.Cats.Add(animal);
			}
		}

		private void AddDog(AnimalState state)
		{
			Vector2 position = GenerateLocation();

			var animal = new Dog { State = state };
			if (state == AnimalState.Landing)
			{
				animal.LandingPosition = position;
			}
			else
			{
				animal.Position = position;
			}

			if (this.isSavingProcessed)
			{
				this.addedDogs.Add(animal);
				this.needsSetUp = true;
			}
			else
			{
				this.Dogs.Add(animal);
			}
		}

		/// <summary>
		/// The pool creates the animal for the given type. It is then placed like a cat or dog and
		/// queued or added depending on whether StartLevel has run.
		/// </summary>
		private void AddProducingAnimal(AnimalType animalType, AnimalState state)
		{
			var producingAnimal = this.GetPool().CreateAnimal(animalType);

			Vector2 position = GenerateLocation();

			if (state == AnimalState.Landing)
			{
				producingAnimal.LandingPosition = position;
			}
			else
			{
				producingAnimal.Position = position;
			}

			// The state is set after the position, unlike cats and dogs, whose state is set in the
			// initializer.
			producingAnimal.State = state;

			if (this.isSavingProcessed)
			{
				this.addedAnimals.Add(producingAnimal);
				this.needsSetUp = true;
			}
			else
			{
				this.animalCollection.Add(producingAnimal);
			}
		}

		/// <summary>
		/// Outside listeners hear of the death before the animal is queued for removal. The animal
		/// itself is unhooked and disposed only when the next Update flush removes it.
		/// </summary>
		private void OnAnimalDied([NotNull] object sender, [NotNull] EventArgs e)
		{
			if (this.AnimalHasDied != null)
			{
				this.AnimalHasDied(sender, e);
			}

			var animal = (ProducingAnimal)sender;

			// The sender must be a ProducingAnimal; the cast throws for any other sender.
			this.QueueAnimalRemoval(animal);
		}

		private void OnProductOfAnimalReadyForCollection([NotNull] object sender, [NotNull] ProductProducedEventArgs e)
		{
			// Products reported by an animal are added where the producer placed them, without the
			// landing setup LandProducts does.
			this.AddProducts(e.Products);
		}

		/// <summary>
		/// Add wires new animals, Remove detaches and disposes old ones, and Replace does both,
		/// removals first. Other actions are ignored.
		/// </summary>
		private void OnAnimalCollectionChanged(
			[NotNull] object sender,
			[NotNull] NotifyCollectionChangedEventArgs<ProducingAnimal> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.HandleAddedProducingAnimalsForSave(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					this.HandleRemovedProducingAnimalsForSave(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					this.HandleRemovedProducingAnimalsForSave(e.OldItems);
					this.HandleAddedProducingAnimalsForSave(e.NewItems);
					break;
			}
		}

		#region Мишка

		private void OnBearRanAway([NotNull] object sender, [NotNull] EventArgs e)
		{
			// The bear leaves the field at the next Update flush, where its removal handler also
			// disposes it.
			this.QueueBearRemoval((Bear)sender);
		}

		#endregion

		private void OnBearCollectionChanged(
			[NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Bear> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.HandleAddedBearsForSave(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					this.HandleRemovedBearsForSave(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					this.HandleRemovedBearsForSave(e.OldItems);
					this.HandleAddedBearsForSave(e.NewItems);
					break;
			}
		}

		private void OnCatDied([NotNull] object sender, [NotNull] EventArgs e)
		{
			// The removal goes through the queue, so the cat is detached and disposed at the next
			// flush.
			this.QueueCatRemoval((Cat)sender);
		}

		private void OnCatCollectionChanged(
			[NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Cat> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.HandleAddedCatsForSave(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					this.HandleRemovedCatsForSave(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					this.HandleRemovedCatsForSave(e.OldItems);
					this.HandleAddedCatsForSave(e.NewItems);
					break;
			}
		}

		private void OnDogCollectionChanged(
			[NotNull] object sender, [NotNull] NotifyCollectionChangedEventArgs<Dog> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.HandleAddedDogsForSave(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					Meadow.HandleRemovedDogsForSave(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					Meadow.HandleRemovedDogsForSave(e.OldItems);
					this.HandleAddedDogsForSave(e.NewItems);
					break;
			}
		}

		/// <summary>
		/// Picks a uniform random point in productZone. For example, with randomX = 0.5 and randomY
		/// = 0.2, the result is (330 * 0.5 + 250, 50 * 0.2 + 240) = (415, 250). X always falls in
		/// [250, 580) and Y in [240, 290).
		/// </summary>
		private Vector2 GenerateLocation()
		{
			var randomX = this.random.NextDouble();
			var randomY = this.random.NextDouble();

			return new Vector2(
				(float)(this.productZone.Width * randomX + this.productZone.X),
				(float)(this.productZone.Height * randomY + this.productZone.Y));
		}

		private Vector2 GetRandomStable()
		{
			// Next has an exclusive upper bound, so the index covers all three stable positions
			// and never goes past the list.
			var location = this.random.Next(0, Meadow.StablePositions.Count);

			return Meadow.StablePositions[location];
		}

		/// <summary>
		/// For Replace, the new grass is hooked before the old grass is unhooked and disposed; the
		/// animal, bear, cat and dog handlers do the two steps in the opposite order.
		/// </summary>
		private void OnGrassCollectionChanged(
			[NotNull] object sender,
			[NotNull] NotifyCollectionChangedEventArgs<Grass> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.HandleAddedGrassForSave(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					this.HandleRemovedGrassForSave(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					this.HandleAddedGrassForSave(e.NewItems);
					this.HandleRemovedGrassForSave(e.OldItems);
					break;
			}
		}

		/// <summary>
		/// Eaten grass is queued after StartLevel and removed at once before it. Either way, the
		/// removal handler later unhooks and disposes it.
		/// </summary>
		private void OnGrassEaten([NotNull] object sender, [NotNull] EventArgs e)
		{
			var grass = (Grass)sender;

			if (this.isSavingProcessed)
			{
				this.removedGrass.Add(grass);
				this.needsSetUp = true;
			}
			else
			{
				this.grassCollection.Remove(grass);
			}
		}

		/// <summary>
		/// Collection notices from any product are passed on with the original sender.
		/// </summary>
		private void OnProductCollected([NotNull] object sender, [NotNull] EventArgs e)
		{
			Meadow self = this;

			if (self.ProductCollected != null)
			{
				self.ProductCollected(sender, e);
			}
		}

		/// <summary>
		/// With no subscriber the collection is cancelled, so products can only be collected while
		/// something listens to ProductCollecting.
		/// </summary>
		private void OnProductCollecting(
			[NotNull] object sender,
			[NotNull] CancelEventArgs e)
		{
			Meadow self = this;

			if (self.ProductCollecting != null)
			{
				self.ProductCollecting(sender, e);
			}
			else
			{
				e.Cancel = true;
			}
		}

		private void OnProductDestroyed([NotNull] object sender, [NotNull] EventArgs e)
		{
			// A destroyed product leaves the collection, and its removal handler disposes it
			// because its state is then Destroyed.
			var product = (Product)sender;

			this.RemoveProduct(product);
		}

		/// <summary>
		/// Gives each animal the shared grass collection and the pool, and subscribes to its death
		/// and production events. HandleRemovedProducingAnimalsForSave undoes each of these steps.
		/// </summary>
		private void HandleAddedProducingAnimalsForSave([NotNull] IEnumerable<ProducingAnimal> animals)
		{
			foreach (ProducingAnimal animal in animals)
			{
				animal.SetGrass(this.grassCollection);
				animal.SetPool(this.GetPool());
				animal.Died += this.OnAnimalDied;

				animal.ProductProduced += this.OnProductOfAnimalReadyForCollection;
			}
		}

		/// <summary>
		/// Bears see the live animal, product and cat collections, so they always act on current
		/// contents. ApplyCageLevel uses the level stored by StartLevel, or 0 before it.
		/// </summary>
		private void HandleAddedBearsForSave([NotNull] IEnumerable<Bear> bears)
		{
			foreach (Bear bear in bears)
			{
				bear.SetProducingAnimals(this.animalCollection);
				bear.SetProducts(this.Products);
				bear.SetCats(this.catCollection);
				bear.RanAway += this.OnBearRanAway;
				bear.ApplyCageLevel(this.cageLevel);
			}
		}

		private void HandleAddedCatsForSave([NotNull] IEnumerable<Cat> cats)
		{
			foreach (Cat cat in cats)
			{
				cat.SetNearbyProducts(this.Products);
				cat.Died += this.OnCatDied;
				// Respawn is called each time a cat is wired, including cats already present when
				// StartLevel runs.
				cat.Respawn();
			}
		}

		/// <summary>
		/// Dogs receive the live bear collection and are reset; no handler of this class is
		/// subscribed to them.
		/// </summary>
		private void HandleAddedDogsForSave([NotNull] IEnumerable<Dog> dogs)
		{
			foreach (Dog dog in dogs)
			{
				dog.SetHelpers(this.Bears);
				dog.Reset();
			}
		}

		private void HandleAddedGrassForSave([NotNull] IEnumerable<Grass> grass)
		{
			foreach (var grassObject in grass)
			{
				grassObject.Eaten += this.OnGrassEaten;
			}
		}

		/// <summary>
		/// Destroyed removes the product from the field, while Collected and Collecting are
		/// forwarded to the public events.
		/// </summary>
		private void HandleAddedProductsForSave([NotNull] IEnumerable<Product> products)
		{
			foreach (Product product in products)
			{
				product.Destroyed += this.OnProductDestroyed;
				product.Collected += this.OnProductCollected;
				product.Collecting += this.OnProductCollecting;
			}
		}

		private void HandleRemovedProducingAnimalsForSave([NotNull] IEnumerable<ProducingAnimal> animals)
		{
			foreach (ProducingAnimal animal in animals)
			{
				animal.SetGrass((GrassCollection)null);
				animal.SetPool((ProductionManager)null);
				animal.Died -= this.OnAnimalDied;

				animal.ProductProduced -= this.OnProductOfAnimalReadyForCollection;

				// The animal is disposed only after its links and subscriptions are cleared.
				animal.Dispose();
			}
		}

		private void HandleRemovedBearsForSave([NotNull] IEnumerable<Bear> bears)
		{
			foreach (Bear bear in bears)
			{
				bear.SetProducingAnimals((ObservableCollection<ProducingAnimal>)null);
				bear.SetProducts((ObservableCollection<Product>)null);
				bear.SetCats((ObservableCollection<Cat>)null);
				bear.RanAway -= this.OnBearRanAway;

				bear.Dispose();
			}
		}

		private void HandleRemovedCatsForSave([NotNull] IEnumerable<Cat> cats)
		{
			foreach (Cat cat in cats)
			{
				cat.SetNearbyProducts((ObservableCollection<Product>)null);
				cat.Died -= this.OnCatDied;

				cat.Dispose();
			}
		}

		private void HandleRemovedGrassForSave([NotNull] IEnumerable<Grass> grass)
		{
			foreach (var grassObject in grass)
			{
				grassObject.Eaten -= this.OnGrassEaten;

				grassObject.Dispose();
			}
		}

		/// <summary>
		/// Every removed product is unhooked, but only those in the Destroyed state are disposed. A
		/// product removed in any other state is left undisposed.
		/// </summary>
		private void HandleRemovedProductsForSave([NotNull] IEnumerable<Product> products)
		{
			foreach (Product product in products)
			{
				product.Destroyed -= this.OnProductDestroyed;
				product.Collected -= this.OnProductCollected;
				product.Collecting -= this.OnProductCollecting;

				if (product.State == ProductState.Destroyed)
				{
					product.Dispose();
				}
			}
		}

		/// <summary>
		/// Add hooks the products, Remove unhooks them, and Replace hooks the new ones before
		/// unhooking the old ones.
		/// </summary>
		private void OnProductCollectionChanged(
			[NotNull] object sender,
			[NotNull] NotifyCollectionChangedEventArgs<Product> e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					this.HandleAddedProductsForSave(e.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					this.HandleRemovedProductsForSave(e.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					this.HandleAddedProductsForSave(e.NewItems);
					this.HandleRemovedProductsForSave(e.OldItems);
					break;
			}
		}

		private bool IsNotRemoved(Product product)
		{
			// Linear search of the pending removal list, so it costs more as more products wait
			// for the flush.
			return !this.removedProducts.Contains(product);
		}

		#endregion

		#region Fields (Private)

		#region Места в ЭЗ

		/// <summary>
		/// Landing targets for bears. GetRandomStable picks one of them uniformly at random.
		/// </summary>
		private static readonly List<Vector2> StablePositions = new List<Vector2>
		{
			new Vector2(280f, 200f),
			new Vector2(400f, 180f),
			new Vector2(500f, 200f)
		};

		/// <summary>
		/// Vertices of the pasture shape, in order. The instance polygon built from them is scaled
		/// by 0.85.
		/// </summary>
		private static readonly List<Vector2> PastureOutline = new List<Vector2>
		{
			new Vector2(310f, 140f),
			new Vector2(490f, 140f),
			new Vector2(610f, 195f),
			new Vector2(640f, 250f),
			new Vector2(620f, 350f),
			new Vector2(500f, 395f),
			new Vector2(230f, 395f),
			new Vector2(135f, 250f),
			new Vector2(135f, 200f)
		};

		#endregion

		/// <summary>
		/// Scaled pasture shape used by IsInsideArea and GetPastureBounds.
		/// </summary>
		private readonly Polygon pasture;

		/// <summary>
		/// Set by StartLevel and passed to every bear wired afterwards.
		/// </summary>
		private int cageLevel;

		/// <summary>
		/// Marks that some pending list may hold entries. Update flushes the lists and clears it.
		/// </summary>
		private bool needsSetUp;

		/// <summary>
		/// False until StartLevel runs; nothing shown sets it back. While true, additions and most
		/// removals are deferred to Update.
		/// </summary>
		private bool isSavingProcessed;

		/// <summary>
		/// Keeps OnDisposed from running its cleanup twice.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// Pool behind GetPool and SetPool. It must be set before anything is spawned or StartLevel
		/// runs, since both use it.
		/// </summary>
		private ProductionManager factory;

		/// <summary>
		/// Pending lists hold changes made after StartLevel; each is emptied by Update after it is
		/// applied.
		/// </summary>
		private readonly List<ProducingAnimal> addedAnimals = new List<ProducingAnimal>();

		private readonly List<Bear> addedBears = new List<Bear>();

		private readonly List<Cat> addedCats = new List<Cat>();

		private readonly List<Dog> addedDogs = new List<Dog>();

		private readonly List<Grass> addedGrass = new List<Grass>();

		private readonly List<Product> addedProducts = new List<Product>();

		private readonly ObservableCollection<ProducingAnimal> animalCollection =
			new ObservableCollection<ProducingAnimal>();

		/// <summary>
		/// Random spawn area for animals and landing products: it starts at (250, 240) and is 330
		/// wide and 50 high.
		/// </summary>
		private readonly Rectangle productZone = new Rectangle(250, 240, 330, 50);

		private readonly ObservableCollection<Bear> bearCollection = new ObservableCollection<Bear>();

		private readonly ObservableCollection<Cat> catCollection = new ObservableCollection<Cat>();

		private readonly ObservableCollection<Dog> dogCollection = new ObservableCollection<Dog>();

		/// <summary>
		/// Passed to every producing animal through SetGrass.
		/// </summary>
		private readonly GrassCollection grassCollection = new GrassCollection();

		private readonly ObservableCollection<Product> productCollection = new ObservableCollection<Product>();

		/// <summary>
		/// One generator shared by GenerateLocation and GetRandomStable.
		/// </summary>
		private readonly Random random = RandomHelper.GetRandom();

		/// <summary>
		/// Removal lists are applied before the matching addition lists in Update. removedProducts
		/// also filters FindProductsNear until the flush.
		/// </summary>
		private readonly List<ProducingAnimal> removedAnimals = new List<ProducingAnimal>();

		private readonly List<Bear> removedBears = new List<Bear>();

		private readonly List<Cat> removedCats = new List<Cat>();

		private readonly List<Dog> removedDogs = new List<Dog>();

		private readonly List<Grass> removedGrass = new List<Grass>();

		private readonly List<Product> removedProducts = new List<Product>();

		#endregion

		private sealed partial class ProductFilter
		{
			/// <summary>
			/// Filled in by FindProductsNear before its IsNear method is used as the query
			/// predicate.
			/// </summary>
			public Meadow Owner;

			public Point Origin;
		}
	}
}
