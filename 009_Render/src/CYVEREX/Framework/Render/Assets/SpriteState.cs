using System;
using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CYVEREX.Framework.Render.Content;

namespace CYVEREX.Framework.Render.Assets
{
    /// <summary>
    /// Represents an animation state which belongs to a sprite sheet. 
    /// </summary>
    public sealed class SpriteState
    {
        private readonly int frameHeight;
        private readonly Rectangle frameSize;
        private readonly long oneFrameDuration;
        private readonly int oneFrameWidth;
        private readonly SpriteStateData spriteStateData;
        private int currentFrameIndex;
        private float speed;
        private long timeInMilliSeconds;
        private AnimationState animationState;
        private bool isLooped;
        private Rectangle sourceRectangle;

        /// <summary>
        /// Frame duration and frame size are computed once here. AnimationFramesCount,
        /// NumberOfFramesPerRow and NumberOfRows must all be non-zero.
        /// </summary>
        internal SpriteState([NotNull] SpriteStateData spriteStateData)
        {
            this.spriteStateData = spriteStateData;
            Speed = 1f;

            // Example: a 1.5 second duration over 10 frames gives 1500 / 10 = 150 ms per frame.
            // Integer division truncates any remainder.
            oneFrameDuration = Math.Max(1L, (long)(this.spriteStateData.AnimationDuration * 1000) /
                                            this.spriteStateData.AnimationFramesCount);

            // Example: a source rectangle 256 pixels wide with 4 frames per row gives frames 64
            // pixels wide.
            oneFrameWidth = this.spriteStateData.SourceRectangle.Width / this.spriteStateData.NumberOfFramesPerRow;
            frameHeight = this.spriteStateData.SourceRectangle.Height / this.spriteStateData.NumberOfRows;

            ComputeFrameRectangle();

            // Uses the absolute value of the origin as the rectangle position, so a negative
            // origin still gives a non-negative position.
            frameSize = new Rectangle((int)Math.Abs(this.spriteStateData.Origin.X),
                                      (int)Math.Abs(this.spriteStateData.Origin.Y),
                                      oneFrameWidth,
                                      frameHeight);
        }

        /// <summary>
        /// Gets the length of this state.
        /// </summary>
        public float AnimationDuration
        {
            get { return spriteStateData.AnimationDuration; }
        }

        /// <summary>
        /// Gets the end frame of this state.
        /// </summary>
        public int AnimationEndFrame
        {
            get { return spriteStateData.EndFrame; }
        }

        /// <summary>
        /// Gets the number of frames in this state.
        /// </summary>
        public int AnimationFramesCount
        {
            get { return spriteStateData.AnimationFramesCount; }
        }

        /// <summary>
        /// Gets the start frame of this state.
        /// </summary>
        public int AnimationStartFrame
        {
            get { return spriteStateData.StartFrame; }
        }

        /// <summary>
        /// Gets the playing state of this animation.
        /// </summary>
        public AnimationState AnimationState
        {
            get { return animationState; }
            private set { animationState = value; }
        }

        /// <summary>
        /// Gets the flip effects in this state.
        /// </summary>
        public SpriteEffects Effects
        {
            get { return spriteStateData.Effects; }
        }

        /// <summary>
        /// Gets the frame height of one frame in the texture.
        /// </summary>
        public int FrameHeight
        {
            get { return frameHeight; }
        }

        /// <summary>
        /// Gets the size of an individual frame within the texture.
        /// </summary>
        public Rectangle FrameRectangle
        {
            get { return frameSize; }
        }

        /// <summary>
        /// Gets the width of one frame in the texture.
        /// </summary>
        public int FrameWidth
        {
            get { return oneFrameWidth; }
        }

        /// <summary>
        /// Gets a value indicating whether this state has multiple frames and is animated.
        /// </summary>
        public bool IsAnimated
        {
            get { return spriteStateData.IsAnimated; }
        }

        /// <summary>
        /// Gets a value indicating whether this state is looped.
        /// </summary>
        public bool IsLooped
        {
            get { return isLooped; }
            private set { isLooped = value; }
        }

        /// <summary>
        /// Gets the name of this state.
        /// </summary>
        [NotNull]
        public string Name
        {
            get { return spriteStateData.Name; }
        }

        /// <summary>
        /// Gets the nine grid rectangle that defines the bounding nine grid rectangle of this state.
        /// </summary>
        public Rectangle NineGridRectangle
        {
            get { return spriteStateData.NineGridRectangle; }
        }

        /// <summary>
        /// Gets the origin of this state.
        /// </summary>
        public Vector2 Origin
        {
            get { return spriteStateData.Origin; }
        }

        /// <summary>
        /// Gets the scale of the texture for this state.
        /// </summary>
        public Vector2 Scale
        {
            get { return spriteStateData.Scale; }
        }

