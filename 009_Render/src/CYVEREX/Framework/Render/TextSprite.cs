/*
 * Draws a string held in an ObservableStringBuilder with a sprite font, keeping the Size property
 * equal to the font's measurement of that text. It listens both for the Text property being
 * replaced and for the current builder's content changing, and remeasures in either case. On
 * replacement, the content handler moves from the old builder to the new one. On disposal the
 * sprite disposes its font, and it disposes its text builder only while it still holds the default
 * builder it started with.
 */
using System;
using System.Text;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Render.Assets;
using SpriteFont = CYVEREX.Framework.Render.Assets.SpriteFont;

namespace CYVEREX.Framework.Render
{
   public sealed class TextSprite : Sprite
   {
      /// <summary>
      /// Size stays zero until the text first changes, because the constructor does not measure the
      /// initial text.
      /// </summary>
      public static readonly DependencyProperty<Vector2> SizeProperty = DependencyProperty.Register<Vector2>(
         "Size",
         typeof(TextSprite),
         () => Vector2.Zero);

      /// <summary>
      /// The default comes from a factory that creates a new ObservableStringBuilder, which the
      /// constructor treats as owned.
      /// </summary>
      public static readonly DependencyProperty<ObservableStringBuilder> TextProperty = DependencyProperty.Register<ObservableStringBuilder>(
         "Text",
         typeof(TextSprite),
         () => new ObservableStringBuilder());

      private bool disposed;
      private DependencyPropertyValue<Vector2> sizeValue;

      private DependencyPropertyValue<ObservableStringBuilder> textValue;
      private SpriteFont font;

      internal TextSprite(
         [NotNull] ViewState viewState,
         [NotNull] GraphicsDeviceHandle deviceHandle,
         [NotNull] SpriteFont font)
         : base(
            viewState,
            deviceHandle)
      {
         // At this point the text is the property's default builder, not one passed in by a
         // caller, so the sprite owns it.
         this.ownsText = true;

         this.textValue = this.GetDependencyPropertyValue(TextSprite.TextProperty);
         this.sizeValue = this.GetDependencyPropertyValue(TextSprite.SizeProperty);
         this.textValue.AddValueChangedCallback(this.OnTextChanged);
         // Subscribing to the builder itself catches in-place edits, which do not change the Text
         // property's value.
         this.textValue.Value.Changed += this.OnTextContentChanged;
         this.SetFont(font);
      }

      /// <summary>
      /// Cleared for good once Text is replaced; from then on this sprite disposes no builder, old
      /// or new.
      /// </summary>
      private bool ownsText;

      public SpriteFont Font => this.font;
      private void SetFont(
         SpriteFont value)
      {
         this.font = value;
      }

      public Vector2 Size
      {
         get => this.sizeValue.Value;
         set => this.sizeValue.Value = value;
      }

      [NotNull]
      public ObservableStringBuilder Text
      {
         get => this.textValue.Value;
         set
         {
            // The check runs before the property is assigned, so this setter never hands
            // OnTextChanged a null builder.
            Validate.ArgumentNotNull(value, nameof(value));
            this.textValue.Value = value;
         }
      }

      internal override object GetNativeFont()
      {
         return this.Font.GetResource();
      }

      public override void Draw(
         [NotNull] SpriteBatch spriteBatch)
      {
         // Font.GetResource supplies the native font, and a null Effects is drawn as
         // SpriteEffects.None.
         spriteBatch.DrawString(
            this.Font.GetResource(),
            (StringBuilder) this.Text,
            this.Position,
            this.Color,
            this.Rotation,
            this.Origin,
            this.Scale,
            this.Effects ?? SpriteEffects.None,
            this.LayerDepth);
      }

      protected override void OnDisposed(
         bool disposing)
      {
         // Cleanup happens once and only on the disposing path, while base.OnDisposed is called in
         // every case.
         if (!this.disposed)
         {
            if (disposing)
            {
               // Unhooking first stops a builder that outlives the sprite from calling back into
               // it.
               if (this.textValue.Value != null)
               {
                  this.textValue.Value.Changed -= this.OnTextContentChanged;
                  if (this.ownsText)
                  {
                     this.textValue.Value.Dispose();
                  }
               }

               // The font passed to the constructor belongs to the sprite and is disposed with it.
               this.Font.Dispose();
               this.disposed = true;
            }
         }

         base.OnDisposed(disposing);
      }

      [NotNull]
      private void OnTextChanged(
         [NotNull] ObservableStringBuilder oldValue,
         [NotNull] ObservableStringBuilder newValue)
      {
         Validate.IsNotNull(newValue, nameof(newValue));
         this.ownsText = false;
         // The handler moves from the old builder to the new one before remeasuring, so edits to
         // the discarded builder no longer change Size.
         oldValue.Changed -= this.OnTextContentChanged;
         newValue.Changed += this.OnTextContentChanged;
         this.UpdateSize();
      }

      [NotNull]
      private void OnTextContentChanged(
         object sender,
         EventArgs e)
      {
         this.UpdateSize();
      }

      private void UpdateSize()
      {
         // Measures the whole current text with this sprite's font. Scale is not passed in, so
         // Size is the unscaled measurement.
         this.Size = this.Font.MeasureString((StringBuilder) this.textValue.Value);
      }
   }
}
