/*
 * Defines the common state of drawable sprites: color, layer depth, layer id, position, rotation,
 * scale and an optional clip region are dependency properties registered on Sprite, while Effects
 * and Origin are plain fields. The constructor fetches each property's per-instance value object
 * once. Changes to Position or Scale are routed to InvalidateMeasure, which derived sprites can
 * override. When a render command executes, the sprite adds itself to the queue of the object
 * returned by GetOwner. Subclasses supply Draw to issue the SpriteBatch call and GetNativeFont to
 * expose their font resource.
 */
using System.Diagnostics.CodeAnalysis;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Bindings;

namespace CYVEREX.Framework.Render
{
   [UsedImplicitly(ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.WithMembers)]
   public abstract class Sprite : Drawable
   {
      /// <summary>
      /// The metadata gets a comparison that uses the lifted == on Rectangle?, so two values count
      /// as equal when both are null or both hold equal rectangles.
      /// </summary>
      [UsedImplicitly]
      [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "As designed.")]
      public static readonly DependencyProperty<Rectangle?> ClipRegionProperty = DependencyProperty.Register(
         "ClipRegion",
         typeof(Sprite),
         new PropertyMetadata<Rectangle?>(
            (a, b) => a == b));

      /// <summary>
      /// The default comes from a factory returning Color.White, so a sprite draws untinted until
      /// Color is set.
      /// </summary>
      public static readonly DependencyProperty<Color> ColorProperty = DependencyProperty.Register(
         "Color",
         typeof(Sprite),
         () => Color.White);

      /// <summary>
      /// Registered without a default factory, as are LayerId, Position and Rotation.
      /// </summary>
      public static readonly DependencyProperty<float> LayerDepthProperty = DependencyProperty.Register<float>(
         "LayerDepth",
         typeof(Sprite));

      public static readonly DependencyProperty<object> LayerIdProperty = DependencyProperty.Register<object>(
         "LayerId",
         typeof(Sprite));

      public static readonly DependencyProperty<Vector2> PositionProperty = DependencyProperty.Register<Vector2>(
         "Position",
         typeof(Sprite));

      public static readonly DependencyProperty<float> RotationProperty = DependencyProperty.Register<float>(
         "Rotation",
         typeof(Sprite));

      /// <summary>
      /// The default is Vector2.One, so a new sprite draws at its unscaled size.
      /// </summary>
      public static readonly DependencyProperty<Vector2> ScaleProperty = DependencyProperty.Register(
         "Scale",
         typeof(Sprite),
         () => Vector2.One);

      private readonly DependencyPropertyValue<Rectangle?> clipRegionValue;
      private readonly DependencyPropertyValue<Color> colorValue;
      private readonly DependencyPropertyValue<float> layerDepthValue;
      private readonly DependencyPropertyValue<object> layerIdValue;
      private readonly DependencyPropertyValue<Vector2> positionValue;
      private readonly DependencyPropertyValue<float> rotationValue;

      private readonly DependencyPropertyValue<Vector2> scaleValue;
      /// <summary>
      /// Nullable so that "not set" differs from SpriteEffects.None; TextSprite.Draw maps null to
      /// None.
      /// </summary>
      private SpriteEffects? effects;
      /// <summary>
      /// Origin is a plain field, so unlike the dependency properties, setting it raises no change
      /// callback.
      /// </summary>
      private Vector2 origin;

      internal abstract object GetNativeFont();

      public abstract void Draw(
         [NotNull] SpriteBatch spriteBatch);

      internal Sprite(
         [NotNull] ViewState viewState,
         [NotNull] GraphicsDeviceHandle deviceHandle)
         : base(viewState, deviceHandle)
      {
         // Each value object is fetched once here and reused by every property accessor below.
         this.colorValue = this.GetDependencyPropertyValue(Sprite.ColorProperty);
         this.layerDepthValue = this.GetDependencyPropertyValue(Sprite.LayerDepthProperty);
         this.layerIdValue = this.GetDependencyPropertyValue(Sprite.LayerIdProperty);
         this.positionValue = this.GetDependencyPropertyValue(Sprite.PositionProperty);
         this.rotationValue = this.GetDependencyPropertyValue(Sprite.RotationProperty);
         this.scaleValue = this.GetDependencyPropertyValue(Sprite.ScaleProperty);
         this.clipRegionValue = this.GetDependencyPropertyValue(Sprite.ClipRegionProperty);
         // Callbacks are added after all value objects exist. Position and Scale changes trigger
         // InvalidateMeasure, while Color, Rotation, LayerDepth, LayerId and ClipRegion changes do
         // not.
         this.scaleValue.AddValueChangedCallback(this.OnScaleChanged);
         this.positionValue.AddValueChangedCallback(this.OnPositionChanged);
      }

      [CanBeNull]
      public Rectangle? ClipRegion
      {
         get => this.clipRegionValue.Value;
         set => this.clipRegionValue.Value = value;
      }

      public Color Color
      {
         get => this.colorValue.Value;
         set => this.colorValue.Value = value;
      }

      public SpriteEffects? Effects
      {
         get => this.effects;
         // The hook runs on every assignment, including one that stores the value already held.
         set
         {
            this.effects = value;
            this.OnSpriteEffectsChanged();
         }
      }

      public float LayerDepth
      {
         get =>
            this.layerDepthValue.Value;
         set => this.layerDepthValue.Value = value;
      }

      [CanBeNull]
      public object LayerId
      {
         get => this.layerIdValue.Value;
         set => this.layerIdValue.Value = value;
      }

      public Vector2 Origin
      {
         get => this.origin;
         set => this.origin = value;
      }

      public Vector2 Position
      {
         get => this.positionValue.Value;
         set => this.positionValue.Value = value;
      }

      public float Rotation
      {
         get => this.rotationValue.Value;
         set => this.rotationValue.Value = value;
      }

      public Vector2 Scale
      {
         get => this.scaleValue.Value;
         set => this.scaleValue.Value = value;
      }

      /// <summary>
      /// Does nothing here; overrides are called on every Position and Scale change.
      /// </summary>
      protected virtual void InvalidateMeasure()
      {
      }

      protected virtual void OnSpriteEffectsChanged()
      {
      }

      /// <summary>
      /// Rendering is deferred: the sprite only adds itself to GetOwner()'s queue here, and
      /// gameTime is not used.
      /// </summary>
      protected override void RenderCommandExecuted(
         GameTime gameTime)
      {
         this.GetOwner().QueueSprite(this);
      }

      /// <summary>
      /// Both arguments are ignored; only the fact that a change happened matters.
      /// </summary>
      private void OnPositionChanged(Vector2 sender, Vector2 args) =>
         this.InvalidateMeasure();

      private void OnScaleChanged(Vector2 sender, Vector2 args) =>
         this.InvalidateMeasure();
   }
}
