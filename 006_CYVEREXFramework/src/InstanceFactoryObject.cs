/*
 * Base for pooled objects whose Dispose has two modes. While CanBeRestored is set, disposing only
 * releases the object: it clears its bindings and raises Released so an owning factory can pool
 * it. Once the flag is cleared, Dispose really tears the object down through OnDisposed and the
 * base class. Restore undoes a release so the same object can be handed out and released again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using CYVEREX.Framework.Bindings;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework
{
    public abstract class InstanceFactoryObject : DependencyObject
    {
        /// <summary>
        /// Makes sure Released subscribers are dropped only once in the real disposal path.
        /// </summary>
        bool disposeCall;

        bool restored;
        /// <summary>
        /// True from a release until Restore; while it is set, another Dispose on a
        /// still-restorable instance does nothing.
        /// </summary>
        bool shouldBeRestored;

        EventHandler released;

        protected abstract void OnDisposed([UsedImplicitly] bool disposing);

        public event EventHandler Released
        {
            add
            {
                EventHandler initialValue = this.released;
                EventHandler newValue;
                do
                {
                    newValue = initialValue;
                    var combinedValue = (EventHandler)Delegate.Combine(newValue, value);
                    initialValue = Interlocked.CompareExchange(ref this.released, combinedValue, newValue);

                } while(initialValue != newValue);
            }
            remove
            {
                EventHandler initialValue = this.released;
                EventHandler newValue;
                do
                {
                    newValue = initialValue;
                    EventHandler removedValue = (EventHandler)Delegate.Remove(newValue, value);
                    initialValue = Interlocked.CompareExchange(ref this.released, removedValue, newValue);

                } while(initialValue != newValue);
            }
        }

        [UsedImplicitly]
        public bool CanBeRestored
        {
            get
            {
                return this.restored;
            }
        }

        internal void SetCanBeRestored(bool canBeRestored)
        {
            this.restored = canBeRestored;
        }

        internal void Restore()
        {
            // Re-enables finalization for the reused object, so a finalizer can run for it again.
            GC.ReRegisterForFinalize(this);

            // Resetting the guard lets the next Dispose release the object again.
            this.shouldBeRestored = false;
            this.OnRestored();
        }

        /// <summary>
        /// Called after the instance has been restored.
        /// </summary>
        protected virtual void OnRestored()
        {}

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        [SuppressMessage("Microsoft.Usage", "CA2215:Dispose methods should call base class dispose", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "As designed.")]
        protected sealed override void Dispose(bool disposing)
        {
            // A finalizer call (disposing false) or a repeat Dispose on an already released
            // instance matches neither branch and does nothing. Bindings are cleared before
            // Released fires, so the factory receives an unbound object.
            if (this.CanBeRestored && (disposing && !this.shouldBeRestored))
            {
                this.shouldBeRestored = true;
                this.OnReleased();
                ClearAllBindings();

                if (this.released != null)
                {
                    this.released(this, EventArgs.Empty);
                }
            }
            else if (!this.CanBeRestored)
            {
                // Real disposal, reached only after CanBeRestored has been cleared, for example by
                // a factory's Clear.
                this.OnDisposed(disposing);

                if (disposing && !this.disposeCall)
                {
                    this.disposeCall = true;
                    this.released = null;
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Called when the instance has been released.
        /// </summary>
        protected virtual void OnReleased()
        {}
    }
}
