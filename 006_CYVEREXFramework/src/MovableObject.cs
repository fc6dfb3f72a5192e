/*
 * Gives access to a game object's movement through its Attitude functionality. Position, rotation,
 * world matrix and the relative move and turn methods are all forwarded unchanged to the Attitude
 * found by a condition evaluator. When the evaluator reports a new functionality, the wrapper
 * switches to it, so later calls reach the new Attitude.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Typing;
using CSLib.Net.Annotations;

namespace CYVEREX.Framework
{
    public class MovableObject : GameObjectInterface
    {
        readonly FunctionalityExistsConditionEvaluator movableObjectEvaluator;

        /// <summary>
        /// Target of every member; when the evaluator holds no functionality it is null, and each
        /// member throws NullReferenceException.
        /// </summary>
        Attitude movableEntity;

        public MovableObject([NotNull] GameObject gameEntity)
            : base(BaseGameObjectTypes.MovableObjectType, gameEntity)
        {
            // This cast throws InvalidCastException when the base class's evaluator is of another
            // type.
            this.movableObjectEvaluator = (FunctionalityExistsConditionEvaluator)this.ConditionEvaluator;
            // Keeps movableEntity in step with the evaluator through Functionality_Changed.
            this.movableObjectEvaluator.FunctionalityChanged += this.Functionality_Changed;
            this.movableEntity = (Attitude)this.movableObjectEvaluator.Functionality;
        }

        public Vector3 Position
        {
            get
            {
                return this.movableEntity.Position;
            }
            set
            {
                this.movableEntity.Position = value;
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return this.movableEntity.Rotation;
            }
            set
            {
                this.movableEntity.Rotation = value;
            }
        }

        public Matrix WorldMatrix
        {
            get
            {
                return this.movableEntity.WorldMatrix;
            }
        }

        /// <summary>
        /// Each cast creates a new wrapper that subscribes to its evaluator separately.
        /// </summary>
        public static explicit operator MovableObject([NotNull] GameObject gameObject)
        {
            return Cast(gameObject);
        }

        /// <summary>
        /// Each move and turn method passes its argument through unchanged, so any range or sign
        /// handling is left to Attitude.
        /// </summary>
        public void MoveBackward(float distance)
        {
            this.movableEntity.MoveBackward(distance);
        }

        public void MoveDown(float distance)
        {
            this.movableEntity.MoveDown(distance);
        }

        public void MoveForward(float distance)
        {
            this.movableEntity.MoveForward(distance);
        }

        public void MoveLeft(float distance)
        {
            this.movableEntity.MoveLeft(distance);
        }

        public void MoveRight(float distance)
        {
            this.movableEntity.MoveRight(distance);
        }

        public void MoveUp(float distance)
        {
            this.movableEntity.MoveUp(distance);
        }

        public void RotateClockwise(float angle)
        {
            this.movableEntity.RotateClockwise(angle);
        }

        public void RotateCounterclockwise(float angle)
        {
            this.movableEntity.RotateCounterclockwise(angle);
        }

        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "TurnDown", Justification = "Not a single word.")]
        public void TurnDown(float angle)
        {
            this.movableEntity.TurnDown(angle);
        }

        public void TurnLeft(float angle)
        {
            this.movableEntity.TurnLeft(angle);
        }

        public void TurnRight(float angle)
        {
            this.movableEntity.TurnRight(angle);
        }

        public void TurnUp(float angle)
        {
            this.movableEntity.TurnUp(angle);
        }

        [NotNull]
        static MovableObject Cast([NotNull] GameObject entity)
        {
            return new MovableObject(entity);
        }

        [NotNull]
        void Functionality_Changed([NotNull] object sender, [NotNull] FunctionalityExistsConditionEvaluatorEventArgs e)
        {
            // Replaces the target outright; a null new functionality makes every member throw
            // until a non-null one is reported.
            this.movableEntity = (Attitude)e.NewFunctionality;
        }
    }
}
