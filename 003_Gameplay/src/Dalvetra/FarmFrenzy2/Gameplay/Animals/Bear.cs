/*
 * Models a bear that, while idle, kills producing animals and cats and destroys products within 30
 * units of its position, and is slowed and then caged by repeated ProgressCageBuild calls.
 * UpdateMovement runs a per-frame state machine from Idle through Caged and Panic to Fleeing, plus
 * a timed Landing phase. OnStateChanged sets the speed, direction lock and countdown that each
 * state needs. TimeTillCageBreak is one countdown reused in turn for each cage phase.
 * ApplyCageLevel must run before building steps, state changes or the template, because they all
 * read the bear and cage properties it loads.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Threading;
  using CSLib.Net.Annotations;
  using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;
  using Dalvetra.FarmFrenzy2.Gameplay.Buildings;
  using CYVEREX.Framework.Bindings;
  using CYVEREX.Framework.Collections;
  using CYVEREX.Framework.Render;
  using CYVEREX.Framework.Render.Assets;
  using CYVEREX.Framework.Serialization;
  using Microsoft.Xna.Framework;
  using Dalvetra.FarmFrenzy2.Gameplay.Products;

  [Serializer("BearSerializer")]
  public sealed class Bear : AnimalBase
  {
    /// <summary>
    /// Registered as a dependency property so BearTemplate can bind its cage StateManager to the
    /// build progress; the value lives in _cageBuildProgressBacking, obtained in the constructor.
    /// </summary>
    [UsedImplicitly]
    public static readonly DependencyProperty<int> CageBuildProgressProperty = DependencyProperty.Register<int>(@"CageBuildProgress", typeof(Bear));

    private readonly DependencyPropertyValue<int> _cageBuildProgressBacking;
    /// <summary>
    /// Padded hit-rectangle size and the offsets from Position to its left and top edges.
    /// InitializeVariables recomputes them from the sprite frame, and CalculateHitRectangle uses
    /// them every frame.
    /// </summary>
    private           int                         _positionHitRectangleHeight;
    private           int                         _positionHitRectangleWidth;
    private           float                       _positionHitRectangleX;
    private           int                         _positionHitRectangleY;

    private EventHandler       _ranAway;
    private AnimalType         _type;
    private TimeSpan           _landDelay;
    private float               _landingSpeed;
    private int                 _rotationDirection;
    /// <summary>
    /// Shared countdown: while idle it is the time left before partial cage progress resets, while
    /// caged the time until panic, and while panicking the time until the bear breaks free.
    /// </summary>
    private TimeSpan            _timeTillCageBreak;
    private bool                _wasHuntedDown;
    private ObservableCollection<ProducingAnimal> _animals;
    private Dog                 _dog;
    private CageProperties      _cageProperties;
    private ImageSprite         _cageSprite;
    private ObservableCollection<Cat> _cats;
    private ObservableCollection<Product>          _products;
    private Rectangle _positionHitRectangle;
    private BearProperties      _properties;

    public Bear()
    {
      // Starts the panic sway turning in the positive direction; only its sign is ever flipped
      // afterwards.
      RotationDirection = 1;
      _cageBuildProgressBacking = GetDependencyPropertyValue<int>(CageBuildProgressProperty);
      WasHuntedByADog = false;
    }

    public event EventHandler RanAway
    {
      add
      {
        // Lock-free subscription: the combined delegate is stored only if _ranAway still holds the
        // value it was built from. Otherwise the loop retries with the newer value, so concurrent
        // adds or removes are not overwritten.
        EventHandler initialHandler = _ranAway;
        EventHandler comparand;
        do
        {
          comparand = initialHandler;
          EventHandler newHandler = (EventHandler)Delegate.Combine(comparand, value);
          initialHandler = Interlocked.CompareExchange(ref _ranAway, newHandler, comparand);
        } while (!ReferenceEquals(initialHandler, comparand));
      }
      remove
      {
        // Same compare-and-swap retry as add, using Delegate.Remove on the current value.
        EventHandler initialHandler = _ranAway;
        EventHandler comparand;
        do
        {
          comparand = initialHandler;
          EventHandler newHandler = (EventHandler)Delegate.Remove(comparand, value);
          initialHandler = Interlocked.CompareExchange(ref _ranAway, newHandler, comparand);
        } while (!ReferenceEquals(initialHandler, comparand));
      }
    }

    public AnimalType BearType
    {
      get
      {
        return _type;
      }

      set
      {
        _type = value;
      }
    }
    public int CageBuildProgress
    {
      get
      {
        return _cageBuildProgressBacking.Value;
      }

      set
      {
        _cageBuildProgressBacking.Value = value;
      }
    }
    [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
    public TimeSpan LandDelay
    {
      get
      {
        return _landDelay;
      }

      set
      {
        _landDelay = value;
      }
    }
    public float LandingSpeed
    {
      get
      {
        return _landingSpeed;
      }

      set
      {
        _landingSpeed = value;
      }
    }
    public int RotationDirection
    {
      get
      {
        return _rotationDirection;
      }

      set
      {
        _rotationDirection = value;
      }
    }
    [Serializer("TimeSpanSerializer", SerializerNamespace = "YF.Framework.Serialization")]
    public TimeSpan TimeTillCageBreak
    {
      get
      {
        return _timeTillCageBreak;
      }

      set
      {
        _timeTillCageBreak = value;
      }
    }

    public bool WasHuntedByADog
    {
      get
      {
        return _wasHuntedDown;
      }

      set
      {
        _wasHuntedDown = value;
      }
    }

    /// <summary>
    /// Collections supplied from outside that the bear scans on every idle frame: animals and cats
    /// it kills and products it destroys. They must be set before an idle UpdateMovement, since the
    /// loops enumerate them directly.
    /// </summary>
    internal ObservableCollection<ProducingAnimal> GetProducingAnimals()
    {
      return _animals;
    }

    internal void SetProducingAnimals(ObservableCollection<ProducingAnimal> value)
    {
      _animals = value;
    }

    internal Dog GetAttackingDog()
    {
      return _dog;
    }

    internal void SetAttackingDog(Dog value)
    {
      _dog = value;
    }

    internal CageProperties GetCageProperties()
    {
      return _cageProperties;
    }

    private void SetCageProperties(CageProperties value)
    {
      _cageProperties = value;
    }

    internal ImageSprite GetCageSprite()
    {
      return _cageSprite;
    }

    internal void SetCageSprite(ImageSprite value)
    {
      _cageSprite = value;
    }

    internal ObservableCollection<Cat> GetCats()
    {
      return _cats;
    }

    internal void SetCats(ObservableCollection<Cat> value)
    {
      _cats = value;
    }

    internal ObservableCollection<Product> GetProducts()
    {
      return _products;
    }

    internal void SetProducts(ObservableCollection<Product> value)
    {
      _products = value;
    }

    /// <summary>
    /// Written only by CalculateHitRectangle on each movement update.
    /// </summary>
    internal Rectangle GetBounds()
    {
      return _positionHitRectangle;
    }

    private void SetBounds(Rectangle value)
    {
      _positionHitRectangle = value;
    }

    private BearProperties Properties
    {
      get
      {
        return _properties;
      }
      set
      {
        _properties = value;
      }
    }

    internal void ProgressCageBuild()
    {
      // Build steps count only while the bear is Idle or HuntedDown; a caged, panicking, fleeing
      // or landing bear ignores them.
      if (State != AnimalState.Idle && State != AnimalState.HuntedDown)
        return;
      _cageBuildProgressBacking.Value++;
      // Each step restarts the countdown to InCageTime, so idle progress is lost only after a
      // pause that long between steps.
      TimeTillCageBreak = Properties.InCageTime;
      // Equality works because the count rises by one per call and stops counting once the state
      // leaves Idle or HuntedDown.
      if (CageBuildProgress == GetCageProperties().NumberOfClicksToBuild)
      {
        State = AnimalState.Caged;
      }
      else if (State != AnimalState.HuntedDown)
      {
        // Linear slowdown per step. Example: Speed 60 and 3 steps to build gives 20 per step, so
        // speed 40 after step 1 and 20 after step 2, and step 3 cages the bear. A hunted-down bear
        // is already at speed 0 and keeps it.
        float acceleration = Properties.Speed / GetCageProperties().NumberOfClicksToBuild;

        CurrentSpeed = Properties.Speed - acceleration * CageBuildProgress;
      }
    }

    internal void ApplyCageLevel(int level)
    {
      // BearType must be set first. The level must be a valid index into
      // BuildingProperties.CageProperties, and the base animal is reinitialized with the bear
      // properties.
      Properties = AnimalCatalog.GetBearProperties(BearType);
      SetCageProperties(BuildingProperties.CageProperties[level]);
      Initialize(Properties);
    }

    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Don't care.")]
    internal override void UpdateMovement(GameTime gameTime)
    {
      base.UpdateMovement(gameTime);
      // Refreshed after base movement so the bounds match this frame's position in every state.
      CalculateHitRectangle();
      if (State == AnimalState.Idle)
      {
        foreach (var animal in GetProducingAnimals())
        {
          KillIfContains(animal);
        }
        foreach (var cat in GetCats())
        {
          KillIfContains(cat);
        }
        foreach (var product in GetProducts())
        {
          DestroyIfContains(product);
        }
        // Decay of unfinished cage progress: once the countdown runs out, progress drops to 0,
        // which the template's state 0 shows as a hidden cage.
        if (_cageBuildProgressBacking.Value > 0)
        {
          TimeTillCageBreak -= gameTime.ElapsedGameTime;
          if (TimeTillCageBreak.TotalSeconds <= 0)
            _cageBuildProgressBacking.Value = 0;
        }
        // Only Idle returns early. The other states fall through in order, so a caged bear whose
        // timer expires becomes Panic and runs the panic block in the same frame.
        return;
      }
      else if (State == AnimalState.Caged)
      {
        // Counts down the InCageTime set on entering Caged; at zero the bear starts struggling.
        TimeTillCageBreak -= gameTime.ElapsedGameTime;
        if (TimeTillCageBreak.TotalSeconds <= 0)
          State = AnimalState.Panic;
      }
      if (State == AnimalState.Panic)
      {
        TimeTillCageBreak -= gameTime.ElapsedGameTime;
        // Clamps the sway to ±π/8 and reverses direction at each limit.
        if (Rotation > Math.PI / 8)
        {
          RotationDirection *= -1;
          Rotation = (float)Math.PI / 8;
        }
        else if (Rotation < -Math.PI / 8)
        {
          RotationDirection *= -1;
          Rotation = -(float)Math.PI / 8;
        }

        // At π radians per second a swing from -π/8 to π/8 (π/4 radians) takes 0.25 s.
        Rotation += (float)(Math.PI * RotationDirection *
                            gameTime.ElapsedGameTime.TotalSeconds);
        GetSprite().Rotation = Rotation;
        // The cage sprite is rotated with the bear so the two stay aligned while it shakes.
        GetCageSprite().Rotation = Rotation;

        if (TimeTillCageBreak.TotalSeconds <= 0)
          State = AnimalState.Fleeing;
      }
      
      if (State == AnimalState.Fleeing)
      {
        // RanAway is raised once Position.X is more than one frame width left of zero, and again
        // on every later frame while that holds.
        if (Position.X < -GetSprite().CurrentState.FrameWidth)
        {
          if (_ranAway != null)
            _ranAway(this, EventArgs.Empty);
        }
      }
      if (State == AnimalState.Landing)
      {
        // Waits out the 5-second delay set on entering Landing, then restores the speed saved at
        // that moment.
        if (LandDelay.TotalSeconds > 0)
          LandDelay -= gameTime.ElapsedGameTime;
        else
          CurrentSpeed = LandingSpeed;
      }
    }

    protected override void OnDisposed(bool disposing)
    {
      base.OnDisposed(disposing);
      // References are cleared only on explicit disposal.
      if (!disposing)
        return;

      SetProducingAnimals(null);
      SetAttackingDog(null);
      SetCageSprite(null);
      SetCats(null);
      SetProducts(null);
      _ranAway = null;
    }

    protected override void OnSpriteChanged()
    {
      base.OnSpriteChanged();
      // A new sprite loses the static caged frame, so it is reapplied for Panic and Caged, and the
      // hit-rectangle size is recomputed from the new frame.
      switch (State)
      {
        case AnimalState.Panic:
          SetCagedTilesSprite();
          break;
        case AnimalState.Caged:
          SetCagedSpriteState();
          break;
      }
      InitializeVariables();
    }

    protected override void OnStateChanged(AnimalState oldValue, AnimalState newValue)
    {
      base.OnStateChanged(oldValue, newValue);
      switch (newValue)
      {
        case AnimalState.Idle:
          InitializeVariables();
          break;
        case AnimalState.Landing:
          // Saves the incoming speed so UpdateMovement can restore it once LandDelay has elapsed.
          LandingSpeed = CurrentSpeed;
          CurrentSpeed = 0;
          LandDelay = TimeSpan.FromSeconds(5);
          break;
        case AnimalState.Caged:
          CurrentSpeed = 0;
          CanChangeDirection = false;
          SetCagedSpriteState();
          // The countdown now measures how long the bear stays caged before panicking.
          TimeTillCageBreak = Properties.InCageTime;
          break;
        case AnimalState.Panic:
          CurrentSpeed = 0;
          CanChangeDirection = false;
          SetCagedTilesSprite();
          // The countdown now measures the panic phase before the bear flees.
          TimeTillCageBreak = Properties.CageBreakTime;
          break;
        case AnimalState.Fleeing:
          CurrentSpeed = Properties.FleeSpeed;
          CanChangeDirection = false;
          // Fleeing is locked to the negative X direction, which the off-screen check in
          // UpdateMovement depends on.
          SetNewDirection(new Vector2(-1, 0));
          // Resetting progress hides the cage through the bound template state.
          _cageBuildProgressBacking.Value = 0;
          break;
        case AnimalState.HuntedDown:
          // A hunted-down bear stops and can still be caged through ProgressCageBuild.
          WasHuntedByADog = true;
          CurrentSpeed = 0;
          CanChangeDirection = false;
          InitializeVariables();
          break;
      }
    }

    private void InitializeVariables()
    {
      SpriteState state = GetSprite().CurrentState;

      // The rectangle is the frame padded by 40 in each dimension, centred horizontally on
      // Position and reaching 20 below it. Example: a 100×80 frame gives 140×120 with offsets 70
      // and 100, so at (300, 400) the bounds span x 230–370 and y 300–420.
      _positionHitRectangleWidth = state.FrameWidth + 40;
      _positionHitRectangleHeight = state.FrameHeight + 40;
      _positionHitRectangleX = _positionHitRectangleWidth / 2f;
      _positionHitRectangleY = _positionHitRectangleHeight - 20;
    }

    private void SetCagedSpriteState()
    {
      GetSprite().StopAnimation();
      // Stops the animation on frame 5 of the named state to show the caged pose.
      GetSprite().CurrentStateName = StringTable.GetString(-144775391);
      GetSprite().CurrentAnimationFrame = 5;
    }

    private void SetCagedTilesSprite()
    {
      GetSprite().StopAnimation();
      GetSprite().CurrentStateName = StringTable.GetString(-144775391);
      GetSprite().CurrentAnimationFrame = 5;
    }

    private void DestroyIfContains([NotNull] Product product)
    {
      // Products that are already destroyed or still in the air are left alone.
      if (product.State == ProductState.Destroyed || product.State == ProductState.Flying || product.State == ProductState.Landing)
        return;
      // 900 is the squared radius, so a product within 30 units is destroyed.
      if ((product.Position - Position).LengthSquared() <= 900f)
        product.State = ProductState.Destroyed;
    }

    private void KillIfContains([NotNull] AnimalBase animal)
    {
      // Animals that are dying, landing or already killed are skipped; any other animal within 30
      // units (squared 900) is killed.
      if (animal.State == AnimalState.Dying || animal.State == AnimalState.Landing || animal.State == AnimalState.Killed)
        return;
      if ((animal.Position - Position).LengthSquared() <= 900f)
        animal.State = AnimalState.Killed;
    }

    private void CalculateHitRectangle()
    {
      // The casts truncate toward zero, so fractional positions can shift the rectangle by up to
      // one pixel.
      int left = (int)(Position.X - _positionHitRectangleX);
      int top = (int)(Position.Y - _positionHitRectangleY);

      SetBounds(new Rectangle(left, top, _positionHitRectangleWidth, _positionHitRectangleHeight));
    }
  }
}
