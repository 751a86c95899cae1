using System;
using Mvvm.Components;

namespace Mvvm
{
    /// <summary>
    /// A model binding elements listen to: it raises OnBindingMessage when one of its members
    /// changes.
    /// </summary>
    public interface IBindable
    {
        event Action<BindingMessage> OnBindingMessage;
    }
}
