// Stand-in for Microsoft.Xna.Framework.GamerServices Gamer, SignedInGamer, SignedInGamerCollection,
// SignedInEventArgs, SignedOutEventArgs and Achievement (Xbox LIVE sign-in and achievements, not available
// here). One local gamer, player one, signs in when gamer services start (the first update of the
// GamerServicesComponent, which raises SignedIn as Xbox LIVE does) and stays signed in, so SignedOut is never
// raised. Achievements awarded are kept in memory for the run and read back from there.
namespace Microsoft.Xna.Framework.GamerServices
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public abstract class Gamer
    {
        private static readonly List<SignedInGamer> _gamers = new List<SignedInGamer>();
        private static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection(_gamers);

        private readonly string _gamertag;

        internal Gamer(string gamertag)
        {
            _gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }

        /// <summary>
        /// Signs the local gamer in, once, and raises SignedIn.
        /// </summary>
        internal static void SignInLocalGamer()
        {
            if (_gamers.Count > 0)
            {
                return;
            }

            _gamers.Add(new SignedInGamer("Player", PlayerIndex.One));
            SignedInGamer.RaiseSignedIn();
        }

        public string Gamertag
        {
            get { return _gamertag; }
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        private readonly PlayerIndex _playerIndex;
        private readonly LeaderboardWriter _leaderboardWriter;
        private readonly Dictionary<string, DateTime> _earnedAchievements = new Dictionary<string, DateTime>();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            _playerIndex = playerIndex;
            _leaderboardWriter = new LeaderboardWriter(this);
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;

        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal static void RaiseSignedIn()
        {
            if (SignedIn != null)
            {
                SignedIn(null, new SignedInEventArgs());
            }
        }

        public bool IsSignedInToLive
        {
            get { return true; }
        }

        public LeaderboardWriter LeaderboardWriter
        {
            get { return _leaderboardWriter; }
        }

        internal PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object state)
        {
            // An achievement is earned once; awarding it again keeps the first date.
            if (!_earnedAchievements.ContainsKey(achievementKey))
            {
                _earnedAchievements.Add(achievementKey, DateTime.Now);
            }

            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public void EndAwardAchievement(IAsyncResult result)
        {
            CompletedAsyncResult.End<object>(result);
        }

        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object state)
        {
            var achievements = _earnedAchievements.Select(pair => new Achievement(pair.Key, pair.Value)).ToList();
            return CompletedAsyncResult.Complete(new ReadOnlyCollection<Achievement>(achievements), callback, state);
        }

        public ReadOnlyCollection<Achievement> EndGetAchievements(IAsyncResult result)
        {
            return CompletedAsyncResult.End<ReadOnlyCollection<Achievement>>(result);
        }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return this.FirstOrDefault(gamer => gamer.PlayerIndex == index); }
        }
    }

    public sealed class SignedInEventArgs : EventArgs
    {
    }

    public sealed class SignedOutEventArgs : EventArgs
    {
    }

    public sealed class Achievement
    {
        private readonly string _key;
        private readonly DateTime _earnedDateTime;

        internal Achievement(string key, DateTime earnedDateTime)
        {
            _key = key;
            _earnedDateTime = earnedDateTime;
        }

        public string Key
        {
            get { return _key; }
        }

        public DateTime EarnedDateTime
        {
            get { return _earnedDateTime; }
        }

        public bool IsEarned
        {
            get { return true; }
        }
    }
}
