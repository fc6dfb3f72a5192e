/*
 * Builds the sales depot's view of what the car can take away: counted lists of producing animals
 * from the meadow and products from the storehouse, plus numbered car boxes holding goods picked
 * for sale. Initialize must run first, since UpdateGoods, SellAll and every dispatch path read the
 * meadow, storehouse or car it stores. An item's dispatch events move one unit at a time from its
 * list entry into the first box slot that fits, and emptying a box puts its contents back into the
 * lists. TotalPrice is recomputed from the boxes after each change. SellAll turns the boxes into a
 * money target on the car and removes the sold goods from the meadow and storehouse.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
    using System.Collections.Generic;
    using System.Linq;
    using global::Dalvetra.FarmFrenzy2.Gameplay.Animals;
    using global::Dalvetra.FarmFrenzy2.Gameplay.Buildings;
    using global::Dalvetra.FarmFrenzy2.Gameplay.Products;
    using global::CYVEREX.Framework.Bindings;
    using global::CYVEREX.Framework.Collections;
    using global::CYVEREX.Framework.Templates;
    using CSLib.Net.Annotations;
    using Microsoft.Xna.Framework;

    public sealed class DepotModel : GameObjectModel
    {
        /// <summary>
        /// Registered under the name TotalPrice; the constructor fetches its value holder, through
        /// which the TotalPrice property reads and writes.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<int> TotalPriceProperty =
            DependencyProperty.Register<int>("TotalPrice", typeof(DepotModel));

        private readonly DependencyPropertyValue<int> totalPrice;

        /// <summary>
        /// Per-type counts of producing animals still available to load, kept at one AnimalItem per
        /// AnimalType.
        /// </summary>
        private readonly ObservableCollection<AnimalItem> animalsValue = new ObservableCollection<AnimalItem>();

        /// <summary>
        /// Boxes loaded in the car; the dispatch methods create a box only for a slot Index that
        /// has none, so each slot holds at most one box.
        /// </summary>
        private readonly ObservableCollection<Box> boxes = new ObservableCollection<Box>();

        /// <summary>
        /// Per-type counts of storehouse products still available to load, kept at one ProductItem
        /// per ProductType.
        /// </summary>
        private readonly ObservableCollection<ProductItem> productsValue = new ObservableCollection<ProductItem>();

        private Storehouse storehouse;

        private Meadow meadow;

        private Car car;

        public DepotModel()
        {
            totalPrice = GetDependencyPropertyValue<int>(TotalPriceProperty);
        }

        public ObservableCollection<AnimalItem> Animals
        {
            get 
            {
                return animalsValue;
            }
        }

        public ObservableCollection<Box> Boxes
        {
            get
            {
                return boxes;
            }
        }

        public Car Car
        {
            get
            {
                return car;
            }
        }

        public ObservableCollection<ProductItem> Products
        {
            get
            {
                return productsValue;
            }
        }

        public int TotalPrice
        {
            get
            {
                return totalPrice.Value;
            }

            set
            {
                totalPrice.Value = value;
            }
        }

        /// <summary>
        /// Must be called before UpdateGoods, SellAll or any dispatch, all of which dereference
        /// these fields.
        /// </summary>
        public void Initialize([NotNull] Meadow meadow, [NotNull] Storehouse storehouse, [NotNull] Car car)
        {
            this.meadow = meadow;
            this.storehouse = storehouse;
            this.car = car;
        }

        /// <summary>
        /// Rebuilds both lists from scratch from the meadow and storehouse; boxes are not touched.
        /// </summary>
        public void UpdateGoods()
        {
            Animals.Clear();
            Products.Clear();

            FillAnimals(meadow.Animals);
            FillProducts(storehouse.Products);

            RecalculateTotalPrice();
        }

        public void EmptyBoxes()
        {
            // Iterates over a copy because EmptyBox removes each box from the collection, which
            // would otherwise change it during enumeration.
            foreach (var box in boxes.ToList())
            {
                EmptyBox(box);
            }
        }

        public void SellAll()
        {
            // The target is taken from the boxes' price before they are cleared below.
            Car.TargetMoneyAmount = TotalPrice;

            // Working copy; animals picked for one box are removed from it, so a later box of the
            // same type cannot pick them again.
            var meadowAnimals = meadow.Animals.ToList();
            foreach (var box in boxes)
            {
                if (box.IsProduct)
                {
                    storehouse.TakeProducts(new[] { box.ProductType }, box.Value);
                }
                else
                {
                    // Takes up to box.Value living animals of the box's type; if fewer are found,
                    // only those are queued.
                    var deleted = meadowAnimals.Where(animal => animal.Type == box.AnimalType
                        && animal.State != AnimalState.Dying && animal.State != AnimalState.Killed).Take(box.Value).ToList();
                    meadowAnimals = meadowAnimals.Except(deleted).ToList();

                    meadow.QueueAnimalsRemoval(deleted);
                }
            }

            // With no boxes left, the recalculation below sets TotalPrice to zero.
            Boxes.Clear();
            RecalculateTotalPrice();
            Car.CheckUpgradeable();
        }

        /// <summary>
        /// Only a disposing call releases the references and disposes the list items, boxes and
        /// collections; otherwise it returns after the base handling.
        /// </summary>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);
            if (!disposing)
            {
                return;
            }

            meadow = null;
            storehouse = null;

            foreach (var item in animalsValue)
            {
                item.Dispose();
            }

            animalsValue.Dispose();

            foreach (var item in boxes)
            {
                item.Dispose();
            }

            boxes.Dispose();

            foreach (var item in productsValue)
            {
                item.Dispose();
            }

            productsValue.Dispose();
        }

        /// <summary>
        /// Unit price of one entry in a box: the product's Cost or the animal's SellPrice.
        /// </summary>
        private static int GetBoxPrice(Box box)
        {
            return box.IsProduct ? ProductDescriptions.GetProductProperties(box.ProductType).Cost :
                AnimalCatalog.GetProducingProperties(box.AnimalType).SellPrice;
        }

        /// <summary>
        /// Only Chicken, Cow, Pig and Ostrich count as goods; Cat, Dog and any other type are never
        /// listed.
        /// </summary>
        private static bool IsProducerAnimalType(AnimalType type)
        {
            switch (type)
            {
                case AnimalType.Cat:
                case AnimalType.Dog:
                    return false;
                case AnimalType.Chicken:
                case AnimalType.Cow:
                case AnimalType.Pig:
                case AnimalType.Ostrich:
                    {
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds or creates the single entry for the type, hooking its dispatch events on creation,
        /// then adds count; three chickens added one at a time give one entry with Quantity 3.
        /// </summary>
        private void AddAnimals(AnimalType type, int count)
        {
            var item = Animals.FirstOrDefault(animal => animal.AnimalType == type);
            if (item == null)
            {
                item = new AnimalItem { AnimalType = type, Quantity = 0 };
                item.OnDispatchAll += AnimalItemOnDispatchAll;
                item.OnDispatchOne += AnimalItemOnDispatchOne;
                Animals.Add(item);
            }

            item.Quantity += count;
        }

        /// <summary>
        /// Counts each producing animal that is neither dying nor killed as one unit of its type.
        /// </summary>
        private void FillAnimals(IEnumerable<ProducingAnimal> items)
        {
            foreach (var item in items)
            {
                AnimalType type = item.GetProperties().AnimalType;
                if (IsProducerAnimalType(type) && item.State != AnimalState.Dying && item.State != AnimalState.Killed)
                {
                    AddAnimals(type, 1);
                }
            }
        }

        /// <summary>
        /// Product counterpart of AddAnimals: one entry per ProductType, created with its dispatch
        /// handlers hooked, then Quantity raised by count.
        /// </summary>
        private void AddProducts(ProductType type, int count)
        {
            var item = Products.FirstOrDefault(product => product.ProductType == type);
            if (item == null)
            {
                item = new ProductItem { ProductType = type, Quantity = 0 };
                item.OnDispatchAll += ProductItemOnDispatchAll;
                item.OnDispatchOne += ProductItemOnDispatchOne;
                Products.Add(item);
            }

            item.Quantity += count;
        }

        /// <summary>
        /// Each ProductType in the sequence stands for one unit, so repeated values raise that
        /// type's Quantity.
        /// </summary>
        private void FillProducts(IEnumerable<ProductType> items)
        {
            foreach (var product in items)
            {
                AddProducts(product, 1);
            }
        }

        /// <summary>
        /// Places the box at the car's box position for this slot; its capacity is the product's
        /// CarSize truncated to an int, so 2.5 gives 2.
        /// </summary>
        private Box AddProductBox(ProductType type, int index)
        {
            float cost = ProductDescriptions.GetProductProperties(type).CarSize;
            IList<Vector2> boxPositions = Car.GetDeliveryServiceProperties().BoxPositions;
            var box = new Box
                                     {
                                         Index = index,
                                         IsProduct = true,
                                         ProductType = type,
                                         BoxPosition = boxPositions[index],
                                         MaximumValue = (int)cost
                                     };
            // Lets the box ask to be emptied; EmptyBox removes this handler again.
            box.EmptyMe += BoxEmptied;
            boxes.Add(box);
            return box;
        }

        /// <summary>
        /// Same as AddProductBox but for animals, whose integer CarSize becomes the box capacity.
        /// </summary>
        private Box AddAnimalBox(AnimalType type, int index)
        {
            int maxAnimals = AnimalCatalog.GetProducingProperties(type).CarSize;
            IList<Vector2> boxPositions = Car.GetDeliveryServiceProperties().BoxPositions;
            var box = new Box
            {
                Index = index,
                IsProduct = false,
                AnimalType = type,
                BoxPosition = boxPositions[index],
                MaximumValue = maxAnimals
            };
            box.EmptyMe += BoxEmptied;
            boxes.Add(box);
            return box;
        }

        /// <summary>
        /// Moves units one at a time until the entry is used up; a false return, meaning no box has
        /// room, is what ends the loop early.
        /// </summary>
        private void AnimalItemOnDispatchAll(object sender, System.EventArgs e)
        {
            var item = (AnimalItem)sender;
            while (item.Quantity > 0)
            {
                if (!DispatchAnyAnimal(item))
                {
                    return;
                }
            }
        }

        private void ProductItemOnDispatchAll(object sender, System.EventArgs e)
        {
            var item = (ProductItem)sender;
            while (item.Quantity > 0)
            {
                if (!DispatchAnyProduct(item))
                {
                    return;
                }
            }
        }

        private void AnimalItemOnDispatchOne(object sender, System.EventArgs e)
        {
            DispatchAnyAnimal((AnimalItem)sender);
        }

        /// <summary>
        /// Scans slots 0 to Capacity-1 for the first unfilled box of this animal type; an empty
        /// slot gets a new box of this type, which qualifies unless its capacity is zero. With
        /// capacity 3, a full cow box at slot 0 and a pig box at slot 1, one cow goes into a new
        /// box at slot 2.
        /// </summary>
        private bool DispatchAnyAnimal(AnimalItem item)
        {
            var maxSize = ((DeliveryServiceProperties)Car.GetLevelProperties()).Capacity;
            Box box = null;
            for (int i = 0; i < maxSize; ++i)
            {
                Box addingBox = Boxes.FirstOrDefault(b => b.Index == i) ?? AddAnimalBox(item.AnimalType, i);
                if (addingBox.IsProduct || addingBox.AnimalType != item.AnimalType
                    || addingBox.Value >= addingBox.MaximumValue)
                {
                    continue;
                }

                box = addingBox;
                break;
            }

            if (box != null)
            {
                // Loading a unit raises the price and takes one from the list; an entry that
                // reaches zero is removed and unhooked, so later lookups no longer find it.
                box.Value++;
                RecalculateTotalPrice();

                item.Quantity--;
                if (item.Quantity <= 0)
                {
                    Animals.Remove(item);
                    item.OnDispatchAll -= AnimalItemOnDispatchAll;
                    item.OnDispatchOne -= AnimalItemOnDispatchOne;
                }
            }

            return box != null;
        }

        private void ProductItemOnDispatchOne(object sender, System.EventArgs e)
        {
            DispatchAnyProduct((ProductItem)sender);
        }

        /// <summary>
        /// Product counterpart of DispatchAnyAnimal, matching boxes by IsProduct and ProductType.
        /// </summary>
        private bool DispatchAnyProduct(ProductItem item)
        {
            var maxSize = ((DeliveryServiceProperties)Car.GetLevelProperties()).Capacity;

            Box box = null;
            for (int i = 0; i < maxSize; ++i)
            {
                Box addingBox = Boxes.FirstOrDefault(b => b.Index == i) ?? AddProductBox(item.ProductType, i);
                if (!addingBox.IsProduct || addingBox.ProductType != item.ProductType
                    || addingBox.Value >= addingBox.MaximumValue)
                {
                    continue;
                }

                box = addingBox;
                break;
            }

            if (box != null)
            {
                box.Value++;
                RecalculateTotalPrice();

                item.Quantity--;
                if (item.Quantity <= 0)
                {
                    Products.Remove(item);
                    item.OnDispatchAll -= ProductItemOnDispatchAll;
                    item.OnDispatchOne -= ProductItemOnDispatchOne;
                }
            }

            return box != null;
        }

        private void BoxEmptied(object sender, System.EventArgs e)
        {
            EmptyBox((Box)sender);
        }

        /// <summary>
        /// Removes the box and returns its Value to the matching list entry, recreating the entry
        /// if it was dropped on reaching zero.
        /// </summary>
        private void EmptyBox(Box box)
        {
            box.EmptyMe -= BoxEmptied;
            boxes.Remove(box);
            RecalculateTotalPrice();
            if (box.IsProduct)
            {
                AddProducts(box.ProductType, box.Value);
            }
            else
            {
                AddAnimals(box.AnimalType, box.Value);
            }
        }

        /// <summary>
        /// Lowers the count of each removed producing animal's type by one, dropping the entry at
        /// zero; types with no entry are ignored.
        /// </summary>
        private void DeleteAnimals(IEnumerable<ProducingAnimal> items)
        {
            foreach (var item in items)
            {
                AnimalType type = item.GetProperties().AnimalType;
                if (!IsProducerAnimalType(type))
                {
                    continue;
                }

                var currentItem = Animals.FirstOrDefault(animal => animal.AnimalType == type);
                if (currentItem == null)
                {
                    continue;
                }

                currentItem.Quantity--;
                if (currentItem.Quantity <= 0)
                {
                    Animals.Remove(currentItem);
                    currentItem.OnDispatchAll -= AnimalItemOnDispatchAll;
                    currentItem.OnDispatchOne -= AnimalItemOnDispatchOne;
                }
            }
        }

        /// <summary>
        /// Lowers each removed product's count by one, dropping and unhooking the entry at zero;
        /// products with no entry are ignored.
        /// </summary>
        private void DeleteProducts(IEnumerable<ProductType> items)
        {
            foreach (var item in items)
            {
                var currentItem = Products.FirstOrDefault(product => product.ProductType == item);
                if (currentItem == null)
                {
                    continue;
                }

                currentItem.Quantity--;
                if (currentItem.Quantity <= 0)
                {
                    Products.Remove(currentItem);
                    currentItem.OnDispatchAll -= ProductItemOnDispatchAll;
                    currentItem.OnDispatchOne -= ProductItemOnDispatchOne;
                }
            }
        }

        /// <summary>
        /// Keeps the animal list in step with meadow collection changes; only Add and Remove
        /// actions are handled.
        /// </summary>
        private void MeadowAnimalsChanged(
            object sender,
            [NotNull] NotifyCollectionChangedEventArgs<ProducingAnimal> e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    FillAnimals(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    DeleteAnimals(e.OldItems);
                    break;
            }
        }

        /// <summary>
        /// Keeps the product list in step with storehouse changes; actions other than Add and
        /// Remove are ignored.
        /// </summary>
        private void StorehouseProductsChanged(
            object sender,
            [NotNull] NotifyCollectionChangedEventArgs<ProductType> e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    FillProducts(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    DeleteProducts(e.OldItems);
                    break;
            }
        }

        /// <summary>
        /// Sums each box's Value times its unit price: boxes holding 3 units at price 10 and 2
        /// units at price 25 give 80, and no boxes give 0.
        /// </summary>
        private void RecalculateTotalPrice()
        {
            TotalPrice = Boxes.Aggregate(0, (i, box) => i + (box.Value * GetBoxPrice(box)));
        }
    }
}
