/*
 * Tracks gamer sign-in through the XNA gamer services. The constructor hooks the static SignedIn
 * and SignedOut events and takes a first reading. Every event, and any direct call, rescans
 * Gamer.SignedInGamers to recompute two flags. Each flag raises SignInStatusChanged only when its
 * value actually changes. Disable freezes tracking, and Dispose unhooks the static events.
 */
using System;
using System.Threading;
using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
  /// <summary>
  /// Waits for signed-in gamers.
  /// </summary>
  public sealed class SignedInGamerWatcher : IDisposable, ISignedInGamerWatcher
  {
    private bool isSignedIn;
    private bool isSignedInToLive;
    private EventHandler signInStatusChanged;
    private bool isDisabled;

    /// <summary>
    /// Follows sign-in and sign-out from now on and reads the gamers already signed in.
    /// </summary>
    public SignedInGamerWatcher()
    {
      // These are static events, so they keep this instance reachable until Unsubscribe runs
      // through Dispose or Disable.
      SignedInGamer.SignedIn += OnSignedIn;
      SignedInGamer.SignedOut += OnSignedOut;
      CheckSignedInGamers();
    }

    /// <summary>
    /// Gets a value that indicates if a gamer is signed in.
    /// </summary>
    public bool IsSignedIn
    {
      get
      {
        bool value = isSignedIn;

        return value;
      }
      private set
      {
        // Returning early on an unchanged value keeps the event quiet when a rescan changes
        // nothing. One rescan can still raise the event twice, once for each flag.
        if (this.isSignedIn == value)
          return;

        this.isSignedIn = value;
        if (this.signInStatusChanged != null)
          this.signInStatusChanged(this, EventArgs.Empty);
      }
    }

    ~SignedInGamerWatcher()
    {
      // Dispose(false) returns immediately, so finalization itself releases nothing.
      Dispose(false);
    }

    /// <summary>
    /// Gets a value that indicates if signed-in gamer is connected to LIVE.
    /// </summary>
    public bool IsSignedInToLive
    {
      get
      {
        bool value = isSignedInToLive;

        return value;
      }
      private set
      {
        if (this.isSignedInToLive == value)
          return;

        this.isSignedInToLive = value;
        if (this.signInStatusChanged != null)
          this.signInStatusChanged(this, EventArgs.Empty);
      }
    }

    public bool IsDisabled
    {
      get
      {
        bool value = isDisabled;

        return value;
      }
      private set
      {
        this.isDisabled = value;
      }
    }

    public void Disable()
    {
      // The live flag is cleared first, so subscribers get the event while IsDisabled is still
      // false. After this, CheckSignedInGamers returns early, so IsSignedIn keeps its last value.
      IsSignedInToLive = false;

      IsDisabled = true;

      Unsubscribe();
    }

    public void CheckSignedInGamers()
    {
      if (IsDisabled)
        return;

      // With no gamers in the collection, both flags become false.
      IsSignedIn = Gamer.SignedInGamers.Count > 0;

      // The && short-circuit skips indexing the collection when nobody is signed in. The LIVE
      // state is read only from the gamer at PlayerIndex.One.
      IsSignedInToLive = IsSignedIn && Gamer.SignedInGamers[PlayerIndex.One].IsSignedInToLive;
    }

    /// <summary>
    /// Raised when sign-in status is changed.
    /// </summary>
    public event EventHandler SignInStatusChanged
    {
      // Adds the handler without a lock. A new combined delegate is built and swapped in with
      // CompareExchange, and if another thread changed the field in between, the loop retries with
      // the fresher value.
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
      // Uses the same compare-and-swap retry as add, but with Delegate.Remove.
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

    /// <summary>
    /// Releases all resources used by this object.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposeManaged)
    {
      // Only the explicit Dispose path unhooks the events.
      if (!disposeManaged)
        return;

      Unsubscribe();
    }

    private void Unsubscribe()
    {
      SignedInGamer.SignedIn -= OnSignedIn;
      SignedInGamer.SignedOut -= OnSignedOut;
    }

    /// <summary>
    /// Event details are ignored; every sign-in or sign-out triggers a full rescan.
    /// </summary>
    private void OnSignedIn([NotNull] object sender, [NotNull] SignedInEventArgs e)
    {
      CheckSignedInGamers();
    }

    private void OnSignedOut([NotNull] object sender, [NotNull] SignedOutEventArgs e)
    {
      CheckSignedInGamers();
    }
  }
}
