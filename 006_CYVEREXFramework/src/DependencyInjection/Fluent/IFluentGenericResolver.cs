#region Using Directives

using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.DependencyInjection.Fluent
{
    /// <summary>
    ///   Represents a step in fluent resolution method chain.
    /// </summary>
    /// <typeparam name="TEntity">Type of a resolved instance.</typeparam>
    public interface IFluentGenericResolver< TEntity > : IFluentResolver< TEntity > where TEntity : class
    {
        /// <summary>
        ///   Adds name to resolution method chain.
        /// </summary>
        /// <param name="name">Name which will be used for resolution.</param>
        /// <returns>Next step of resolution method chain.</returns>
        [NotNull]
        IFluentResolver< TEntity > Named( [NotNull] string name );

        /// <summary>
        ///   Adds argument to resolution method chain.
        /// </summary>
        /// <typeparam name="TArgument">Type of the argument to pass.</typeparam>
        /// <param name="argument">Argument to pass.</param>
        /// <returns>Next step of resolution method chain.</returns>
        [NotNull, SuppressMessage( "Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "With", Justification = "This is Fluent interface: it's supposed to be this way." )]
        IFluentResolver< TEntity > With< TArgument >( TArgument argument ) where TArgument : class;
    }
}
