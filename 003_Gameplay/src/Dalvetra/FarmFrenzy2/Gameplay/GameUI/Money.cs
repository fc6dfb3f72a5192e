/*
 * Keeps the player's money as an integer dependency property and reports changes and refused
 * spends through events. Amount, AddAmount, SetAmount and TrySpend all write the same property
 * value, whose change callback raises AmountChanged.
 */
#region Using Directives

using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Serialization;

#endregion

namespace Dalvetra.FarmFrenzy2.Gameplay.GameUI
{
    [Serializer("MoneySerializer")]
    public sealed class Money : DependencyObject, IFailureNotifier
    {
        #region Constants and Fields

        [UsedImplicitly]
        public static readonly DependencyProperty<Int32> AmountProperty = DependencyProperty.Register<Int32>("Amount", typeof(Money));

        private readonly DependencyPropertyValue<Int32> amountPropertyValue;

        #endregion

        #region Constructors and Destructors

        public Money()
        {
            // The value holder is fetched once and reused by every accessor; registering the
            // callback here means changes from any path reach AmountChanged.
            this.amountPropertyValue = GetDependencyPropertyValue<Int32>(AmountProperty);
            this.amountPropertyValue.AddValueChangedCallback(this.OnAmountPropertyChanged);
        }

        #endregion

        #region Events

        public event EventHandler AmountChanged;

        /// <summary>
        /// Raised by TrySpend when the balance is too low.
        /// </summary>
        public event EventHandler Fail;

        #endregion

        #region Properties

        public Int32 Amount { get { return amountPropertyValue.Value; } set { amountPropertyValue.Value = value; } }

        #endregion

        #region Methods

        internal void AddAmount(Int32 value)
        {
            amountPropertyValue.Value += value;
        }

        internal void SetAmount(Int32 value)
        {
            this.amountPropertyValue.Value = value;
        }

        /// <summary>
        /// Spends only when the balance covers the value. With 50 money, spending 50 leaves 0 and
        /// returns true, while spending 60 raises Fail, returns false and leaves the balance
        /// unchanged.
        /// </summary>
        internal Boolean TrySpend(Int32 value)
        {
            if (amountPropertyValue.Value < value)
            {
                if (Fail != null)
                {
                    this.Fail(this, EventArgs.Empty);
                }
                return false;
            }
            amountPropertyValue.Value -= value;
            return true;
        }

        private void OnAmountPropertyChanged(Int32 oldValue, Int32 newValue)
        {
            if (this.AmountChanged != null)
            {
                this.AmountChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
