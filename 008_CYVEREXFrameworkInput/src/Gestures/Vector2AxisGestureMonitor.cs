using CSLib.Net.Annotations;
using CSLib.Net.Diagnostics;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Input.States;

namespace CYVEREX.Framework.Input.Gestures
{
    /// <summary>
    /// A <see cref="Vector2AxisGesture"/> monitor.
    /// </summary>
    public class Vector2AxisGestureMonitor : InputGestureMonitor
    {
        [NotNull]
        private readonly AxisState<Vector2> _axisState;

        [NotNull]
        private readonly Vector2AxisGesture _axisGesture;

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector2AxisGestureMonitor"/> class.
        /// </summary>
        /// <param name="gesture">
        /// The axis gesture.
        /// </param>
        /// <param name="axisState">
        /// The axis state.
        /// </param>
        public Vector2AxisGestureMonitor([NotNull] Vector2AxisGesture gesture, [NotNull] AxisState<Vector2> axisState) : base(gesture)
        {
            Validate.ArgumentNotNull(gesture, nameof(gesture));
            Validate.ArgumentNotNull(axisState, nameof(axisState));

            _axisGesture = gesture;
            _axisState = axisState;
        }

        /// <summary>
        /// Updates the state of the <see cref="Vector2AxisGestureMonitor"/>.
        /// </summary>
        /// <param name="gameTime">
        /// Snapshot of the game's timing state.
        /// </param>
        /// <remarks>
        /// Updates the <see cref="InputGestureMonitor.IsExecuted"/> property.
        /// </remarks>
        public override void Update(GameTime gameTime)
        {
            // Screen coordinates grow downwards, so a negative Y delta counts as up; for example a
            // delta of (0, -3) executes MoveUp and not MoveDown.
            switch (_axisGesture.GestureType)
            {
                case AxisGestureType.Change:
                    // Change fires on any difference, including a move back to the same point is
                    // not a change only when both frames hold equal values.
                    IsExecuted = _axisState.HasChanged();
                    break;

                case AxisGestureType.MoveUp:
                    IsExecuted = _axisState.AxisDelta.Y < 0;
                    break;

                case AxisGestureType.MoveDown:
                    IsExecuted = _axisState.AxisDelta.Y > 0;
                    break;

                case AxisGestureType.MoveLeft:
                    IsExecuted = _axisState.AxisDelta.X < 0;
                    break;

                case AxisGestureType.MoveRight:
                    IsExecuted = _axisState.AxisDelta.X > 0;
                    break;

                default:
                    // Unknown gesture types never execute but still get the axis values copied
                    // below.
                    IsExecuted = false;
                    break;
            }

            // Copied after the switch on every update, executed or not, so the gesture always
            // reflects this frame's axis.
            _axisGesture.AxisDelta = _axisState.AxisDelta;
            _axisGesture.CurrentAxisValue = _axisState.CurrentValue;
            _axisGesture.PreviousAxisValue = _axisState.PreviousValue;
        }
    }
}
