namespace CYVEREX.Framework.Serialization
{
    using System.IO;
    using Microsoft.Xna.Framework;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Provides serialization for a <see cref="Vector2"/>.
    /// </summary>
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public static class Vector2Serializer
    {
        /// <summary>
        /// Deserializes a <see cref="Vector2"/>.
        /// </summary>
        /// <param name="binaryReader">The object used to read from the underlying stream.</param>
        /// <returns>The deserialized object.</returns>
        public static Vector2 Deserialize([NotNull] BinaryReader binaryReader)
        {
            // Components are read as two four-byte floats in the order X then Y, eight bytes in
            // all, which must match the write order in Serialize.
            var vector2 = new Vector2
            {
                X = binaryReader.ReadSingle(),
                Y = binaryReader.ReadSingle()
            };

            return vector2;
        }

        /// <summary>
        /// Serializes a <see cref="Vector2"/>.
        /// </summary>
        /// <param name="vector">The object to serialize.</param>
        /// <param name="binaryWriter">The object used to write to the underlying stream.</param>
        public static void Serialize(Vector2 vector, [NotNull] BinaryWriter binaryWriter)
        {
            // No length or type marker precedes the components, so readers must know a Vector2
            // comes next in the stream.
            binaryWriter.Write(vector.X);
            binaryWriter.Write(vector.Y);
        }
    }
}
