using System.Xml.Serialization;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics.CodeAnalysis;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;

namespace CYVEREX.Framework
{
    /// <summary>
    /// Represents an object's position and rotation.
    /// </summary>
    /// <seealso cref="Position"/>
    /// <seealso cref="Rotation"/>
    public class Attitude : Functionality
    {
        /// <summary>
        /// Identifies the <see cref="Position"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty<Vector3> PositionProperty;

        /// <summary>
        /// Identifies the <see cref="Rotation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty<Quaternion> RotationProperty;

        /// <summary>
        /// Identifies the <see cref="WorldMatrix"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty<Matrix> WorldMatrixProperty;

        private readonly DependencyPropertyValue<Vector3> positionValue;
        private readonly DependencyPropertyValue<Quaternion> rotationValue;
        private readonly DependencyPropertyValue<Matrix> worldMatrixValue;
        private bool dirty;

        /// <summary>
        /// Registers the three properties once per type with their defaults: an object starts at
        /// the origin, unrotated, with an identity world matrix.
        /// </summary>
        static Attitude()
        {
            PositionProperty = DependencyProperty.Register<Vector3>("Position", typeof(Attitude), () => Vector3.Zero);
            RotationProperty =DependencyProperty.Register<Quaternion>("Rotation", typeof(Attitude), () => Quaternion.Identity);
            WorldMatrixProperty = DependencyProperty.Register<Matrix>("WorldMatrix", typeof(Attitude), () => Matrix.Identity);
        }

        public Attitude()
        {
            // The update handler rebuilds the world matrix, so the matrix only reflects movement
            // once an update command has been executed.
            SetCommandHandlers<GameTime>(GameCommands.UpdateCommand, OnUpdate, null);
            // Every movement command is routed to one handler, which dispatches on the command
            // identity.
            SetCommandHandlers<float>(MovementCommands.MoveBackwardsCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.MoveDownCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.MoveForwardCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.MoveLeftCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.MoveRightCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.MoveUpCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.TurnDownCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.TurnLeftCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.TurnRightCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.TurnUpCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.RotateClockwiseCommand, OnMovementCommand, null);
            SetCommandHandlers<float>(MovementCommands.RotateCounterclockwiseCommand, OnMovementCommand, null);

            positionValue = GetDependencyPropertyValue(PositionProperty);
            // Position and rotation changes only mark the matrix stale; the rebuild is deferred to
            // the next update so several moves in one frame cost one matrix.
            positionValue.AddValueChangedCallback(OnPropertyChanged);
            rotationValue = GetDependencyPropertyValue(RotationProperty);
            rotationValue.AddValueChangedCallback(OnPropertyChanged);
            // The world matrix gets no change callback because it is derived and only written by
            // the update handler.
            worldMatrixValue = GetDependencyPropertyValue(WorldMatrixProperty);
        }

        public Vector3 Position
        {
            get { return positionValue.Value; }
            set { positionValue.Value = value; }
        }

        public Quaternion Rotation
        {
            get { return rotationValue.Value; }
            set { rotationValue.Value = value; }
        }

        /// <summary>
        /// Read-only: the matrix is always derived from Position and Rotation, and between a change
        /// and the next update it still holds the previous value.
        /// </summary>
        public Matrix WorldMatrix
        {
            get { return worldMatrixValue.Value; }
        }

        /// <summary>
        /// Moves the attitude backwards in the direction its local
        /// object space forward vector is pointing.
        /// </summary>
        public void MoveBackward(float distance)
        {
            // Backward, down, right, counter-clockwise and the opposite turns all reuse their
            // counterpart with a negated amount, so a negative argument moves the other way.
            MoveForward(-distance);
        }

        /// <summary>
        /// Moves the attitude downwards in the direction its local
        /// object space down vector is pointing.
        /// </summary>
        public void MoveDown(float distance)
        {
            MoveUp(-distance);
        }

        /// <summary>
        /// Moves the attitude forward in the direction its local
        /// object space forward vector is pointing.
        /// </summary>
        public void MoveForward(float distance)
        {
            OnMovement(Vector3.Forward * distance);
        }

        /// <summary>
        /// Moves the attitude to the left in the direction its local
        /// object space left vector is pointing.
        /// </summary>
        public void MoveLeft(float distance)
        {
            OnMovement(Vector3.Left * distance);
        }

        /// <summary>
        /// Moves the attitude to the right in the direction its local
        /// object space right vector is pointing.
        /// </summary>
        public void MoveRight(float distance)
        {
            MoveLeft(-distance);
        }

        /// <summary>
        /// Moves the attitude upwards in the direction its local
        /// object space up vector is pointing.
        /// </summary>
        public void MoveUp(float distance)
        {
            OnMovement(Vector3.Up * distance);
        }

        /// <summary>
        /// Rotates the attitude clockwise about its local
        /// object space forward vector.
        /// </summary>
        public void RotateClockwise(float angle)
        {
            // Rolls about the local forward axis; the angle is in radians, as taken by
            // Quaternion.CreateFromAxisAngle.
            OnMovement(Vector3.Forward, ref angle);
        }

