/*
 * Container that registers factory delegates and resolves instances through the inherited
 * IInstanceResolver, and must be disposed.
 */
#region >> Using directives.

using System;
using CSLib.Net.Annotations;

#endregion

namespace CYVEREX.Framework.DependencyInjection
{
	public interface IInstanceContainer : IInstanceResolver, IDisposable
	{
		/// <summary>
		/// Each factory receives the resolver, so it can resolve its own dependencies while it
		/// builds an instance.
		/// </summary>
		void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate) where TEntity : class;
		void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate, [NotNull] string name) where TEntity : class;

		/// <summary>
		/// These overloads add a singleton flag and, optionally, a name to the registration.
		/// </summary>
		void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate, bool singleton) where TEntity : class;
		void RegisterType<TEntity>([NotNull] Func<IInstanceResolver, TEntity> createInstanceDelegate, [NotNull] string name, bool singleton) where TEntity : class;

		/// <summary>
		/// Here the factory also takes an argument of type TArgument.
		/// </summary>
		void RegisterType<TEntity, TArgument>([NotNull] Func<IInstanceResolver, TArgument, TEntity> createInstanceDelegate) where TEntity : class;
	}
}
