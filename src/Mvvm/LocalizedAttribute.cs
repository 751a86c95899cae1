using System;

namespace Mvvm
{
    /// <summary>
    /// A LobbyBehaviour string member filled with the text of the key, and again when the language
    /// changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class LocalizedAttribute : Attribute
    {
        public LocalizedAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
