using System;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Serialization;
using CYVEREX.Framework.Templates;
using Microsoft.Xna.Framework;
using CSLib.Net.Annotations;

namespace Dalvetra.FarmFrenzy2.Gameplay.Level
{
    /// <summary>
    /// Represents a single piece of grass in the game.
    /// </summary>
    [Serializer("GrassSerializer")]
    public sealed class Grass : GameObjectModel
    {
        #region -- Static Public Members --

        /// <summary>
        /// Identifies the CurrentAmount dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<float> CurrentAmountProperty =
            DependencyProperty.Register<float>("CurrentAmount", typeof(Grass), () => DefaultGrassAmount);

        /// <summary>
        /// Identifies the Position dependency property.
        /// </summary>
        [UsedImplicitly]
        public static readonly DependencyProperty<Vector2> PositionProperty =
            DependencyProperty.Register<Vector2>("Position", typeof(Grass));

        #endregion


        #region -- Constructors --

        /// <summary>
        /// Initializes a new instance of the <see cref="Grass"/> class.
        /// </summary>
        public Grass()
            : base()
        {
            // The property values are cached once, so the getters and setters below avoid a lookup
            // on every access.
            _positionValue = GetDependencyPropertyValue(PositionProperty);

            _amountValue = GetDependencyPropertyValue(CurrentAmountProperty);
            // The callback runs on every change of the amount, including the change made during
            // restore.
            _amountValue.AddValueChangedCallback(OnCurrentAmountChanged);

            MaximumAmount = DefaultGrassAmount;
        }

        #endregion


        #region -- Public Events --

        /// <summary>
        /// Occurs when the grass is eaten.
        /// </summary>
        public event EventHandler Eaten;

        /// <summary>
        /// Occurs when the grass has grown.
        /// </summary>
        public event EventHandler Grown;

        #endregion


        #region -- Object members --

        /// <summary>
        /// Releases resources associated with this object.
        /// </summary>
        /// <param name="disposing">Value indicating whether managed or both managed and unmanaged resources should be disposed.</param>
        protected override void OnDisposed(bool disposing)
        {
            base.OnDisposed(disposing);

            if (!disposing)
            {
                return;
            }

            // Only Grown is cleared here. Eaten is cleared by ReleaseOnDispose, which is shared
            // with release.
            _grassSprite = null;
            Grown = null;
            
            ReleaseOnDispose();
        }

        /// <summary>
        /// Restores this object to its initial state.
        /// </summary>
        protected override void OnRestored()
        {
            MaximumAmount = DefaultGrassAmount;
            CurrentAmount = DefaultGrassAmount;
            // The sprite must already be set before a restore, because GetSprite is not checked
            // for null here.
            GetSprite().CurrentAnimationFrame = 0;
        }

        /// <summary>
        /// Releases resources associated with this object.
        /// </summary>
        protected override void OnReleased()
        {
            ReleaseOnDispose();
        }

        /// <summary>
        /// Releases events handlers used by this object
        /// </summary>
        private void ReleaseOnDispose()
        {
            Eaten = null;
        }

        #endregion
        

        #region -- Public Properties --

        /// <summary>
        /// Gets or sets the position of the grass.
        /// </summary>
        [Serializer("Vector2Serializer", SerializerNamespace = "YF.Framework.Serialization")]
        public Vector2 Position
        {
            get { return _positionValue.Value; }
            set { _positionValue.Value = value; }
        }

        /// <summary>
        /// Gets or sets the current amount of grass.
        /// </summary>
        public float CurrentAmount
        {
            get { return _amountValue.Value; }
            set { _amountValue.Value = value; }
        }

        /// <summary>
        /// Gets or sets the maximum amount of grass in this tile.
        /// </summary>
        public float MaximumAmount 
        {
            get { return _maximumAmount; }
            set 
            {
                _maximumAmount = value;
                // If MaximumAmount is 0, the ratio becomes infinity or NaN. The clamping in
                // UpdateGrassSprite then decides which frame is shown.
                UpdateTransitionRatio();
            }
        }

        #endregion


        #region -- Sprite Access --

        /// <summary>
        /// Gets the sprite that is used to show amount of grass.
        /// </summary>
        /// <returns>The grass image sprite.</returns>
        internal ImageSprite GetSprite()
        {
            return _grassSprite;
        }

        /// <summary>
        /// Sets the grass image sprite.
        /// </summary>
        /// <param name="value">The grass image sprite.</param>
        internal void SetSprite(ImageSprite value)
        {
            _grassSprite = value;
            // The frame count must be known before the ratio is worked out, so it is read before
            // the ratio is updated.
            _numberOfAnimationFrames = _grassSprite.CurrentState.AnimationFramesCount;
            UpdateTransitionRatio();
        }

        #endregion


        #region -- Internal Methods --

        /// <summary>
        /// Increases the maximum and current grass amount by the default amount.
        /// </summary>
        internal void Grow()
        {
            // The maximum is raised first, so the ratio is already up to date when the amount
            // change redraws the frame. For example, 120 becomes 240 and 240.
            MaximumAmount += DefaultGrassAmount;
            CurrentAmount += DefaultGrassAmount;

            PlayGrowAnimation();
        }

        /// <summary>
        /// Plays a planting or growing animation on the grass sprite.
        /// </summary>
        internal void PlayGrowAnimation()
        {
            _grassSprite.PlayAnimation();

            if (Grown != null)
            {
                Grown(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Applies the current grass amount.
        /// </summary>
        internal void RefreshFrame()
        {
            UpdateGrassSprite(CurrentAmount);
        }

        #endregion


        #region -- Private Methods --

        /// <summary>
        /// Handles the value changed callback.
        /// </summary>
        /// <param name="oldValue">Old value of the property.</param>
        /// <param name="newValue">New value of the property.</param>
        private void OnCurrentAmountChanged(float oldValue, float newValue)
        {
            // An amount above zero only changes the frame. Zero or below raises Eaten and leaves
            // the frame unchanged.
            if (newValue > 0)
            {
                if (GetSprite() != null)
                {
                    UpdateGrassSprite(newValue);
                }

                return;
            }

            if (Eaten != null)
            {
                Eaten(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates the grass sprite.
        /// </summary>
        /// <param name="currentAmount">The current grass amount.</param>
        private void UpdateGrassSprite(float currentAmount)
        {
            // For example, with 10 frames and a maximum of 120, the ratio is 10/120. An amount of
            // 60 gives frame 5, and an amount of 120 gives 10, which is clamped to 9.
            var index = (int)(currentAmount * _transitionRatio);

            if (index < 0)
            {
                index = 0;
            }

            if (index >= _numberOfAnimationFrames)
            {
                index = _numberOfAnimationFrames - 1;
            }

            _grassSprite.CurrentAnimationFrame = index;
        }

        /// <summary>
        /// Updates the transition ratio.
        /// </summary>
        private void UpdateTransitionRatio()
        {
            // Until SetSprite runs, the frame count is 0, so the ratio stays 0.
            _transitionRatio = _numberOfAnimationFrames / MaximumAmount;
        }

        #endregion


        #region -- Data --

        private const float DefaultGrassAmount = 120f;

        private readonly DependencyPropertyValue<float> _amountValue;
        private readonly DependencyPropertyValue<Vector2> _positionValue;

        private int _numberOfAnimationFrames;
        private float _transitionRatio;

        private float _maximumAmount;

        private ImageSprite _grassSprite;

        #endregion
    }
}
