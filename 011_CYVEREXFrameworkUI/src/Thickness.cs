using System;
using System.Diagnostics.CodeAnalysis;

using CSLib.Net.Annotations;

namespace CYVEREX.Framework.UI
{
    /// <summary>
    /// Describes the thickness of a frame around a rectangle. Four float values describe
    /// the Left, Top, Right, and Bottom sides of the rectangle, respectively.
    /// </summary>
    public struct Thickness
    {
        /// <summary>
        /// The bottom thick.
        /// </summary>
        private readonly float bottom;

        /// <summary>
        /// The left thick.
        /// </summary>
        private readonly float left;

        /// <summary>
        /// The right thick.
        /// </summary>
        private readonly float right;

        /// <summary>
        /// The top thick.
        /// </summary>
        private readonly float top;

        /// <summary>
        /// Initializes a new instance of the <see cref="Thickness" /> struct.
        /// </summary>
        /// <param name="firstValue">The left right.</param>
        public Thickness(float firstValue)
        {
            // Sets all four sides to the same value; for example, Thickness(5) has Left, Top,
            // Right and Bottom all equal to 5.
            this.left = firstValue;
            this.right = firstValue;
            this.bottom = firstValue;
            this.top = firstValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Thickness" /> struct.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="right">The right.</param>
        /// <param name="bottom">The bottom.</param>
        public Thickness(float left, float top, float right, float bottom)
        {
            this.left = left;
            this.right = right;
            this.bottom = bottom;
            this.top = top;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Thickness" /> struct.
        /// </summary>
        /// <param name="leftRight">The left right.</param>
        /// <param name="topBottom">The top bottom.</param>
        public Thickness(float leftRight, float topBottom)
        {
            // Thickness(2, 4) gives Left = Right = 2 and Top = Bottom = 4.
            this.left = leftRight;
            this.right = leftRight;
            this.bottom = topBottom;
            this.top = topBottom;
        }

        /// <summary>
        /// Gets the thickness instance filled with NaN.
        /// </summary>
        /// <value>
        /// The NaN.
        /// </value>
        public static Thickness NaN => new Thickness(float.NaN);

        /// <summary>
        /// Gets a <see cref="Thickness" /> struct with having the Left, Top, Right, and Bottom properties set to zero.
        /// </summary>
        /// <value>
        /// The zero.
        /// </value>
        public static Thickness Zero => new Thickness(0);

        /// <summary>
        /// Gets bottom.
        /// </summary>
        public float Bottom => this.bottom;

        /// <summary>
        /// Gets left.
        /// </summary>
        public float Left => this.left;

        /// <summary>
        /// Gets right.
        /// </summary>
        public float Right => this.right;

        /// <summary>
        /// Gets top.
        /// </summary>
        public float Top => this.top;

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Thickness point1, Thickness point2)
        {
            return point1.Equals(point2);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="point1">The point1.</param>
        /// <param name="point2">The point2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Thickness point1, Thickness point2)
        {
            return !point1.Equals(point2);
        }

        /// <inheritdoc />
        public bool Equals(Thickness other)
        {
            // float.Equals treats NaN as equal to NaN, so Thickness.NaN == Thickness.NaN is true,
            // unlike comparing the fields with ==.
            return other.Bottom.Equals(this.Bottom) && other.Left.Equals(this.Left) && other.Right.Equals(this.Right) && other.Top.Equals(this.Top);
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            // Only an exact boxed Thickness can be equal to this one; any other type returns
            // false.
            if (obj.GetType() != typeof(Thickness))
            {
                return false;
            }

            return this.Equals((Thickness)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Unchecked lets the multiplications wrap around on overflow instead of throwing; the
            // fields are combined in the order Bottom, Left, Right, Top, each step scaling the
            // result by a different factor.
            unchecked
            {
                var result = this.Bottom.GetHashCode();
                result = (result * 197) ^ this.Left.GetHashCode();
                result = (result * 297) ^ this.Right.GetHashCode();
                result = (result * 397) ^ this.Top.GetHashCode();
                return result;
            }
        }
    }
}
