/*
 * Makes a dog hunt bears. On each movement update, an idle dog with no target picks the nearest
 * free bear, claims it and chases it while Working. Within range it switches to Attacking and
 * keeps the bear HuntedDown; a caged, fleeing or panicking bear is released. OnStateChanged
 * applies the speed, steering and animation for each state, and the base movement update runs
 * last.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals {
    using CSLib.Net.Annotations;
    using CSLib.Net.Diagnostics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using CYVEREX.Framework.Collections;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Serialization;

    [Serializer("DogSerializer")]
    public sealed class Dog : AnimalBase {
        #region Fields

        /// <summary>
        /// Compared with squared distances, so the reach is 50 units; a bear 30 by 40 units away
        /// gives 2500 and is attacked.
        /// </summary>
        private const float DOG_ATTACK_DISTANCE = 2500f;

        /// <summary>
        /// Current target, null while unassigned; the bear holds a matching link back through
        /// SetAttackingDog, so other dogs skip it.
        /// </summary>
        private Bear bear;
        /// <summary>
        /// Must be set through SetHelpers before an idle, unassigned dog updates, because its Count
        /// is read there.
        /// </summary>
        private ObservableCollection<Bear> bears;
        #endregion

        #region Methods
        internal ObservableCollection<Bear> GetHelpers() {
            return this.bears;
        }

        internal void SetHelpers(ObservableCollection<Bear> value) {
            this.bears = value;
        }

        /// <summary>
        /// A dog that is still landing keeps that state; any other state becomes Idle.
        /// </summary>
        internal void Reset() {
            this.Initialize(AnimalCatalog.GetDogHelper());

            if (this.State != AnimalState.Landing) {
                this.State = AnimalState.Idle;
            }
        }

        internal override void UpdateMovement([NotNull] GameTime gameTime) {
            // The search runs only for an idle dog with no target and at least one candidate.
            if (this.State == AnimalState.Idle && this.bear == null && this.GetHelpers().Count > 0) {
                Bear optimalBear = null;
                var minSquaredDistance = float.MaxValue;

                foreach (var bear in this.GetHelpers()) {
                    // Skips bears that are out of play or already claimed by another dog.
                    if (bear.State == AnimalState.Fleeing || bear.State == AnimalState.Caged || 
                        bear.State == AnimalState.Panic || bear.GetAttackingDog() != null) {
                        continue;
                    }

                    var bearActionPoint = this.GetActionPoint(bear);
                    var squaredDistance = Vector2.DistanceSquared(bearActionPoint, this.ActionPoint);

                    if (squaredDistance < minSquaredDistance) {
                        minSquaredDistance = squaredDistance;
                        optimalBear = bear;
                    }
                }

                if (optimalBear != null) {
                    this.bear = optimalBear;
                    optimalBear.SetAttackingDog(this);

                    this.State = AnimalState.Working;
                }
            }

            if (this.bear != null) {
                // Both links are cleared and the dog goes Idle, so it searches again on a later
                // update.
                if (this.bear.State == AnimalState.Caged || this.bear.State == AnimalState.Fleeing || this.bear.State == AnimalState.Panic) {
                    this.bear.SetAttackingDog(null);
                    this.bear = null;
                    this.State = AnimalState.Idle;

                } else {
                    if (this.State == AnimalState.Working) {
                        var bearActionPoint = this.GetActionPoint(this.bear);
                        var squaredDistance = Vector2.DistanceSquared(bearActionPoint, this.ActionPoint);
                        // The check includes the boundary, so exactly 2500 still counts as in
                        // range.
                        if (squaredDistance <= DOG_ATTACK_DISTANCE) {
                            this.State = AnimalState.Attacking;

                            // A landing bear is not forced into HuntedDown; the Attacking branch
                            // below reapplies it on every update once the bear has landed.
                            if (this.bear.State != AnimalState.Landing) {
                                this.bear.State = AnimalState.HuntedDown;
                            }

                        } else {
                            // Aims from the dog's position, not from its action point.
                            var direction = bearActionPoint - this.Position;
                            this.SetNewDirection(direction);
                        }
                    
                    } else if (this.State == AnimalState.Attacking && this.bear.State != AnimalState.Landing) {
                        this.bear.State = AnimalState.HuntedDown;
                    }
                }
            }

            base.UpdateMovement(gameTime);
        }

        protected override Vector2 GetActionPointOffset() {
            return new Vector2(-35, 0);
        }

        /// <summary>
        /// Working takes its speed from the catalog's dog helper entry and locks direction changes.
        /// </summary>
        protected override void OnStateChanged(AnimalState oldValue, AnimalState newValue) {
            base.OnStateChanged(oldValue, newValue);

            switch (newValue) {                
                case AnimalState.Working:
                    this.CurrentSpeed = AnimalCatalog.GetDogHelper().WorkingMovementSpeed;
                    this.CanChangeDirection = false;
                    break;

                // Reads this.bear, which UpdateMovement always assigns before entering this state.
                case AnimalState.Attacking:
                    this.CurrentSpeed = 0;
                    this.CanChangeDirection = false;

                    this.GetSprite().CurrentStateName = "Attack";
                    this.GetSprite().PlayAnimation(true);

                    var directionToBear = this.bear.Position - this.Position;
                    // Flips the sprite only when the bear is to the right; otherwise the sprite
                    // effects are left as they are.
                    if (directionToBear.X > 0) {
                        ((Sprite)this.GetSprite()).Effects = SpriteEffects.FlipHorizontally;
                    }
                    break;
            }
        }

        private Vector2 GetActionPoint([NotNull] AnimalBase animal) {
            // A landing animal counts from its landing position. This dog's offset is added, so
            // both distances in UpdateMovement compare offset points.
            var bearActionPoint = animal.State == AnimalState.Landing ? animal.LandingPosition : animal.Position;
            bearActionPoint += this.ActionPointOffset;

            return bearActionPoint;
        }
        #endregion
    }
}
