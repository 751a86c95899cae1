using System;

namespace Mvvm
{
    /// <summary>
    /// Filled by a LobbyBehaviour with the first export of the member's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ImportAttribute : Attribute
    {
    }
}
