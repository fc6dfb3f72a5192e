namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;
    using System.Collections.Generic;
    using CSLib.Net.Annotations;
    using CYVEREX.Framework;
    using CYVEREX.Framework.DependencyInjection;
    using CYVEREX.Framework.Hierarchy;
    using CYVEREX.Framework.Templates;

    /// <summary>
    /// Creates game objects from given templates and models.
    /// </summary>
    /// <typeparam name="TGameObject">Type of object to create.</typeparam>
    /// <typeparam name="TModel">Type of game object's model.</typeparam>
    /// <typeparam name="TTemplate">Type of game object's template.</typeparam>
    public class GameObjectInstanceFactory<TGameObject, TModel, TTemplate> : InstanceFactory<TGameObject>
        where TGameObject : TemplatedGameObject, new()
        where TTemplate : GameObjectTemplate<TGameObject>
    {
        /// <summary>
        /// Holds one built object per model, so each model is built at most once while it stays in
        /// this map.
        /// </summary>
        private readonly Dictionary<TModel, TGameObject> activeObjects = new Dictionary<TModel, TGameObject>();
        private readonly Action<TTemplate, TModel> initializeTemplate;
        private readonly IInstanceResolver instanceResolver;
        private readonly TTemplate template;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameObjectInstanceFactory{TGameObject, TModel, TTemplate}"/> class.
        /// </summary>
        public GameObjectInstanceFactory([NotNull] TTemplate template, [NotNull] IInstanceResolver instanceResolver, [NotNull] Action<TTemplate, TModel> initializeTemplate)
        {
            this.template = template;
            this.initializeTemplate = initializeTemplate;
            this.instanceResolver = instanceResolver;
        }

        /// <summary>
        /// Gets an instance of object for the given model.
        /// </summary>
        /// <param name="model">Model for which instance should be received.</param>
        [NotNull]
        public TGameObject Create([NotNull] TModel model)
        {
            TGameObject instance;

            if (this.activeObjects.TryGetValue(model, out instance))
            {
                this.RestoreInstance(instance);
            }
            else
            {
                this.EnsureInstance(model);
                instance = this.activeObjects[model];
                this.RestoreInstance(instance);
            }

            return instance;
        }

        /// <summary>
        /// Builds and records an object for the model only if none exists yet, so calling it twice
        /// for the same model is harmless.
        /// </summary>
        internal void EnsureInstance([NotNull] TModel model)
        {
            TGameObject instance;
            if (this.activeObjects.TryGetValue(model, out instance))
            {
                return;
            }

            // The template is shared, so it is filled in with this model's data right before
            // Build; its state from an earlier model is overwritten.
            this.CreateInstance(
                () =>
                {
                    this.initializeTemplate(this.template, model);
                    // Captures the built object into the local so it can be stored in the map
                    // after CreateInstance returns.
                    return instance = this.template.Build(this.instanceResolver);
                });

            // Add throws on a duplicate key, which the early return above prevents.
            this.activeObjects.Add(model, instance);
        }
    }
}
