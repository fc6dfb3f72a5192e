// Stand-in for Microsoft.Xna.Framework.GamerServices LeaderboardKey, LeaderboardIdentity, LeaderboardOutcome,
// LeaderboardEntry, PropertyDictionary, LeaderboardWriter and LeaderboardReader (Xbox LIVE leaderboards, not
// available here). Entries written are kept in memory for the run, one per gamer and leaderboard, and read
// back from there: rows ordered by rating, highest first, paged as asked.
namespace Microsoft.Xna.Framework.GamerServices
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    public enum LeaderboardKey
    {
        BestScoreLifeTime
    }

    public enum LeaderboardOutcome
    {
        Win
    }

    public struct LeaderboardIdentity
    {
        private LeaderboardKey _key;
        private int _gameMode;

        public static LeaderboardIdentity Create(LeaderboardKey key, int gameMode)
        {
            return new LeaderboardIdentity { _key = key, _gameMode = gameMode };
        }
    }

    public sealed class LeaderboardEntry
    {
        private readonly Gamer _gamer;
        private readonly PropertyDictionary _columns = new PropertyDictionary();

        internal LeaderboardEntry(Gamer gamer)
        {
            _gamer = gamer;
        }

        public Gamer Gamer
        {
            get { return _gamer; }
        }

        public long Rating { get; set; }

        public PropertyDictionary Columns
        {
            get { return _columns; }
        }
    }

    /// <summary>
    /// The columns of one entry. A column never written reads as zero or as an empty stream.
    /// </summary>
    public sealed class PropertyDictionary
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetValue(string key, long value)
        {
            _values[key] = value;
        }

        public void SetValue(string key, LeaderboardOutcome value)
        {
            _values[key] = value;
        }

        public void SetValue(string key, DateTime value)
        {
            _values[key] = value;
        }

        public int GetValueInt32(string key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? Convert.ToInt32(value) : 0;
        }

        /// <summary>
        /// Returns a stream positioned at the start of the stored bytes; what is written to it is
        /// stored when it is flushed.
        /// </summary>
        public Stream GetValueStream(string key)
        {
            object value;
            _values.TryGetValue(key, out value);
            return new ColumnStream(this, key, value as byte[] ?? new byte[0]);
        }

        private sealed class ColumnStream : MemoryStream
        {
            private readonly PropertyDictionary _owner;
            private readonly string _key;

            public ColumnStream(PropertyDictionary owner, string key, byte[] storedBytes)
            {
                _owner = owner;
                _key = key;
                Write(storedBytes, 0, storedBytes.Length);
                Position = 0;
            }

            public override void Flush()
            {
                base.Flush();
                _owner._values[_key] = ToArray();
            }
        }
    }

    public sealed class LeaderboardWriter
    {
        private readonly Gamer _gamer;

        internal LeaderboardWriter(Gamer gamer)
        {
            _gamer = gamer;
        }

        /// <summary>
        /// Returns the gamer's own entry on the leaderboard, adding it on first use; what is set on
        /// it is what later reads see.
        /// </summary>
        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity leaderboardId)
        {
            List<LeaderboardEntry> entries = LeaderboardReader.GetStoredEntries(leaderboardId);
            LeaderboardEntry entry = entries.Find(item => item.Gamer == _gamer);
            if (entry == null)
            {
                entry = new LeaderboardEntry(_gamer);
                entries.Add(entry);
            }

            return entry;
        }
    }

    public sealed class LeaderboardReader
    {
        private static readonly Dictionary<LeaderboardIdentity, List<LeaderboardEntry>> _storedEntries =
            new Dictionary<LeaderboardIdentity, List<LeaderboardEntry>>();

        private readonly LeaderboardIdentity _leaderboardId;
        private readonly int _pageSize;
        private int _pageStart;
        private int _totalLeaderboardSize;
        private ReadOnlyCollection<LeaderboardEntry> _entries;

        private LeaderboardReader(LeaderboardIdentity leaderboardId, int pageStart, int pageSize)
        {
            _leaderboardId = leaderboardId;
            _pageSize = pageSize;
            ReadPage(pageStart);
        }

        public ReadOnlyCollection<LeaderboardEntry> Entries
        {
            get { return _entries; }
        }

        public bool CanPageUp
        {
            get { return _pageStart > 0; }
        }

        public bool CanPageDown
        {
            get { return _pageStart + _pageSize < _totalLeaderboardSize; }
        }

        public static IAsyncResult BeginRead(
            LeaderboardIdentity leaderboardId,
            int pageStart,
            int pageSize,
            AsyncCallback callback,
            object state)
        {
            return CompletedAsyncResult.Complete(new LeaderboardReader(leaderboardId, pageStart, pageSize), callback, state);
        }

        /// <summary>
        /// Reads the page that has the pivot gamer in its middle, or the top page when the gamer has
        /// no entry.
        /// </summary>
        public static IAsyncResult BeginRead(
            LeaderboardIdentity leaderboardId,
            Gamer pivotGamer,
            int pageSize,
            AsyncCallback callback,
            object state)
        {
            int pivotIndex = GetOrderedEntries(leaderboardId).FindIndex(entry => entry.Gamer == pivotGamer);
            int pageStart = Math.Max(0, pivotIndex - pageSize / 2);
            return BeginRead(leaderboardId, pageStart, pageSize, callback, state);
        }

        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            return CompletedAsyncResult.End<LeaderboardReader>(result);
        }

        public IAsyncResult BeginPageUp(AsyncCallback callback, object state)
        {
            ReadPage(Math.Max(0, _pageStart - _pageSize));
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public void EndPageUp(IAsyncResult result)
        {
            CompletedAsyncResult.End<object>(result);
        }

        public IAsyncResult BeginPageDown(AsyncCallback callback, object state)
        {
            ReadPage(_pageStart + _pageSize);
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public void EndPageDown(IAsyncResult result)
        {
            CompletedAsyncResult.End<object>(result);
        }

        internal static List<LeaderboardEntry> GetStoredEntries(LeaderboardIdentity leaderboardId)
        {
            List<LeaderboardEntry> entries;
            if (!_storedEntries.TryGetValue(leaderboardId, out entries))
            {
                entries = new List<LeaderboardEntry>();
                _storedEntries.Add(leaderboardId, entries);
            }

            return entries;
        }

        private static List<LeaderboardEntry> GetOrderedEntries(LeaderboardIdentity leaderboardId)
        {
            return GetStoredEntries(leaderboardId).OrderByDescending(entry => entry.Rating).ToList();
        }

        private void ReadPage(int pageStart)
        {
            List<LeaderboardEntry> orderedEntries = GetOrderedEntries(_leaderboardId);
            _pageStart = pageStart;
            _totalLeaderboardSize = orderedEntries.Count;
            _entries = new ReadOnlyCollection<LeaderboardEntry>(orderedEntries.Skip(pageStart).Take(_pageSize).ToList());
        }
    }
}
