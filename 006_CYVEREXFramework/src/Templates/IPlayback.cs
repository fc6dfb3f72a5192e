#region Using Directives

using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;

#endregion

namespace CYVEREX.Framework.Templates
{
    /// <summary>
    ///   Represents a base interface for all types which can allow playing other things (e.g., effects, storyboards, sounds, music).
    /// </summary>
    public interface IPlayback
    {
        /// <summary>
        ///   Gets information whether <see cref="IPlayback" /> needs to be updated.
        /// </summary>
        bool NeedsUpdate { get; }

        /// <summary>
        ///   Gets or sets the value whether this instance will be played only on state changes.
        /// </summary>
        bool PlayedOnStateChangesOnly { get; set; }

        /// <summary>
        ///   Plays this <see cref="IPlayback" />.
        /// </summary>
        void Play();

        /// <summary>
        ///   Stops playing this <see cref="IPlayback" />.
        /// </summary>
        [SuppressMessage( "Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Stop", Justification = "Need to investigate.")]
        void Stop();

        /// <summary>
        ///   Updates the value of this <see cref="IPlayback" />.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        void Update( [NotNull] GameTime gameTime );
    }
}
