/*
 * Pools reusable objects. Handed-out instances sit in an active list, and disposing one raises
 * Released instead of destroying it, which moves it into a restore pool for later requests.
 * GetInstance reuses the most recently pooled instance or falls back to the caller's creation
 * delegate. CreateInstance pre-fills the pool, and RestoreInstance revives one specific pooled
 * instance. Every hand-out path ends in AttachInstance, which subscribes to Released and sets
 * CanBeRestored so the next Dispose releases the instance rather than destroying it. Clear and
 * Dispose(true) tear every instance down for good.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using CYVEREX.Framework.Bindings;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;

namespace CYVEREX.Framework
{
    public abstract class InstanceFactory<TInstance> : IDisposable
        where TInstance : InstanceFactoryObject
    {
        bool isDisposed;

        /// <summary>
        /// Instances handed out and not yet released; Instance_Released takes them out again.
        /// </summary>
        [NotNull]
        readonly List<TInstance> active = new List<TInstance>();

        /// <summary>
        /// Released or pre-created instances waiting for reuse; GetInstance takes from the end, so
        /// the most recently released one comes back first.
        /// </summary>
        [NotNull]
        readonly List<TInstance> restored = new List<TInstance>();

        EventHandler<InstanceFactoryEventArgs<TInstance>> instanceReleased;

        protected InstanceFactory()
        {}

        ~InstanceFactory()
        {
            Dispose(false);
        }

        public event EventHandler<InstanceFactoryEventArgs<TInstance>> InstanceReleased
        {
            // Lock-free subscribe: take a snapshot of the field, build the combined delegate, and
            // store it only if the field still holds the snapshot. If another thread changed the
            // field in the meantime, CompareExchange returns the newer value and the loop retries
            // with it.
            add
            {
                EventHandler<InstanceFactoryEventArgs<TInstance>> initialValue = instanceReleased;
                EventHandler<InstanceFactoryEventArgs<TInstance>> newValue;
                do
                {
                    newValue = initialValue;
                    var combinedValue = (EventHandler<InstanceFactoryEventArgs<TInstance>>)Delegate.Combine(newValue, value);
                    initialValue = Interlocked.CompareExchange(ref instanceReleased, combinedValue, newValue);

                } while(initialValue != newValue);
            }
            // Same compare-and-retry loop as add, using Delegate.Remove.
            remove
            {
                EventHandler<InstanceFactoryEventArgs<TInstance>> initialValue = instanceReleased;
                EventHandler<InstanceFactoryEventArgs<TInstance>> newValue;
                do
                {
                    newValue = initialValue;
                    var removedValue = (EventHandler<InstanceFactoryEventArgs<TInstance>>)Delegate.Remove(newValue, value);
                    initialValue = Interlocked.CompareExchange(ref instanceReleased, removedValue, newValue);

                } while(initialValue != newValue);
            }
        }

        /// <summary>
        /// Returns the live list, so enumerating it while instances are released or attached meets
        /// a modified List and throws InvalidOperationException.
        /// </summary>
        [NotNull]
        public IEnumerable<TInstance> Instances
        {
            get
            {
                return active;
            }
        }

        [NotNull]
        protected IList<TInstance> ActiveInstances
        {
            get
            {
                return active;
            }
        }

        [UsedImplicitly]
        public void Clear()
        {
            // ToList copies the list because each Dispose raises Released, and that handler
            // removes the instance from active mid-loop. These instances are only released here
            // and land in restored, so the next loop destroys them too. For example, 2 active and
            // 1 pooled become 3 pooled, and then all 3 are really disposed.
            foreach (TInstance instance in active.ToList())
            {
                instance.Dispose();
            }

            foreach (TInstance instance in restored)
            {
                // Clearing the flag first makes the Dispose below take the real disposal branch
                // instead of releasing the instance back into the pool.
                instance.SetCanBeRestored(false);
                instance.Released -= Instance_Released;
                instance.Dispose();
            }

            restored.Clear();
        }

        /// <summary>
        /// Checks whether the instance belongs to this factory (restorable).
        /// </summary>
        /// <param name="instance">The instance to check.</param>
        /// <returns>True, if instance belongs to this factory, false if not.</returns>
        [UsedImplicitly]
        public bool Contains([NotNull] TInstance instance)
        {
            return active.Contains(instance) || restored.Contains(instance);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Adds the existing instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        [UsedImplicitly]
        public virtual void AddExistingInstance([NotNull] TInstance instance)
        {
            Validate.ArgumentNotNull(instance, "instance");
            // CanBeRestored stays true both while an instance is active and while it is pooled, so
            // an instance attached by any factory is rejected here.
            Validate.IsFalse(instance.CanBeRestored, "Instance already belongs to a factory, and thus cannot be added anywhere else");

            this.AttachInstance(instance);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            // Finalizer path: the lists and delegates are managed objects, so nothing is touched
            // and isDisposed stays false.
            if (!disposing)
            {
                return;
            }

            this.Clear();
            this.instanceReleased = null;

            isDisposed = true;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="createNewInstance">The create new instance.</param>
        [NotNull]
        protected TInstance GetInstance([NotNull] Func<TInstance> createNewInstance)
        {
            TInstance instance;
            // Pool first: the last pooled instance is removed and restored, which resets its
            // release guard; the delegate runs only when the pool is empty.
            if (this.restored.Any())
            {
                instance = this.restored[this.restored.Count - 1];
                this.restored.Remove(instance);
                instance.Restore();
            }
            else
            {
                instance = createNewInstance();
            }

            this.AttachInstance(instance);
            return instance;
        }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <param name="createNewInstance">The create new instance.</param>
        [UsedImplicitly]
        protected void CreateInstance([NotNull] Func<TInstance> createNewInstance)
        {
            // Pre-fills the pool without attaching, so CanBeRestored keeps whatever value the
            // instance had and nothing listens to its Released until GetInstance or
            // RestoreInstance attaches it.
            TInstance instance = createNewInstance();
            this.restored.Add(instance);
        }

        /// <summary>
        /// Called when [instance released].
        /// </summary>
        /// <param name="instance">The instance.</param>
        protected virtual void OnInstanceReleased([NotNull] TInstance instance)
        {}

        /// <summary>
        /// Restores the instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        [UsedImplicitly]
        protected void RestoreInstance([NotNull] TInstance instance)
        {
            Validate.ArgumentNotNull(instance, "instance");
            // The instance must already be released (absent from active) and must be in this
            // factory's pool; both checks run before either list changes.
            CollectionValidate.NotContains(active, a => a == instance, "Instance has not been released");
            CollectionValidate.Contains(restored, a => a == instance, "This instance does not belong to this factory");

            this.restored.Remove(instance);
            instance.Restore();
            this.AttachInstance(instance);
        }

        [NotNull]
        void AttachInstance([NotNull] TInstance instance)
        {
            instance.Released += Instance_Released;
            // The flag must be set before the instance is next disposed, because a true flag makes
            // its Dispose release it instead of destroying it.
            instance.SetCanBeRestored(true);
            this.active.Add(instance);
        }

        [NotNull]
        void Instance_Released([NotNull] object sender, [NotNull] EventArgs e)
        {
            var instance = (TInstance)sender;
            // Unsubscribing here means the += in AttachInstance does not stack a second
            // subscription when the instance is reused.
            instance.Released -= this.Instance_Released;
            this.active.Remove(instance);
            this.restored.Add(instance);

            // The public event fires before the OnInstanceReleased hook, and both see the instance
            // already moved into restored.
            if (this.instanceReleased != null)
            {
                this.instanceReleased(this, new InstanceFactoryEventArgs<TInstance>(instance));
            }

            this.OnInstanceReleased(instance);
        }
    }
}
