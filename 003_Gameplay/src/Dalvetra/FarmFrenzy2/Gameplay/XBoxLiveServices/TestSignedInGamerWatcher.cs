/*
 * Replaces the real sign-in watcher in tests with a settable flag. One field, isSignedIn, backs
 * both IsSignedIn and IsSignedInToLive. Setting either raises SignInStatusChanged once, and only
 * on change. It never hooks external events, so CheckSignedInGamers does nothing, and Dispose has
 * nothing to release beyond suppressing finalization.
 */
using System;
using System.Threading;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
  public sealed class TestSignedInGamerWatcher : IDisposable, ISignedInGamerWatcher
  {
    private EventHandler signInStatusChanged;
    private bool isDisabled;
    /// <summary>
    /// The true initializer is always overwritten by the constructor argument.
    /// </summary>
    private bool isSignedIn = true;

    public TestSignedInGamerWatcher(bool isSignedIn)
    {
      this.isSignedIn = isSignedIn;
    }

    public event EventHandler SignInStatusChanged
    {
      // Same lock-free retry loop as the real watcher: combine, CompareExchange, and repeat until
      // no other thread has interfered.
      add
      {
        EventHandler current = this.signInStatusChanged;
        EventHandler comparand;
        do
        {
          comparand = current;
          EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);

          current = Interlocked.CompareExchange(ref this.signInStatusChanged, value2, comparand);
        }
        while (current != comparand);
      }
      remove
      {
        EventHandler current = this.signInStatusChanged;
        EventHandler comparand;

        do
        {
          comparand = current;
          EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);

          current = Interlocked.CompareExchange(ref this.signInStatusChanged, value2, comparand);

        }
        while (current != comparand);
      }
    }

    public bool IsSignedIn
    {
      get
      {
        bool value = this.isSignedIn;

        return value;
      }
      set
      {
        if (this.isSignedIn == value)
          return;

        this.isSignedIn = value;
        if (this.signInStatusChanged != null)
          this.signInStatusChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Reads and writes the same field as IsSignedIn, so changing either property changes both.
    /// </summary>
    public bool IsSignedInToLive
    {
      get
      {
        bool value = this.isSignedIn;

        return value;
      }
      set
      {
        if (this.isSignedIn == value)
          return;

        this.isSignedIn = value;
        if (this.signInStatusChanged != null)
          this.signInStatusChanged(this, EventArgs.Empty);
      }
    }

    public bool IsDisabled
    {
      get
      {
        bool value = this.isDisabled;

        return value;
      }
    }

    private void SetIsDisabled(bool value)
    {
      this.isDisabled = value;
    }

    public void CheckSignedInGamers()
    {
    }

    public void Disable()
    {
      // Clearing sign-in raises the event while IsDisabled is still false. Nothing ever resets
      // IsDisabled afterwards.
      IsSignedIn = false;

      this.SetIsDisabled(true);
    }

    public void Dispose()
    {
      GC.SuppressFinalize(this);
    }
  }
}
