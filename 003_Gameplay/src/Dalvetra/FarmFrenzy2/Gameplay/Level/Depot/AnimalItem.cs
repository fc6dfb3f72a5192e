/*
 * Model for one animal entry in the depot: it carries an AnimalType, a bindable Quantity backed by
 * a dependency property, and two events, OnDispatchAll and OnDispatchOne. DispatchAll and
 * DispatchOne only raise the matching event with empty EventArgs and the item as sender; they
 * neither read nor change Quantity, so handlers must take the type and amount from the sender.
 * Both events use a lock-free compare-and-swap subscription.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Level.Depot
{
    using System;
    using Dalvetra.FarmFrenzy2.Gameplay.Animals;
    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Templates;

    /// <summary>
    /// Represent animal item.
    /// </summary>
    public class AnimalItem : GameObjectModel
    {
        #region Static Fields
        /// <summary>
        /// Quantity dependency property.
        /// </summary>
        public static readonly DependencyProperty<int> QuantityProperty = DependencyProperty.Register<int>("Quantity", typeof(AnimalItem));
        #endregion

        #region Constants and Fields
        /// <summary>
        /// Backing property for dependency property.
        /// </summary>
        private readonly DependencyPropertyValue<int> quantity;

        /// <summary>
        /// On dispatch all.
        /// </summary>
        private EventHandler onDispathAll;

        /// <summary>
        /// On dispatch one.
        /// </summary>
        private EventHandler onDispatchOne;

        /// <summary>
        /// Animal type.
        /// </summary>
        private AnimalType animalType;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimalItem"/> class.
        /// </summary>
        public AnimalItem()
        {
            // The backing value for QuantityProperty is fetched once in the constructor and kept
            // in a readonly field; the Quantity property reads and writes through it, so bindings
            // on QuantityProperty see changes made through the property.
            this.quantity = this.GetDependencyPropertyValue<int>(QuantityProperty);
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Occurs when dispatch all.
        /// </summary>
        public event EventHandler OnDispatchAll
        {
            add
            {
                // Reads a snapshot of the handler field, builds a new combined delegate, and
                // stores it only if the field is still that snapshot; a concurrent change makes
                // CompareExchange return a different value and the loop tries again.
                EventHandler prev = this.onDispathAll;
                EventHandler result;
                do
                {
                    result = prev;
                    EventHandler next = (EventHandler)Delegate.Combine(result, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref this.onDispathAll, next, result);
                }
                while (prev != result);
            }

            remove
            {
                // Removal follows the same retry loop; Delegate.Remove returns the list unchanged
                // when the handler is not in it.
                EventHandler prev = this.onDispathAll;
                EventHandler result;
                do
                {
                    result = prev;
                    EventHandler next = (EventHandler)Delegate.Remove(result, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref this.onDispathAll, next, result);
                }
                while (prev != result);
            }
        }

        /// <summary>
        /// Occurs when dispatch one.
        /// </summary>
        public event EventHandler OnDispatchOne
        {
            add
            {
                // Same compare-and-swap subscription as OnDispatchAll, on its own field.
                EventHandler prev = this.onDispatchOne;
                EventHandler result;
                do
                {
                    result = prev;
                    EventHandler next = (EventHandler)Delegate.Combine(result, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref this.onDispatchOne, next, result);
                }
                while (prev != result);
            }

            remove
            {
                // Mirrors the removal loop of OnDispatchAll.
                EventHandler prev = this.onDispatchOne;
                EventHandler result;
                do
                {
                    result = prev;
                    EventHandler next = (EventHandler)Delegate.Remove(result, value);
                    prev = System.Threading.Interlocked.CompareExchange(ref this.onDispatchOne, next, result);
                }
                while (prev != result);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets animal type.
        /// </summary>
        public AnimalType AnimalType
        {
            get { return this.animalType; }
            set { this.animalType = value; }
        }

        /// <summary>
        /// Gets or sets quantity.
        /// </summary>
        public int Quantity
        {
            get { return this.quantity.Value; }
            set { this.quantity.Value = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Dispatches all.
        /// </summary>
        public void DispatchAll()
        {
            // Nothing happens when no handler is attached.
            if (this.onDispathAll != null)
            {
                // A new empty EventArgs is created per call; the item itself is the only data
                // passed.
                this.onDispathAll(this, new EventArgs());
            }
        }

        /// <summary>
        /// Dispatches one.
        /// </summary>
        public void DispatchOne()
        {
            if (this.onDispatchOne != null)
            {
                // Same as DispatchAll but for the single-dispatch handlers; which of the two
                // events is raised is the only difference handlers see.
                this.onDispatchOne(this, new EventArgs());
            }
        }
        #endregion
    }
}
