/*
 * Tests enum flags by widening both values to one unsigned 64-bit form and masking them. HasFlag
 * first rejects operands of different enum types, then calls ToUInt64 on each, which converts
 * according to the enum's underlying integer type.
 */
using System;
using System.Globalization;
using CSLib.Net.Annotations;

namespace CSLib.Net.Extensions {
    [UsedImplicitly(ImplicitUseKindFlags.Access | ImplicitUseKindFlags.Assign | ImplicitUseKindFlags.InstantiatedWithFixedConstructorSignature, ImplicitUseTargetFlags.Default | ImplicitUseTargetFlags.WithMembers)]
    public static class EnumExtensions {
        public static bool HasFlag([NotNull] this Enum value, [NotNull] Enum valueToCheck) {
            if (value.GetType() != valueToCheck.GetType()) {
                throw new ArgumentException("The specified enum value types do not match.");
            }
            var num = valueToCheck.ToUInt64();
            // Every bit of valueToCheck must also be set in value, so a zero valueToCheck always
            // yields true.
            return (value.ToUInt64() & num) == num;
        }

        internal static ulong ToUInt64([NotNull] this Enum value) {
            var valueTypeCode = Convert.GetTypeCode(value);
            switch (valueTypeCode) {
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    // Signed values keep their bit pattern, so an Int32 of -1 becomes
                    // 0xFFFFFFFFFFFFFFFF rather than failing conversion.
                    return unchecked((UInt64)Convert.ToInt64(value, CultureInfo.InvariantCulture));
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                default:
                    throw new InvalidOperationException("Unknown enum type.");
            }
        }
    }
}
