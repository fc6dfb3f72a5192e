using System;
using CYVEREX.Framework;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Templates;
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay
{
    /// <summary>
    /// Represents the factory that can create and dispose game model of <paramref name="TModel"/> type
    /// and the associated game object of <paramref name="TGameObject"/> type created using
    /// the template of <paramref name="TTemplate"/> type.
    /// </summary>
    /// <typeparam name="TGameObject">The type of the game object.</typeparam>
    /// <typeparam name="TModel">The type of the game model.</typeparam>
    /// <typeparam name="TTemplate">The type of the template.</typeparam>
    public class ModelInstanceFactory<TGameObject, TModel, TTemplate> : InstanceFactory<TModel>
        where TGameObject : TemplatedGameObject, new()
        where TModel : InstanceFactoryObject, new()
        where TTemplate : GameObjectTemplate<TGameObject>
    {
        #region Fields
        /// <summary>
        /// Owns the on-screen objects paired with each model; it is disposed together with this
        /// factory.
        /// </summary>
        private readonly GameObjectInstanceFactory<TGameObject, TModel, TTemplate> gameObjectsFactory;

        [CanBeNull]
        private readonly Action<TModel> initializeModelDelegate;
        #endregion

        #region Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInstanceFactory&lt;TGameObject, TModel, TTemplate&gt;"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="instanceResolver">The instance resolver.</param>
        /// <param name="initializeModel">The delegate that can be used to initialize the model instance
        /// when it is created.</param>
        /// <param name="initializeTemplate">The delegate that is passed to the base <see cref="GameObjectInstanceFactory&lt;TGameObject, TModel, TTemplate&gt;"/> constructor.
        /// See the constructor of the <see cref="GameObjectInstanceFactory&lt;TGameObject, TModel, TTemplate&gt;"/>
        /// for more details.</param>
        public ModelInstanceFactory(
            [NotNull] TTemplate template,
            [NotNull] IInstanceResolver instanceResolver,
            [CanBeNull] Action<TModel> initializeModel,
            [NotNull] Action<TTemplate, TModel> initializeTemplate)
        {
            // May be null; every creation path checks it before calling.
            this.initializeModelDelegate = initializeModel;
            this.gameObjectsFactory = new GameObjectInstanceFactory<TGameObject, TModel, TTemplate>(
                template,
                instanceResolver,
                initializeTemplate);
        }

        /// <summary>
        /// Adds the existing instance.
        /// </summary>
        /// <param name="instance">The instance.</param>
        public override void AddExistingInstance(TModel instance)
        {
            // The model is initialised before it is registered and before its game object is
            // ensured, so the template sees an initialised model.
            if (this.initializeModelDelegate != null)
            {
                initializeModelDelegate(instance);
            }

            base.AddExistingInstance(instance);
            this.gameObjectsFactory.EnsureInstance(instance);
        }

        /// <summary>
        /// Creates a new model and the associated game object instances.
        /// </summary>
        /// <returns>The new model instance.</returns>
        [NotNull]
        public TModel Create()
        {
            // GetInstance may hand back an existing instance; the delegate is used only when a new
            // model has to be made, so initialisation runs only for new models.
            var instance = this.GetInstance(
                () =>
                {
                    TModel result = new TModel();
                    if (this.initializeModelDelegate != null)
                    {
                        initializeModelDelegate(result);
                    }

                    return result;
                });
            // Runs for reused models too, so every returned model has its game object.
            this.gameObjectsFactory.EnsureInstance(instance);
            return instance;
        }

        /// <summary>
        /// Creates the instance of the game object connected with the given model.
        /// </summary>
        /// <param name="model">The instance of the game model.</param>
        /// <returns>The instance of the game object connected with the given model.</returns>
        /// <remarks>
        /// There is the instance of the game object connected with the given model. So no new game object will
        /// be created.
        ///</remarks>
        [NotNull]
        public TemplatedGameObject CreateGameObject([NotNull] TModel model)
        {
            return this.gameObjectsFactory.Create(model);
        }

        /// <summary>
        /// Creates the given amount of model instances together with the associated game objects.
        /// </summary>
        /// <param name="count">The amount of instances to create.</param>
        internal void CreateInstances(int count)
        {
            // A count of zero or less creates nothing.
            for (int i = 0; i < count; i++)
            {
                // Captured by the lambda so the created model can be passed to the game object
                // factory after CreateInstance returns.
                TModel instance = default(TModel);
                base.CreateInstance(
                    () =>
                    {
                        instance = new TModel();
                        if (this.initializeModelDelegate != null)
                        {
                            initializeModelDelegate(instance);
                        }

                        return instance;
                    });
                this.gameObjectsFactory.EnsureInstance(instance);
            }
        }

        /// <summary>
        /// Disposes the unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Managed objects are released only on an explicit dispose, not from a finaliser.
            if (!disposing)
            {
                return;
            }

            this.gameObjectsFactory.Dispose();
        }
        #endregion
    }
}
