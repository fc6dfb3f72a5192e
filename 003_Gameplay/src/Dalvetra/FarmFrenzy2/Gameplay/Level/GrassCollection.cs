using CYVEREX.Framework.Collections;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    /// <summary>
    /// Represents a collection of <see cref="Grass"/> objects.
    /// </summary>
    public sealed class GrassCollection : ObservableCollection<Grass>
    {
        /// <summary>
        /// Returns grass closest to the specified position.
        /// </summary>
        /// <param name="position">The position to get grass for.</param>
        /// <returns>The grass closest to this position.</returns>
        [CanBeNull]
        public Grass GetClosestGrass(Vector2 position)
        {
            if (Count == 0)
            {
                return null;
            }

            Grass closestGrass = null;
            var minDistance = float.MaxValue;

            // Squared distances are compared to avoid a square root. On a tie, the earliest item
            // in the list wins.
            for (int i = 0; i < Items.Count; i++)
            {
                var grass = Items[i];
                var distance = Vector2.DistanceSquared(grass.Position, position);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestGrass = grass;
                }
            }

            return closestGrass;
        }

        /// <summary>
        /// Returns grass at the specified position, if any lies close enough.
        /// </summary>
        /// <param name="position">The position to get grass for.</param>
        /// <returns>The grass closest to this position, or <c>null</c> if it is too far away.</returns>
        [CanBeNull]
        public Grass GetGrassAt(Vector2 position)
        {
            if (Count == 0)
            {
                return null;
            }

            Grass closestGrass = null;
            float minDistance = float.MaxValue;

            for (int i = 0; i < Items.Count; i++)
            {
                var grass = Items[i];
                var distance = Vector2.DistanceSquared(grass.Position, position);

                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestGrass = grass;
                }
            }

            // 1600 is a squared distance, so grass counts as hit only within 40 units of the
            // position.
            return (minDistance > 1600f) ? null : closestGrass;
        }
    }
}
