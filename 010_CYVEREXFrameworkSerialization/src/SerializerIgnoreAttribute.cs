namespace CYVEREX.Framework.Serialization
{
    using System;
    using CSLib.Net.Annotations;

    /// <summary>
    /// Marks a property or field that the custom binary serialization skips.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    [UsedImplicitly]
    public sealed class SerializerIgnoreAttribute : Attribute
    {
    }
}
