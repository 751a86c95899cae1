using System;

namespace Mvvm
{
    /// <summary>
    /// A LobbyBehaviour method of one parameter that receives the messages of the parameter's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SubscribeAttribute : Attribute
    {
    }
}
