/*
 * Hands out Random instances seeded either from a fixed cycle of six seeds or from the clock. The
 * fixed cycle makes the sequence of generators repeatable within a run, shared through one static
 * index.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    public static class RandomHelper
    {
        private static readonly List<int> Seeds = new List<int>
        {
            10000,
            100000,
            1000000,
            10000000,
            100000000,
            1000000000,
        };

        /// <summary>
        /// Index of the next seed; shared by all callers and wraps back to 0.
        /// </summary>
        private static int seedIndex;

        [NotNull]
        public static Random GetRandom()
        {
            var random = new Random(Seeds[RandomHelper.seedIndex]);

            RandomHelper.seedIndex++;
            // After the sixth call, the index wraps back to 0, so the seventh call reuses the seed
            // 10000.
            if (RandomHelper.seedIndex == RandomHelper.Seeds.Count)
            {
                RandomHelper.seedIndex = 0;
            }

            return random;
        }

        [NotNull]
        public static Random GetRandomBasedOnTime()
        {
            // Only the millisecond part of the current time is used, giving seeds from 0 to 999.
            var random = new Random(DateTime.Now.Millisecond);

            return random;
        }
    }
}
