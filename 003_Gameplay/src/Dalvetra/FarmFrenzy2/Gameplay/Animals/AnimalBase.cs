/*
 * Moves an animal around the pasture and keeps its sprite in step with it. Each frame,
 * UpdateMovement steps Position along a unit Direction scaled by CurrentSpeed. While steering is
 * on, it picks a new heading when the animal leaves the static bounds polygon, or at random once
 * the turn interval has passed. Each new heading goes through SetAngle, which also selects the
 * directional sprite animation. State changes reach OnStateChanged through the callback that
 * Initialize registers, and that handler sets the speed, steering and heading for Idle, Landing
 * and Killed. A killed animal spins and shrinks until its scale reaches zero, then raises Died.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Dalvetra.FarmFrenzy2.Gameplay.Level;

    using CSLib.Net.Annotations;

    using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Render.Assets;
    using CYVEREX.Framework.Serialization;
    using CYVEREX.Framework.Templates;

    public abstract class AnimalBase : GameObjectModel
    {
        /// <summary>
        /// Position reads and writes go through the dependency property value that the constructor
        /// fetches for this property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> PositionProperty =
            DependencyProperty.Register<Vector2>("Position", typeof(AnimalBase));

        /// <summary>
        /// The metadata gives Idle as the default value, together with an equality comparison
        /// between two state values.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<AnimalState> StateProperty =
            DependencyProperty.Register<AnimalState>(
                "State", 
                typeof(AnimalBase), 
                new PropertyMetadata<AnimalState>(() => AnimalState.Idle, (e, v) => e == v));

        /// <summary>
        /// Equals 1.3 seconds, the time after which UpdateMovement may make a random turn.
        /// </summary>
        private static readonly TimeSpan directionChangeFrequency = new TimeSpan(0, 0, 0, 1, 300);

        private readonly Random random = RandomHelper.GetRandom();

        private readonly DependencyPropertyValue<Vector2> position;

        private readonly DependencyPropertyValue<AnimalState> state;

        /// <summary>
        /// While false, UpdateMovement skips both border turns and random turns; Landing and Killed
        /// set it false.
        /// </summary>
        private bool canChangeDirection;

        private float currentSpeed;

        private Vector2 direction;

        /// <summary>
        /// Heading in radians, measured counterclockwise from +X with screen Y pointing down;
        /// SetAngle derives Direction from it and GetCurrentState maps it to a sprite state name.
        /// </summary>
        private double directionAngle;

        private bool isInitialized;

        private Vector2 landingPosition;

        private AnimalPropertiesBase properties;

        private float rotation;

        /// <summary>
        /// Starts at 1 and only shrinks after the animal is killed; OnRestored puts it back to 1.
        /// </summary>
        private float scale = 1.0f;

        private ImageSprite sprite;

        /// <summary>
        /// Accumulated by UpdateMovement and reset to zero by every SetAngle call.
        /// </summary>
        private TimeSpan timeElapsedSinceLastTurn = TimeSpan.Zero;

        /// <summary>
        /// Stored as if facing right; ActionPointOffset mirrors it when the animal faces left.
        /// </summary>
        private Vector2 actionPointOffset;

        /// <summary>
        /// Static, so every animal shares it; each OnSpriteChanged call replaces it, and it stays
        /// null until some sprite has been set.
        /// </summary>
        private static Polygon boundsPolygon;

        protected AnimalBase()
        {
            this.position = GetDependencyPropertyValue<Vector2>(PositionProperty);
            this.state = GetDependencyPropertyValue<AnimalState>(StateProperty);

            // The state callback is only added in Initialize, so setting Idle here triggers no
            // state handling.
            State = AnimalState.Idle;
        }

        public event EventHandler Died;

        public event EventHandler StateChanged;

        public bool CanChangeDirection
        {
            get
            {
                return this.canChangeDirection;
            }

            set
            {
                this.canChangeDirection = value;
            }
        }

        public float CurrentSpeed
        {
            get
            {
                return this.currentSpeed;
            }

            set
            {
                this.currentSpeed = value;
            }
        }

        [Serializer("Vector2Serializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Vector2 Direction
        {
            get
            {
                return this.direction;
            }

            set
            {
                this.direction = value;
            }
        }

        public double DirectionAngle
        {
            get
            {
                return this.directionAngle;
            }

            set
            {
                this.directionAngle = value;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }

            set
            {
                this.isInitialized = value;
            }
        }

        [Serializer("Vector2Serializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Vector2 LandingPosition
        {
            get
            {
                return this.landingPosition;
            }

            set
            {
                this.landingPosition = value;
            }
        }

        [Serializer("Vector2Serializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Vector2 Position
        {
            get
            {
                return this.position.Value;
            }

            set
            {
                this.position.Value = value;
            }
        }

        public float Rotation
        {
            get
            {
                return this.rotation;
            }

            set
            {
                this.rotation = value;
            }
        }

        public float Scale
        {
            get
            {
                return this.scale;
            }

            set
            {
                this.scale = value;
            }
        }

        public AnimalState State
        {
            get
            {
                return (AnimalState)this.state;
            }

            set
            {
                this.state.Value = value;
            }
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan TimeElapsedSinceLastTurn
        {
            get
            {
                return this.timeElapsedSinceLastTurn;
            }

            set
            {
                this.timeElapsedSinceLastTurn = value;
            }
        }

        internal AnimalPropertiesBase GetAnimalProperties()
        {
            return this.properties;
        }

        private void SetAnimalProperties(AnimalPropertiesBase value)
        {
            this.properties = value;
        }

        internal ImageSprite GetSprite()
        {
            return this.sprite;
        }

        /// <summary>
        /// Setting the sprite rebuilds the shared bounds polygon and reselects the animation
        /// through OnSpriteChanged.
        /// </summary>
        internal void SetSprite(ImageSprite value)
        {
            this.sprite = value;
            OnSpriteChanged();
        }

        protected Vector2 ActionPoint
        {
            get
            {
                return Position + ActionPointOffset;
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "As designed.")]
        protected Vector2 ActionPointOffset
        {
            get
            {
                // Facing left negates both components, so an offset of (10, -5) becomes (-10, 5).
                if (Direction.X < 0)
                {
                    return this.actionPointOffset * -1;
                }

                return this.actionPointOffset;
            }

            private set
            {
                this.actionPointOffset = value;
            }
        }

        [NotNull]
        protected Random Random
        {
            get
            {
                return this.random;
            }
        }

        private static Polygon BoundsPolygon
        {
            get
            {
                return boundsPolygon;
            }

            set
            {
                boundsPolygon = value;
            }
        }

        private float AnimationSpeed
        {
            get
            {
                // This is the ratio of current speed to base speed: 300 against a base of 100
                // plays the animation at 3x. A ratio of zero or below falls back to 1.
                float speed = CurrentSpeed / this.GetAnimalProperties().Speed;
                if (speed <= 0)
                {
                    return 1;
                }

                return speed;
            }
        }

        internal virtual void UpdateMovement([NotNull] GameTime gameTime)
        {
            // BoundsPolygon must have been built by an OnSpriteChanged call before this branch
            // runs.
            if (CanChangeDirection)
            {
                this.timeElapsedSinceLastTurn = this.timeElapsedSinceLastTurn.Add(gameTime.ElapsedGameTime);
                Vector2 leftBorderIntersectionPoint = Vector2.Zero;
                Vector2 rightBorderIntersectionPoint = Vector2.Zero;

                // If intersects borders.
                if (
                    !BoundsPolygon.IsInsidePolygon(
                        Position, ref leftBorderIntersectionPoint, ref rightBorderIntersectionPoint))
                {
                    // Leaving the polygon turns the animal onto a heading based on the crossed
                    // edge, and SetAngle restarts the turn timer.
                    GenerateNewDirectionForBorderIntersection(leftBorderIntersectionPoint, rightBorderIntersectionPoint);
                }

                if (this.timeElapsedSinceLastTurn.TotalMilliseconds >= directionChangeFrequency.TotalMilliseconds)
                {
                    GenerateNewDirectionInPeriodicTime();
                }
            }

            // Scale drops by 0.5 per second, so from 1 the animal disappears after 2 seconds,
            // while spinning at 4π radians (two turns) per second.
            if (State == AnimalState.Killed)
            {
                this.scale -= (float)(0.50f * gameTime.ElapsedGameTime.TotalSeconds);

                if (this.scale <= 0f)
                {
                    OnDied();
                    // Returning here skips the final movement step of a dead animal.
                    return;
                }

                GetSprite().Scale = new Vector2(this.scale, this.scale);
                this.rotation += (float)(MathHelper.TwoPi * 2 * gameTime.ElapsedGameTime.TotalSeconds);

                GetSprite().Rotation = this.rotation;
            }

            // Displacement is heading times speed times frame time: direction (0, 1) at speed 300
            // over 0.016 s moves 4.8 units down.
            Vector2 vector = Direction * (float)(CurrentSpeed * gameTime.ElapsedGameTime.TotalSeconds);
            Position += vector;

            // A landing ends once the animal reaches or passes the target Y; it is snapped to the
            // exact spot, and Idle restores the normal speed and a random heading.
            if (State == AnimalState.Landing && Position.Y >= LandingPosition.Y)
            {
                Position = LandingPosition;
                State = AnimalState.Idle;
            }
        }

        [SuppressMessage(
            "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", 
            Justification = "This should be a method.")]
        protected virtual Vector2 GetActionPointOffset()
        {
            // The default is no offset; subclasses override this, and OnSpriteChanged reads it.
            return new Vector2(0, 0);
        }

        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);
            // The sprite and the event subscribers are dropped only when disposing is true.
            if (!disposing)
            {
                return;
            }

            this.sprite = null;

            ClearEvents();
        }

        protected override void OnRestored()
        {
            // Undoes the spin and shrink of a kill; GetSprite must return a sprite here.
            this.rotation = 0.0f;
            this.scale = 1.0f;
            this.timeElapsedSinceLastTurn = TimeSpan.Zero;
            GetSprite().Rotation = 0.0f;
            GetSprite().Scale = Vector2.One;

            // Replays the current state as both old and new value, so its speed, steering and
            // heading are applied again.
            OnStateChanged(this.state.Value, this.state.Value);
        }

        protected override void OnReleased()
        {
            base.OnReleased();
            ClearEvents();
        }

        protected virtual void Initialize([NotNull] AnimalPropertiesBase properties)
        {
            SetAnimalProperties(properties);

            // The callback is added on every call, before the IsInitialized check.
            this.state.AddValueChangedCallback(OnStateChanged);

            if (IsInitialized)
            {
                return;
            }

            // On first initialization, the state set in the constructor is handled once, now that
            // the properties are available.
            OnStateChanged(AnimalState.Idle, (AnimalState)this.state);
            IsInitialized = true;
        }

        protected void OnDied()
        {
            if (Died != null)
            {
                Died(this, EventArgs.Empty);
            }
        }

        protected virtual void OnSpriteChanged()
        {
            // Single throws unless the sprite has exactly one state named "down".
            SpriteState state = this.sprite.States.Where(e => e.Name == "down").Single();
            float w = Meadow.GetPastureOutline()[0].Y;
            // With w = 600 and a frame height of 90, scaleY = (600 - 30) / 600 = 0.95, so the
            // bounds shrink by a third of the frame size.
            float scaleY = (w - state.FrameHeight / 3f) / w;
            float scaleX = (w - state.FrameWidth / 3f) / w;
            BoundsPolygon = new Polygon(Meadow.GetPastureOutline());
            BoundsPolygon.Scale(scaleX, scaleY);
            // The offset is chosen so that translating by it moves the first point's Y to w plus a
            // third of the frame height.
            float distance = w - BoundsPolygon.GetPoints()[0].Y + state.FrameHeight / 3f;
            BoundsPolygon.Translate(0, distance);

            // This is an action poin offset for catching animals.
            ActionPointOffset = GetActionPointOffset();

            // The new sprite first gets the directional animation for the current heading.
            ChangeSpriteAnimation();

            // Make sure that Landing sprite is played when sprite is recreated.
            if ((AnimalState)this.state == AnimalState.Landing)
            {
                PlayLeftLandingAnimation();
            }
        }

        protected virtual void OnStateChanged(AnimalState oldValue, AnimalState newValue)
        {
            if (this.sprite != null)
            {
                // Effects are cleared on each state change, before the new state is applied.
                GetSprite().Effects = null;
            }

            switch (newValue)
            {
                // Idle restores base speed, turns steering on and picks a random heading.
                case AnimalState.Idle:
                    CurrentSpeed = GetAnimalProperties().Speed;
                    CanChangeDirection = true;
                    GenerateNewAngle();
                    break;

                case AnimalState.Landing:
                    PlayLeftLandingAnimation();
                    // The animal starts at Y = -100 and falls straight down to the landing point
                    // within 0.2 s. For a landing Y of 400 it covers 500 units, so its speed is
                    // 2500 per second.
                    Vector2 position = LandingPosition;
                    position.Y = -100;
                    Position = position;
                    var timeSpan = TimeSpan.FromSeconds(0.20f);
                    CurrentSpeed = (float)((LandingPosition.Y - Position.Y) / timeSpan.TotalSeconds);
                    CanChangeDirection = false;
                    // The angle 3π/2 matches Direction (0, 1) under SetAngle's flipped Y.
                    // Direction is set directly here, so the landing animation and the turn timer
                    // stay as they are.
                    this.directionAngle = Math.PI * (3d / 2);
                    Direction = new Vector2(0, 1);
                    break;

                case AnimalState.Killed:
                    CanChangeDirection = false;
                    // The animal is thrown up and away on the side it faces: (1, -1.2) is
                    // normalized before it is converted to an angle.
                    SetNewDirection(Direction.X < 0 ? new Vector2(-1, -1.2f) : new Vector2(1, -1.2f));
                    CurrentSpeed = 300;
                    break;
            }

            // StateChanged fires for every new state, including states with no case above.
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        protected void SetNewDirection(Vector2 direction)
        {
            // Normalizing keeps X within [-1, 1], so the Acos in CalculateRadiansAngle stays in
            // range.
            direction.Normalize();
            double radians = CalculateRadiansAngle(direction);

            SetAngle(radians);
        }

        /// <summary>
        /// Calculates angle in radians using cos.
        /// </summary>
        /// <param name="vector2">A vector. Should be normalized.</param>
        private static double CalculateRadiansAngle(Vector2 vector2)
        {
            // Y is flipped from screen orientation, and Acos gives 0..π, which is mirrored for the
            // lower half. Screen (0, 1) becomes y = -1, acos(0) = π/2, and the result is 2π - π/2
            // = 3π/2.
            vector2.Y = vector2.Y * -1;
            var angle = Math.Acos(vector2.X);
            if (vector2.Y < 0)
            {
                angle = Math.PI * 2 - angle;
            }
            return angle;
        }

        private void ClearEvents()
        {
            this.Died = null;
            this.StateChanged = null;
        }

        private void GenerateNewAngle()
        {
            // Uniform over [0, 2π).
            double angleInRadians = this.random.NextDouble() * (Math.PI * 2);
            SetAngle(angleInRadians);
        }

        [NotNull]
        private string GetCurrentState()
        {
            // The angle is truncated to whole degrees and sorted into eight 45° sectors. For
            // example, 270° falls in "down". Border turns can push the angle up to 45° below 0 or
            // above 360°, and those values still land in "right".
            var angle = (int)(180 / Math.PI * this.directionAngle);
            if (angle <= 22 || angle > 337)
            {
                return "right";
            }

            if (angle <= 67)
            {
                return "rightup";
            }

            if (angle <= 112)
            {
                return "up";
            }

            if (angle <= 157)
            {
                return "leftup";
            }

            if (angle <= 202)
            {
                return "leftleft";
            }

            if (angle <= 247)
            {
                return "leftdown";
            }

            if (angle <= 292)
            {
                return "down";
            }

            return "rightrightdown";
        }

        private void GenerateNewDirectionForBorderIntersection(Vector2 leftBorderIntersectionPoint, Vector2 rightBorderIntersectionPoint)
        {
            Vector2 borderDirection = leftBorderIntersectionPoint - rightBorderIntersectionPoint;
            // Crossing (x, y, 0) with +Z gives (y, -x, 0), which is perpendicular to the crossed
            // edge. An edge direction of (1, 0) gives (0, -1).
            Vector3 borderNormalDirection = Vector3.Cross(new Vector3(borderDirection, 0), Vector3.UnitZ);
            borderNormalDirection.Normalize();

            // Cast from Vector3 to vector2.
            var borderNormalDirectionVector2 = new Vector2(borderNormalDirection.X, borderNormalDirection.Y);

            // Calculate new direction. It will be a border normal with random turn to 45 degrees to left, or to right.
            double angle = CalculateRadiansAngle(borderNormalDirectionVector2);
            // The normal's angle is shifted by a random amount in (-π/4, π/4].
            angle -= ((0.5 - this.random.NextDouble()) * Math.PI) / 2;
            SetAngle(angle);
        }

        private void SetAngle(double angle)
        {
            this.directionAngle = angle;

            var directionVector = new Vector2();
            directionVector.X = (float)Math.Cos(this.directionAngle);
            directionVector.Y = (float)Math.Sin(this.directionAngle);
            // Y is negated for screen coordinates, so angle π/2 gives (0, -1), which moves the
            // animal up the screen.
            directionVector.Y = directionVector.Y * -1;
            Direction = directionVector;

            ChangeSpriteAnimation();

            this.timeElapsedSinceLastTurn = TimeSpan.Zero;
        }

        private void ChangeSpriteAnimation()
        {
            if (this.sprite == null)
            {
                return;
            }

            // Change state.
            this.sprite.CurrentStateName = GetCurrentState();
            // A paused animation switches frame set but is not restarted.
            if (this.sprite.CurrentState.AnimationState != AnimationState.Paused)
            {
                this.sprite.PlayAnimation(true, AnimationSpeed);
            }
        }

        private void PlayLeftLandingAnimation()
        {
            if (this.sprite == null)
            {
                return;
            }

            // The landing animation always uses "leftleft", whatever the heading.
            this.sprite.CurrentStateName = "leftleft";
            this.sprite.PlayAnimation(true, AnimationSpeed);
        }

        private void GenerateNewDirectionInPeriodicTime()
        {
            // A new angle is drawn with 80% probability. When the heading is kept, the timer is
            // not reset, so the draw repeats on later frames until a turn happens.
            if (this.random.NextDouble() >= 0.8f)
            {
                return;
            }

            GenerateNewAngle();
        }
    }
}
