#region Using Directives

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection.Fluent;

#endregion

namespace CYVEREX.Framework.DependencyInjection
{
    /// <summary>
    ///   Represents a service locator and factory.
    /// </summary>
    public interface IInstanceResolver
    {
        /// <summary>
        ///   Takes a step in a fluent resolution method chain.
        /// </summary>
        /// <typeparam name="TEntity">Type of the resolved instance.</typeparam>
        /// <returns>The current step of a fluent resolution method chain.</returns>
        [NotNull, SuppressMessage( "Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "For", Justification = "This is Fluent interface: it's supposed to be this way." )]
        IFluentGenericResolver< TEntity > For< TEntity >() where TEntity : class;

        /// <summary>
        ///   Returns a instance by contract implemented by requested type.
        /// </summary>
        /// <typeparam name="TEntity">Type of the discovered instance.</typeparam>
        /// <returns>Located service implementation.</returns>
        [NotNull]
        TEntity Resolve< TEntity >() where TEntity : class;

        /// <summary>
        ///   Returns a instance by contract implemented by requested type and registered with given name.
        /// </summary>
        /// <typeparam name="TEntity">Type of the discovered instance.</typeparam>
        /// <param name="name">Name of registration.</param>
        /// <returns>Located service implementation.</returns>
        [NotNull]
        TEntity Resolve< TEntity >( [NotNull] string name ) where TEntity : class;

        /// <summary>
        ///   Resolves service implementation with constructor injection.
        /// </summary>
        /// <typeparam name="TEntity">Type of a instance to resolve.</typeparam>
        /// <typeparam name="TArgument">Type of injected argument.</typeparam>
        /// <param name="argument">Object to inject.</param>
        /// <returns>A service implementation.</returns>
        [NotNull]
        TEntity Resolve< TEntity, TArgument >( TArgument argument ) where TEntity : class where TArgument : class;

        /// <summary>
        ///   Returns all services implementing given type.
        /// </summary>
        /// <typeparam name="TEntity">Type of a service to discover.</typeparam>
        /// <returns>All services implementing given type.</returns>
        [NotNull]
        IList< TEntity > ResolveAll< TEntity >() where TEntity : class;
    }
}
