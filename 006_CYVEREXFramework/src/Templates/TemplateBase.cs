/*
 * Base for templates that build game entities of TGameEntity or a subtype. Each Build entry point
 * checks that the resolver is not null, then delegates to the subclass's BuildEntity with the
 * requested entity type. The explicit ITemplate.Build uses TGameEntity itself, and GameEntityType
 * reports that type.
 */
using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Templates
{
	/// <summary>
	/// Basic implementation of an <see cref="ITemplate"/>.
	/// </summary>
	/// <typeparam name="TGameEntity">Type of the entity this teamplate originates from.</typeparam>
	public abstract class TemplateBase<TGameEntity> : ITemplate
		where TGameEntity : GameEntity, new()
	{
		[NotNull]
		protected abstract TEntity BuildEntity<TEntity>([NotNull] IInstanceResolver instanceResolver) where TEntity : TGameEntity, new();

		public Type GameEntityType
		{
			get
			{
				return typeof(TGameEntity);
			}
		}

		[NotNull]
		GameEntity ITemplate.Build(IInstanceResolver instanceResolver)
		{
			Validate.ArgumentNotNull(instanceResolver, nameof(instanceResolver));

			// Non-generic callers through ITemplate receive a TGameEntity typed as GameEntity.
			return Build<TGameEntity>(instanceResolver);
		}

		[NotNull]
		public TEntity Build<TEntity>([NotNull] IInstanceResolver instanceResolver) where TEntity : TGameEntity, new()
		{
			Validate.ArgumentNotNull(instanceResolver, nameof(instanceResolver));

			return BuildEntity<TEntity>(instanceResolver);
		}

		[NotNull]
		public TGameEntity Build([NotNull] IInstanceResolver instanceResolver)
		{
			Validate.ArgumentNotNull(instanceResolver, nameof(instanceResolver));

			return BuildEntity<TGameEntity>(instanceResolver);
		}
	}
}
