#region Using Directives

using System;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

#endregion

namespace CYVEREX.Framework.Templates
{
    /// <summary>
    ///   Represents an single template which can be used to build a thing (e.g., component of game entity).
    /// </summary>
    public interface ITemplate
    {
        /// <summary>
        ///   Gets the type of high level abstraction of build instance.
        /// </summary>
        [NotNull]
        Type GameEntityType { get; }

        /// <summary>
        ///   Builds an single instance based on template.
        /// </summary>
        /// <param name="instanceResolver">Container of core services used to retrieve missing parameters in the cloning process.</param>
        /// <returns>Build instance.</returns>
        [NotNull]
        GameEntity Build( [NotNull] IInstanceResolver instanceResolver );
    }
}
