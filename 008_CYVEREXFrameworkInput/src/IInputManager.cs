using CSLib.Net.Annotations;

using Microsoft.Xna.Framework;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// The input manager is a service that is utilized in order to update and fire
    /// input commands via associated input command mappings.
    /// </summary>
    public interface IInputManager
    {
        /// <summary>
        /// A utility method to add the input configuration id, and the input command
        /// mappings.
        /// </summary>
        /// <param name="playerIndex">The player index this configuration is to be assigned to</param>
        /// <param name="inputConfigurationId">The input configuration id</param>
        /// <param name="inputCommandMappings">The input command mappings</param>
        void AddInputConfiguration(
            PlayerIndex playerIndex,
            [NotNull]object inputConfigurationId,
            [NotNull]InputCommandMappingCollection inputCommandMappings);

        /// <summary>
        /// Adds an input listener to a game entity
        /// </summary>
        /// <param name="playerIndex">The player that this game entity is being registered with</param>
        /// <param name="inputConfigurationId">The configuration that the game entity is going to listen for</param>
        /// <param name="gameEntity">The game entity to add the input to</param>
        void AddInputListener(
            PlayerIndex playerIndex,
            [NotNull]object inputConfigurationId,
            [NotNull]GameEntity gameEntity);

        /// <summary>
        /// Removes the input configuration from the input manager system
        /// </summary>
        /// <param name="playerIndex">The player index to remove the input configuration from</param>
        /// <param name="inputConfigurationId">The input configuration id</param>
        void RemoveInputConfiguration(
            PlayerIndex playerIndex,
            [NotNull]object inputConfigurationId);

        /// <summary>
        /// Removes an input listener
        /// </summary>
        /// <param name="playerIndex">The player that this game entity is being registered with</param>
        /// <param name="inputConfigurationId">The configuration that the game entity is going to listen for</param>
        /// <param name="gameEntity">The game entity to remove as a listener</param>
        void RemoveInputListener(
            PlayerIndex playerIndex,
            [NotNull]object inputConfigurationId,
            [NotNull]GameEntity gameEntity);
    }
}
