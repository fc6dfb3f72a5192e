using CSLib.Net.Annotations;
using System.Collections.Generic;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;

using Microsoft.Xna.Framework;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// An input command mapping represents an input command mapped to a gesture which
    /// when triggered will execute the input command.
    /// 
    /// The mapping itself is simply a logical combination of the command, and gesture
    /// where at runtime gestures are managed independently.
    /// </summary>
    public interface IInputCommandMapping
    {
        /// <summary>
        /// Gets the gesture this mapping maps to
        /// </summary>
        [NotNull]
        InputGesture Gesture { get; }

        /// <summary>
        /// Creates a gesture monitor for this gesture mapping
        /// </summary>
        /// <param name="inputDevice">The input device that operates with the gesture</param>
        void CreateGestureMonitor([NotNull]InputDevice inputDevice);

        /// <summary>
        /// Removes the gesture monitor
        /// </summary>
        void RemoveGestureMonitor();

        /// <summary>
        /// Updates the input command mapping logic
        /// </summary>
        /// <param name="gameTime">The game time</param>
        /// <param name="gameEntities">The list of game entities</param>
        void Update([NotNull]GameTime gameTime, [NotNull]IList<GameEntity> gameEntities);
    }
}
