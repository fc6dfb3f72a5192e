/*
 * Hosts the scene manager as an XNA game component and publishes its services through the
 * injection container. The constructor registers IContentService and ISceneManager as the
 * instances it creates. Initialize then prepares content before starting the scene manager, and
 * each Update call forwards the game time to the scene manager.
 */
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;

namespace CYVEREX.Framework
{
    /// <summary>
    ///     Provides <see cref="ISceneManager"/> functionality.
    /// </summary>
    public sealed class SceneManagerComponent : DrawableGameComponent
    {
        private readonly DefaultContentService _contentService;
        private readonly SceneManager _sceneManager;

        public SceneManagerComponent(
            [NotNull] Game game,
            [NotNull] IInstanceContainer instanceContainer)
            : base(game)
        {
            // The content service is built from the container's IContentManager, so that must
            // already be registered when this component is constructed.
            _contentService = new DefaultContentService(
                instanceContainer.Resolve<IContentManager>(), instanceContainer);

            instanceContainer.RegisterType<IContentService>(r => _contentService, true);

            _sceneManager = new SceneManager();

            // Both registrations return the one instance held by this component, not a new one per
            // resolve.
            instanceContainer.RegisterType<ISceneManager>(r => _sceneManager);
        }

        public override void Initialize()
        {
            _contentService.Initialize();
            _sceneManager.Start();
        }

        public override void Update([NotNull] GameTime gameTime)
        {
            _sceneManager.Update(gameTime);
        }
    }
}
