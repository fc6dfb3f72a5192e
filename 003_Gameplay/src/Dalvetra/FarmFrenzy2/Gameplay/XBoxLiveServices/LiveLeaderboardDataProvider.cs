using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices {
  /// <summary>
  /// Represents data provider, that uses actual XBox Live leaderboard infrastructure for retrieving leaderboard entries.
  /// </summary>
  public class LiveLeaderboardDataProvider : ILeaderboardDataProvider {
    private readonly LeaderboardIdentity liveLeaderboardIdentity;
    private LeaderboardReader reader;

    /// <summary>
    /// Initializes a new instance of the <see cref="LiveLeaderboardDataProvider"/> class.
    /// </summary>
    public LiveLeaderboardDataProvider() {
      // Every read and write uses the same lifetime best-score leaderboard with game mode 0.
      liveLeaderboardIdentity = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime, 0);
    }

    /// <summary>
    /// Gets a value indicating whether service can provide previous page of leaderboard entries.
    /// </summary>
    /// <value>
    /// <c>true</c> if previous page available; otherwise, <c>false</c>.
    /// </value>
    public bool CanPageDown {
      // Stays false until a first read succeeds and sets the reader.
      get { return reader != null && reader.CanPageDown; }
    }

    /// <summary>
    /// Gets a value indicating whether service can provide next page of leaderboard entries.
    /// </summary>
    /// <value><c>true</c> if next page available; otherwise, <c>false</c>.</value>
    public bool CanPageUp {
      get { return reader != null && reader.CanPageUp; }
    }

    /// <summary>
    /// Requests a refresh of the specified count of entries, that are visible for the current gamer on leaderboard for game.
    /// </summary>
    /// <param name="numberOfEntries">The count of entries.</param>
    /// <param name="callback">The callback to be invoked on refreshing.</param>
    public void GetCurrentUserStatsPage(int numberOfEntries, RefreshLeaderboardCallback callback) {
      var gamer = Gamer.SignedInGamers[PlayerIndex.One];
      // Reads the slice of the table around the given gamer rather than from the top.
      LeaderboardReader.BeginRead(liveLeaderboardIdentity, gamer, numberOfEntries, RefreshCallBack, callback);
    }

    /// <summary>
    /// Requests a refresh of the specified count of entries, that are visible for top-scorers on leaderboard for game.
    /// </summary>
    /// <param name="numberOfEntries">The count of entries.</param>
    /// <param name="callback">The callback to be invoked on refreshing.</param>
    public void GetTopRecordsPage(int numberOfEntries, RefreshLeaderboardCallback callback) {
      LeaderboardReader.BeginRead(liveLeaderboardIdentity, 0, numberOfEntries, RefreshCallBack, callback);
    }

    /// <summary>
    /// Requests a refresh of the previous page of leaderboard entries.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void PageDown([NotNull] RefreshLeaderboardCallback callback) {
      // Expects a successful read to have run first, since reader is only set in RefreshCallBack.
      reader.BeginPageDown(RefreshCallback_PageDown, callback);
    }

    /// <summary>
    /// Requests a refresh of the next page of leaderboard entries.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void PageUp([NotNull] RefreshLeaderboardCallback callback) {
      reader.BeginPageUp(RefreshCallBack_PageUp, callback);
    }

    /// <summary>
    /// Updates value, that is represented in current gamer`s entry on leaderboard.
    /// </summary>
    /// <param name="score">The score.</param>
    /// <param name="levelsComplete">The levels complete.</param>
    /// <param name="totalGameTime">The total game time.</param>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
      Justification = "As designed.")]
    public void UpdateLeaderboard(long score, int levelsComplete, TimeSpan totalGameTime) {
      var gamer = Gamer.SignedInGamers[PlayerIndex.One];
      Microsoft.Xna.Framework.GamerServices.LeaderboardEntry entry = gamer.LeaderboardWriter.GetLeaderboard(liveLeaderboardIdentity);
      // Rating is the value used to rank and sort the board, and it is also what ConvertEntry
      // reads back as Score.
      entry.Rating = score;
      entry.Columns.SetValue(StringTable.GetString(-144771593), score);
      entry.Columns.SetValue(StringTable.GetString(-144771645), LeaderboardOutcome.Win);
      entry.Columns.SetValue(StringTable.GetString(-144771631), DateTime.Now);
      entry.Columns.SetValue(StringTable.GetString(-144771835), levelsComplete);
      try {
        BinaryWriter writer = new BinaryWriter(entry.Columns.GetValueStream(StringTable.GetString(-144771807)));
        // Play time is stored as a double count of seconds, which ConvertEntry reads back with
        // ReadDouble.
        writer.Write(totalGameTime.TotalSeconds);
        writer.Flush();
      } catch (Exception) {
      }
    }

    [NotNull]
    private IEnumerable<LeaderboardEntry> StoreLeaderboardEntries() {
      if (reader == null) {
        return new List<LeaderboardEntry>();
      }
      // Returns a deferred query, so each time it is enumerated it rebuilds the entries from the
      // reader's current contents.
      return reader.Entries.Select(ConvertEntry);
    }

    private void RefreshCallback_PageDown([NotNull] IAsyncResult ar) {
      IEnumerable<LeaderboardEntry> result = null;
        var callback = ar.AsyncState as RefreshLeaderboardCallback;
      bool failed = false;
      try {
        reader.EndPageDown(ar);
        result = StoreLeaderboardEntries();
      } catch (Exception) {
        result = new List<LeaderboardEntry>();
        failed = true;
      }
      callback(result, failed);
    }

    private void RefreshCallBack_PageUp([NotNull] IAsyncResult ar) {
      IEnumerable<LeaderboardEntry> result = null;
        var callback = ar.AsyncState as RefreshLeaderboardCallback;
      bool failed = false;
      try {
        reader.EndPageUp(ar);
        result = StoreLeaderboardEntries();
      } catch (Exception) {
        result = new List<LeaderboardEntry>();
        failed = true;
      }
      callback(result, failed);
    }

    private void RefreshCallBack([NotNull] IAsyncResult ar) {
        var callback = ar.AsyncState as RefreshLeaderboardCallback;

      IEnumerable<LeaderboardEntry> result;
      bool failed = false;
      try {
        // Replaces the reader so that later paging goes on from this read; after a failure the
        // previous reader is kept.
        reader = LeaderboardReader.EndRead(ar);
        result = StoreLeaderboardEntries();
      } catch (Exception) {
        result = new List<LeaderboardEntry>();
        failed = true;
      }
      callback(result, failed);
    }

    private static LeaderboardEntry ConvertEntry(Microsoft.Xna.Framework.GamerServices.LeaderboardEntry entry) {
      string gamerName = entry.Gamer.Gamertag;
      // The current gamer is recognised by matching gamertags against player one.
      bool isCurrentUserEntry = entry.Gamer.Gamertag ==
                                Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
      TimeSpan totalTime = TimeSpan.Zero;
      try {
          var stream = entry.Columns.GetValueStream(StringTable.GetString(-144771791));
        // An empty stream stands for no stored play time, which leaves zero.
        if (stream.Length > 0) {
          using (BinaryReader reader = new BinaryReader(stream)) {
            totalTime = TimeSpan.FromSeconds(reader.ReadDouble());
          }
        }
      } catch (Exception) {
        totalTime = TimeSpan.Zero;
      }

      return new LeaderboardEntry {
               Score = entry.Rating,
               GamerName = gamerName,
               IsCurrentGamerEntry = isCurrentUserEntry,
               LevelsComplete = entry.Columns.GetValueInt32(StringTable.GetString(-144771835)),
               TotalGameTime = totalTime
             };
    }
  }
}
