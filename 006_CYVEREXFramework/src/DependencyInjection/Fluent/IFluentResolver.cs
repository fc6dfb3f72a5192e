#region Using Directives

using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.DependencyInjection.Fluent
{
    /// <summary>
    ///   Represents a fluent instance resolver.
    /// </summary>
    /// <typeparam name="TEntity">Type of a resolved instance.</typeparam>
    public interface IFluentResolver< TEntity > where TEntity : class
    {
        /// <summary>
        ///   Resolves an instance.
        /// </summary>
        /// <returns>Resolved instance.</returns>
        [NotNull]
        TEntity Resolve();
    }
}