        /// <summary>
        /// Rotates the attitude counter-clockwise about its local
        /// object space forward vector.
        /// </summary>
        public void RotateCounterclockwise(float angle)
        {
            RotateClockwise(-angle);
        }

        /// <summary>
        /// Turns the attitude downwards about its local
        /// object space left vector.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "TurnDown", Justification = "Not a single word.")]
        public void TurnDown(float angle)
        {
            OnMovement(Vector3.Left, ref angle);
        }

        /// <summary>
        /// Turns the attitude to the left about its local
        /// object space up vector.
        /// </summary>
        public void TurnLeft(float angle)
        {
            OnMovement(Vector3.Up, ref angle);
        }
        
        /// <summary>
        /// Turns the attitude to the right about its local
        /// object space up vector.
        /// </summary>
        public void TurnRight(float angle)
        {
            TurnLeft(-angle);
        }

        /// <summary>
        /// Turns the attitude upwards about its local
        /// object space left vector.
        /// </summary>
        public void TurnUp(float angle)
        {
            TurnDown(-angle);
        }

        /// <summary>
        /// The movement vector is in object space and is rotated into world space before being
        /// added to the position.
        /// </summary>
        private void OnMovement(Vector3 movement)
        {
            Matrix r = Matrix.CreateFromQuaternion(Rotation);
            var worldMovement = new Vector3();
            // This multiplies by the rotation matrix columns, i.e. the same way
            // Vector3.Transform applies an XNA row-vector matrix. For example a forward step of 2
            // is (0, 0, -2), and X becomes -2 * M31.
            worldMovement.X = r.M11 * movement.X + r.M21 * movement.Y + r.M31 * movement.Z;
            worldMovement.Y = r.M12 * movement.X + r.M22 * movement.Y + r.M32 * movement.Z;
            worldMovement.Z = r.M13 * movement.X + r.M23 * movement.Y + r.M33 * movement.Z;
            // Assigning Position raises its change callback, which marks the world matrix stale.
            Position += worldMovement;
        }

        [NotNull]
        private void OnMovementCommand(object sender, PreviewExecutedEventArgs<float> e)
        {
            // The checks are independent ifs, not else-ifs, so a command matching several of them
            // would run each matching action.
            if (e.Command == MovementCommands.MoveBackwardsCommand)
                MoveBackward(e.Parameter);
            if (e.Command == MovementCommands.MoveDownCommand)
                MoveDown(e.Parameter);
            if (e.Command == MovementCommands.MoveForwardCommand)
                MoveForward(e.Parameter);
            if (e.Command == MovementCommands.MoveLeftCommand)
                MoveLeft(e.Parameter);
            if (e.Command == MovementCommands.MoveRightCommand)
                MoveRight(e.Parameter);
            if (e.Command == MovementCommands.MoveUpCommand)
                MoveUp(e.Parameter);
            if (e.Command == MovementCommands.TurnDownCommand)
                TurnDown(e.Parameter);
            if (e.Command == MovementCommands.TurnLeftCommand)
                TurnLeft(e.Parameter);
            if (e.Command == MovementCommands.TurnRightCommand)
                TurnRight(e.Parameter);
            if (e.Command == MovementCommands.TurnUpCommand)
                TurnUp(e.Parameter);
            if (e.Command == MovementCommands.RotateClockwiseCommand)
                RotateClockwise(e.Parameter);
            if (e.Command == MovementCommands.RotateCounterclockwiseCommand)
                RotateCounterclockwise(e.Parameter);
        }

        private void OnPropertyChanged(Vector3 value, Vector3 previousValue)
        {
            // Only the dirty flag matters; the new and previous values are ignored.
            dirty = true;
        }

        private void OnPropertyChanged(Quaternion value, Quaternion previousValue)
        {
            dirty = true;
        }

        [NotNull]
        private void OnUpdate(object sender, PreviewExecutedEventArgs<GameTime> e)
        {
            // Without changes the stored matrix is kept, so idle frames do no matrix work.
            if (dirty)
            {
                // The dependency property values are passed directly here and rely on conversion
                // to their underlying value.
                Matrix translation = Matrix.CreateTranslation(positionValue);
                Matrix rotation = Matrix.CreateFromQuaternion(rotationValue);
                // Rotation comes first so the object is rotated about its own origin before being
                // translated; reversing the order would swing it around the world origin.
                worldMatrixValue.Value = rotation * translation;
            }
            // The flag is reset after the rebuild, so changes made during the update are picked up
            // next time.
            dirty = false;
        }

        private void OnMovement(Vector3 axis, ref float angle)
        {
            // A zero-length quaternion cannot be composed meaningfully, so the rotation is
            // replaced by the new one instead of multiplied into it.
            if (Rotation.Length() == 0)
            {
                Rotation = Quaternion.CreateFromAxisAngle(axis, angle);
            }
            else
            {
                // The increment is applied on the right so it turns about the object's current
                // local axes rather than the world axes.
                Rotation *= Quaternion.CreateFromAxisAngle(axis, angle);
            }
        }
    }
}
