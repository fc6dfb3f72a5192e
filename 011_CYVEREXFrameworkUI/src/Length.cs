/*
 * A size value paired with a unit kind, with factories for auto (NaN value) and star (value 1) and
 * value-based equality.
 */
using CSLib.Net.Annotations;

namespace CYVEREX.Framework.UI
{
    public struct Length
    {
        private readonly UnitType _unitType;
        private readonly float _value;

        public Length(float value, UnitType unitType)
        {
            _value = value;
            _unitType = unitType;
        }

        /// <summary>
        /// Auto carries NaN as its value, so Fix in Measurement yields 0 for it.
        /// </summary>
        public static Length Auto => new Length(float.NaN, UnitType.Auto);

        public static Length Star => new Length(1f, UnitType.Star);

        public UnitType UnitType => _unitType;

        public float Value => _value;

        public static bool operator ==(Length point1, Length point2)
        {
            return point1.Equals(point2);
        }

        public static bool operator !=(Length point1, Length point2)
        {
            return !point1.Equals(point2);
        }

        public bool Equals(Thickness other)
        {
            return other.Bottom.Equals(Value) && other.Right.Equals(UnitType);
        }

        /// <summary>
        /// Only a boxed Length matches; unit kinds must be equal and values are compared with
        /// float.Equals, which treats NaN as equal to NaN, so two Auto lengths compare equal.
        /// </summary>
        public override bool Equals([NotNull] object obj)
        {
            if (obj.GetType() != typeof(Length))
                return false;
            var other = (Length)obj;
            return other.UnitType == UnitType && other.Value.Equals(Value);
        }

        public override int GetHashCode()
        {
            // Combines both fields that Equals compares, so equal Lengths always hash alike.
            return UnitType.GetHashCode()*197 ^ Value.GetHashCode();
        }

        public bool IsAuto()
        {
            return _unitType == UnitType.Auto;
        }

        public bool IsPixel()
        {
            return _unitType == UnitType.Pixel;
        }

        public bool IsStar()
        {
            return _unitType == UnitType.Star;
        }
    }
}
