using System.Collections.Generic;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using Dalvetra.FarmFrenzy2.Gameplay.Animals;

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
    /// <summary>
    /// Tells whether an animal can be bought: CanBuy holds while the animal is one of the
    /// available animals and the bound money covers its price.
    /// </summary>
    public sealed class CanBuyConverter : DependencyObject
    {
        #region Constants and Fields

        [UsedImplicitly]
        public static readonly DependencyProperty<int> MoneyProperty = DependencyProperty.Register<int>("Money", typeof(CanBuyConverter));

        [UsedImplicitly]
        public static readonly DependencyProperty<bool> CanBuyProperty = DependencyProperty.Register<bool>("CanBuy", typeof(CanBuyConverter), () => false);

        private readonly DependencyPropertyValue<int> moneyPropertyValue;
        private readonly DependencyPropertyValue<bool> canBuyPropertyValue;
        private ObservableCollection<AnimalType> availableAnimals;

        #endregion

        #region Constructors and Destructors

        public CanBuyConverter()
        {
            this.moneyPropertyValue = GetDependencyPropertyValue<int>(MoneyProperty);
            this.canBuyPropertyValue = GetDependencyPropertyValue<bool>(CanBuyProperty);
            this.moneyPropertyValue.AddValueChangedCallback((oldValue, newValue) => this.Update());
        }

        #endregion

        #region Properties

        [NotNull]
        public Dictionary<AnimalType, int> Pricelist { get; set; }

        public AnimalType AnimalType { get; set; }

        /// <summary>
        /// Gets or sets the animals that can be bought; a change of the collection is followed.
        /// </summary>
        [NotNull]
        public ObservableCollection<AnimalType> AvailableAnimals
        {
            get
            {
                return this.availableAnimals;
            }

            set
            {
                if (this.availableAnimals != null)
                {
                    this.availableAnimals.CollectionChanged -= this.OnAvailableAnimalsChanged;
                }

                this.availableAnimals = value;
                this.availableAnimals.CollectionChanged += this.OnAvailableAnimalsChanged;
                this.Update();
            }
        }

        public int Money
        {
            get { return this.moneyPropertyValue.Value; }
            set { this.moneyPropertyValue.Value = value; }
        }

        public bool CanBuy
        {
            get { return this.canBuyPropertyValue.Value; }
        }

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.availableAnimals != null)
            {
                this.availableAnimals.CollectionChanged -= this.OnAvailableAnimalsChanged;
            }

            base.Dispose(disposing);
        }

        private void OnAvailableAnimalsChanged(object sender, NotifyCollectionChangedEventArgs<AnimalType> e)
        {
            this.Update();
        }

        private void Update()
        {
            // Settable in any order: the answer stays false until the price list and the
            // available animals are both given.
            this.canBuyPropertyValue.Value = this.Pricelist != null
                && this.availableAnimals != null
                && this.availableAnimals.Contains(this.AnimalType)
                && this.Money >= this.Pricelist[this.AnimalType];
        }

        #endregion
    }
}
