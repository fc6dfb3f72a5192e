namespace CYVEREX.Framework.Serialization
{
    using System.IO;
    using Microsoft.Xna.Framework;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Provides serialization for a <see cref="Rectangle"/>.
    /// </summary>
    public static class RectangleSerializer
    {
        /// <summary>
        /// Deserializes a <see cref="Rectangle"/>.
        /// </summary>
        /// <param name="binaryReader">The object used to read from the underlying stream.</param>
        /// <returns>The deserialized object.</returns>
        public static Rectangle Deserialize([NotNull] BinaryReader binaryReader)
        {
            // Fields are read in the order Serialize writes them, X, Y, Width, Height, as four
            // 32-bit integers for 16 bytes in all.
            var rectangle = new Rectangle
            {
                X = binaryReader.ReadInt32(),
                Y = binaryReader.ReadInt32(),
                Width = binaryReader.ReadInt32(),
                Height = binaryReader.ReadInt32()
            };

            return rectangle;
        }

        /// <summary>
        /// Serializes a <see cref="Rectangle"/>.
        /// </summary>
        /// <param name="rectangle">The object to serialize.</param>
        /// <param name="binaryWriter">The object used to write to the underlying stream.</param>
        public static void Serialize(Rectangle rectangle, [NotNull] BinaryWriter binaryWriter)
        {
            // The write order here defines the stream layout; changing it breaks reading of data
            // written before, since no field names or markers are stored.
            binaryWriter.Write(rectangle.X);
            binaryWriter.Write(rectangle.Y);
            binaryWriter.Write(rectangle.Width);
            binaryWriter.Write(rectangle.Height);
        }
    }
}
