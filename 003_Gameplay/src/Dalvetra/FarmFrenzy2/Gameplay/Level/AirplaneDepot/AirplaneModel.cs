/*
 * Holds the state of an airplane order: the products the player can pick, a fixed row of box slots
 * sized by the airplane's current level, and a TotalPrice property tracking the cost of what sits
 * in the boxes. Initialize must run first, because it stores the airplane, hooks each
 * ProductItem's DispatchProduct to AddBoxes and builds the slots. A box never changes type in
 * place: ReplaceBox swaps in a new Box at the same index, and each box's EmptyMe event routes back
 * to EmptyBox. BuyAll spends the price, hands the boxed units to the airplane and clears the
 * slots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot
{
    public sealed class AirplaneModel : GameObjectModel
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<int> TotalPriceProperty = DependencyProperty.Register<int>("TotalPrice", typeof(AirplaneModel));

        private readonly ObservableCollection<ProductItem> _availableProducts = new ObservableCollection<ProductItem>();

        private readonly ObservableCollection<Box> _boxes = new ObservableCollection<Box>();
        private readonly DependencyPropertyValue<int> _totalPrice;
        private Airplane _airplane;

        public AirplaneModel()
        {
            _totalPrice = GetDependencyPropertyValue<int>(TotalPriceProperty);
        }

        public Airplane Airplane
        {
            get { return _airplane; }
            set { _airplane = value; }
        }

        public ObservableCollection<Box> Boxes
        {
            get { return _boxes; }
        }

        public ObservableCollection<ProductItem> AvailableProducts
        {
            get { return _availableProducts; }
        }

        public int TotalPrice
        {
            get { return _totalPrice.Value; }
            set { _totalPrice.Value = value; }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public void Initialize([NotNull] Airplane airplane, [NotNull]  IEnumerable<ProductType> availableProducts)
        {
            foreach (ProductType productType in availableProducts)
            {
                // Every product item shares the airplane's DepartureCounter as its Money.
                var productItem = new ProductItem(productType) { Money = airplane.DepartureCounter };
                productItem.DispatchProduct += AddProductToProductItem;
                AvailableProducts.Add(productItem);
            }

            Airplane = airplane;

            airplane.CurrentLevelChanged += UpdateBoxesCountEventHandler;
            // The slots are built before the price is computed, so TotalPrice starts from the
            // fresh empty boxes.
            UpdateBoxesCountEventHandler();
            UpdatePriceEventHandler();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        public void BuyAll()
        {
            Airplane.DepartureCounter.TrySpend(TotalPrice);
            var addedProducts = new System.Collections.Generic.List<ProductType>();
            // Each non-empty box is expanded into one ProductType entry per unit, so a box with
            // Value 3 adds its type three times. The whole list then goes to Products in a single
            // AddRange call.
            foreach (Box boxItem in _boxes.Where(IsNotEmptyBox))
            {
                for (int i = 0; i < boxItem.Value; i++)
                {
                    addedProducts.Add(boxItem.ProductType);
                }
            }
            Airplane.Products.AddRange(addedProducts);

            // Boxes are cleared only after their contents are copied. The price recomputed
            // afterwards comes from empty slots and so is 0.
            EmptyBoxes();

            UpdatePriceEventHandler();
            Airplane.CheckUpgradeable();
        }

        public void EmptyBoxes()
        {
            // Loops over a copy because EmptyBox removes and reinserts entries in _boxes.
            foreach (Box boxItem in _boxes.ToList())
            {
                EmptyBox(boxItem);
            }
        }

        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            // Product items and boxes are disposed only on an explicit Dispose, not on the
            // finalizer path.
            if (!disposing) return;

            foreach (ProductItem product in _availableProducts)
            {
                product.Dispose();
            }
            _availableProducts.Dispose();

            foreach (Box box in _boxes)
            {
                box.Dispose();
            }
            _boxes.Dispose();

            Airplane = null;
        }

        private static int CalculateSummary(Box e)
        {
            return ProductDescriptions.GetProductProperties(e.ProductType).Cost;
        }

        /// <summary>
        /// Adds one unit at a time: it first fills a partly filled box of the same type, then
        /// claims an empty slot. When no slot is left, the remaining units are dropped without
        /// notice, and the price is that of the units put in.
        /// </summary>
        private void AddBoxes(ProductType productType, int count)
        {
            // Example: with two empty slots, a type whose AirplaneSize is 2, and a count of 3, the
            // first unit claims slot one, the second fills it, and the third claims slot two.
            for (int i = 0; i < count; i++)
            {
                Box boxItem = Boxes.FirstOrDefault(box => box.ProductType == productType && !box.IsFull());
                if (boxItem == null)
                {
                    Box emptyBox = Boxes.FirstOrDefault(IsEmptyBox);
                    if (emptyBox == null) break;
                    boxItem = ReplaceBox(emptyBox, productType);
                }
                boxItem.Value += 1;
            }

            UpdatePriceEventHandler();
        }

        private void UpdateBoxesCountEventHandler()
        {
            // Old boxes are unhooked before the list is cleared, so they can no longer empty a
            // slot. Anything boxed is discarded, and Capacity fresh boxes of the Empty type take
            // their place.
            foreach (Box box in _boxes)
            {
                box.EmptyMe -= BoxEmptyMeEventHandler;
            }
            _boxes.Clear();

            for (int i = 0; i < BuildingProperties.AirplaneProperties[Airplane.CurrentLevel].Capacity; i++)
            {
                var box = new Box(ProductType.Empty) { Value = 0 };
                box.EmptyMe += BoxEmptyMeEventHandler;
                _boxes.Add(box);
            }
        }

        private static bool IsNotEmptyBox(Box e)
        {
            return !e.IsEmpty();
        }

        private static bool IsEmptyBox(Box e)
        {
            return e.IsEmpty();
        }

        /// <summary>
        /// Step function for Aggregate with seed 0: boxes holding 3 units at cost 10 and 2 units at
        /// cost 25 give 0 + 30 + 50 = 80. Empty boxes add nothing because their Value is 0.
        /// </summary>
        private static int CalculateSummary(int rez, Box e)
        {
            return rez + e.Value * CalculateSummary(e);
        }

        private void AddProductToProductItem(object o, ProductEventArgs ea)
        {
            AddBoxes(ea.ProductType, ea.Value);
        }

        private void UpdatePriceEventHandler()
        {
            TotalPrice = _boxes.Aggregate(0, CalculateSummary);
        }

        private void BoxEmptyMeEventHandler(object obj, EventArgs eventArgs)
        {
            // The sender is cast back to the Box that raised EmptyMe.
            EmptyBox((Box)obj);
        }

        private void UpdateBoxesCountEventHandler(object obj, EventArgs eventArgs)
        {
            UpdateBoxesCountEventHandler();
        }

        private void EmptyBox(Box box)
        {
            ReplaceBox(box, ProductType.Empty);
            UpdatePriceEventHandler();
        }

        /// <summary>
        /// The old box is unhooked before removal, so a later EmptyMe from it has no effect here.
        /// The new box is inserted at the same index to keep the slot order, and its capacity is
        /// the product's AirplaneSize.
        /// </summary>
        private Box ReplaceBox(Box box, ProductType productType)
        {
            box.EmptyMe -= BoxEmptyMeEventHandler;

            int indexOfBox = _boxes.IndexOf(box);
            _boxes.RemoveAt(indexOfBox);
            int maxValue = ProductDescriptions.GetProductProperties(productType).AirplaneSize;
            var result = new Box(productType) { Value = 0, MaximumValue = maxValue };
            result.EmptyMe += BoxEmptyMeEventHandler;
            _boxes.Insert(indexOfBox, result);
            return result;
        }

    }
}