        /// <summary>
        /// Gets or sets the increment speed in frames per second for this state.
        /// </summary>
        public float Speed
        {
            get { return speed; }
            set
            {
                // Zero and negative speeds are rejected. Update scales elapsed time by Speed, so a
                // speed below zero would move time backwards.
                if (value <= 0f)
                {
                    throw new ArgumentException("The increment speed cannot be less or equal than zero (0).", "value");
                }
                speed = value;
            }
        }

        /// <summary>
        /// Returns the frame index.
        /// </summary>
        internal int GetFrameIndex()
        {
            return currentFrameIndex;
        }

        internal void SetFrameIndex(int value)
        {
            if (currentFrameIndex == value)
            {
                return;
            }

            currentFrameIndex = value;
        }

        internal Rectangle GetSourceRectangle()
        {
            return sourceRectangle;
        }

        private void SetSourceRectangle(Rectangle value)
        {
            sourceRectangle = value;
        }
        
        private int CurrentFrame
        {
            // The frame index is relative to the state's start frame. Example: StartFrame 8 with
            // index 2 gives sheet frame 10.
            get { return GetFrameIndex() + spriteStateData.StartFrame; }
        }

        /// <summary>
        /// Pausing drops any partly elapsed frame time, so playback resumes at the start of the
        /// current frame.
        /// </summary>
        internal void Pause()
        {
            SetAnimationState(AnimationState.Paused);
            timeInMilliSeconds = 0;
        }

        internal void PlayFromData()
        {
            Play(spriteStateData.IsLooped, 1f);
        }

        internal void PlayWithLoop(bool isLooped)
        {
            Play(isLooped, 1f);
        }

        internal void Play(bool isLooped, float speed)
        {
            SetIsLooped(isLooped);
            Speed = speed;
            SetAnimationState(AnimationState.Playing);
            // Play always restarts at the first frame of the state, but the source rectangle is
            // not recomputed until the next frame advance.
            SetFrameIndex(0);
        }

        internal void Stop()
        {
            SetAnimationState(AnimationState.Stopped);
            timeInMilliSeconds = 0;
            SetIsLooped(false);
        }

        /// <summary>
        /// Updates this sprite.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        [NotNull]
        internal void Update(GameTime gameTime)
        {
            if (AnimationState != AnimationState.Playing)
            {
                return;
            }

            // Elapsed time is scaled by Speed. Example: 16 ms at speed 2 adds 32 ms. The cast to
            // long drops any fraction of a millisecond.
            timeInMilliSeconds += (long)(gameTime.ElapsedGameTime.TotalMilliseconds * Speed);

            if (timeInMilliSeconds < oneFrameDuration)
            {
                return;
            }

            // Several frames can pass in one update. Example: 320 ms at 150 ms per frame advances
            // 2 frames and keeps 20 ms.
            int deltaFrames = (int)(timeInMilliSeconds / oneFrameDuration);
            timeInMilliSeconds %= oneFrameDuration;
            int nextFrame = GetFrameIndex() + deltaFrames;

            // Past the last frame, a looping animation wraps around and a non-looping one stops.
            if (nextFrame >= spriteStateData.AnimationFramesCount)
            {
                if (isLooped)
                {
                    // Example: with 10 frames, index 11 wraps to 1.
                    nextFrame %= spriteStateData.AnimationFramesCount;
                }
                else
                {
                    Stop();
                    // A finished non-looping animation stays on its last frame rather than
                    // returning to the first.
                    nextFrame = spriteStateData.AnimationFramesCount - 1;
                }
            }

            SetFrameIndex(nextFrame);
            ComputeFrameRectangle();
        }

        /// <summary>
        /// Finds the sheet frame's cell within the state's source rectangle and offsets it by that
        /// rectangle's position.
        /// </summary>
        internal void ComputeFrameRectangle()
        {
            int column;
            int row;

            // Horizontal layout fills rows first. Example: 4 frames per row, frame 6 lies in
            // column 2, row 1.
            if (spriteStateData.FrameLayout == SpriteFrameLayout.Horizontal)
            {
                column = CurrentFrame % spriteStateData.NumberOfFramesPerRow;
                row = CurrentFrame / spriteStateData.NumberOfFramesPerRow;
            }
            else
            {
                // Vertical layout fills columns first. Example: 3 rows, frame 7 lies in column 2,
                // row 1.
                column = CurrentFrame / spriteStateData.NumberOfRows;
                row = CurrentFrame % spriteStateData.NumberOfRows;
            }

            SetSourceRectangle(new Rectangle(
                oneFrameWidth * column + spriteStateData.SourceRectangle.X,
                frameHeight * row + spriteStateData.SourceRectangle.Y,
                oneFrameWidth,
                frameHeight));
        }

        private void SetAnimationState(AnimationState value)
        {
            AnimationState = value;
        }

        private void SetIsLooped(bool value)
        {
            isLooped = value;
        }
    }
}
