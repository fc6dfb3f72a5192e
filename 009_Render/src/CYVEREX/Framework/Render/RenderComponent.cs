using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Render.Content;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.Render
{
    /// <summary>
    /// Manages the render system.
    /// </summary>
    public sealed partial class RenderComponent : DrawableGameComponent
    {
        [NotNull]
        private readonly GraphicsDeviceHandle graphicsDeviceHandle;

        [NotNull]
        private readonly RenderService renderService;

        [NotNull]
        private readonly ViewState viewState;

        private bool disposed;
        private GraphicsDeviceManager graphicsDeviceManager;

        /// <summary>        
        /// Initializes a new instance of the <see cref="RenderComponent"/> class.
        /// </summary>
        public RenderComponent([NotNull] Game game, [NotNull] IInstanceContainer instanceContainer)
            : base(game)
        {
            // The manager is created in the constructor, before any Initialize, so the
            // registrations below can capture it and the device handle can be built from it.
            SetGraphicsDeviceManager(new GraphicsDeviceManager(Game));
            // The same manager instance is registered under its concrete type and both device
            // interfaces, so every resolver gets one shared device owner.
            instanceContainer.RegisterType(resolver => GraphicsDeviceManager);
            instanceContainer.RegisterType<IGraphicsDeviceManager>(resolver => GraphicsDeviceManager);
            instanceContainer.RegisterType<IGraphicsDeviceService>(resolver => GraphicsDeviceManager);

            viewState = new ViewState();
            instanceContainer.RegisterType(resolver => viewState);

            graphicsDeviceHandle = new GraphicsDeviceHandle(GraphicsDeviceManager);
            instanceContainer.RegisterType(resolver => graphicsDeviceHandle);

            // The render service takes the manager, handle and view state created above, so these
            // three steps must stay ahead of it.
            renderService = new RenderService(GraphicsDeviceManager, graphicsDeviceHandle, viewState);
            instanceContainer.RegisterType<IRenderService>(resolver => renderService);

            RegisterAssetFactories(instanceContainer);
            RegisterAssetTypes(instanceContainer);
        }

        /// <summary>
        /// Gets the graphics device manager.
        /// </summary>
        /// <value>
        /// The graphics device manager.
        /// </value>
        [NotNull]
        public GraphicsDeviceManager GraphicsDeviceManager => graphicsDeviceManager;

        private void SetGraphicsDeviceManager(GraphicsDeviceManager value)
        {
            graphicsDeviceManager = value;
        }

        /// <summary>
        /// This is called when the component should draw itself.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Draw.</param>
        public override void Draw([NotNull] GameTime gameTime)
        {
            // The render service draws first, and base.Draw follows after the frame's passes have
            // been issued.
            renderService.DrawFrame(gameTime);
            base.Draw(gameTime);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Initialize is overridden without calling the base, so only the device handle setup
            // runs here.
            graphicsDeviceHandle.CreateSpriteBatch();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed on every call. The handle is released only once, and only on an
            // explicit dispose, never from a finalizer.
            base.Dispose(disposing);
            if (!disposing || disposed)
            {   
                return;
            }

            disposed = true;
            graphicsDeviceHandle.Dispose();
        }

        [NotNull]
        private static void RegisterAssetFactories(IInstanceContainer instanceContainer)
        {
            RegisterAssetFactory<TextureFactory>(instanceContainer, resolver => new TextureFactory(resolver.Resolve<IContentManager>()));
            // This factory resolves MaterialFactory, which is registered on the next line. That
            // works because resolution happens lazily inside the delegate.
            RegisterAssetFactory<ModelDataFactory>(instanceContainer, resolver => new ModelDataFactory(resolver.Resolve<IContentManager>(), resolver.Resolve<MaterialFactory>()));
            RegisterAssetFactory<MaterialFactory>(instanceContainer, resolver => new MaterialFactory(resolver.Resolve<IContentManager>(), resolver.Resolve<IGraphicsDeviceService>()));
            RegisterAssetFactory<SpriteFontFactory>(instanceContainer, resolver => new SpriteFontFactory(resolver.Resolve<IContentManager>()));
            RegisterAssetFactory<SpriteSheetFactory>(instanceContainer, resolver => new SpriteSheetFactory(resolver.Resolve<IContentManager>(), resolver.Resolve<IContentService>()));
        }

        [NotNull]
        private static void RegisterAssetFactory<TService>(IInstanceContainer instanceContainer, Func<IInstanceResolver, TService> factory)
            where TService : AssetFactory
        {
            // Each factory is registered under its own type and again under AssetFactory, keyed by
            // the type name, so the factories can be listed by name.
            instanceContainer.RegisterType(factory, true);
            // The keyed entry resolves the concrete registration rather than building a second
            // instance, so both lookups share whatever the first registration yields.
            instanceContainer.RegisterType<AssetFactory>(resolver => resolver.Resolve<TService>(), typeof(TService).Name, true);
        }

        [NotNull]
        private void RegisterAssetTypes([NotNull] IInstanceContainer instanceContainer)
        {
            var scope = new RegistrationScope();
            scope.Container = instanceContainer;
            scope.Owner = this;
            // Every asset type is built over the view state and device handle owned by this
            // component.
            instanceContainer.RegisterType(resolver => new Model(viewState, graphicsDeviceHandle));
            instanceContainer.RegisterType<SpriteSheet, SpriteSheetData>(scope.CreateSpriteSheet);
            instanceContainer.RegisterType<ImageSprite, SpriteSheet>((resolver, spriteSheet) => new ImageSprite(viewState, graphicsDeviceHandle, spriteSheet));
            // A bare texture is wrapped in a sprite sheet, so the texture route and the sheet
            // route both give the same sprite type.
            instanceContainer.RegisterType<ImageSprite, Assets.Texture>((resolver, texture) => new ImageSprite(viewState, graphicsDeviceHandle, SpriteSheet.CreateFromTexture(texture)));
            instanceContainer.RegisterType<TextSprite, Assets.SpriteFont>((resolver, spriteFont) => new TextSprite(viewState, graphicsDeviceHandle, spriteFont));
        }

        private sealed partial class RegistrationScope
        {
            public RenderComponent Owner;
            public IInstanceContainer Container;
        }
    }
}
