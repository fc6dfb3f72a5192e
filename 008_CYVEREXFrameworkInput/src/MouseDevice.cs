using System;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input
{
    /// <summary>
    /// A mouse device.
    /// </summary>
    public sealed class MouseDevice : InputDevice
    {
        [NotNull]
        private readonly MouseCursorState _cursorState;

        [NotNull]
        private readonly MouseKeysState _keysState;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseDevice"/> class.
        /// </summary>
        /// <param name="playerIndex">
        /// The player index.
        /// </param>
        /// <param name="gameWindow">
        /// The game window.
        /// </param>
        public MouseDevice(PlayerIndex playerIndex, [NotNull] GameWindow gameWindow) : base("Mouse", playerIndex)
        {
            // Validated before any state is built, since the cursor state depends on the window.
            CSLib.Net.Diagnostics.Validate.ArgumentNotNull(gameWindow, nameof(gameWindow));

            _keysState = new MouseKeysState(this);

            // Set before the cursor state is built, so KeysState is available from construction
            // on.
            SetKeysState(_keysState);

            _cursorState = new MouseCursorState(this, gameWindow);

            // The cursor state is kept in a field as well, because key and drag monitors also need
            // it.
            AddAxisState(InputAxis.MousePosition, _cursorState);
            // Each id may be added once; a second device instance gets its own dictionary.
            AddAxisState(InputAxis.MouseScrollWheel, new MouseScrollState(this));
        }

        /// <summary>
        /// Gets the current mouse state.
        /// </summary>
        public MouseState CurrentState { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the mouse device is connected.
        /// </summary>
        public override bool IsConnected => true;

        /// <summary>
        /// Gets or sets a value indicating whether the mouse device should be locked to the window.
        /// </summary>
        public bool LockCursorToWindow
        {
            // Both cursor options live on the cursor state, so the device only forwards them.
            get { return _cursorState.LockCursorToWindow; }
            set { _cursorState.LockCursorToWindow = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the mouse cursor moves across the window borders.
        /// </summary>
        public bool StopOnWindowBorders
        {
            get { return _cursorState.StopOnWindowBorders; }
            set { _cursorState.StopOnWindowBorders = value; }
        }

        /// <summary>
        /// Sets the cursor position.
        /// </summary>
        /// <param name="screenX">
        /// The screen x-coordinate.
        /// </param>
        /// <param name="screenY">
        /// The screen y-coordinate.
        /// </param>
        public static void SetCursorPosition(int screenX, int screenY)
        {
            // Static, so it moves the system cursor regardless of which device instance calls it.
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(screenX, screenY);
        }

        /// <summary>
        /// Creates a gesture monitor for the specified gesture.
        /// </summary>
        /// <param name="gesture">
        /// The input gesture.
        /// </param>
        /// <returns>
        /// An input gesture monitor.
        /// </returns>
        protected override InputGestureMonitor CreateGestureMonitor<TInputGesture>(TInputGesture gesture)
        {
            // Tested in order; a gesture matching more than one type gets the first monitor.
            if (gesture is MouseKeyGesture mouseKeyGesture)
            {
                return new MouseKeyGestureMonitor(mouseKeyGesture, _keysState, _cursorState);
            }
            
            if (gesture is MouseCursorGesture mousePositionGesture)
            {
                // Cursor gestures need no special monitor and use the generic axis monitor over
                // the cursor state.
                return new Vector2AxisGestureMonitor(mousePositionGesture, _cursorState);
            }
            
            if (gesture is MouseDragGesture mouseDragGesture)
            {
                return new MouseDragGestureMonitor(mouseDragGesture, _keysState, _cursorState);
            }

            // Gestures of other types throw NotSupportedException.
            throw new NotSupportedException("Gesture monitor not supported.");
        }

        /// <summary>
        /// Updates the state of the input device.
        /// </summary>
        protected override void UpdateState()
        {
            CurrentState = Microsoft.Xna.Framework.Input.Mouse.GetState();
        }
    }
}
