using System;
using System.Collections.Generic;
using System.Linq;
using CSLib.Net.Annotations;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices {
  /// <summary>
  /// Represents a service that provides entries for the leaderboard.
  /// </summary>
  public sealed class LeaderboardService : GamerServiceBase {
    /// <summary>
    /// <see cref="YF.Framework.Bindings.DependencyProperty"/> for the <see cref="CanPageDown"/> property.
    /// </summary>
    public static readonly DependencyProperty<bool> CanPageDownProperty = DependencyProperty.Register<bool>(
      StringTable.GetString(-144771817), typeof(LeaderboardService));

    /// <summary>
    /// <see cref="YF.Framework.Bindings.DependencyProperty"/> for the <see cref="CanPageUp"/> property.
    /// </summary>
    public static readonly DependencyProperty<bool> CanPageUpProperty = DependencyProperty.Register<bool>(
      StringTable.GetString(-144771735), typeof(LeaderboardService));

    /// <summary>
    /// <see cref="YF.Framework.Bindings.DependencyProperty"/> for the <see cref="IsCurrentUserVisible"/> property.
    /// </summary>
    public static readonly DependencyProperty<bool> IsCurrentUserVisibleProperty = DependencyProperty.Register<bool>(
      StringTable.GetString(-144771719), typeof(LeaderboardService));

    /// <summary>
    /// Local cache of every entry fetched so far; the visible page is a window of entriesPerPage
    /// items starting at lastFirstEntryIndex.
    /// </summary>
    private readonly List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
    private readonly DependencyPropertyValue<bool> lbCanPageDown;
    private readonly DependencyPropertyValue<bool> lbCanPageUp;
    private readonly DependencyPropertyValue<bool> lbIsCurrentUserVisible;
    private readonly ILeaderboardDataProvider leaderboardDataProvider;
    private readonly IGuideHelper guideHelper;
    private readonly int entriesPerPage;
    /// <summary>
    /// Position of the current gamer inside entries, or null when the fetched range does not
    /// contain that gamer.
    /// </summary>
    private int? currentGamerIndex;
    private int lastFirstEntryIndex;
    private ObservableCollection<LeaderboardEntry> pageEntries;

    /// <summary>
    /// Initializes a new instance of the <see cref="LeaderboardService" /> class.
    /// </summary>
    /// <param name="entriesPerPage">Count of entries, visible on each page.</param>
    /// <param name="dataProvider"><see cref="ILeaderboardDataProvider" /> instance to use.</param>
    /// <param name="gamerWatcher"><see cref="ISignedInGamerWatcher" /> implementation to use.</param>
    /// <param name="guideHelper">The <see cref="IGuideHelper" /> instance.</param>
    public LeaderboardService(int entriesPerPage, [NotNull] ILeaderboardDataProvider dataProvider,
                              [NotNull] ISignedInGamerWatcher gamerWatcher, [NotNull] IGuideHelper guideHelper)
      : base(gamerWatcher) {

      this.entriesPerPage = entriesPerPage;
      leaderboardDataProvider = dataProvider;
      this.guideHelper = guideHelper;
      lbCanPageDown = GetDependencyPropertyValue<bool>(CanPageDownProperty);
      lbCanPageUp = GetDependencyPropertyValue<bool>(CanPageUpProperty);
      lbIsCurrentUserVisible = GetDependencyPropertyValue<bool>(IsCurrentUserVisibleProperty);
      CurrentPageEntries = new ObservableCollection<LeaderboardEntry>();
    }

    /// <summary>
    /// Gets a value indicating whether service can provide previous page.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can page down; otherwise, <c>false</c>.
    /// </value>
    public bool CanPageDown {
      get { return lbCanPageDown.Value; }
    }

    /// <summary>
    /// Gets a value indicating whether service can provide next page.
    /// </summary>
    /// <value><c>true</c> if this instance can page up; otherwise, <c>false</c>.</value>
    public bool CanPageUp {
      get { return lbCanPageUp.Value; }
    }

    /// <summary>
    /// Gets a value indicating whether the current gamer is visible on the current entries page.
    /// </summary>
    /// <value>
    /// <c><see langword="true"/></c> if the current gamer is visible, 
    /// otherwise <c><see langword="false"/></c>.
    /// </value>
    public bool IsCurrentUserVisible {
      get { return lbIsCurrentUserVisible.Value; }
    }

    /// <summary>
    /// Gets page, that is currently visible.
    /// </summary>
    /// <value>The current page entries.</value>
    public ObservableCollection<LeaderboardEntry> CurrentPageEntries {
      get { return pageEntries; }
      private set { pageEntries = value; }
    }

    /// <summary>
    /// Changes service to provide the page, that was visible to the current user before game exit.
    /// </summary>
    public void GetCurrentUserStatsPage() {
      UpdateCheckForError();
      if (!IsSignedInToLive) {
        return;
      }

      if (State == ServiceState.WaitingForServerResponse) {
        return;
      }

      // When the gamer's entry is already cached, the page is rebuilt locally around that entry
      // and no server request is made.
      if (IsAlreadyShowEntryPage()) {
        AutoRestoreCurrentUserStatsPageIndex();
        return;
      }

      UpdateCurrentPage(ServiceState.WaitingForServerResponse);
      try {
        // Requests 100 entries, far more than one page, so that most paging can be served from the
        // cache without a server round trip.
        leaderboardDataProvider.GetCurrentUserStatsPage(100, RefreshLeaderboardCallback);
      } catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException) {
        throw;
      } catch (Exception) {
        UpdateCurrentPage(ServiceState.Failed);
      }
    }

    /// <summary>
    /// Changes service to provide the first page (top high-scorers).
    /// </summary>
    public void GetTopRecordsPage() {
      UpdateCheckForError();
      if (State == ServiceState.WaitingForServerResponse) {
        return;
      }
      if (!IsSignedInToLive) {
        return;
      }

      // If the reader cannot page up, the cache already begins at the top of the table, so the
      // first page is shown from memory.
      if (IsAlreadyShowStartPage()) {
        ShowStartPage();
        return;
      }

      UpdateCurrentPage(ServiceState.WaitingForServerResponse);
      try {
        leaderboardDataProvider.GetTopRecordsPage(100, RefreshLeaderboardCallback_TopRecords);
      } catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException) {
        throw;
      } catch (Exception) {
        UpdateCurrentPage(ServiceState.Failed);
      }
    }

    /// <summary>
    /// Changes service to provide the page, that is previous to the current one.
    /// </summary>
    public void PageDown() {
      UpdateCheckForError();
      if (State == ServiceState.WaitingForServerResponse) {
        return;
      }
      if (!IsSignedInToLive) {
        return;
      }
      if (!CanPageDown) {
        return;
      }

      // Pages through the cache first; only when less than a full further page is cached does it
      // ask the server for more entries.
      if (CanRefreshPage()) {
        lastFirstEntryIndex += entriesPerPage;
        UpdateCurrentPage(ServiceState.Ready);
        return;
      }

      UpdateCurrentPage(ServiceState.WaitingForServerResponse);
      try {
        leaderboardDataProvider.PageDown(RefreshLeaderboardCallback_PageDown);
      } catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException) {
        throw;
      } catch (Exception) {
        UpdateCurrentPage(ServiceState.Failed);
      }
    }

    /// <summary>
    /// Changes service to provide next page.
    /// </summary>
    public void PageUp() {
      UpdateCheckForError();
      if (State == ServiceState.WaitingForServerResponse) {
        return;
      }
      if (!IsSignedInToLive) {
        return;
      }
      if (!CanPageUp) {
        return;
      }

      if (CanRefreshPage_Up()) {
        lastFirstEntryIndex -= entriesPerPage;
        // Clamps the index so a partial first page still starts at zero, e.g. 3 - 10 gives -7,
        // which becomes 0.
        if (lastFirstEntryIndex < 0) {
          lastFirstEntryIndex = 0;
        }
        UpdateCurrentPage(ServiceState.Ready);
        return;
      }

      UpdateCurrentPage(ServiceState.WaitingForServerResponse);
      try {
        leaderboardDataProvider.PageUp(RefreshLeaderboardCallback_PageUp);
      } catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException) {
        throw;
      } catch (Exception) {
        UpdateCurrentPage(ServiceState.Failed);
      }
    }

    /// <summary>
    /// Update value, that is represented in user`s personal leaderboard of result list.
    /// </summary>
    /// <param name="score">The score.</param>
    /// <param name="levelsComplete">The levels complete.</param>
    /// <param name="totalGameTime">The total game time.</param>
    public void UpdateLeaderboard(long score, int levelsComplete, TimeSpan totalGameTime) {
      if (!IsSignedInToLive) {
        return;
      }

      try {
        leaderboardDataProvider.UpdateLeaderboard(score, levelsComplete, totalGameTime);
      } catch (Microsoft.Xna.Framework.GamerServices.GameUpdateRequiredException) {
      } catch (Exception) {
        UpdateCurrentPage(ServiceState.Failed);
      }
    }

    /// <summary>
    /// Called when sign in status changed.
    /// </summary>
    protected override void OnGamerSignInStatusChanged() {
      // The cache belongs to the previous gamer, so it is cleared before the state changes.
      entries.Clear();
      // Disabled (a title update is required) is sticky: after this point a sign-in change never
      // moves the service back to Ready. A service waiting in NotSignedIn comes up with the sign-in.
      if (State == ServiceState.Disabled) {
        return;
      }

      State = IsSignedInToLive ? ServiceState.Ready : ServiceState.NotSignedIn;
    }

    private bool CanRefreshPage() {
      if (!leaderboardDataProvider.CanPageDown) {
        // With no more server pages, paging down stays possible while at least one entry lies
        // beyond the current page, e.g. 0 < 25 - 10.
        return lastFirstEntryIndex < entries.Count - entriesPerPage;
      }

      // While the server can return more, a local page-down requires a full page left in the
      // cache; otherwise the server is asked, e.g. 25 - 10 - 10 = 5 < 10.
      int count = entries.Count - lastFirstEntryIndex - entriesPerPage;
      return count >= entriesPerPage;
    }
    private bool CanRefreshPage_Up() {
      if (!leaderboardDataProvider.CanPageUp) {
        return lastFirstEntryIndex > 0;
      }
      return lastFirstEntryIndex >= entriesPerPage;
    }

    private bool IsAlreadyShowEntryPage() {
      if (State != ServiceState.Ready
          || !TryGetGamerEntryIndex(out int index)) {
        return false;
      }

      // Returns true when the cache cannot be extended downwards or when a full page fits after
      // the gamer's index; only in the remaining case is the server asked.
      bool fitInRest = index + entriesPerPage <= entries.Count;
      return fitInRest || !leaderboardDataProvider.CanPageDown;
    }

    private bool IsAlreadyShowStartPage() {
      if (State != ServiceState.Ready) {
        return false;
      }

      return !leaderboardDataProvider.CanPageUp;
    }

    [CanBeNull]
    private List<LeaderboardEntry> RestoreFormerOrNewPage(bool downOrOtherwiseUp, bool checkAllIterval) {
      // in case of going down try to return previous entries
      if (checkAllIterval && lastFirstEntryIndex + entriesPerPage < entries.Count) {
        return GetPageEntries(lastFirstEntryIndex + entriesPerPage);
      }

      //in case of going up try to return previous entries
      if (downOrOtherwiseUp && lastFirstEntryIndex > 0) {
        int step = entriesPerPage;
        int startIndex = lastFirstEntryIndex - entriesPerPage;
        if (startIndex < 0) {
          startIndex = 0;
          step = lastFirstEntryIndex;
        }

        return GetPageEntries(startIndex, step);
      }
      return null;
    }

    [CanBeNull]
    private List<LeaderboardEntry> GetPageEntries(int startIndex) {
      return GetPageEntries(startIndex, entriesPerPage);
    }

    [CanBeNull]
    private List<LeaderboardEntry> GetPageEntries(int startIndex, int count) {
      List<LeaderboardEntry> result = null;
      if (entries.Count > 0) {
        int number = count;
        if (startIndex + count > entries.Count) {
          // Shortens the final page to the entries that remain, e.g. start 20 with count 10 and 25
          // entries gives 5.
          number = entries.Count - startIndex;
        }

        result = entries.GetRange(startIndex, number);
        foreach (var entry in result) {
          // Index is numbered relative to the page, 0 up to the page size minus one.
          entry.Index = result.IndexOf(entry);
        }
      }

      return result;
    }

    private void RefreshLeaderboardCallback([NotNull] IEnumerable<LeaderboardEntry> leaderboardEntries, bool failed) {
      RefreshLeaderboardCallback(leaderboardEntries, failed, false, false, false);
    }

    private void RefreshLeaderboardCallback_TopRecords([NotNull] IEnumerable<LeaderboardEntry> leaderboardEntries,
                                                       bool failed) {
      RefreshLeaderboardCallback(leaderboardEntries, failed, false, false, true);
    }

    private void RefreshLeaderboardCallback_PageDown([NotNull] IEnumerable<LeaderboardEntry> leaderboardEntries,
                                                     bool failed) {
      RefreshLeaderboardCallback(leaderboardEntries, failed, false, true, false);
    }

    private void RefreshLeaderboardCallback_PageUp([NotNull] IEnumerable<LeaderboardEntry> leaderboardEntries,
                                                   bool failed) {
      RefreshLeaderboardCallback(leaderboardEntries, failed, true, false, false);
    }

    private void AutoRestoreCurrentUserStatsPageIndex() {
      TryGetGamerEntryIndex(out lastFirstEntryIndex);
      UpdateCurrentPage(State);
    }

    private void ShowStartPage() {
      lastFirstEntryIndex = 0;
      UpdateCurrentPage(State);
    }

    /// <summary>
    /// Tries to get the index of the first entry of the page that shows the current gamer.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns><c>true</c> if the current gamer has an entry; otherwise, <c>false</c>.</returns>
    private bool TryGetGamerEntryIndex(out int index) {
      if (currentGamerIndex.HasValue) {
        // Centres the gamer on the page, e.g. gamer at 12 with 10 per page gives a first index of
        // 7.
        var middleOffset = entriesPerPage / 2;
        index = currentGamerIndex.Value - middleOffset;

        // trying to place current user in the middle of the page.
        if (index < 0) {
          index = 0;
        }

        return true;
      }

      index = 0;
      return false;
    }

    private void UpdateCurrentPage(ServiceState state) {
      CurrentPageEntries.Clear();

      List<LeaderboardEntry> newEntries = GetPageEntries(lastFirstEntryIndex);
      if (newEntries != null) {
        CurrentPageEntries.AddRange(newEntries);
      }

      lbIsCurrentUserVisible.Value = currentGamerIndex.HasValue
        && currentGamerIndex.Value >= lastFirstEntryIndex
        && currentGamerIndex.Value < lastFirstEntryIndex + entriesPerPage;

      // Both paging flags are false unless the state is Ready, so paging cannot start while a
      // request is pending or after a failure.
      lbCanPageDown.Value = state == ServiceState.Ready && (CanRefreshPage() || leaderboardDataProvider.CanPageDown);

      lbCanPageUp.Value = state == ServiceState.Ready && (CanRefreshPage_Up() || leaderboardDataProvider.CanPageUp);

      State = state;
    }

    private void RefreshLeaderboardCallback([NotNull] IEnumerable<LeaderboardEntry> leaderboardEntries, bool failed,
                                            bool downOrOtherwiseUp, bool otherwiseDown, bool checkAllInterval) {
      List<LeaderboardEntry> newEntries = null;

      // The old cached page is captured before the cache is overwritten by the new server entries.
      if (otherwiseDown || downOrOtherwiseUp) {
        newEntries = RestoreFormerOrNewPage(downOrOtherwiseUp, otherwiseDown);
      }

      entries.Clear();
      entries.AddRange(leaderboardEntries);
      // The gamer index is taken from the server entries here, and again below once a carried page
      // is merged in.
      var currentgamerentry = entries.Where(e => e.IsCurrentGamerEntry).FirstOrDefault();
      if (currentgamerentry == null) {
        currentGamerIndex = null;
      } else {
        currentGamerIndex = entries.IndexOf(currentgamerentry);
      }

      ServiceState state = ServiceState.Ready;
      if (failed) {
        lastFirstEntryIndex = 0;
        state = ServiceState.Failed;
      } else if (entries.Count == 0) {
        state = ServiceState.NoData;
      } else {
        if (otherwiseDown) {
          if (newEntries != null) {
            // The carried page is put before the new entries and the view starts at zero, so the
            // old page is shown again rather than the new one.
            entries.InsertRange(0, newEntries);
          }
          lastFirstEntryIndex = 0;
        } else if (downOrOtherwiseUp) {
          if (newEntries != null) {
            entries.AddRange(newEntries);
          }
          // The carried page is put after the new entries and the view moves to the last full
          // page, e.g. 25 entries with 10 per page gives index 15.
          lastFirstEntryIndex = entries.Count - entriesPerPage;
        } else if (checkAllInterval) {
          lastFirstEntryIndex = 0;
        } else {
          TryGetGamerEntryIndex(out lastFirstEntryIndex);
        }
      }

      // A carried page merged in shifts the server entries when put before them, and may hold the
      // gamer.
      if (newEntries != null) {
        currentgamerentry = entries.FirstOrDefault(e => e.IsCurrentGamerEntry);
        currentGamerIndex = currentgamerentry == null ? (int?)null : entries.IndexOf(currentgamerentry);
      }

      // A cache smaller than one page can make the computed index negative.
      if (lastFirstEntryIndex < 0) {
        lastFirstEntryIndex = 0;
      }

      UpdateCurrentPage(state);
    }

    private void UpdateCheckForError() {
      if (State == ServiceState.Disabled) {
        // Every public paging request made while Disabled brings up the title update prompt.
        guideHelper.ShowTitleUpdateMessageBox(null);
      }
    }
  }
}
