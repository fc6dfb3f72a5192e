using System;
using System.ComponentModel;

namespace CYVEREX.Framework.Bindings
{
    /// <summary>
    /// Provides functionality to be notified when this object's value is modified by triggering an event.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Backing delegate for PropertyChanged. It is only ever replaced as a whole by
        /// compare-and-swap, never changed in place.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedHandler;

        /// <summary>
        /// Occurs when this object's value is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler original;
                PropertyChangedEventHandler comparand;

                original = PropertyChangedHandler;

                // Lock-free add: build the combined delegate from a snapshot, then publish it only
                // if the field still holds that snapshot. If another thread changed it in between,
                // retry with the newer value so neither subscription is lost.
                do
                {
                    comparand = original;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);

                    original = System.Threading.Interlocked.CompareExchange(ref PropertyChangedHandler, value2, comparand);
                }
                while (original != comparand);
            }

            remove
            {
                PropertyChangedEventHandler original;
                PropertyChangedEventHandler comparand;

                original = PropertyChangedHandler;

                // Same compare-and-swap loop as add. Removing a handler that is not subscribed
                // leaves the delegate unchanged, so the loop ends after one pass.
                do
                {
                    comparand = original;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);

                    original = System.Threading.Interlocked.CompareExchange(ref PropertyChangedHandler, value2, comparand);
                }
                while (original != comparand);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that changed.
        /// </param>
        [CSLib.Net.Annotations.UsedImplicitly]
        protected void NotifyPropertyChanged(string propertyName)
        {
            //Make a temporary copy of the event to avoid possibility of
            //a race condition if the last subscriber unsubscribes
            //immediately after the null check and before the event is raised.
            PropertyChangedEventHandler handler = PropertyChangedHandler;
            // A null handler means there are no subscribers, and raising is then skipped.
            if (handler != null) {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
