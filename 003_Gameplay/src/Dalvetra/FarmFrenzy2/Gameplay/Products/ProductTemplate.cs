/*
 * Builds the on-screen parts of a product from its Product model: a sprite from the product's own
 * sprite sheet, a shared shadow sprite, a sound emitter with the pick sound, and a state manager.
 * Each part is driven by bindings to the model's Position, IsVisible and State, so moving, hiding
 * or changing the state of the product updates the visuals without further calls. BuildGameObject
 * needs Model set beforehand, and it sets the model's size before building the shadow, which reads
 * that size. Objects added to the returned list are left for the caller to dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;

namespace Dalvetra.FarmFrenzy2.Gameplay.Products
{
    public sealed partial class ProductTemplate : GameObjectTemplate<TemplatedGameObject>
    {
        /// <summary>
        /// Backing field for Model; it is read throughout BuildGameObject, so it must be assigned
        /// before the template builds.
        /// </summary>
        private Product product;

        [NotNull]
        public Product Model
        {
            get => product;
            set => product = value;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
        protected override IEnumerable<IDisposable> BuildGameObject(TemplatedGameObject gameObject, IInstanceResolver instanceResolver)
        {
            // Collects the disposables created here, including those added by BuildShadowSprite,
            // and is handed back to the caller.
            List<IDisposable> result = new List<IDisposable>();

            var content = instanceResolver.Resolve<IContentService>();

            // Each product's sprite sheet comes from its own properties, unlike the shadow and
            // sound, which use fixed content paths.
            var spriteSheet = content.Load<SpriteSheet>(Model.GetProperties().SpriteSheetFileName);

            var productSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
            gameObject.Functionalities.Add(productSprite);
            result.Add(productSprite);
            productSprite.LayerId = SpriteLayerId.UI;

            // Layer depth follows the sprite's position through this converter, so the draw order
            // changes as the product moves.
            var layerDepthProvider = new PositionToLayerDepthConverter();
            layerDepthProvider.SetBinding(ValueConverterBase<Vector2, float>.InputValueProperty, productSprite, Sprite.PositionProperty);
            productSprite.SetBinding(Sprite.LayerDepthProperty, layerDepthProvider, ValueConverterBase<Vector2, float>.OutputValueProperty);

            // The scaled frame size is truncated to whole pixels; a 40x30 frame at scale 1.5 gives
            // 60x45.
            var frameSize = productSprite.CurrentState;
            int spriteSheetWidth = (int)(frameSize.FrameWidth * frameSize.Scale.X);
            int spriteSheetHeight = (int)(frameSize.FrameHeight * frameSize.Scale.Y);
            // Moves the sprite so Model.Position names the bottom centre of the scaled frame, as the
            // product's bounds take it. For 60x45 with origin (30, 45) the offset is (0, 0); with
            // origin (0, 0) the sprite goes up and left by (30, 45).
            Vector2 removeScaleAndOriginOffset = new Vector2(
                (spriteSheetWidth / 2f) - frameSize.Origin.X, (spriteSheetHeight) - frameSize.Origin.Y);

            // Must come before BuildShadowSprite, which reads this size to place the shadow.
            Model.SetSize(new Vector2(spriteSheetWidth, spriteSheetHeight));
            // The converter subtracts the offset from Model.Position on every change, so the
            // sprite stays aligned without manual updates.
            var productPositioner = new LambdaConverter<Vector2, Vector2>(
                coordinate => coordinate - removeScaleAndOriginOffset);
            productPositioner.SetBinding(ValueConverterBase<Vector2, Vector2>.InputValueProperty, Model, Product.PositionProperty);
            productSprite.SetBinding(Sprite.PositionProperty, productPositioner, ValueConverterBase<Vector2, Vector2>.OutputValueProperty);
            result.Add(productPositioner);

            productSprite.SetBinding(Drawable.VisibilityProperty, Model, Product.IsVisibleProperty);

            // Runs after the layer-depth and size setup, since the shadow binds to the product
            // sprite's depth and uses the model's size.
            BuildShadowSprite(gameObject, productSprite, content, instanceResolver, result);

            Model.SetSprite(productSprite);

            var soundEmitter = instanceResolver.Resolve<SoundEmitter>();
            gameObject.Functionalities.Add(soundEmitter);
            result.Add(soundEmitter);

            // A single non-looping pick sound, parented to the emitter so playback goes through
            // it.
            var sound = content.Load<Sound>("FarmObjects/Main/Sounds/pick");
            var soundEffect = new SoundEffect(sound);
            soundEffect.IsLooped = false;
            soundEmitter.Children.Add(soundEffect);
            result.Add(soundEffect);

            var stateManager = new StateManager<ProductState>();
            // On entering the Flying state (picked up), the pick sound plays through the emitter.
            stateManager.RegisterNewStateSequence(
                ProductState.Flying,
                new SoundPlayback(soundEmitter, soundEffect));

            // The manager's state follows Model.State, so setting the model to Flying is enough to
            // trigger the sound sequence.
            stateManager.SetBinding(StateManager<ProductState>.StateProperty, Model, Product.StateProperty);
            gameObject.Functionalities.Add(stateManager);

            return result;
        }

        /// <summary>
        /// Adds the shadow sprite to the same game object, binding its depth, position and
        /// visibility to the product, and appends everything it creates to the disposables
        /// collection.
        /// </summary>
        private void BuildShadowSprite(
            [NotNull] GameObject gameObject,
            [NotNull] DependencyObject productSprite,
            [NotNull] IContentService content,
            [NotNull] IInstanceResolver instanceResolver,
            [NotNull] ICollection<IDisposable> disposables)
        {
            var spriteSheet = content.Load<SpriteSheet>("FarmObjects/Main/FarmObjectShadow");
            var shadowSprite = instanceResolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);

            shadowSprite.LayerId = SpriteLayerId.UI;

            // Keeps the shadow's depth 0.001 below the product sprite's, so the two keep a fixed
            // order as the product's depth changes.
            var shadowLayerDepthProvider = new LambdaConverter<float, float>(distance => distance - 0.001f);
            shadowLayerDepthProvider.SetBinding(ValueConverterBase<float, float>.InputValueProperty, productSprite, Sprite.LayerDepthProperty);
            shadowSprite.SetBinding(Sprite.LayerDepthProperty, shadowLayerDepthProvider, ValueConverterBase<float, float>.OutputValueProperty);
            disposables.Add(shadowLayerDepthProvider);

            var frameSize = shadowSprite.CurrentState;
            // Unlike the product offset, this is added to Model.Position and uses the unscaled
            // shadow frame: a 40x20 shadow under a product 45 high gives (20, 42.5).
            Vector2 removeScaleAndOriginOffset = new Vector2(
                (frameSize.FrameWidth / 2f),
                (Model.GetSize().Y / 2f) + frameSize.FrameHeight);
            var productPositioner = new LambdaConverter<Vector2, Vector2>(
                coordinate => coordinate + removeScaleAndOriginOffset);
            productPositioner.SetBinding(ValueConverterBase<Vector2, Vector2>.InputValueProperty, Model, Product.PositionProperty);
            shadowSprite.SetBinding(Sprite.PositionProperty, productPositioner, ValueConverterBase<Vector2, Vector2>.OutputValueProperty);
            disposables.Add(productPositioner);

            // Combines the model's IsVisible and State into IsSpriteVisible, which then drives the
            // shadow's visibility.
            ProductBindings animationProvider = new ProductBindings();
            animationProvider.SetBinding(ProductBindings.IsVisibleProperty, Model, Product.IsVisibleProperty);
            animationProvider.SetBinding(ProductBindings.ProductStateProperty, Model, Product.StateProperty);
            shadowSprite.SetBinding(Drawable.VisibilityProperty, animationProvider, ProductBindings.IsSpriteVisibleProperty);

            disposables.Add(animationProvider);

            gameObject.Functionalities.Add(shadowSprite);
            disposables.Add(shadowSprite);
        }

        private sealed partial class ProductBindings : GameObject
        {
            /// <summary>
            /// State input, defaulting to default(ProductState) and bound to Product.StateProperty
            /// in BuildShadowSprite; the property name is taken from StringTable.
            /// </summary>
            [UsedImplicitly]
            public static readonly DependencyProperty<ProductState> ProductStateProperty = DependencyProperty.Register(
                StringTable.GetString(-144776277),
                typeof(ProductBindings),
                new PropertyMetadata<ProductState>(() => default(ProductState), (old, @new) => true));

            /// <summary>
            /// Defaults to false, so the shadow stays hidden until the visibility update sets it.
            /// </summary>
            [UsedImplicitly]
            public static readonly DependencyProperty<bool> IsSpriteVisibleProperty = DependencyProperty.Register(
                StringTable.GetString(-144776260),
                typeof(ProductBindings),
                () => false);

            /// <summary>
            /// Mirrors the model's IsVisible through a binding; defaults to false.
            /// </summary>
            [UsedImplicitly]
            public static readonly DependencyProperty<bool> IsVisibleProperty = DependencyProperty.Register(
                StringTable.GetString(-144776297),
                typeof(ProductBindings),
                () => false);

            private readonly DependencyPropertyValue<ProductState> state;
            private readonly DependencyPropertyValue<bool> isSpriteVisible;
            private readonly DependencyPropertyValue<bool> isVisible;

            /// <summary>
            /// Value holders are cached once; a change to either input reruns UpdateVisibility,
            /// while isSpriteVisible gets no callback because the shadow reads it.
            /// </summary>
            public ProductBindings()
            {
                isVisible = GetDependencyPropertyValue(IsVisibleProperty);
                state = GetDependencyPropertyValue(ProductStateProperty);
                isSpriteVisible = GetDependencyPropertyValue(IsSpriteVisibleProperty);

                isVisible.AddValueChangedCallback(UpdateVisibility);
                state.AddValueChangedCallback(UpdateVisibility);
            }
        }
    }
}
