using CSLib.Net.Annotations;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework.Templates
{
	/// <summary>
	/// A factory using a template to create a game object.
	/// </summary>
	/// <typeparam name="TModel">Type of the model used in this factory.</typeparam>
	public class TemplateSelector<TModel> : GameObjectFactory<TModel>
		where TModel : GameObjectModel
	{
		private readonly IInstanceResolver instanceResolver;

		/// <summary>
		/// Creates a new instance of a <see cref="TemplateSelector{TModel}"/> class.
		/// </summary>
		/// <param name="gameObject">Owner of this factory.</param>
		/// <param name="instanceResolver">Used to resolve others.</param>
		public TemplateSelector([NotNull] GameObject gameObject, [NotNull] IInstanceResolver instanceResolver)
			: base (gameObject)
		{
			this.instanceResolver = instanceResolver;
		}

		[NotNull]
		protected override TemplatedGameObject CreateGameObject([NotNull] TModel objectModel)
		{
			// The template is chosen by the resolver from the model, so each model can map to its
			// own template.
			ITemplate template = instanceResolver.Resolve<ITemplate, GameObjectModel>(objectModel);

			// The built entity must be a TemplatedGameObject, or this cast throws.
			return (TemplatedGameObject) template.Build(this.instanceResolver);
		}
	}
}
