using System;

using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using CYVEREX.Framework.Input.Gestures;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CYVEREX.Framework.Input.States
{
    /// <summary>
    /// This class maintains the state of the mouse cursors location
    /// </summary>
    public sealed class MouseCursorState : AxisState<Vector2>
    {
        /// <summary>
        /// The mouse device used to acquire the state with
        /// </summary>
        private readonly MouseDevice mouseDevice;

        /// <summary>
        /// The game window used to determine the borders of the game
        /// </summary>
        private readonly GameWindow gameWindow;

        /// <summary>
        /// The cursors current location
        /// </summary>
        private Vector2 cursorLocation;

        /// <summary>
        /// The cursor location delta
        /// </summary>
        private Vector2 cursorDelta;

        /// <summary>
        /// The previous cursors location
        /// </summary>
        private Vector2 previousCursorLocation;

        /// <summary>
        /// Is the mouse locked to the game window
        /// </summary>
        private bool lockCursorToWindow;

        /// <summary>
        /// Stops the cursor at the game windows borders, or allows the cursor to look as if
        /// it is infinite, and warp at the boarders
        /// </summary>
        private bool stopOnWindowBorders;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseCursorState"/> class
        /// </summary>
        /// <param name="mouseDevice">The mouse device this axis state is to manage</param>
        /// <param name="gameWindow">The game window this cursor is moving within</param>
        internal MouseCursorState([NotNull] MouseDevice mouseDevice, [NotNull] GameWindow gameWindow)
        {
            Validate.ArgumentNotNull(mouseDevice, "mouseDevice");
            Validate.ArgumentNotNull(gameWindow, "gameWindow");

            this.mouseDevice = mouseDevice;
            this.gameWindow = gameWindow;

            // Both locations start at the device's reading so the first delta is zero rather than
            // the distance from the origin.
            this.cursorLocation = this.previousCursorLocation = new Vector2(
                this.mouseDevice.CurrentState.X, this.mouseDevice.CurrentState.Y);
        }

        /// <summary>
        /// Gets the mouse cursors delta value.
        /// </summary>
        public override Vector2 AxisDelta
        {
            get { return this.cursorDelta; }
        }

        /// <summary>
        /// Gets the current cursors location value.
        /// </summary>
        public override Vector2 CurrentValue
        {
            get { return this.cursorLocation; }
        }

        /// <summary>
        /// Gets or sets if the cursor should be locked to the game window, or free to move
        /// about the entire windows
        /// </summary>
        public bool LockCursorToWindow
        {
            get { return this.lockCursorToWindow; }
            set { this.lockCursorToWindow = value; }
        }

        /// <summary>
        /// Gets the previous cursors location value.
        /// </summary>
        public override Vector2 PreviousValue
        {
            get { return this.previousCursorLocation; }
        }

        /// <summary>
        /// Gets or sets if the cursor should stop at the window borders, or allow the
        /// cursor to move as if it were infinite. Roll at borders vs. Stop at borders.
        /// </summary>
        public bool StopOnWindowBorders
        {
            get { return this.stopOnWindowBorders; }
            set { this.stopOnWindowBorders = value; }
        }

        /// <summary>
        /// Determines if the state has changed from the previous state. Useful for
        /// determining if the cursor has moved locations.
        /// </summary>
        /// <returns>A value indicating if the state has changed</returns>
        public override bool HasChanged()
        {
            return this.cursorDelta.X != 0 || this.cursorDelta.Y != 0;
        }

        /// <summary>
        /// Updates the cursors state, and handles locking the cursor to the game window.
        /// </summary>
        /// <param name="gameTime">The game time used to determine update information</param>
        public override void UpdateState([NotNull] GameTime gameTime)
        {
            // The previous location must be captured before the new reading, since every delta
            // below is measured against it.
            this.previousCursorLocation = this.cursorLocation;

            this.cursorLocation = new Vector2(this.mouseDevice.CurrentState.X, this.mouseDevice.CurrentState.Y);

            // Setting the first location here so we don't get a large epsilon the very
            // first time the delta is evaluated
            if (gameTime.TotalGameTime.Ticks == 0)
            {
                this.previousCursorLocation = this.cursorLocation;
            }

            // The raw delta is taken before any clamping or wrapping, so the wrap branch can
            // rebuild a matching previous location from it.
            this.cursorDelta = this.cursorLocation - this.previousCursorLocation;

            // Should we lock to the window?
            if (this.lockCursorToWindow)
            {
                // Get the players game window bounds for accuracy
                Rectangle windowBounds = this.gameWindow.ClientBounds;
                // Client bounds are in screen coordinates, while the mouse state reads relative to
                // the window, so the origin is reset to zero for the containment test.
                windowBounds.X = 0;
                windowBounds.Y = 0;

                // The edge logic runs only once the cursor has left the window area, so movement
                // inside the window is never changed.
                bool utilizeScreenArea = !windowBounds.Contains((int)this.cursorLocation.X, (int)this.cursorLocation.Y);
                if (utilizeScreenArea)
                {
                    if (this.stopOnWindowBorders)
                    {
                        // Stop at window edge
                        if (this.cursorLocation.X < 0)
                        {
                            // Clamping pulls the cursor back to the edge, so a cursor 20 pixels
                            // past the right edge of an 800 wide window reads 800.
                            this.cursorLocation.X = 0;
                        }

                        if (this.cursorLocation.X > windowBounds.Width)
                        {
                            this.cursorLocation.X = windowBounds.Width;
                        }

                        if (this.cursorLocation.Y < 0)
                        {
                            this.cursorLocation.Y = 0;
                        }

                        if (this.cursorLocation.Y > windowBounds.Height)
                        {
                            this.cursorLocation.Y = windowBounds.Height;
                        }
                    }
                    else
                    {
                        // Wrap around window edge
                        if (this.cursorLocation.X < 0)
                        {
                            // Wrapping jumps to the opposite edge; a cursor at X = -5 in an 800
                            // wide window becomes 800, and one at 805 becomes 0.
                            this.cursorLocation.X = windowBounds.Width;
                        }

                        if (this.cursorLocation.X > windowBounds.Width)
                        {
                            this.cursorLocation.X = 0;
                        }

                        if (this.cursorLocation.Y < 0)
                        {
                            this.cursorLocation.Y = windowBounds.Height;
                        }

                        if (this.cursorLocation.Y > windowBounds.Height)
                        {
                            this.cursorLocation.Y = 0;
                        }

                        // The previous location is shifted by the wrap so the delta keeps the raw
                        // movement instead of a jump across the whole window; with a delta of -10
                        // and a wrap to 800, previous becomes 810.
                        this.previousCursorLocation = this.cursorLocation - this.cursorDelta;
                    }

                    // When clamped, previous is unchanged, so the delta shrinks to the movement
                    // that stayed inside the window.
                    this.cursorDelta = this.cursorLocation - this.previousCursorLocation;

                    // Reposition the mouse around
                    MouseDevice.SetCursorPosition(
                        (int)this.cursorLocation.X,
                        (int)this.cursorLocation.Y);
                }
            }
        }
    }
}
