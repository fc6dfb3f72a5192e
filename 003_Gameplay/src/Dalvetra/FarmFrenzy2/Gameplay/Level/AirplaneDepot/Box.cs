/*
 * Models one cargo slot: a product type fixed at construction, plus a Value count and a
 * MaximumValue capacity held as bindable dependency properties. DoEmpty raises EmptyMe so the
 * owner listening to it can swap the slot out, since the type cannot be changed after
 * construction.
 */
using System;
using Dalvetra.FarmFrenzy2.Gameplay.Products;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot
{
    public class Box : GameObjectModel
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<int> MaximumValueProperty = DependencyProperty.Register<int>("MaximumValue", typeof(Box));

        [UsedImplicitly]
        public static readonly DependencyProperty<int> ValueProperty = DependencyProperty.Register<int>("Value", typeof(Box));

        private readonly DependencyPropertyValue<int> _maximumValue;
        private readonly DependencyPropertyValue<int> _value;
        /// <summary>
        /// Set only by the constructor through SetProductType, so a box keeps one product type for
        /// its whole life.
        /// </summary>
        private ProductType _productType;
        public Box(ProductType productType)
        {
            _maximumValue = GetDependencyPropertyValue<int>(MaximumValueProperty);
            _value = GetDependencyPropertyValue<int>(ValueProperty);
            SetProductType(productType);
        }

        public ProductType ProductType
        {
            get { return _productType; }
        }

        private void SetProductType(ProductType productType)
        {
            _productType = productType;
        }


        public int MaximumValue
        {
            get { return _maximumValue.Value; }
            set
            {
                _maximumValue.Value = value;
            }
        }

        public int Value
        {
            get { return _value.Value; }
            set
            {
                _value.Value = value;
            }
        }

        public event EventHandler EmptyMe;

        /// <summary>
        /// Does nothing when no handler is attached, and the box passes itself as the sender.
        /// </summary>
        public void DoEmpty()
        {
            if (EmptyMe != null)
            {
                EmptyMe(this, new EventArgs());
            }
        }

        /// <summary>
        /// A box is full once Value reaches or passes MaximumValue.
        /// </summary>
        public bool IsFull()
        {
            return Value >= MaximumValue;
        }

        /// <summary>
        /// A box counts as empty only when it has zero units and the Empty type together. A typed
        /// box at 0 units counts as not empty, so it is not offered as a free slot.
        /// </summary>
        public bool IsEmpty()
        {
            if (Value == 0)
            {
                return ProductType == ProductType.Empty;
            }

            return false;
        }
    }
}
