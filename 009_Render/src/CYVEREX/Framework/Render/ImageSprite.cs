/*
 * Draws the current state of a sprite sheet either as a single quad or as a nine-grid of quads.
 * Draw takes the nine-grid path when the state has a non-empty NineGridRectangle; that path lays
 * out nine SpriteQuad pieces in OnMeasure and caches them in _layers until InvalidateMeasure sets
 * the dirty flag, which the sheet's CurrentStateChanged event triggers. The plain path builds one
 * quad per draw and trims it against ClipRegion when one is set. Both paths end in DrawCore, and
 * each render command advances the sheet's animation first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Render.Assets;

namespace CYVEREX.Framework.Render
{
    public sealed class ImageSprite : Sprite
    {
        internal ImageSprite([NotNull] ViewState viewState, [NotNull] GraphicsDeviceHandle graphicsDeviceHandle,
                             [NotNull] SpriteSheet spriteSheet) : base(viewState, graphicsDeviceHandle) {
            _spriteSheet = spriteSheet;
            _effects = _spriteSheet.GetCurrentState().Effects;

            _spriteSheet.CurrentStateChanged += (sender, args) => InvalidateMeasure();

            // Three columns of three quads each, indexed [column][row] and filled by OnMeasure.
            _layers = new SpriteQuad[3][];

            for (int x = 0; x < 3; x++) {
                _layers[x] = new SpriteQuad[3];
            }
        }

        private readonly SpriteSheet _spriteSheet;
        private readonly SpriteQuad[][] _layers;

        private SpriteEffects _effects;

        /// <summary>
        /// Starts true so that the first nine-grid draw measures before reading _layers.
        /// </summary>
        private bool _invalidated = true;

        private bool _isDisposed;

        private Rectangle? _sourceRectangle;

        public bool IsDisposed => _isDisposed;

        /// <summary>
        /// Valid values run from 0 to AnimationFramesCount - 1; with 8 frames, 7 is accepted and 8
        /// throws. After the index is set, the frame's source rectangle is recomputed so that the
        /// next draw shows the chosen frame.
        /// </summary>
        public int CurrentAnimationFrame
        {
            get => CurrentState.GetFrameIndex();
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), MessageStrings.OutOfRangePropertyValue);
                }

                if (value >= CurrentState.AnimationFramesCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), MessageStrings.OutOfRangePropertyValue);
                }

                CurrentState.SetFrameIndex(value);
                CurrentState.ComputeFrameRectangle();
            }
        }

        [NotNull]
        public SpriteState CurrentState
        {
            get => _spriteSheet.GetCurrentState();
            set
            {
                // Reassigning the same state returns early, so effects are recomputed only on a
                // real change; layout invalidation comes from the CurrentStateChanged subscription
                // made in the constructor.
                if (_spriteSheet.GetCurrentState() == value)
                {
                    return;
                }

                _spriteSheet.SetCurrentState(value);
                OnSpriteEffectsChanged();
            }
        }

        [NotNull]
        public string CurrentStateName
        {
            get => _spriteSheet.GetCurrentState().Name;
            set
            {
                if (CurrentStateName == value)
                {
                    return;
                }

                Validate.IsNotNullOrWhiteSpace(value, nameof(value));

                // SingleOrDefault throws InvalidOperationException if two states share the name,
                // and a missing name fails the following validation with the name in the message.
                SpriteState spriteState = States.SingleOrDefault(x => x.Name == value);
                Validate.IsNotNull(spriteState, MessageStrings.NullReferenceNotSupported, value);

                CurrentState = spriteState;
            }
        }

        [NotNull]
        public string DefaultStateName => _spriteSheet.DefaultStateName;

        public Rectangle? SourceRectangle
        {
            get => _sourceRectangle;
            set => _sourceRectangle = value;
        }

        [NotNull]
        public ReadOnlyCollection<SpriteState> States => _spriteSheet.GetStates();

        internal override object GetNativeFont()
        {
            return _spriteSheet.GetTexture().GetTexture2D();
        }

        public override void Draw([NotNull] SpriteBatch spriteBatch) {
            if (CurrentState.NineGridRectangle.IsEmpty == false)
            {
                DrawWithNineGridLayout(spriteBatch);
                return;
            }

            DrawNormally(spriteBatch);
        }

        /// <summary>
        /// Each animation control method does nothing when the current state is not animated, so
        /// callers need not check IsAnimated first.
        /// </summary>
        public void PauseAnimation() {
            if (CurrentState.IsAnimated == false)
            {
                return;
            }

            CurrentState.Pause();
        }

        public void PlayAnimation() {
            if (CurrentState.IsAnimated == false)
            {
                return;
            }

            CurrentState.PlayFromData();
        }

        public void PlayAnimation(bool looped) {
            if (CurrentState.IsAnimated == false)
            {
                return;
            }

            CurrentState.PlayWithLoop(looped);
        }

        public void PlayAnimation(bool looped, float speed) {
            if (CurrentState.IsAnimated == false)
            {
                return;
            }

            CurrentState.Play(looped, speed);
        }

        public void StopAnimation() {
            if (CurrentState.IsAnimated == false)
            {
                return;
            }

            CurrentState.Stop();
        }

        protected override void OnSpriteEffectsChanged()
        {
            // A sprite-level Effects value overrides the state's own effects; null falls back to
            // the current state's value.
            _effects = Effects ?? CurrentState.Effects;
        }

        protected override void RenderCommandExecuted(GameTime gameTime) {
            // The sheet is advanced before the base call, so anything the base does on this frame
            // sees the updated animation frame.
            _spriteSheet.Update(gameTime);
            base.RenderCommandExecuted(gameTime);
        }

        /// <summary>
        /// Base disposal always runs; the sheet is disposed only on an explicit dispose and only
        /// the first time, guarded by _isDisposed.
        /// </summary>
        protected override void OnDisposed(bool disposing) {
            base.OnDisposed(disposing);

            if (disposing == false)
                return;

            if (IsDisposed)
                return;

            _isDisposed = true;

            _spriteSheet.Dispose();
        }

        protected override void InvalidateMeasure()
        {
            _invalidated = true;
        }

        /// <summary>
        /// Trims the source rectangle and origin so that the on-screen rectangle, Position minus
        /// origin with the unscaled source size, stays inside ClipRegion, and returns false when
        /// nothing would be visible. For example, with Position (5,0), origin (0,0), bounds
        /// (0,0,20,20) and clip (10,0,100,100), the sprite sticks out 5 pixels on the left, so
        /// bounds become (5,0,15,20) and origin.X becomes -5, which keeps the visible part drawn at
        /// x = 10.
        /// </summary>
        private bool AdjustForBounds(ref Rectangle bounds, ref Vector2 origin) {
            Rectangle spriteBounds = new Rectangle((int) (Position.X - origin.X), (int) (Position.Y - origin.Y),
                                                   bounds.Width, bounds.Height);

            Rectangle clipRegion = ClipRegion.GetValueOrDefault();
            if (clipRegion.Contains(spriteBounds) || clipRegion == spriteBounds)
            {
                return true;
            }

            if (clipRegion.Intersects(spriteBounds) == false)
            {
                return false;
            }

            // Left
            int moveAmount = 0;
            if (spriteBounds.X < clipRegion.X)
            {
                moveAmount = clipRegion.X - spriteBounds.X;
            }
            // A trim as wide or as tall as the sprite leaves nothing to draw, so each side's check
            // returns false early.
            if (moveAmount >= spriteBounds.Width)
                return false;

            // Top
            int yMoveAmount = 0;
            if (spriteBounds.Y < clipRegion.Y)
            {
                yMoveAmount = clipRegion.Y - spriteBounds.Y;
            }
            if (yMoveAmount >= spriteBounds.Height)
                return false;

            // Bottom
            int sideMoveY = 0;
            if (spriteBounds.Bottom > clipRegion.Bottom)
            {
                sideMoveY = spriteBounds.Bottom - clipRegion.Bottom;
            }
            if (sideMoveY >= spriteBounds.Height)
                return false;

            // Right
            int moveAmountX2 = 0;
            if (spriteBounds.Right > clipRegion.Right)
            {
                moveAmountX2 = spriteBounds.Right - clipRegion.Right;
            }
            if (moveAmountX2 >= spriteBounds.Width)
                return false;

            // Left and top trims shift the source start and move the origin by the same amount, so
            // the remaining pixels keep their screen position; right and bottom trims only shorten
            // the size.
            if (moveAmount > 0)
            {
                bounds.X += moveAmount;
                bounds.Width -= moveAmount;
                origin.X -= moveAmount;
            }

            if (yMoveAmount > 0)
            {
                bounds.Y += yMoveAmount;
                bounds.Height -= yMoveAmount;
                origin.Y -= yMoveAmount;
            }

            if (moveAmountX2 > 0)
            {
                bounds.Width -= moveAmountX2;
            }

            if (sideMoveY > 0)
            {
                bounds.Height -= sideMoveY;
            }

            return true;
        }

        [NotNull]
        private void DrawNormally(SpriteBatch spriteBatch) {
            SpriteState spriteState = _spriteSheet.GetCurrentState();
            Vector2 origin = spriteState.Origin;
            Rectangle bounds = spriteState.GetSourceRectangle();
            // The sprite's Scale multiplies the state's Scale component by component; for example,
            // (2,2) times (0.5,1) gives (1,2).
            Vector2 scale = Scale * spriteState.Scale;

            if (ClipRegion.HasValue)
            {
                if (AdjustForBounds(ref bounds, ref origin) == false)
                {
                    return;
                }
            }

            DrawCore(spriteBatch, new SpriteQuad(bounds, Position, origin, scale));
        }

        /// <summary>
        /// Splits the source rectangle at the nine-grid edges into three columns and three rows.
        /// The outer strips keep scale 1 along their thin axis, while the middle strip is stretched
        /// so that the total matches the frame size times both scales. For example, a 30x30 frame
        /// with source (0,0,30,30), nine-grid (10,10,10,10) and overall scale 2 gives a target of
        /// 60, a middle scale of (60 - 20) / 10 = 4, and columns placed at 0, 10 and 50.
        /// </summary>
        private void OnMeasure() {
            Vector2 scale = Scale;
            Vector2 position = Position;
            SpriteState spriteState = _spriteSheet.GetCurrentState();
            Vector2 origin = spriteState.Origin;
            Rectangle sourceRectangle = spriteState.GetSourceRectangle();
            Rectangle nineGridRectangle = spriteState.NineGridRectangle;
            // The nine-grid rectangle is treated as relative to the frame, so it is moved by the
            // source offset before its edges are lined up with the source edges.
            nineGridRectangle.Offset(sourceRectangle.X, sourceRectangle.Y);

            Vector2 normalDestSize = scale * spriteState.Scale *
                                     new Vector2(spriteState.FrameWidth, spriteState.FrameHeight);
            Vector2 normalToNineGridSizes = normalDestSize -
                                            new Vector2(sourceRectangle.Width - nineGridRectangle.Width,
                                                        sourceRectangle.Height - nineGridRectangle.Height);
            Vector2 nineGridScale = normalToNineGridSizes / new Vector2(nineGridRectangle.Width, nineGridRectangle.Height);

            int[] x = {sourceRectangle.Left, nineGridRectangle.Left, nineGridRectangle.Right, sourceRectangle.Right};
            int[] y = {sourceRectangle.Top, nineGridRectangle.Top, nineGridRectangle.Bottom, sourceRectangle.Bottom};
            Vector2[] scales = {Vector2.One, nineGridScale, Vector2.One};

            float xAccumulated = 0;
            for (int i = 0; i < 3; i++)
            {
                float yAccumulated = 0;

                int layerWidth = x[i + 1] - x[i];

                for (int j = 0; j < 3; j++)
                {
                    int layerHeight = y[j + 1] - y[j];

                    Rectangle layerRect = new Rectangle(x[i], y[j], layerWidth, layerHeight);
                    float xScale = scales[i].X;
                    float yScale = scales[j].Y;
                    Vector2 layerScale = new Vector2(xScale, yScale);
                    // Positions accumulate scaled widths and heights, so each piece starts on
                    // screen where the previous one ended.
                    Vector2 layerPosition = position + new Vector2(xAccumulated, yAccumulated);

                    _layers[i][j] = new SpriteQuad(layerRect, layerPosition, origin, layerScale);
                    yAccumulated += layerHeight * scales[j].Y;
                }

                xAccumulated += layerWidth * scales[i].X;
            }

            _invalidated = false;
        }

        [NotNull]
        private void DrawWithNineGridLayout(SpriteBatch spriteBatch) {
            // Re-measures only when flagged; otherwise the quads cached by the last measure are
            // drawn again.
            if (_invalidated)
            {
                OnMeasure();
            }

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    DrawCore(spriteBatch, _layers[i][j]);
                }
            }
        }

        /// <summary>
        /// Every quad uses the sheet's texture and the sprite's shared Color, Rotation, LayerDepth
        /// and resolved _effects; only source, destination, origin and scale vary per quad.
        /// </summary>
        private void DrawCore(SpriteBatch spriteBatch, SpriteQuad layer) {
            spriteBatch.Draw(_spriteSheet.GetTexture().GetTexture2D(), layer.GetDestination(), layer.GetSource(), Color, Rotation, layer.GetOrigin(), layer.GetScale(),
                             _effects, LayerDepth);
        }
    }
}
