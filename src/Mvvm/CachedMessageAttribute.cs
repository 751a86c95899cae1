using System;

namespace Mvvm
{
    /// <summary>
    /// Published messages of the marked type are kept and given to later subscribers; with
    /// OnePerType only the latest one is kept.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Enum, Inherited = false)]
    public sealed class CachedMessageAttribute : Attribute
    {
        public bool OnePerType { get; set; }
    }
}
