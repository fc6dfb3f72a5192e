namespace CYVEREX.Framework.Serialization
{
    using System.IO;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Defines a method for serializing and deserializing objects.
    /// </summary>
    public interface ISerializable
    {
        /// <summary>
        /// Serializes an object.
        /// </summary>
        /// <param name="writer">The object used to write to the underlying stream.</param>
        void Serialize([NotNull] BinaryWriter writer);

        /// <summary>
        /// Deserializes an object.
        /// </summary>
        /// <param name="reader">The object used to read from the underlying stream.</param>
        void Deserialize([NotNull] BinaryReader reader);
    }
}
