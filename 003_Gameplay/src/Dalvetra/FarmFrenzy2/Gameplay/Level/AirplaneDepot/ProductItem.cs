/*
 * Holds one purchasable product for an airplane depot row: its type, the Money whose amount the
 * row template binds to, and a DispatchProduct event. Dispatch raises that event with a
 * ProductEventArgs carrying the type and the requested count; ProductItemTemplate calls it with 1,
 * 5 or 10 from its buttons.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level.AirplaneDepot
{
    using System;
    using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
    using Dalvetra.FarmFrenzy2.Gameplay.Products;
    using CYVEREX.Framework.Templates;

    /// <summary>
    /// Represent product item.
    /// </summary>
    public class ProductItem : GameObjectModel
    {
        /// <summary>
        /// Gets or sets DispatchProduct.
        /// </summary>
        private EventHandler<ProductEventArgs> dispatchProduct;

        /// <summary>
        /// Gets or sets ProductType.
        /// </summary>
        private ProductType productType;

        /// <summary>
        /// Gets or sets Money.
        /// </summary>
        private Money money;

        /// <summary>
        /// Dispatches product.
        /// </summary>
        public ProductItem(ProductType productType)
        {
            this.productType = productType;
        }

        public event EventHandler<ProductEventArgs> DispatchProduct
        {
            add
            {
                // Lock-free subscribe: the new handler is combined with a snapshot of the field
                // and stored by CompareExchange only if the field still holds that snapshot; if
                // another thread changed it meanwhile, the loop retries with the newer value.
                EventHandler<ProductEventArgs> prev = this.dispatchProduct;
                EventHandler<ProductEventArgs> result;
                do
                {
                    result = prev;
                    EventHandler<ProductEventArgs> next = (EventHandler<ProductEventArgs>)System.Delegate.Combine(result, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref this.dispatchProduct, next, result);
                }
                while (prev != result);
            }

            remove
            {
                // Same compare-and-swap loop as add, removing the handler instead; removing one
                // that is not subscribed leaves the list unchanged.
                EventHandler<ProductEventArgs> prev = this.dispatchProduct;
                EventHandler<ProductEventArgs> result;
                do
                {
                    result = prev;
                    EventHandler<ProductEventArgs> next = (EventHandler<ProductEventArgs>)System.Delegate.Remove(result, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref this.dispatchProduct, next, result);
                }
                while (prev != result);
            }
        }

        /// <summary>
        /// Gets or sets ProductType.
        /// </summary>
        public ProductType ProductType 
        {
            get { return this.productType; }
            set { this.productType = value; }
        }

        /// <summary>
        /// Gets or sets money.
        /// </summary>
        public Money Money
        {
            // Money is not set by the constructor; ProductItemTemplate binds its buttons to it, so
            // it must be assigned before that template builds.
            get { return this.money; }
            set { this.money = value; }
        }

        /// <summary>
        /// Dispatches product with specified value.
        /// </summary>
        /// <param name="value">Value.</param>
        public void Dispatch(int value)
        {
            // With no subscribers the call does nothing, so the count is dropped silently.
            if (this.dispatchProduct != null)
            {
                // The event carries the ProductType as it is when Dispatch runs, and the count as
                // given; no check on money or on the count's range happens here.
                this.dispatchProduct(this, new ProductEventArgs(this.ProductType, value));
            }
        }
    }
}
