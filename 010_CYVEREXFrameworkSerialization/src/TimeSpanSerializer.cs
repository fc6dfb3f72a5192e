namespace CYVEREX.Framework.Serialization
{
    using System;
    using System.IO;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Provides serialization for a <see cref="TimeSpan"/>.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public static class TimeSpanSerializer
    {
        /// <summary>
        /// Deserializes a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="binaryReader">The object used to read from the underlying stream.</param>
        /// <returns>The deserialized object.</returns>
        public static TimeSpan Deserialize([NotNull] BinaryReader binaryReader)
        {
            // The value is stored as fractional milliseconds in a double, so precision finer than
            // a millisecond may be rounded here.
            return TimeSpan.FromMilliseconds(binaryReader.ReadDouble());
        }

        /// <summary>
        /// Serializes a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="timeSpan">The object to serialize.</param>
        /// <param name="binaryWriter">The object used to write to the underlying stream.</param>
        public static void Serialize(TimeSpan timeSpan, [NotNull] BinaryWriter binaryWriter)
        {
            // TotalMilliseconds is written as an eight-byte double; for example 1.5 seconds is
            // stored as 1500.0.
            binaryWriter.Write(timeSpan.TotalMilliseconds);
        }
    }
}
