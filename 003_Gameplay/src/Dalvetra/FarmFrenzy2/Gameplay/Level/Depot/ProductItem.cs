/*
 * Holds one product type's count for the depot list and lets callers ask for one or all units to
 * be dispatched by raising events with the item itself as sender. The count lives in a dependency
 * property, while the type is a plain field. Handlers attached through the two events are stored
 * in private delegate fields, which DispatchAll and DispatchOne invoke.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
    using System;
    using global::Dalvetra.FarmFrenzy2.Gameplay.Products;
    using global::CYVEREX.Framework.Bindings;
    using global::CYVEREX.Framework.Templates;

    public class ProductItem : GameObjectModel
    {
        public static readonly DependencyProperty<int> QuantityProperty =
            DependencyProperty.Register<int>("Quantity", typeof(ProductItem));

        /// <summary>
        /// Value holder for QuantityProperty, fetched once in the constructor and read and written
        /// by Quantity.
        /// </summary>
        private readonly DependencyPropertyValue<int> total;
        private EventHandler dispatchAll;
        private EventHandler dispatchOne;
        private ProductType type;

        public ProductItem()
        {
            total = GetDependencyPropertyValue<int>(QuantityProperty);
        }

        /// <summary>
        /// Adds and removes handlers without a lock: each pass combines with the current list, and
        /// CompareExchange stores the result only if the field is unchanged; otherwise the loop
        /// retries with the newer value.
        /// </summary>
        public event EventHandler OnDispatchAll
        {
            add
            {
                EventHandler comparand, exchanged;
                do
                {
                    comparand = dispatchAll;
                    exchanged = (EventHandler)Delegate.Combine(comparand, value);
                }
                while (comparand != System.Threading.Interlocked.CompareExchange(ref dispatchAll, exchanged, comparand));
            }

            remove
            {
                EventHandler comparand, exchanged;
                do
                {
                    comparand = dispatchAll;
                    exchanged = (EventHandler)Delegate.Remove(comparand, value);
                }
                while (comparand != System.Threading.Interlocked.CompareExchange(ref dispatchAll, exchanged, comparand));
            }
        }

        /// <summary>
        /// Same lock-free pattern for the single-unit dispatch handlers.
        /// </summary>
        public event EventHandler OnDispatchOne
        {
            add
            {
                EventHandler comparand, exchanged;
                do
                {
                    comparand = dispatchOne;
                    exchanged = (EventHandler)Delegate.Combine(comparand, value);
                }
                while (comparand != System.Threading.Interlocked.CompareExchange(ref dispatchOne, exchanged, comparand));
            }

            remove
            {
                EventHandler comparand, exchanged;
                do
                {
                    comparand = dispatchOne;
                    exchanged = (EventHandler)Delegate.Remove(comparand, value);
                }
                while (comparand != System.Threading.Interlocked.CompareExchange(ref dispatchOne, exchanged, comparand));
            }
        }

        public ProductType ProductType
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        public int Quantity
        {
            get
            {
                return total.Value;
            }

            set
            {
                total.Value = value;
            }
        }

        /// <summary>
        /// Raises the dispatch-all request with this item as sender, and does nothing when no
        /// handler is attached.
        /// </summary>
        public void DispatchAll()
        {
            if (dispatchAll != null)
            {
                dispatchAll(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises the single-unit request the same way.
        /// </summary>
        public void DispatchOne()
        {
            if (dispatchOne != null)
            {
                dispatchOne(this, new EventArgs());
            }
        }
    }
}
