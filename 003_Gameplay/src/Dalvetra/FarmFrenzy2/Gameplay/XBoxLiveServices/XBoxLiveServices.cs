using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
  /// <summary>
  /// Called when achievement is awarded.
  /// </summary>
  public delegate void AwardAchievementCallback(AchievementId achievementId, bool failed);

  /// <summary>
  /// Called when achievements are loaded from server.
  /// </summary>
  public delegate void SynchronizeAchievementsCallback(ICollection<AchievementInfo> achievements, bool failed);

  /// <summary>
  /// Returns a list of achievements data for current signed in gamer.
  /// </summary>
  public interface IAchievementDataProvider
  {
    /// <summary>
    /// The callback receives the same id that was requested; failed reports whether the award
    /// reached the service.
    /// </summary>
    void AwardAchievement(AchievementId achievementId, [NotNull] AwardAchievementCallback callback);
    void GetAchievements([NotNull] SynchronizeAchievementsCallback callback);
  }

  /// <summary>
  /// Called when leaderboard data is loaded from server.
  /// </summary>
  public delegate void RefreshLeaderboardCallback(IEnumerable<LeaderboardEntry> entries, bool noConnection);

  /// <summary>
  /// Pages through leaderboard entries; each request reports back through a callback that may run
  /// later than the call.
  /// </summary>
  public interface ILeaderboardDataProvider
  {
    /// <summary>
    /// Gets a value that indicates if it is possible to load more leaderboard records from server.
    /// </summary>
    bool CanPageDown { get; }

    /// <summary>
    /// Gets a value that indicates if it is possible to load more leaderboard records from server.
    /// </summary>
    bool CanPageUp { get; }

    void GetCurrentUserStatsPage(int numberOfEntries, [NotNull] RefreshLeaderboardCallback callback);
    void GetTopRecordsPage(int numberOfEntries, [NotNull] RefreshLeaderboardCallback callback);

    /// <summary>
    /// Moves one page forward from the last page requested, so a page must have been fetched first.
    /// </summary>
    void PageDown([NotNull] RefreshLeaderboardCallback callback);
    void PageUp([NotNull] RefreshLeaderboardCallback callback);

    void UpdateLeaderboard(long score, int levelsComplete, TimeSpan totalGameTime);
  }

  /// <summary>
  /// Tracks whether a gamer is signed in and connected to LIVE, and raises SignInStatusChanged when
  /// either changes.
  /// </summary>
  public interface ISignedInGamerWatcher : IDisposable
  {
    event EventHandler SignInStatusChanged;

    bool IsSignedIn { get; }
    bool IsDisabled { get; }
    bool IsSignedInToLive { get; }
    /// <summary>
    /// After this call the watcher stops reacting to sign-in changes.
    /// </summary>
    void Disable();

    void CheckSignedInGamers();
  }

  /// <summary>
  /// Service state.
  /// </summary>
  public enum ServiceState
  {
    /// <summary>
    /// Data is not synchronized.
    /// </summary>
    NotSynchronized,

    /// <summary>
    /// Service is ready.
    /// </summary>
    Ready,

    /// <summary>
    /// Service is waiting for update from server.
    /// </summary>
    WaitingForServerResponse,

    /// <summary>
    /// No connection to remote service.
    /// </summary>
    Failed,

    /// <summary>
    /// No server data has been received yet.
    /// </summary>
    NoData,

    /// <summary>
    /// User was not signed in.
    /// </summary>
    NotSignedIn,

    /// <summary>
    /// Live services are disabled by guide.
    /// </summary>
    Disabled
  }
}
