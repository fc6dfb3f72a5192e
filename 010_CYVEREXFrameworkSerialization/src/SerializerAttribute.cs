namespace CYVEREX.Framework.Serialization
{
    using System;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Represents the information needed for the serialization of an entity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public sealed class SerializerAttribute : Attribute
    {
        /// <summary>
        /// The type name of serializer.
        /// </summary>
        [NotNull]
        private readonly string serializerTypeName;

        /// <summary>
        /// The namespace of the serializer.
        /// </summary>
        [CanBeNull]
        private string serializerNamespace;

        /// <summary>
        /// The serialized type.
        /// </summary>
        [NotNull]
        private Type serializedType;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializerAttribute"/> class.
        /// </summary>
        /// <param name="serializerTypeName">The type name of serializer.</param>
        public SerializerAttribute([NotNull] string serializerTypeName)
        {
            // Only the type name is required; the namespace and serialized type are set by name in
            // the attribute usage and stay null when omitted.
            this.serializerTypeName = serializerTypeName;
        }

        /// <summary>
        /// Gets or sets the namespace of the serializer.
        /// </summary>
        [CanBeNull]
        public string SerializerNamespace
        {
            // Null means no namespace was given, so the serializer type name is used on its own.
            get { return this.serializerNamespace; }
            set { this.serializerNamespace = value; }
        }

        /// <summary>
        /// Gets the type name of serializer.
        /// </summary>
        [NotNull]
        public string SerializerTypeName
        {
            // This name is fixed at construction and has no setter, so each attribute instance
            // names exactly one serializer.
            get { return this.serializerTypeName; }
        }

        /// <summary>
        /// Gets or sets the serialized type.
        /// </summary>
        [NotNull]
        public Type SerializedType
        {
            // Declared not null, yet nothing assigns it unless the attribute usage sets it; since
            // several attributes may be applied to one target, this is what tells them apart.
            get { return this.serializedType; }
            set { this.serializedType = value; }
        }
    }
}
