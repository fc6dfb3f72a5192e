/*
 * Simulates a paged leaderboard over a list generated in the constructor. The current page is
 * tracked by requestPageIndex and requestPageSize. Each request stores its answer as a closure in
 * requestToComplete. When network lag is simulated, the caller must call CompleteRequest to
 * deliver it; otherwise it is delivered at once. The noConnection flag passed to callbacks is
 * always the constructor's setting.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{
  public class TestLeaderboardDataProvider : ILeaderboardDataProvider
  {
    [NotNull]
    private readonly List<LeaderboardEntry> items = new List<LeaderboardEntry>();
    private readonly int? currentPlayerItemIndex;
    private readonly bool requestSimulateNetworkLags;
    private readonly bool requestSimulateNoConnection;
    private int requestPageIndex;
    private int requestPageSize;
    private Action requestToComplete;

    public TestLeaderboardDataProvider(bool simulateNoConnection, bool simulateNetworkLags, int? currentPlayerItemIndex, int numberOfEntries)
    {
      this.requestSimulateNoConnection = simulateNoConnection;
      this.requestSimulateNetworkLags = simulateNetworkLags;
      this.currentPlayerItemIndex = currentPlayerItemIndex;
      for (var i = 0; i < numberOfEntries; i++)
      {
        // Entry i gets a score of 999970 plus i and 970 plus i levels. TotalGameTime is taken from
        // the current clock, so it differs between runs. A null current-player index matches no
        // entry.
        var item = new LeaderboardEntry
          {
            GamerName = "Gamer " + i.ToString(CultureInfo.InvariantCulture),
            Score = 999970 + i,
            LevelsComplete = 970 + i,
            TotalGameTime = (new DateTime(2015, 04, 03, 08, 33, 50) - DateTime.Now),
            IsCurrentGamerEntry = (i == currentPlayerItemIndex)
          };
        this.items.Add(item);
      }
    }

    public bool CanPageDown
    {
      get
      {
        // True while entries remain past the current page. With 25 entries, index 10 and size 10,
        // 25 minus 20 is 5, so this is true. At index 20 it is false.
        var value = this.items.Count - (this.requestPageIndex + this.requestPageSize) > 0;

        return value;
      }
    }

    public bool CanPageUp
    {
      get
      {
        // True only when a whole page fits above the current index. For example, at index 5 with
        // size 10 this is false.
        var value = this.requestPageIndex - this.requestPageSize >= 0;

        return value;
      }
    }

    public bool IsRequestPending
    {
      get
      {
        var value = !(this.requestToComplete == null);

        return value;
      }
    }

    public void CompleteRequest()
    {
      // Invoking a null delegate throws NullReferenceException, so check IsRequestPending first.
      // The field is cleared only after the callback returns.
      this.requestToComplete();
      this.requestToComplete = null;
    }

    public void GetCurrentUserStatsPage(int numberOfEntries, RefreshLeaderboardCallback callback)
    {
      this.requestPageSize = numberOfEntries;
      // Centers the page on the current player. With 100 entries, player 50 and size 10, the index
      // is 45. With player 98, the index becomes 93, and since 103 exceeds 100 it is pulled back
      // to 90. With no player, the page starts at 0.
      int halfOfNumber = numberOfEntries / 2;
      int index = 0;
      if (this.currentPlayerItemIndex != null)
        index = this.currentPlayerItemIndex.Value - halfOfNumber;
      if (index < 0)
        index = 0;
      // Clamps the page to the list: with 4 entries and a request of 10, four are returned from
      // index 0. requestPageSize keeps the unclamped 10.
      if (numberOfEntries > this.items.Count)
        numberOfEntries = this.items.Count;
      if (numberOfEntries + index > this.items.Count)
        index = this.items.Count - numberOfEntries;

      this.requestPageIndex = index;

      // The closure captures the local index and count as they are now.
      this.requestToComplete = () => callback(this.items.Skip(index).Take(numberOfEntries), this.requestSimulateNoConnection);

      if (!this.requestSimulateNetworkLags)
        this.CompleteRequest();
    }

    public void GetTopRecordsPage(int numberOfEntries, RefreshLeaderboardCallback callback)
    {
      this.requestPageSize = numberOfEntries;
      if (numberOfEntries > this.items.Count)
        numberOfEntries = this.items.Count;
      this.requestPageIndex = 0;

      this.requestToComplete = () => callback(this.items.Take(numberOfEntries), this.requestSimulateNoConnection);

      if (!this.requestSimulateNetworkLags)
        this.CompleteRequest();
    }

    public void PageDown(RefreshLeaderboardCallback callback)
    {
      // Advances one page and shortens the final one. With 25 entries, index 10 and size 10, the
      // index becomes 20 and count 5.
      this.requestPageIndex += this.requestPageSize;
      var count = this.requestPageSize;
      if (this.items.Count - this.requestPageIndex < this.requestPageSize)
        count = this.items.Count - this.requestPageIndex;

      // count is fixed now, but requestPageIndex is read when the closure runs, so another paging
      // call made before CompleteRequest changes which entries are returned.
      this.requestToComplete = () => callback(this.items.Skip(this.requestPageIndex).Take(count), this.requestSimulateNoConnection);

      if (!this.requestSimulateNetworkLags)
        this.CompleteRequest();
    }

    public void PageUp(RefreshLeaderboardCallback callback)
    {
      this.requestPageIndex -= this.requestPageSize;
      var count = this.requestPageSize;
      // Clamps at the top: from index 5 with size 10, the index becomes -5 and count 5, so entries
      // zero to four are returned.
      if (this.requestPageIndex < 0)
      {
        count += this.requestPageIndex;
        this.requestPageIndex = 0;
      }

      this.requestToComplete = () => callback(this.items.Skip(this.requestPageIndex).Take(count), this.requestSimulateNoConnection);

      if (!this.requestSimulateNetworkLags)
        this.CompleteRequest();
    }

    public void UpdateLeaderboard(long score, int levelsComplete, TimeSpan totalGameTime)
    {
    }
  }
}
