using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
namespace CYVEREX.Framework.Audio
{
    /// <summary>
    /// Provides a component that enables the audio system.
    /// </summary>
    public sealed class AudioComponent : GameComponent
    {
        /// <summary>
        /// Initializes a new instance of the AudioComponent class.
        /// </summary>
        /// <param name="game">Required. The game this component is attached to.</param>
        /// <param name="instanceContainer">Required. The instance container to register services in.</param>
        public AudioComponent([NotNull] Game game, [NotNull] IInstanceContainer instanceContainer) : base(game)
        {
            // The component and the container share this one service, so properties set here
            // affect what resolvers get.
            audioService = new AudioService();
            // The service is registered as a single shared instance; the IAudioService
            // registration below resolves through it, so both names give the same object.
            instanceContainer.RegisterType(resolver => audioService, true);
            instanceContainer.RegisterType<IAudioService>(resolver => resolver.Resolve<AudioService>(), true);
            // SoundAssetFactory needs IContentManager to be registered in the container before the
            // first resolve.
            instanceContainer.RegisterType(resolver => new SoundAssetFactory(resolver.Resolve<IContentManager>()), true);
            // The named AssetFactory registration forwards to the concrete one, so both resolve to
            // the same factory instance.
            instanceContainer.RegisterType<AssetFactory>(resolver => resolver.Resolve<SoundAssetFactory>(), "SoundAssetFactory", true);
            // SoundEffect assets are built by loading a Sound through IContentService, so this
            // factory depends on the SoundAssetFactory being reachable through that service.
            instanceContainer.RegisterType(resolver => new SoundEffectAssetFactory(resolver.Resolve<IContentService>()), true);
            instanceContainer.RegisterType<AssetFactory>(resolver => resolver.Resolve<SoundEffectAssetFactory>(), "SoundEffectAssetFactory", true);
            // No singleton flag here, so each resolve yields a new emitter that shares the one
            // audio service.
            instanceContainer.RegisterType(resolver => new SoundEmitter(resolver.Resolve<AudioService>()));
        }
        /// <summary>
        /// Gets or sets the maximum number of sound instances.
        /// </summary>
        public int MaximumSoundInstancesCount
        {
            get { return audioService.MaximumSoundInstancesCount; }
            set { audioService.MaximumSoundInstancesCount = value; }
        }
        /// <summary>
        /// Gets or sets the maximum number of instances per sound.
        /// </summary>
        public int MaximumInstancesPerSound
        {
            get { return audioService.MaximumInstancesPerSound; }
            set { audioService.MaximumInstancesPerSound = value; }
        }
        /// <summary>
        /// Gets the sound effect categories.
        /// </summary>
        [NotNull]
        public SoundEffectCategoryCollection SoundEffectCategories
        {
            get { return audioService.SoundEffectCategories; }
        }
        /// <summary>
        /// Allows the component to update itself.
        /// </summary>
        /// <param name="gameTime">Required. The current time.</param>
        public override void Update([NotNull] GameTime gameTime)
        {
            // Game time is not passed on; the service updates once per component update.
            audioService.Update();
        }
        private readonly AudioService audioService;
    }
}
