/*
 * Models one collectible product whose behaviour Update drives through its State. Flying and
 * Landing move it in a straight line toward DestinationPosition. InGame counts down its lifetime
 * and flickers it in the last two seconds. Destroyed spins, shrinks and drifts it until it
 * vanishes. State, Position and IsVisible are dependency properties; after Initialize, a state
 * change recomputes the motion and a position change rebuilds the pick-up bounds. TryCollect lets
 * Collecting handlers veto before Collected fires, and the release, restore and dispose overrides
 * clear handlers or reset fields.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{
    using System;
    using System.ComponentModel;

    using CSLib.Net.Annotations;
    using CSLib.Net.Diagnostics;

    using Microsoft.Xna.Framework;

    using CYVEREX.Framework.Bindings;
    using CYVEREX.Framework.Content;
    using CYVEREX.Framework.Render;
    using CYVEREX.Framework.Serialization;

    [Serializer("ProductSerializer")]
    public sealed class Product : CYVEREX.Framework.Templates.GameObjectModel
    {
        #region Constants and Fields

        [UsedImplicitly]
        public static readonly DependencyProperty<bool> IsVisibleProperty = DependencyProperty.Register<bool>(
            "IsVisible", typeof(Product), () => true);

        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> PositionProperty = DependencyProperty.Register<Vector2>(
            "Position", typeof(Product));

        /// <summary>
        /// Defaults to InGame; the metadata also carries a delegate that compares old and new
        /// values with ==.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<ProductState> StateProperty = DependencyProperty.Register<ProductState>(
            "State",
            typeof(Product),
            new PropertyMetadata<ProductState>(() => ProductState.InGame, (oldValue, newValue) => oldValue == newValue));

        private readonly DependencyPropertyValue<bool> isVisible;

        private readonly DependencyPropertyValue<Vector2> position;

        private readonly Random random;

        /// <summary>
        /// Countdown to the next visibility toggle during the last two seconds of lifetime.
        /// </summary>
        private TimeSpan flickerTime;

        /// <summary>
        /// Path length covered since the last switch to Flying or Landing; the move ends once it
        /// reaches distance.
        /// </summary>
        private double distanceTravelled;

        /// <summary>
        /// Unit vector while flying or landing. In Destroyed it is (±1, -1.1) and is not
        /// normalized, so its length scales the drift speed.
        /// </summary>
        private Vector2 direction;

        private TimeSpan lifetime = TimeSpan.FromSeconds(10.0);

        private float rotation;

        private float scale = 1f;

        private Vector2 size;

        private readonly DependencyPropertyValue<ProductState> state;

        private float currentSpeed;

        private float distance;

        private EventHandler collected;

        private EventHandler<CancelEventArgs> collecting;

        private EventHandler destroyed;

        private Vector2 destinationPosition;

        private ProductType productType;

        private float speed;

        private bool isActive;

        private ProductProperties properties;

        private Rectangle bounds;

        private ImageSprite sprite;

        private float landingSpeed;

        #endregion

        #region Constructors and Destructors

        public Product()
        {
            // The value handles are fetched before anything else, because the typed properties
            // read and write through them and Reset below already sets IsVisible and State.
            this.state = base.GetDependencyPropertyValue(StateProperty);
            this.position = base.GetDependencyPropertyValue(PositionProperty);
            this.isVisible = base.GetDependencyPropertyValue(IsVisibleProperty);

            // Flying moves at Speed and Landing at the slower landing speed; OnStateChanged picks
            // between them.
            this.Speed = 1000f;
            this.SetLandingSpeed(100f);

            this.random = RandomHelper.GetRandom();
            this.Reset();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Subscriptions use a compare-and-swap loop. If another thread replaced the delegate
        /// between the read and the swap, CompareExchange returns the newer one, and the loop
        /// retries against it so no handler is lost.
        /// </summary>
        public event EventHandler Collected
        {
            add
            {
                EventHandler eventHandler = this.collected;
                EventHandler eventHandler2;

                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);

                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.collected, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }

            remove
            {
                EventHandler eventHandler = this.collected;
                EventHandler eventHandler2;

                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);

                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.collected, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Same compare-and-swap pattern. A handler that sets Cancel makes TryCollect return false.
        /// </summary>
        public event EventHandler<CancelEventArgs> Collecting
        {
            add
            {
                EventHandler<CancelEventArgs> eventHandler = this.collecting;
                EventHandler<CancelEventArgs> eventHandler2;

                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<CancelEventArgs> value2 =
                        (EventHandler<CancelEventArgs>)Delegate.Combine(eventHandler2, value);

                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.collecting, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }

            remove
            {
                EventHandler<CancelEventArgs> eventHandler = this.collecting;
                EventHandler<CancelEventArgs> eventHandler2;

                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<CancelEventArgs> value2 =
                        (EventHandler<CancelEventArgs>)Delegate.Remove(eventHandler2, value);

                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.collecting, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Raised when an InGame lifetime runs out, and when the Destroyed shrink animation reaches
        /// zero scale.
        /// </summary>
        public event EventHandler Destroyed
        {
            add
            {
                EventHandler eventHandler = this.destroyed;
                EventHandler eventHandler2;

                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);

                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.destroyed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }

            remove
            {
                EventHandler eventHandler = this.destroyed;
                EventHandler eventHandler2;

                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);

                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.destroyed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read only when State changes to Flying or Landing, so changing it later does not
        /// redirect a product already moving.
        /// </summary>
        [Serializer("Vector2Serializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Vector2 DestinationPosition
        {
            get
            {
                return this.destinationPosition;
            }

            set
            {
                this.destinationPosition = value;
            }
        }

        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan FlickerTime
        {
            get
            {
                return this.flickerTime;
            }

            set
            {
                this.flickerTime = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible.Value;
            }

            set
            {
                this.isVisible.Value = value;
            }
        }

        /// <summary>
        /// Decreases only while InGame; Reset puts it back to ten seconds.
        /// </summary>
        [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
        public TimeSpan Lifetime
        {
            get
            {
                return this.lifetime;
            }

            set
            {
                this.lifetime = value;
            }
        }

        /// <summary>
        /// After Initialize, each assignment runs OnPositionChanged, which rebuilds the bounds
        /// except while Destroyed or Flying.
        /// </summary>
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

        public ProductType ProductType
        {
            get
            {
                return this.productType;
            }

            set
            {
                this.productType = value;
            }
        }

        public float Speed
        {
            get
            {
                return this.speed;
            }

            set
            {
                this.speed = value;
            }
        }

        public ProductState State
        {
            get
            {
                return this.state.Value;
            }

            set
            {
                this.state.Value = value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reset clears this flag; nothing else in this class reads or sets it.
        /// </summary>
        internal bool IsActive()
        {
            return this.isActive;
        }

        internal void SetActive(bool value)
        {
            this.isActive = value;
        }

        internal ProductProperties GetProperties()
        {
            return this.properties;
        }

        private void SetProperties(ProductProperties value)
        {
            this.properties = value;
        }

        internal Rectangle GetBounds()
        {
            return this.bounds;
        }

        private void SetBounds(Rectangle value)
        {
            this.bounds = value;
        }

        internal Vector2 GetSize()
        {
            return this.size;
        }

        /// <summary>
        /// The bounds derive from size, so they are rebuilt at once around the current Position.
        /// </summary>
        internal void SetSize(Vector2 value)
        {
            this.size = value;

            this.UpdateBounds();
        }

        internal ImageSprite GetSprite()
        {
            return this.sprite;
        }

        internal void SetSprite(ImageSprite value)
        {
            this.sprite = value;
        }

        private float GetLandingSpeed()
        {
            return this.landingSpeed;
        }

        private void SetLandingSpeed(float value)
        {
            this.landingSpeed = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Collecting must have at least one handler, or the call throws. All handlers see one
        /// shared CancelEventArgs, and a cancel from any of them stops Collected from firing.
        /// </summary>
        internal bool TryCollect()
        {
            if (this.collecting != null)
            {
                CancelEventArgs e = new CancelEventArgs {
                    Cancel = false 
                };

                this.collecting(this, e);

                if (e.Cancel)
                {
                    return false;
                }
            }
            else
            {
                throw new InvalidOperationException(
                    "Event CollectiongTransactionHandler must be available to interact with cart.");
            }

            if (this.collected != null)
            {
                this.collected(this, new EventArgs());
            }

            return true;
        }

        /// <summary>
        /// ProductType must be set before this call because the properties are looked up from it.
        /// </summary>
        internal void Initialize()
        {
            this.SetProperties(ProductDescriptions.GetProductProperties(this.ProductType));

            this.state.AddValueChangedCallback(this.OnStateChanged);
            this.position.AddValueChangedCallback(this.OnPositionChanged);

            // Replaying the current state is needed because the callbacks above miss the state set
            // before registration. For a product that starts Flying or Landing, this computes its
            // direction and distance from the Position and DestinationPosition already set.
            this.OnStateChanged((ProductState)this.state, (ProductState)this.state);
        }

        /// <summary>
        /// Advances the product by one frame of ElapsedGameTime, with behaviour chosen by State.
        /// InGame and Landing position changes also refresh bounds through the position callback.
        /// </summary>
        internal void Update([NotNull] GameTime value)
        {
            if (this.State == ProductState.InGame)
            {
                this.lifetime -= value.ElapsedGameTime;
                // Example: once lifetime drops to 2 s, a visible product sets a 0.1 s timer and
                // hides. When that timer runs out, it sets a 0.2 s timer and shows. The result is
                // a blink of about 0.1 s hidden and 0.2 s shown until expiry.
                if (this.lifetime.TotalSeconds <= 2.0)
                {
                    if (this.flickerTime.TotalSeconds <= 0.0)
                    {
                        this.flickerTime = TimeSpan.FromSeconds(this.IsVisible ? 0.10000000149011612 : 0.20000000298023224);
                        this.IsVisible = !this.IsVisible;
                    }
                    else
                    {
                        this.flickerTime -= value.ElapsedGameTime;
                    }
                }

                // While time remains the frame ends here; only an expired lifetime reaches the
                // Destroyed notification.
                if (this.lifetime.TotalSeconds > 0)
                {
                    return;
                }

                // The product is hidden only when a Destroyed handler is attached.
                if (this.destroyed != null)
                {
                    this.destroyed(this, EventArgs.Empty);
                    this.isVisible.Value = false;
                }
            }

            else if (this.State == ProductState.Flying || this.State == ProductState.Landing)
            {
                // Step length is speed times frame time, e.g. 1000 × 0.016 s = 16 units per frame.
                float num = (float)((double)this.currentSpeed * value.ElapsedGameTime.TotalSeconds);

                this.distanceTravelled += num;
                this.Position += this.direction * num;

                // The position is not snapped to the destination, so it can pass it by up to one
                // step. With distance 100 and 16-unit steps, the seventh frame ends at 112. A zero
                // distance switches to InGame on the first frame.
                if (this.distanceTravelled >= this.distance)
                {
                    this.State = ProductState.InGame;
                }
            }

            else if (this.State == ProductState.Destroyed)
            {
                // A scale at or below zero means the animation has finished and is frozen.
                if (this.scale <= 0)
                {
                    return;
                }

                // Shrinks at 0.7 per second, so a full-size product vanishes after about 1.43 s.
                this.scale -= (float)(0.699999988079071 * value.ElapsedGameTime.TotalSeconds);
                if (this.scale <= 0)
                {
                    // Raised once, on the frame the scale first reaches zero.
                    if (this.destroyed != null)
                    {
                        this.destroyed(this, EventArgs.Empty);
                    }

                    return;
                }

                this.GetSprite().Scale = new Vector2(this.scale, this.scale);
                // Spins at 4π radians per second, which is two turns.
                this.rotation += (float)(12.566370964050293 * value.ElapsedGameTime.TotalSeconds);
                this.GetSprite().Rotation = this.rotation;
                // With direction (±1, -1.1) and speed 200, the product drifts about 200 units
                // sideways and 220 units toward negative Y per second. Bounds are not updated
                // during this movement.
                this.Position += this.direction * (float)(this.currentSpeed * value.ElapsedGameTime.TotalSeconds);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handlers and the sprite are dropped only on explicit disposal; the finalizer path just
        /// runs the base logic.
        /// </summary>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            if (!disposing)
            {
                return;
            }

            this.ClearEventHandlers();

            this.SetSprite((ImageSprite)null);
        }

        /// <summary>
        /// Clears all subscribers so a released product keeps no references to its listeners.
        /// </summary>
        protected override void OnReleased()
        {
            this.ClearEventHandlers();
        }

        /// <summary>
        /// Needs a sprite to be set, because the shrink and spin values written during Destroyed
        /// must be undone on it.
        /// </summary>
        protected override void OnRestored()
        {
            this.Reset();
            this.GetSprite().Rotation = 0;
            this.GetSprite().Scale = Vector2.One;
        }

        /// <summary>
        /// Sets State back to InGame; after Initialize this also runs OnStateChanged, which does
        /// nothing for InGame.
        /// </summary>
        private void Reset()
        {
            this.lifetime = TimeSpan.FromSeconds(10.0);
            this.IsVisible = true;
            this.State = ProductState.InGame;
            this.scale = 1f;
            this.rotation = 0f;
            this.SetActive(false);
        }

        #endregion

        #region Others

        /// <summary>
        /// Flying products skip the bounds update until they land or stop. Destroyed products keep
        /// their last bounds.
        /// </summary>
        private void OnPositionChanged(Vector2 oldValue, Vector2 value)
        {
            if (this.State == ProductState.Destroyed || this.State == ProductState.Flying)
            {
                return;
            }

            this.UpdateBounds();
        }

        /// <summary>
        /// Motion for Flying, Landing and Destroyed is fixed here at the moment of the change;
        /// other states leave direction and speed as they were.
        /// </summary>
        private void OnStateChanged(ProductState oldValue, ProductState value)
        {
            switch (value)
            {
                case ProductState.Landing:
                case ProductState.Flying:
                    // State already holds the new value here, so this test matches value.
                    this.currentSpeed = this.State == ProductState.Landing ? this.GetLandingSpeed() : this.Speed;
                    this.direction = this.DestinationPosition - this.Position;
                    // The length is taken before normalizing, because after Normalize it would be
                    // one.
                    this.distance = this.direction.Length();
                    this.distanceTravelled = 0;

                    this.direction.Normalize();
                    break;

                case ProductState.Destroyed:
                    // Next(11) yields 0 to 10. Values 5 to 10 (six of the eleven) send the product
                    // right, and 0 to 4 send it left.
                    int num = this.random.Next(11) >= 5 ? 1 : -1;

                    this.direction = new Vector2(num, -1.1f);

                    this.currentSpeed = 200f;
                    break;
            }
        }

        /// <summary>
        /// Removes every subscriber of Collected, Collecting and Destroyed.
        /// </summary>
        private void ClearEventHandlers()
        {
            this.collected = null;
            this.collecting = null;
            this.destroyed = null;
        }

        /// <summary>
        /// The base rectangle has the product's size, is centered on Position.X and has its bottom
        /// edge on Position.Y. Inflate then grows each side by 70 minus the size. Example: Position
        /// (200, 300) and size 40×30 give (180, 270, 40, 30). Inflating by (30, 40) makes it (150,
        /// 230, 100, 110). Sizes above 70 shrink the rectangle, and a 70×70 size leaves it
        /// unchanged.
        /// </summary>
        private void UpdateBounds()
        {
            Rectangle rect = new Rectangle(
                (int)(this.Position.X - (this.GetSize().X / 2)),
                (int)(this.Position.Y - this.GetSize().Y),
                (int)this.GetSize().X,
                (int)this.GetSize().Y);

            int newWidth = (int)(70f - this.GetSize().X);
            int newHeight = (int)(70f - this.GetSize().Y);

            rect.Inflate(newWidth, newHeight);

            this.SetBounds(rect);
        }

        #endregion
    }
}
