namespace Dalvetra.FarmFrenzy2.Gameplay
{
    using System;

    using CSLib.Net.Annotations;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using CYVEREX.Framework.Bindings;

    /// <summary>
    /// The arrow that points at whatever just failed (no money, a full storehouse, an empty well).
    /// Show places it and makes it visible; Update hides it again after ShowTime.
    /// </summary>
    public sealed class FailArrowModel : DependencyObject
    {
        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> PositionProperty =
            DependencyProperty.Register<Vector2>("Position", typeof(FailArrowModel));

        [UsedImplicitly]
        public static readonly DependencyProperty<SpriteEffects> EffectsProperty =
            DependencyProperty.Register<SpriteEffects>(
                "Effects", typeof(FailArrowModel), new PropertyMetadata<SpriteEffects>(() => SpriteEffects.None, (e, v) => e == v));

        [UsedImplicitly]
        public static readonly DependencyProperty<bool> IsVisibleProperty =
            DependencyProperty.Register<bool>("IsVisible", typeof(FailArrowModel), () => false);

        /// <summary>
        /// How long the arrow stays up after it is shown.
        /// </summary>
        public static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(2);

        private readonly DependencyPropertyValue<Vector2> position;
        private readonly DependencyPropertyValue<SpriteEffects> effects;
        private readonly DependencyPropertyValue<bool> isVisible;

        private TimeSpan remainingTime;

        public FailArrowModel()
        {
            this.position = GetDependencyPropertyValue<Vector2>(PositionProperty);
            this.effects = GetDependencyPropertyValue<SpriteEffects>(EffectsProperty);
            this.isVisible = GetDependencyPropertyValue<bool>(IsVisibleProperty);
        }

        public Vector2 Position
        {
            get { return this.position.Value; }
        }

        public SpriteEffects Effects
        {
            get { return this.effects.Value; }
        }

        public bool IsVisible
        {
            get { return this.isVisible.Value; }
        }

        /// <summary>
        /// Points the arrow at the position, turned by the effects, for ShowTime.
        /// </summary>
        public void Show(Vector2 target, SpriteEffects spriteEffects)
        {
            this.position.Value = target;
            this.effects.Value = spriteEffects;
            this.isVisible.Value = true;
            this.remainingTime = ShowTime;
        }

        public void Update([NotNull] GameTime gameTime)
        {
            if (!IsVisible)
            {
                return;
            }

            this.remainingTime -= gameTime.ElapsedGameTime;
            if (this.remainingTime <= TimeSpan.Zero)
            {
                this.isVisible.Value = false;
            }
        }
    }
}
