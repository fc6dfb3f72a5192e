/*
 * Wraps a game object as an intersection participant. It finds the object's IntersectionVolume
 * through a condition evaluator, follows the evaluator when that functionality is replaced, and
 * re-raises the volume's Changed as its own Changed with itself as sender. Reads and writes of
 * BoundingVolume go straight to the current volume.
 */
using System;
using CYVEREX.Framework.BoundingVolumes;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Typing;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework
{
    public class IntersectingObject : GameObjectInterface
    {
        readonly FunctionalityExistsConditionEvaluator intersectingObjectEvaluator;

        IntersectionVolume intersectingObject;
        EventHandler changed;

        public IntersectingObject([NotNull] GameObject gameEntity)
            : base(BaseGameObjectTypes.IntersectingObjectType, gameEntity)
        {
            // The base class's evaluator must be a FunctionalityExistsConditionEvaluator; any
            // other type makes this cast throw InvalidCastException.
            this.intersectingObjectEvaluator = (FunctionalityExistsConditionEvaluator)this.ConditionEvaluator;
            // Lets Functionality_Changed pick up a replaced volume later.
            this.intersectingObjectEvaluator.FunctionalityChanged += this.Functionality_Changed;
            // The volume taken here is subscribed to so its Changed is forwarded.
            // It may be null, and then BoundingVolume throws.
            this.intersectingObject = (IntersectionVolume)this.intersectingObjectEvaluator.Functionality;
            if (this.intersectingObject != null)
            {
                this.intersectingObject.Changed += this.IntersectionVolume_Changed;
            }
        }

        public event EventHandler Changed
        {
            // Compare-and-retry loop: a concurrent subscriber causes a retry rather than a lost
            // handler.
            add
            {
                EventHandler initialValue = this.changed;
                EventHandler newValue;
                do
                {
                    newValue = initialValue;
                    var combinedValue = (EventHandler)Delegate.Combine(newValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange(ref this.changed, combinedValue, newValue);

                } while(initialValue != newValue);
            }
            remove
            {
                EventHandler initialValue = this.changed;
                EventHandler newValue;
                do
                {
                    newValue = initialValue;
                    var removedValue = (EventHandler)Delegate.Remove(newValue, value);
                    initialValue = System.Threading.Interlocked.CompareExchange(ref this.changed, removedValue, newValue);

                } while(initialValue != newValue);
            }
        }

        public BoundingVolume BoundingVolume
        {
            get
            {
                return this.intersectingObject.BoundingVolume;
            }
            set
            {
                this.intersectingObject.BoundingVolume = value;
            }
        }

        /// <summary>
        /// Each cast builds a new wrapper with its own subscriptions rather than returning a shared
        /// one.
        /// </summary>
        public static explicit operator IntersectingObject([NotNull] GameObject gameObject)
        {
            return Cast(gameObject);
        }

        [NotNull]
        static IntersectingObject Cast([NotNull] GameObject entity)
        {
            return new IntersectingObject(entity);
        }

        [NotNull]
        void Functionality_Changed([NotNull] object sender, [NotNull] FunctionalityExistsConditionEvaluatorEventArgs e)
        {
            // Unhooks the old volume before switching, so it no longer raises this wrapper's
            // Changed; a null new functionality leaves the wrapper with no volume.
            if (this.intersectingObject != null)
            {
                this.intersectingObject.Changed -= this.IntersectionVolume_Changed;
            }

            this.intersectingObject = (IntersectionVolume)e.NewFunctionality;

            if (this.intersectingObject != null)
            {
                this.intersectingObject.Changed += this.IntersectionVolume_Changed;
            }
        }

        [NotNull]
        void IntersectionVolume_Changed([NotNull] object sender, [NotNull] EventArgs e)
        {
            // Re-raised with this wrapper as sender and empty args, so listeners such as
            // IntersectionDetection can cast the sender to IntersectingObject.
            if (this.changed != null)
            {
                this.changed(this, EventArgs.Empty);
            }
        }
    }
}
