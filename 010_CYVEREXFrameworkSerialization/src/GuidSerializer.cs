namespace CYVEREX.Framework.Serialization
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using CSLib.Net.Annotations;
    using NotNullAttribute = CSLib.Net.Annotations.NotNullAttribute;

    /// <summary>
    /// Provides serialization for a <see cref="Guid"/>.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public static class GuidSerializer
    {
        /// <summary>
        /// Deserializes a <see cref="Guid"/>.
        /// </summary>
        /// <param name="binaryReader">The object used to read from the underlying stream.</param>
        /// <returns>The deserialized object.</returns>
        public static Guid Deserialize([NotNull] BinaryReader binaryReader)
        {
            // The stream holds a 32-bit length prefix followed by that many bytes, matching
            // Serialize; Guid's constructor throws unless exactly 16 bytes arrive.
            int byteCount = binaryReader.ReadInt32();
            var guid = new Guid(binaryReader.ReadBytes(byteCount));

            return guid;
        }

        /// <summary>
        /// Serializes a <see cref="Guid"/>.
        /// </summary>
        /// <param name="guid">The object to serialize.</param>
        /// <param name="binaryWriter">The object used to write to the underlying stream.</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "guid", Justification = "As designed.")]
        public static void Serialize(Guid guid, [NotNull] BinaryWriter binaryWriter)
        {
            // ToByteArray always yields 16 bytes, so the prefix written below is always 16 and
            // costs four extra bytes per value.
            byte[] buffer = guid.ToByteArray();

            binaryWriter.Write(buffer.Length);
            binaryWriter.Write(buffer);
        }
    }
}
