/*
 * Holds bear-specific tuning on top of the shared animal parameters: flee speed, the time spent
 * caged and the panic time before breaking out. The constructor converts both times from whole
 * seconds, and the private setters fix all three values after construction.
 */
namespace Dalvetra.FarmFrenzy2.Gameplay.Animals
{
  using System;

  public class BearProperties : AnimalPropertiesBase
  {
    /// <summary>
    /// The two times are given in whole seconds.
    /// </summary>
    public BearProperties(GeneralAnimalParameters generalParameters, float fleeSpeed, int inCageTime, int cageBreakTime)
      : base(generalParameters)
    {
      FleeSpeed = fleeSpeed;
      // Used both as the caged duration and as the idle window between build steps before progress
      // resets.
      InCageTime = TimeSpan.FromSeconds(inCageTime);
      CageBreakTime = TimeSpan.FromSeconds(cageBreakTime);
    }

    private TimeSpan _cageBreakTime;
    private float _fleeSpeed;
    private TimeSpan _inCageTime;

    public TimeSpan CageBreakTime
    {
      get
      {
        return _cageBreakTime;
      }
      private set
      {
        _cageBreakTime = value;
      }
    }
    public float FleeSpeed
    {
      get
      {
        return _fleeSpeed;
      }
      private set
      {
        _fleeSpeed = value;
      }
    }
    public TimeSpan InCageTime
    {
      get
      {
        return _inCageTime;
      }
      private set
      {
        _inCageTime = value;
      }
    }
  }
}
