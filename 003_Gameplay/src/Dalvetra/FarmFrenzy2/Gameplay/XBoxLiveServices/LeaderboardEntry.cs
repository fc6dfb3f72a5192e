/*
 * Plain data for one leaderboard row: its position, the gamer name, whether it is the current
 * gamer, levels completed, score and total play time.
 */
using System;
using CYVEREX.Framework.Templates;
using Microsoft.Xna.Framework.Content;

namespace Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices
{ 
    public class LeaderboardEntry : GameObjectModel
    {
        public int Index { get; set; }

        public string GamerName { get; set; }

        public bool IsCurrentGamerEntry { get; set; }

        public int LevelsComplete { get; set; }

        public long Score { get; set; }

        public TimeSpan TotalGameTime { get; set; }
    }
}
