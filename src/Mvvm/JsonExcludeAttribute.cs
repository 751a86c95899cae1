using System;

namespace Mvvm
{
    /// <summary>
    /// Keeps the member out of what the Serializer writes, reads and copies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class JsonExcludeAttribute : Attribute
    {
    }
}
